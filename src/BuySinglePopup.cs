/*
 * Shows one bean part with its icon and price and waits in a coroutine until Buy, Back or Remove
 * is pressed or Close is called. Setup records the shown part and resets the answer, and
 * OpenPopupAndWait then polls once per frame. A rewarded-video path can lower the shown part's
 * price and save it. A static instance set in Awake lets other code reach the popup.
 */
using System.Collections;
using JalraTra.Core.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuySinglePopup : MonoBehaviour {

	public enum Button {
		None,
		Buy,
		Back,
		Remove
	}
	
	[SerializeField]
	private PopupView _PopupView;
	[SerializeField]
	private GameObject _RemoveButton;
	[SerializeField]
	private GameObject _BackButton;
	[SerializeField]
	private GameObject _BuyButton;

	[SerializeField]
	private TextMeshProUGUI _TitleText;
	[SerializeField]
	private TextMeshProUGUI _PriceText;
	[SerializeField]
	private GameObject _IconContainer;

	public Button SelectedButton {
		get;
		private set;
	}

	public bool IsOpen
	{
		get { return _PopupView.IsOpen; }
	}

	private bool _CloseRequest = false;

	/// <summary>
	/// Holds whichever instance ran Awake last.
	/// </summary>
	public static BuySinglePopup instance;

	private void Awake()
	{
		instance = this;
	}
	
	public IEnumerator OpenPopupAndWait(BeanPartData data) {
		
		Setup(data);
		
		_PopupView.OpenPopup();

		// Cleared after opening, so an earlier Close request does not end this wait.
		_CloseRequest = false;

		while (SelectedButton == Button.None && !_CloseRequest) {
			yield return null;
		}
		_PopupView.ClosePopup();

	}

	public void Close()
	{
		_CloseRequest = true;
	}

	public void HandleBuyButtonClick() {
		SFXController.Instance.PlayButtonSound();
		SelectedButton = Button.Buy;
	}

	public void ShowVideoDiscount() {
		
		SDKAdaptController.instance.SDKVideoShow("DisCount");
	}
	
	/// <summary>
	/// Starts as an empty part and is replaced by the argument on each Setup, so the discount
	/// applies to the most recently shown part.
	/// </summary>
	BeanPartData _ShownData = new BeanPartData();
	public void SDKVideoBackDiscount(){
		if(_ShownData != null){
			// The price is cut to 88 percent and rounded to a whole number. For example, 50
			// becomes 44 and 100 becomes 88. The result is saved under the part's ID and the build
			// screen is shown again.
			_ShownData._PriceAmount = System.Convert.ToInt32(System.Math.Round(0.88f * _ShownData._PriceAmount));
			PlayerPrefs.SetInt(_ShownData.ID, _ShownData._PriceAmount);
			MainController.instance.ShowBuildABean();
		}
			
	}
	public void HandleBackButtonClick() {
		SFXController.Instance.PlayButtonSound();
		SelectedButton = Button.Back;
	}

	public void HandleRemoveButtonClick() {
		SFXController.Instance.PlayButtonSound();
		SelectedButton = Button.Remove;
	}
	
	private void Setup(BeanPartData data) {
		_ShownData = data;
		SelectedButton = Button.None;


		_PriceText.text = data.PriceAmount.ToString() + "?";

		// Icons from the previous opening are removed from the last child down before the new icon
		// is loaded.
		if(_IconContainer.transform.childCount > 0) {
			for(int i = _IconContainer.transform.childCount - 1; i >= 0; i--) {
				GameObject.Destroy(_IconContainer.transform.GetChild(i).gameObject);
			}
		}
		
		// The icon resource path is the bundle name joined to the icon ID. If nothing loads, the
		// container is left empty.
		var iconTemplate = Resources.Load<GameObject>(data.IconArtBundleName + data.IconID);
		var iconObject = iconTemplate != null ? Object.Instantiate(iconTemplate) : null;
		if(iconObject != null) {
			iconObject.transform.SetParent(_IconContainer.transform, false);
			var image = iconObject.GetComponentInChildren<Image>();
			image.raycastTarget = false;
			image.gameObject.SetActive(false);
			image.gameObject.SetActive(true);
		}
	}
}
