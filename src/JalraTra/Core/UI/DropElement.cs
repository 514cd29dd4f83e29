using UnityEngine;
using UnityEngine.EventSystems;

namespace JalraTra.Core.UI
{
	/// <summary>
	/// The element that is capable of receiving a drop event.
	/// </summary>
	public class DropElement : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
	{
		/// <summary>
		/// Describes the DropElement event.
		/// </summary>
		/// <param name="metaData"></param>
		public delegate void DropElementDelegate(DragElement.Metadata metaData);

		/// <summary>
		/// When the drop element has an object dropped onto it.
		/// </summary>
		public event DropElementDelegate OnElementDrop;

		/// <summary>
		/// When the drop element has something drag onto it.
		/// </summary>
		public event DropElementDelegate OnElementEnter;

		/// <summary>
		/// When the dragged element leaves the drop element.
		/// </summary>
		public event DropElementDelegate OnElementExit;

		/// <summary>
		/// Set true only on an enter that passes TestValidClick, and cleared on exit or drop, so a
		/// drop counts once per entry.
		/// </summary>
		bool _CanDrop = false;

		/// <summary>
		/// Called when dropping an item.
		/// </summary>
		/// <param name="eventData"></param>
		public void OnDrop(PointerEventData eventData)
		{
			// If we're allowed to drop the item...
			if (_CanDrop)
			{
				// No longer allow drops...
				_CanDrop = false;

				// Grab the object.
				GameObject droppedObject = eventData.pointerDrag;
				if (droppedObject)
				{
					DragElement dragElement = droppedObject.GetComponent<DragElement>();

					// Send an event...
					if (OnElementDrop != null &&
						dragElement != null &&
						dragElement.ContainsObject(eventData) &&
						dragElement.TestValidClick(eventData))
					{
						// Set before the event so drop handlers, and OnDragEnd afterwards, see the
						// drop as accepted.
						dragElement.Meta.WasDropped = true;

						OnElementDrop(dragElement.Meta);
					}
				}
			}
		}

		/// <summary>
		/// Called when any draggable item is entered into this drop zone.
		/// </summary>
		/// <param name="eventData"></param>
		public void OnPointerEnter(PointerEventData eventData)
		{
			// Grab the dragged object.
			GameObject draggedObject = eventData.pointerDrag;
			if (draggedObject)
			{
				DragElement dragElement = draggedObject.GetComponent<DragElement>();

				// Send enter event...
				if (dragElement != null &&
					dragElement.TestValidClick(eventData))
				{
					// Drops are armed whether or not someone listens to OnElementEnter.
					_CanDrop = true;

					if (OnElementEnter != null) { OnElementEnter(dragElement.Meta); }
				}
			}
		}

		/// <summary>
		/// Called after an object has left this zone.
		/// </summary>
		/// <param name="eventData"></param>
		public void OnPointerExit(PointerEventData eventData)
		{
			// Grab the dragged object.
			GameObject draggedObject = eventData.pointerDrag;
			if (draggedObject)
			{
				DragElement dragElement = draggedObject.GetComponent<DragElement>();

				// Send exit event...
				if (dragElement != null &&
					dragElement.TestValidClick(eventData))
				{
					_CanDrop = false;

					if (OnElementExit != null) { OnElementExit(dragElement.Meta); }
				}
			}
		}

		/// <summary>
		/// Called when we stop dragging this drop element.
		/// </summary>
		/// <param name="eventData"></param>
		public void OnPointerUp(PointerEventData eventData)
		{
			// A pointer release over this element is also handled as a drop, which needs a prior
			// valid enter to do anything.
			OnDrop(eventData);
		}
	}
}
