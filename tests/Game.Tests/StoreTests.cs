/*
 * Covers the store on the hub. Stickers are bought with coins and the coin counters update, a
 * purchase that costs too much is refused, and the coin doubler is paid through billing but
 * granted only after a rewarded video. LastVideo reads the first argument of the latest
 * SDKVideoShow call recorded on AndroidJavaObject, which tells each test which video placement was
 * requested.
 */
using System;
using System.Linq;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store: stickers for coins, the coin counter, the coin doubler by rewarded video.</summary>
    public class StoreTests : HubWorld
    {
        static string LastVideo() { return (string)AndroidJavaObject.Calls.Last(c => c.Method == "SDKVideoShow").Arguments[0]; }

        [Fact]
        public void HubStoreSellsAStickerForCoins_TheCountersShowTheBalance()
        {
            // Coins are awarded in Hub's callback, so the store counter starts at 250.
            MainController main = Hub(1f, () => GameSaveManager.Instance.AwardMoney(250));
            main.ShowStore();
            StoreController store = StoreController.Instance;
            Assert.Equal("250", store.CoinCounterStore.text);
            VirtualProductItem sticker = store.VirtualProducts[1];
            store.OnStickerPurchaseClicked(sticker);
            // The second sticker costs 200, so buying it leaves 250 - 200 = 50 in both counters.
            Assert.Equal("200", store.BuyPopup.PriceText.text);
            store.BuyPopup.OnBuyPressed(store);

            Assert.Equal(50, GameSaveManager.Instance.Money);
            Assert.Equal("50", store.CoinCounterStore.text);
            Assert.Equal("50", store.CoinCounterMain.text);
            Assert.True(sticker.OwnedContainer.activeSelf);
            Assert.False(sticker.PurchaseButton.gameObject.activeSelf);
        }

        [Fact]
        public void TooFewCoinsAreRefused_ABoughtStickerStaysOwnedUnderItsKey()
        {
            Hub(1f, () => GameSaveManager.Instance.AwardMoney(100));
            StoreController store = StoreController.Instance;
            store.Show();
            // With 100 coins the 200-coin sticker is refused with the error popup and nothing
            // changes. The first sticker then costs all 100.
            store.InitiateVirtualItemPurchase(store.VirtualProducts[1]);
            Assert.True(store.ErrorPopup.activeSelf);
            Assert.Equal(100, GameSaveManager.Instance.Money);
            Assert.False(store.VirtualProducts[1].Owned);
            store.InitiateVirtualItemPurchase(store.VirtualProducts[0]);
            Assert.Equal(0, GameSaveManager.Instance.Money);
            // One frame lets the purchase be saved before the relaunch.
            Engine.Frame();

            Relaunch();
            Hub(1f);
            store = StoreController.Instance;
            store.Show();
            Engine.Frame();
            Assert.True(store.VirtualProducts[0].OwnedContainer.activeSelf);
            Assert.False(store.VirtualProducts[0].PurchaseButton.gameObject.activeSelf);
            Assert.False(store.VirtualProducts[1].OwnedContainer.activeSelf);
            // The unbought sticker still shows its price of 200.
            Assert.Equal("200", store.VirtualProducts[1].CostText.text);
        }

        [Fact]
        public void CoinDoublerVideoFromTheStoreLastsAnHour_FromTheScoreScreenItReturnsToTheHub()
        {
            Hub(1f);
            StoreController store = StoreController.Instance;
            store.Show();
            ProductItem doubler = store.Products.Single(p => p.ProductKey == "DWTD_IAP_COIN_DOUBLER");
            store.OnCoinDoublerClicked(doubler);
            store.BuyPopup.OnBuyPressed(store);
            BillingStandIn.Pay("com.jalratra.dwtd.coin_doubler");
            // After payment, two frames pass before the video request is checked. The doubler is
            // still not granted until the video answers.
            Engine.Frames(2);
            Assert.Equal("DoubleCoin_Store", LastVideo());
            Assert.False(GameSaveManager.Instance.HasCoinDoubler);

            SDKAdaptController.instance.SDKVideoBack("DoubleCoin_Store");
            Engine.Frame();
            Assert.True(GameSaveManager.Instance.HasCoinDoubler);
            Assert.False(doubler.GetComponent<Selectable>().interactable);
            // The remaining time shows as 59m60s or 59m59s, depending on how much time the frame
            // took.
            Assert.Matches("^59m(60|59)s$", doubler.DoubleGoldText.text);
            // The doubler's start time is kept in PlayerPrefs under this key as a DateTime string.
            // Moving it back one hour makes the doubler expire on the next frame.
            PlayerPrefs.SetString("DouBleGoldTimer", DateTime.Now.AddHours(-1).ToString());
            Engine.Frame();
            Assert.False(GameSaveManager.Instance.HasCoinDoubler);
            Assert.True(doubler.GetComponent<Selectable>().interactable);

            SceneLoader.Instance.LoadScene("ScoreScreen");
            Loaded("ScoreScreen");
            ScoreScreenController score = ScoreScreenController.Instance;
            score.AwardPanelShow();
            score.DoubleVideoShow();
            Assert.Equal("DoubleCoin_Over", LastVideo());
            SDKAdaptController.instance.SDKVideoBack("DoubleCoin_Over");
            // From the score screen, the video's answer grants the doubler at once and returns to
            // Main, unloading the score screen.
            Assert.True(GameSaveManager.Instance.HasCoinDoubler);
            Loaded("Main");
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("ScoreScreen").isLoaded);
        }
    }
}
