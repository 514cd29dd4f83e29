/*
 * Binds one store product to its UI texts and tracks a timed coin doubler granted by a rewarded
 * video. Non-consumable products already marked as purchased in PlayerPrefs have their button
 * disabled. SetProduct fills the title, price and reward texts. ValidatePurchase raises OnPurchase
 * and, for non-consumables, asks for a rewarded video. SDKVideoBackDoubleCoin stores the current
 * time. Update then turns that time into a one-hour window during which the doubler flag is set,
 * its button is locked and a countdown is shown.
 */
using System;
using JalraTra.Core.Common;
using JalraTra.Core.Purchasing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// A product item holds only the data associated to an In App Billing Product
/// and triggers the correct store flows
/// </summary>
public class ProductItem : MonoBehaviour {
    public string ProductKey;
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI PriceText;
    public TextMeshProUGUI RewardText;
    public UnityEvent OnPurchase;
    public bool RequiresiOS10;
    public bool Consumable = true;
    public TextMeshProUGUI DoubleGoldText;

    private PurchasingManager.MarketProduct _Product;
    public GameObject NotNetwarkPanel;
    /// <summary>
    /// Static and shared by every instance. instance holds the one that ran Awake last.
    /// </summary>
    public static ProductItem instance = null;
    public static bool isCanAwardDoubleGold;
    private int minutes = 60,hours,seconds;

    public PurchasingManager.MarketProduct Product {
        get {
            return _Product;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void Start() {
        // Runs once at start, so the disabled state reflects the purchase flag as it was then.
        if (!Consumable && PlayerPrefs.HasKey("Purchased:" + ProductKey) && PlayerPrefs.GetInt("Purchased:" + ProductKey) > 0)
        {
            
            GetComponent<Selectable>().interactable = false;
            if (PriceText != null)
            {
                PriceText.text = "3.99￥";
            }
        }
    }
    public void SetProduct(PurchasingManager.MarketProduct product, int rewardValue) {
        if (product != null) {
            TitleText.text = product.LocalizedTitle;
        }
        
        // Non-consumables show either the owned label or the price and never set the reward text.
        // Consumables, or a null product, take the else branch.
        if (!Consumable && product != null) {
            if (PlayerPrefs.HasKey("Purchased:" + ProductKey) && PlayerPrefs.GetInt("Purchased:" + ProductKey) > 0)
            {
                GetComponent<Selectable>().interactable = false;
                if (PriceText != null)
                {
                    PriceText.text = "OWNED";
                }
            }
            else
            {
                if (PriceText != null)
                {
                    PriceText.text = product.LocalizedPrice;
                }
            }
        }
        else {
            if(product != null && PriceText != null) {
                PriceText.text = product.LocalizedPrice;
            }

            // A negative reward value leaves the existing reward text unchanged.
            if(RewardText != null && rewardValue >= 0) {
                RewardText.text = rewardValue.ToString();
            }
        }

        

        _Product = product;
    }

    public void ValidatePurchase()
    {
        if (OnPurchase != null) {
            OnPurchase.Invoke();
        }

        // For non-consumables, a purchase also asks the SDK controller to show a rewarded video.
        if (!Consumable)
        {
            SDKAdaptController.instance.SDKVideoShow("DoubleCoin_Store");
        }

    }

    public void SDKVideoBackDoubleCoin(){
        // The timestamp is stored as text and read back by Update, which starts the one-hour
        // window.
        PlayerPrefs.SetString("DouBleGoldTimer",System.DateTime.Now.ToString());
        isCanAwardDoubleGold = true;
    }

    private void Update()
    {
        
        // Only the object with this exact name runs the timer logic. Other product items do
        // nothing in Update.
        if (transform.name == "Container - Coin Doubler"){
            		if(PlayerPrefs.HasKey("DouBleGoldTimer")){
            			DateTime userTimer = DateTime.Parse(PlayerPrefs.GetString("DouBleGoldTimer"));
            			TimeSpan timeSpan = DateTime.Now - userTimer;
            			// The absolute value means a clock set backwards also counts as elapsed
            			// time. At 3600 seconds or more, the window is over.
            			if(System.Math.Abs(timeSpan.TotalSeconds) >= 3600){
            				isCanAwardDoubleGold = false;
            			}else{
                            isCanAwardDoubleGold = true;
                            if (DoubleGoldText != null)
                            {
                                // The display counts down from one hour. For example, after 125
                                // seconds, m = 60 - (125 / 60 + 1) = 57 and s = 60 - 125 % 60 =
                                // 55, which gives "57m55s". Right after the video, it shows
                                // "59m60s".
                                int m = minutes - (System.Convert.ToInt32(System.Math.Abs(timeSpan.TotalSeconds))/ 60 + 1);
                                if (m <= 0)
                                {
                                    m = 0;
                                }
                                
                                int s = 60 - System.Convert.ToInt32(System.Math.Abs(timeSpan.TotalSeconds)) % 60;
                                if(s < 1)
                                {
                                    s = 60;
                                }
                                DoubleGoldText.text = m.ToString() + "m" + s.ToString() + "s";
                            }
            				
            			}
            		}
            
            		// Without a stored timestamp, the static flag keeps whatever value it last
            		// had.
            		if(isCanAwardDoubleGold){
                        // While the window is active, the coin doubler purchase flag is set, so
                        // other code that checks it sees the doubler as owned.
                        if (!PlayerPrefs.HasKey("Purchased:" + "DWTD_IAP_COIN_DOUBLER"))
                        {
                            PlayerPrefs.SetInt("Purchased:" + "DWTD_IAP_COIN_DOUBLER", 1);
                        }
                        GetComponent<Selectable>().interactable = false;
                    }else{
                        // Once the window ends, the flag is deleted and the button becomes usable
                        // again.
                        if (PlayerPrefs.HasKey("Purchased:" + "DWTD_IAP_COIN_DOUBLER"))
                        {
                            PlayerPrefs.DeleteKey("Purchased:" + "DWTD_IAP_COIN_DOUBLER");
                        }
                        GetComponent<Selectable>().interactable = true;
                        if (DoubleGoldText != null)
                        {
                            DoubleGoldText.text = "观看";
                        }
            		}
            
        }
    }
}
