using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JalraTra.Core.UI
{
	/// <summary>
	/// Elements that can be dragged. Comes with some basic control to see if they were dropped on anything, and
	/// gives a more practical OnBeingDrag -> OnDrag -> OnEndDrag flow.
	/// </summary>
	[RequireComponent(typeof(Transform))]
	public class DragElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// Metadata that has helpful information for handling DragElement's messages.
		/// </summary>
		public class Metadata
		{
			/// <summary>
			/// The object used for dragging.
			/// </summary>
			public GameObject SpawnedObject
			{
				get;
				set;
			}

			/// <summary>
			/// Whether or not the drag element was dropped on a valid DropElement.
			/// </summary>
			public bool WasDropped
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Delegate for DragElement.
		/// </summary>
		/// <param name="metaData"></param>
		public delegate void DragElementData(Metadata metaData);

		/// <summary>
		/// Called when a drag begins.
		/// </summary>
		public event DragElementData OnDragBegin;

		/// <summary>
		/// Called while the object is being dragged.
		/// </summary>
		public event DragElementData OnDragMove;

		/// <summary>
		/// Called when a drag is over.
		/// </summary>
		public event DragElementData OnDragEnd;

		/// <summary>
		/// The location where the object will be spawned when dragging.
		/// </summary>
		public Transform SpawnLocation;

		/// <summary>
		/// The minimum range of movement before the object is spawned.
		/// </summary>
		public Vector2 MinRange = Vector2.zero;

		/// <summary>
		/// The maximum range of movement before the object is spawned.
		/// </summary>
		public Vector2 MaxRange = Vector2.zero;

		/// <summary>
		/// The scale that the spawned object will be instantiated with.
		/// </summary>
		public Vector2 SpawnScale = Vector2.one;

		/// <summary>
		/// The object that will be spawned when dragging this item.
		/// </summary>
		public GameObject SpawnObject;

		/// <summary>
		/// Whether or not to be able to drag with a scroll rect. If so, the scroll rect will take priority until
		/// enough distance is moved to spawn an object.
		/// </summary>
		public bool AllowScrollRect;

		/// <summary>
		/// Simple metadata for retaining information about the drag element.
		/// </summary>
		public Metadata Meta
		{
			get
			{
				return _Metadata;
			}
			set
			{
				_Metadata = value;
			}
		}

		/// <summary>
		/// Controls whether or not this element is draggable.
		/// </summary>
		public bool CanDrag
		{
			get
			{
				return _CanDrag;
			}
			set
			{
				_CanDrag = value;
			}
		}

		/// <summary>
		/// The object currently being dragged, or null if there is none.
		/// </summary>
		public Transform DraggingObject
		{
			get
			{
				// Only the first entry of the dictionary is returned, so with several pointers
				// dragging at once the other dragged objects are not reported.
				if (_DraggingObjects.Count > 0)
				{
					foreach (KeyValuePair<int, Transform> pair in _DraggingObjects)
					{
						return pair.Value;
					}
				}
				return null;
			}
		}

		// Do we already have the max range?
		bool _PassedMaxRange = false;

		// Dictionary of dragging objects.
		Dictionary<int, Transform> _DraggingObjects = new Dictionary<int, Transform>();
		Dictionary<int, Transform> _DraggingPlanes = new Dictionary<int, Transform>();
		Vector3 _DragBeganPosition = Vector3.zero;
		ScrollRect _CachedParentScrollRect = null;
		CanvasGroup _AddedCanvasGroup = null;

		bool _CanDrag = true;
		Metadata _Metadata = new Metadata();

		/// <summary>
		/// Unity's start method.
		/// </summary>
		void Start()
		{
			if (AllowScrollRect)
			{
				_CachedParentScrollRect = GetComponentInParent<ScrollRect>();
			}
		}

		/// <summary>
		/// Called when we begin to drag.
		/// </summary>
		/// <param name="eventData"></param>
		public void OnBeginDrag(PointerEventData eventData)
		{
			// Reset whether or not we are passing max range.
			_PassedMaxRange = false;

			// Grab our 'start position'.
			if (transform is RectTransform)
			{
				// Grab the position from the RectTransform...
				var rt = transform as RectTransform;
				// The start is in world space, while TestValidClick measures from screen-space
				// pointer positions.
				_DragBeganPosition = transform.TransformPoint(rt.rect.center);
			}

			if (CanDrag && TestValidClick(eventData))
			{
				Meta.WasDropped = false;
				Meta.SpawnedObject = CreateObject(eventData);
				SetDraggedPosition(eventData);

				// Do delegate if we have one.
				if (OnDragBegin != null) { OnDragBegin(Meta); }
            }
			else if (AllowScrollRect)
			{
				// The press was not accepted as a drag, so it is passed to the parent ScrollRect;
				// it is null if AllowScrollRect was off at Start.
				_CachedParentScrollRect.SendMessage("OnBeginDrag", eventData);

				// Add canvas group so our parent scroll rect works for this element too...
				_AddedCanvasGroup = gameObject.AddComponent<CanvasGroup>();
				// Turning off raycast blocking lets the scroll rect go on getting events while it
				// scrolls.
				_AddedCanvasGroup.blocksRaycasts = false;
			}
		}

		/// <summary>
		/// Called while we are dragging.
		/// </summary>
		/// <param name="eventData"></param>
		public void OnDrag(PointerEventData eventData)
		{
			if (CanDrag && TestValidClick(eventData))
			{
				// A drag that starts inside MinRange spawns nothing at first; the object spawns on
				// the first move that leaves that range, and OnDragBegin fires then instead.
				if (!IsObjectSpawned(eventData))
				{
					Meta.SpawnedObject = CreateObject(eventData);

					// Do delegate if we have one.
					if (OnDragBegin != null) { OnDragBegin(Meta); }
				}
				SetDraggedPosition(eventData);

				// Send out delegate.
				if (OnDragMove != null) { OnDragMove(Meta); }
			}
			else if (AllowScrollRect)
			{
				_CachedParentScrollRect.SendMessage("OnDrag", eventData);
			}
		}

		/// <summary>
		/// Unity's end drag message.
		/// </summary>
		/// <param name="eventData"></param>
		public void OnEndDrag(PointerEventData eventData)
		{
			// Destroy the dragged object, if we have one.
			if (_DraggingObjects.ContainsKey(eventData.pointerId))
			{
				Destroy(_DraggingObjects[eventData.pointerId].gameObject);
				_DraggingObjects.Remove(eventData.pointerId);

				// Send out delegate.
				if (OnDragEnd != null) { OnDragEnd(Meta); }
			}

			// This runs on every drag end when AllowScrollRect is set, even if the drag was
			// handled here and no canvas group was added.
			if (AllowScrollRect)
			{
				_CachedParentScrollRect.SendMessage("OnEndDrag", eventData);
				Destroy(_AddedCanvasGroup);
			}
		}

		/// <summary>
		/// Controls whether or not we contain a dragged object.
		/// </summary>
		/// <param name="eventData"></param>
		/// <returns></returns>
		public bool ContainsObject(PointerEventData eventData)
		{
			return _DraggingObjects.ContainsKey(eventData.pointerId);
		}

		/// <summary>
		/// Whether or not the game object is a valid object to click.
		/// </summary>
		/// <returns></returns>
		public bool TestValidClick(PointerEventData eventData)
		{
			bool objectCanBeClicked = true;

			// No range, then we're just always clickable.
			if (MinRange == Vector2.zero && MaxRange == Vector2.zero)
			{
				return true;
			}

			// If we already contain the object, then we want to make sure we always return true.
			if (ContainsObject(eventData))
			{
				// Once an object is spawned for this pointer, leaving the range later does not
				// cancel the drag.
				return true;
			}

			// If we've already gone over the max range, you can't click the item anymore.
			if (_PassedMaxRange)
			{
				// This latch is cleared only at the next OnBeginDrag, so a gesture that goes too
				// far never spawns an object.
				return false;
			}

			// Example: start (100,100), pointer (130,90), MinRange (20,0) gives distances 30 and
			// 10, and 30 is at least 20, so the press is valid.
			Vector3 mousePosition = eventData.position;
			Vector3 distanceBetween = mousePosition - _DragBeganPosition;
			float distanceBetweenX = Mathf.Abs(distanceBetween.x);
			float distanceBetweenY = Mathf.Abs(distanceBetween.y);

			// Check our max distance...
			if ((MaxRange.x > 0 && distanceBetweenX > MaxRange.x) ||
				(MaxRange.y > 0 && distanceBetweenY > MaxRange.y))
			{
				// If we surpass the maximum range, keep track of it.
				_PassedMaxRange = true;
				objectCanBeClicked = false;
			}
			else
			{
				// Check our minimum distance...
				if ((MinRange.x > 0 && distanceBetweenX < MinRange.x) ||
					(MinRange.y > 0 && distanceBetweenY < MinRange.y))
				{
					objectCanBeClicked = false;
				}
			}

			return objectCanBeClicked;
		}

		/// <summary>
		/// Sets the position of all the drag objects.
		/// </summary>
		/// <param name="newPosition"></param>
		public void SetDraggedPosition(Vector3 newPosition)
		{
			foreach (KeyValuePair<int, Transform> pair in _DraggingObjects)
			{
				pair.Value.position = newPosition;
			}
		}

		/// <summary>
		/// Sets the position of a single dragged object by its pointer ID.
		/// </summary>
		/// <param name="eventData"></param>
		void SetDraggedPosition(PointerEventData eventData)
		{
			if (_DraggingObjects.ContainsKey(eventData.pointerId))
			{
				Transform draggedObject = _DraggingObjects[eventData.pointerId];
				Transform draggedPlane = _DraggingPlanes[eventData.pointerId];
				Vector3 globalMousePos;
				// The press camera is null for a screen-space overlay canvas and the canvas's camera
				// otherwise; the fallback projects to a depth equal to minus the camera's z position.
				if (draggedPlane is RectTransform && RectTransformUtility.ScreenPointToWorldPointInRectangle(draggedPlane as RectTransform,
					eventData.position,
					eventData.pressEventCamera,
					out globalMousePos))
				{
					draggedObject.position = globalMousePos;
				}
				else
				{
					Camera cam = eventData.pressEventCamera == null ? Camera.main : eventData.pressEventCamera;
					globalMousePos = cam.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, -cam.transform.position.z));
					draggedObject.position = globalMousePos;
				}
			}
		}

		/// <summary>
		/// Creates the object for dragging.
		/// </summary>
		/// <param name="eventData"></param>
		/// <returns></returns>
		GameObject CreateObject(PointerEventData eventData)
		{
			// If we don't already contain an object...
			if (!IsObjectSpawned(eventData))
			{
				var createdObject = Instantiate(SpawnObject);
				createdObject.name = "Drag Object";
				createdObject.SetActive(true);
				// Parenting with worldPositionStays false and moving to the last sibling draws the
				// object above its siblings.
				createdObject.transform.SetParent(SpawnLocation, false);
				createdObject.transform.SetAsLastSibling();
				createdObject.transform.localScale = new Vector3(SpawnScale.x, SpawnScale.y, 1);

				CanvasGroup canvasGroup = createdObject.AddComponent<CanvasGroup>();
				// The spawned object must not block raycasts, or it would stop drop targets under
				// the pointer from getting enter and drop events.
				canvasGroup.blocksRaycasts = false;

				_DraggingObjects[eventData.pointerId] = createdObject.GetComponent<Transform>();
				_DraggingPlanes[eventData.pointerId] = SpawnLocation;
			}
			return _DraggingObjects[eventData.pointerId].gameObject;
		}

		/// <summary>
		/// Whether or not we have an object spawned already with our touch event.
		/// </summary>
		/// <param name="eventData"></param>
		/// <returns></returns>
		bool IsObjectSpawned(PointerEventData eventData)
		{
			return _DraggingObjects.ContainsKey(eventData.pointerId);
		}
	}
}
