/*
 * A grid entry showing one bean part's icon and price that reports clicks through OnButtonClicked,
 * which the multiple-buy popup uses to remove that part.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyMultipleButton : MonoBehaviour {

	public Transform IconContainer;
	public TextMeshProUGUI PriceText;

	public BeanPartData Data {
		get;
		private set;
	}

	public delegate void BuyMultipleButtonClicked(BuyMultipleButton button);
	public event BuyMultipleButtonClicked OnButtonClicked;

	
	void Start () {
		
	}
	
	
	void Update () {
		
	}

	public void SetData(BeanPartData data) {
		Data = data;
		// The resource path is the bundle name joined directly to the icon ID. If nothing loads,
		// no icon is added, but the price is still shown.
		var iconTemplate = Resources.Load<GameObject>(data.IconArtBundleName + data.IconID);
		var iconObject = iconTemplate != null ? Object.Instantiate(iconTemplate) : null;
		if(iconObject != null) {
			iconObject.transform.SetParent(IconContainer.transform, false);
			var image = iconObject.GetComponentInChildren<Image>();
			image.raycastTarget = false;
			// Turning the image off and on again runs its disable and enable callbacks once more
			// after it has been reparented.
			image.gameObject.SetActive(false);
			image.gameObject.SetActive(true);
		}

		PriceText.text = data.PriceAmount.ToString();
	}

	public void HandleClick() {
		// With no subscriber, a click does nothing.
		if(OnButtonClicked != null) {
			OnButtonClicked(this);
		}
	}
}
