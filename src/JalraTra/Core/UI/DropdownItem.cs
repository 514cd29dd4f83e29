using UnityEngine;
using UnityEngine.UI;

namespace JalraTra.Core.UI
{
	/// <summary>
	/// A single instance of a dropdown item.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class DropdownItem : MonoBehaviour
	{
		/// <summary>
		/// Describes an event delegate for when we are clicked.
		/// </summary>
		/// <param name="dropdownItem"></param>
		public delegate void DropdownItemDelegate(DropdownItem dropdownItem);

		/// <summary>
		/// Event for when we are clicked.
		/// </summary>
		public event DropdownItemDelegate OnClick = (DropdownItem dropdownItem) => { };

		/// <summary>
		/// The value of an item.
		/// </summary>
		public int Value
		{
			// Set by Dropdown when the item is spawned; not stored or shown by this component.
			get;
			set;
		}

		/// <summary>
		/// Button accessor, that caches it only after one reference.
		/// </summary>
		Button CachedButton
		{
			get
			{
				if (_CachedButton == null)
				{
					_CachedButton = gameObject.GetComponent<Button>();
				}
				return _CachedButton;
			}
		}
		Button _CachedButton;

		/// <summary>
		/// Called when the script is started.
		/// </summary>
		void Start()
		{
			// Event subscribers added by Dropdown before Start are already in place when the first
			// click arrives.
			CachedButton.onClick.AddListener(HandleClick);
		}

		/// <summary>
		/// Called when destroyed.
		/// </summary>
		void OnDestroy()
		{
			CachedButton.onClick.RemoveListener(HandleClick);
		}

		/// <summary>
		/// Called when we click on the button.
		/// </summary>
		void HandleClick()
		{
			OnClick(this);
		}
	}
}
