/*
 * Confirmation dialog for a store item, filled either from a real-money ProductItem or from a
 * VirtualProductItem bought with coins. Each Show overload first hides the icons, then copies the
 * title, price and reward texts from the item and turns on the icon that matches the type.
 * OnBuyPressed routes the remembered item to StoreController according to that type and hides the
 * dialog. Hide also makes an SDK banner call before deactivating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProductPopup : MonoBehaviour {

    public enum Type {
        CoinDoubler,
        FreeCoins,
        Sticker
    }
    
	public GameObject CoinDoublerIcon;
    public GameObject FreeCoinsIcon;
    public GameObject CoinsPriceIcon;
    public Image StickerIcon;

    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI DescriptionText;
    public TextMeshProUGUI RewardText;
    public TextMeshProUGUI PriceText;

    private ProductItem _Product;
    private VirtualProductItem _VirtualItem;
    private Type _Type;
    public GameObject NotNetworkPanel;
	public void Show(Type type, ProductItem item, string description) {
        _Product = item;
        _Type = type;
        
        CoinDoublerIcon.SetActive(false);
        FreeCoinsIcon.SetActive(false);
        CoinsPriceIcon.SetActive(false);
        // The reward row is turned back on here because the virtual-item overload hides it.
        RewardText.transform.parent.gameObject.SetActive(true);
        StickerIcon.gameObject.SetActive(false);
        
        TitleText.text = item.TitleText.text;
        PriceText.text = item.PriceText.text;
        RewardText.text = item.RewardText.text;
        DescriptionText.text = description;

        // Types other than CoinDoubler and FreeCoins get no icon in this overload.
        switch (type) {
            case Type.CoinDoubler:
                CoinDoublerIcon.SetActive(true);
                break;
            case Type.FreeCoins:
                FreeCoinsIcon.SetActive(true);
                break;
        }
		
		gameObject.SetActive(true);
	}

    public void Show(Type type, VirtualProductItem item) {
        _Type = type;
        _VirtualItem = item;
        
        CoinDoublerIcon.SetActive(false);
        FreeCoinsIcon.SetActive(false);
        
        TitleText.text = item.ProductTitle;
        PriceText.text = item.ProductCost.ToString();
        // Virtual items show a coin price instead of a reward. Only the Sticker type sets a
        // description or an icon.
        RewardText.transform.parent.gameObject.SetActive(false);
        CoinsPriceIcon.SetActive(true);

        switch (type) {
            case Type.Sticker:
                StickerIcon.sprite = item.StickerIcon.sprite;
                StickerIcon.gameObject.SetActive(true);
                DescriptionText.text = "Unlock this sticker?";
                break;
        }
		
		gameObject.SetActive(true);
    }

    public void Hide() {

        SDKAdaptController.BannerOperation("true");
        gameObject.SetActive(false);
    }

    public void OnBuyPressed(StoreController controller)
    {
        // Only CoinDoubler and Sticker are handled. For FreeCoins, pressing buy does nothing and
        // leaves the dialog open.
        switch (_Type) {
            case Type.CoinDoubler:
            // When offline, the no-network panel is shown instead of starting the purchase.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                NotNetworkPanel.SetActive(true);
            }else{
                controller.InitiatePurchase(_Product);
            }
                
                // The dialog closes whether or not a purchase was started.
                gameObject.SetActive(false);
                break;
            case Type.Sticker:
                controller.InitiateVirtualItemPurchase(_VirtualItem);
                gameObject.SetActive(false);
                break;
        }
    }
}
