/*
 * Shows a list of bean parts for purchase as a grid of removable entries with a running total, and
 * waits in a coroutine until the player picks Buy, Back or Remove or Close is called.
 * OpenPopupAndWait stores the list, totals it, builds the grid in Setup and then polls once per
 * frame. Each grid entry's click event feeds RemoveItemClicked, which shrinks the list and
 * recomputes the total. After the coroutine ends, the caller reads SelectedButton, TotalPrice and
 * RemovedItems.
 */
using System.Collections;
using System.Collections.Generic;
using JalraTra.Core.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyMultiplePopup : MonoBehaviour {

	public enum Button {
		None,
		Buy,
		Back,
		Remove
	}
	
	[SerializeField]
	private PopupView _PopupView;
	[SerializeField]
	private GameObject _BuyButton;
	[SerializeField]
	private GameObject _BackButton;
	[SerializeField]
	private GameObject _RemoveButton;

	[SerializeField]
	private TextMeshProUGUI _TitleText;
	[SerializeField]
	private TextMeshProUGUI _PriceText;
	[SerializeField]
	private TextMeshProUGUI _BuyButtonText;

	[SerializeField]
	private Transform _Grid;
	[SerializeField]
	private GameObject _RemoveButtonPrefab;

	/// <summary>
	/// This is the list the caller passed in, held by reference, so removals made here also change
	/// the caller's list.
	/// </summary>
	private List<BeanPartData> _DataList;
	private int _TotalPrice;
	/// <summary>
	/// Rebuilt for each opening. It collects the part types removed one by one, plus every
	/// remaining part's type when Remove is pressed.
	/// </summary>
	private List<BeanPartData.Type> _RemovedItems;


	public Button SelectedButton {
		get;
		private set;
	}

	public int TotalPrice {
		get {
			return _TotalPrice;
		}
		
		private set {
			_TotalPrice = value;
		}
	}

	public List<BeanPartData.Type> RemovedItems {
		get {
			return _RemovedItems;
		}

		private set {
			_RemovedItems = value;
		}
	}

	public bool IsOpen
	{
		get { return _PopupView.IsOpen; }
	}

	private bool _CloseRequest = false;

	
	public IEnumerator OpenPopupAndWait(List<BeanPartData> data) {
		_DataList = data;
		_RemovedItems = new List<BeanPartData.Type>();
		CalculateTotalPrice();
		
		Setup();

		_PopupView.OpenPopup();

		// The flag is cleared after the view opens, so a Close call made before this coroutine
		// started has no effect.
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

	public void HandleRemoveButtonClick() {
		SFXController.Instance.PlayButtonSound();

		// Remove discards all remaining parts, so their types are appended after any that were
		// already removed individually.
		foreach (var dataItem in _DataList)
		{
			_RemovedItems.Add(dataItem.PartType);
		}
		
		SelectedButton = Button.Remove;
	}

	public void HandleBackButtonClick() {
		SFXController.Instance.PlayButtonSound();
		SelectedButton = Button.Back;
	}

	public void HandleBuyButtonClick() {
		SFXController.Instance.PlayButtonSound();
		SelectedButton = Button.Buy;
	}
	
	private void Setup() {
		SelectedButton = Button.None;

		// Entries from the previous opening are destroyed from the last child down, so that the
		// indices stay valid while the children are removed.
		if(_Grid.transform.childCount > 0) {
			for(int i = _Grid.transform.childCount - 1; i >= 0; i--) {
				GameObject.Destroy(_Grid.transform.GetChild(i).gameObject);
			}
		}

		foreach (var dataItem in _DataList)
		{
			var buttonObject = GameObject.Instantiate(_RemoveButtonPrefab);
			if (buttonObject != null)
			{
				buttonObject.transform.SetParent(_Grid.transform, false);
				var button = buttonObject.GetComponent<BuyMultipleButton>();
				button.SetData(dataItem);
				// Each entry reports back to RemoveItemClicked, which receives the entry that was
				// clicked.
				button.OnButtonClicked += RemoveItemClicked;
			}
		}
	}

	void RemoveItemClicked(BuyMultipleButton button)
	{
		_RemovedItems.Add(button.Data.PartType);
		_DataList.Remove(button.Data);
		

		// Scans for the child that is the clicked entry and destroys it. Unity defers the
		// destruction to the end of the frame.
		for(int i = _Grid.transform.childCount - 1; i >= 0; i--) {
			if (_Grid.transform.GetChild(i).gameObject == button.gameObject)
			{
				GameObject.Destroy(_Grid.transform.GetChild(i).gameObject);
				
			}
		}

		// Removing the last part counts as choosing Remove and ends the wait loop.
		if (_DataList.Count == 0)
		{
			SelectedButton = Button.Remove;
		}
		
		CalculateTotalPrice();
	}

	void CalculateTotalPrice()
	{
		// The total is the plain sum of PriceAmount over the remaining parts. For example, prices
		// 30 and 45 give 75, and the buy label shows a count of 2.
		_TotalPrice = 0;
		for (int i = 0; i < _DataList.Count; i++)
		{
			_TotalPrice += _DataList[i].PriceAmount;
		}

		_PriceText.text = _TotalPrice.ToString();
		_BuyButtonText.text = "购买 (" + _DataList.Count.ToString() + ")";
	}
}
