// Part of the scene table stand-in (SceneTable.cs): what the Main scene and the store of the
// Persistent scene hold beyond their blanks: one dancer and train seat per character, the hub's own
// speech bubbles and title products, the settings' panels, and the overlays that start hidden.
using System.Linq;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static void Hidden(params Component[] parts)
        {
            foreach (Component c in parts) c.gameObject.SetActive(false);
        }

        static void Hidden(params GameObject[] parts)
        {
            foreach (GameObject go in parts) go.SetActive(false);
        }

        /// <summary>The hub: a dancer and a train seat per character, four speech bubbles, its own title products sold through the store, its buttons.</summary>
        static void MainHub(MainController main)
        {
            for (int i = main.Dancers.Count; i < PlayerData.CharactersForLevel.Length; i++) main.Dancers.Add(Child<Transform>(main.DancerAnchor, "Dancer " + i).gameObject);
            main.TrainAnchors = Enumerable.Range(0, main.Dancers.Count).Select(i => Child<Transform>(main.TrainAnim, "Seat " + i)).ToArray();
            main.DunceSpeech = Child<TitleSpeechBubble>(main, "Dunce Speech");
            main.CharacterBubble = Child<TitleSpeechBubble>(main, "Character Bubble");
            main.VideoSpeech = Child<TitleSpeechBubble>(main, "Video Speech");
            main.NewBubble = Child<TitleSpeechBubble>(main, "New Bubble");
            Hidden(main.DunceSpeech, main.CharacterBubble, main.VideoSpeech, main.NewBubble);
            main.RemoveAdsProduct = Product(main, "Remove Ads", "DWTD_IAP_REMOVE_ADS");
            main.CoinDoublerProduct = Product(main, "Coin Doubler", "DWTD_IAP_COIN_DOUBLER");
            main.RemoveAdsProduct.Consumable = main.CoinDoublerProduct.Consumable = false;
            Sells(StoreController.Instance, main.RemoveAdsProduct);
            Sells(StoreController.Instance, main.CoinDoublerProduct);
            Hidden(main.AwardPanel, main.NotNetworkPanel);
            main.BuildABeanDancer.CurrentIdleName = "Idle";
            main.PlayButton.onClick.AddListener(main.StartSequence);
            main.BuildAButton.onClick.AddListener(main.ShowBuildABean);
            main.DailyChallengesButton.onClick.AddListener(main.ShowDailyChallenges);
            main.VideoButton.onClick.AddListener(main.AwardPanelShow);
            main.GameCenterButton.AddComponent<UI.Button>().onClick.AddListener(main.GameCenterButton.AddComponent<GameCenterButton>().OnPress);
        }

        /// <summary>A product's button, keyed as StoreController maps it.</summary>
        static ProductItem Product(Component parent, string name, string key)
        {
            ProductItem item = Child<ProductItem>(parent, name);
            item.gameObject.AddComponent<UI.Button>();
            item.ProductKey = key;
            return item;
        }

        /// <summary>Settings: its panels closed, the credits' scroll image, a stage toggle in the debug list's prefab.</summary>
        static void MainSettings(SettingsController settings)
        {
            Hidden(settings.SettingsContainer, settings.ResetConfirmContainer, settings.RestorePopup, settings.DebugStageSelect.gameObject);
            CreditsScroller credits = settings.Credits;
            credits.Credits.AddComponent<CanvasGroup>();
            credits.Credits.AddComponent<RectTransform>();
            Child<RectTransform>(credits.Credits.transform, "Image - Credits");
            Hidden(credits.Credits, credits.BackButton, credits.Psycho.gameObject);
            settings.DebugStageSelect.spawnPrefab.AddComponent<DebugStageSelectToggle>();
        }

        /// <summary>The how-to overlay: its image and the picture on its child, both off until shown.</summary>
        static void HowToUseOverlay(HowToUse howTo)
        {
            howTo.gameObject.AddComponent<UI.Image>().enabled = false;
            Child<UI.Image>(howTo, "Image - How To").enabled = false;
        }

        /// <summary>The store's stickers, bought with coins, each with a key of its own.</summary>
        static void StoreStickers(StoreController store)
        {
            Object.DestroyImmediate(store.VirtualProducts[0].gameObject);
            store.VirtualProducts = Enumerable.Range(1, 4).Select(i => Child<VirtualProductItem>(store.StoreContainer.transform, "Sticker " + i)).ToArray();
            for (int i = 0; i < store.VirtualProducts.Length; i++)
            {
                store.VirtualProducts[i].ProductKey = "DWTD_STICKER_0" + (i + 1);
                store.VirtualProducts[i].ProductTitle = "Sticker " + (i + 1);
                store.VirtualProducts[i].ProductCost = 100 * (i + 1);
            }
            Hidden(store.StoreContainer, store.CoinCounter, store.BuyPopup.gameObject, store.ErrorPopup, store.FiveAwardCoin);
        }
    }
}
