using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JalraTra.Core.UI
{
	/// <summary>
	/// Custom Dropdown for PreBeta.
	/// </summary>
	public class Dropdown : MonoBehaviour
	{
		/// <summary>
		/// Delegate event for a dropdown selected event.
		/// </summary>
		/// <param name="selectedValue"></param>
		public delegate void DropdownSelectedDelegate(int selectedValue);

		/// <summary>
		/// Events on a dropdown value being selected.
		/// </summary>
		public event DropdownSelectedDelegate OnItemSelected = (int selectedValue) => { };

		/// <summary>
		/// The first color (used to alternate colors).
		/// </summary>
		[Header("Values")]
		[Tooltip("The first color (used to alternate colors).")]
		public Color FirstColor = Color.white;

		/// <summary>
		/// The second color (used to alternate colors).
		/// </summary>
		[Tooltip("The second color (used to alternate colors).")]
		public Color SecondColor = Color.white;

		/// <summary>
		/// The selected value of the dropdown.
		/// </summary>
		[Tooltip("The selected value of the dropdown.")]
		public int SelectedValue = 1;

		/// <summary>
		/// A reference to the active dropdown item.
		/// </summary>
		[Header("Components")]
		public DropdownItem Active;

		/// <summary>
		/// A reference to the Arrow image, which flips to let the user know the dropdown is open.
		/// </summary>
		public Image Arrow;

		/// <summary>
		/// Shared template component. Can just duplicate this object, but for code cleanliness (and we're already
		/// using it) we can just use this instance.
		/// </summary>
		public DropdownItem Template;

		/// <summary>
		/// Grid component.
		/// </summary>
		public GridLayoutGroup Grid;

		bool _DropdownActive = false;
		float _CachedArrowScaleY = 1f;

		[SerializeField]
		List<string> _Options = new List<string>();
		List<DropdownItem> _DropdownItems = new List<DropdownItem>();

		/// <summary>
		/// Monobehaviour start method.
		/// </summary>
		void Start()
		{
			for (int i = 0; i < _Options.Count; ++i)
			{
				// Values start at 1, not 0, so SelectValue and OnItemSelected use 1-based numbers.
				SpawnItem(i + 1, _Options[i]);
			}

			// Grab our cached arrow scale.
			_CachedArrowScaleY = Arrow.transform.localScale.y;

			// Select the value.
			SelectValue(SelectedValue);

			// Add event listeners.
			Active.OnClick += HandleDropdownItemClick;
		}

		/// <summary>
		/// Called when destroyed.
		/// </summary>
		void OnDestroy()
		{
			for (int i = 0; i < _DropdownItems.Count; ++i)
			{
				_DropdownItems[i].OnClick -= HandleDropdownItemClick;
			}
			Active.OnClick -= HandleDropdownItemClick;
		}

		/// <summary>
		/// Adds a new option to the list.
		/// </summary>
		/// <param name="text"></param>
		public void AddOption(string text)
		{
			// The new value is the count plus one, so values stay 1-based and in order as options
			// are added.
			SpawnItem(_DropdownItems.Count + 1, text);
		}

		/// <summary>
		/// Selects a new value.
		/// </summary>
		/// <param name="newValue"></param>
		public void SelectValue(int newValue)
		{
			// The upper bound is the highest item value (1 while there are no items yet).
			newValue = Mathf.Clamp(newValue, 1, Mathf.Max(_DropdownItems.Count, 1));

			// The index (Unity version)...
			int unityIndex = 0;

			// Loop through items.
			for (int i = 0; i < _DropdownItems.Count; i++)
			{
				DropdownItem dropdownItem = _DropdownItems[i];
				if (dropdownItem.Value == newValue)
				{
					// Active takes on the number and shows the item's label.
					Active.Value = newValue;
					Active.gameObject.GetComponentInChildren<Text>(true).text = dropdownItem.gameObject.GetComponentInChildren<Text>(true).text;
				}
				else
				{
					unityIndex++;
				}
			}

			SelectedValue = newValue;

			// Turn off our dropdown.
			ActivateDropdown(false);

			// Do an event.
			OnItemSelected(SelectedValue);
		}

		/// <summary>
		/// Spawns a new dropdown item option with a given value and text.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="text"></param>
		void SpawnItem(int value, string text)
		{
			var itemObject = Instantiate(Template.gameObject);
			itemObject.transform.SetParent(Grid.transform, false);
			itemObject.transform.localScale = Vector3.one;

			DropdownItem dropdownItem = itemObject.GetComponent<DropdownItem>();
			dropdownItem.Value = value;
			itemObject.GetComponentInChildren<Text>(true).text = text;
			dropdownItem.OnClick += HandleDropdownItemClick;
			_DropdownItems.Add(dropdownItem);
		}

		/// <summary>
		/// Toggles on or off the dropdown.
		/// </summary>
		/// <param name="active"></param>
		void ActivateDropdown(bool active)
		{
			// Cache active.
			_DropdownActive = active;

			// Toggle the GameObjects.
			for (int i = 0; i < _DropdownItems.Count; ++i)
			{
				DropdownItem dropdownItem = _DropdownItems[i];
				if (dropdownItem.Value == SelectedValue)
				{
					// The selected item is always hidden from the list, since Active already shows
					// it.
					dropdownItem.gameObject.SetActive(false);
				}
				else
				{
					dropdownItem.gameObject.SetActive(active);
				}
			}

			// Set the arrow scale.
			float arrowScaleY = _DropdownActive ? -_CachedArrowScaleY : _CachedArrowScaleY;
			// The arrow flips through a negative Y scale taken from the value cached at Start.
			Arrow.transform.localScale = new Vector3(Arrow.transform.localScale.x, arrowScaleY, Arrow.transform.localScale.z);
		}

		/// <summary>
		/// Handles a dropdown item being clicked.
		/// </summary>
		/// <param name="dropdownItem"></param>
		void HandleDropdownItemClick(DropdownItem dropdownItem)
		{
			// A click on the current value, including a click on Active, opens or closes the list;
			// any other value selects it and closes the list.
			if (dropdownItem.Value == SelectedValue)
			{
				ActivateDropdown(!_DropdownActive);
			}
			else
			{
				SelectValue(dropdownItem.Value);
			}
		}
	}
}
