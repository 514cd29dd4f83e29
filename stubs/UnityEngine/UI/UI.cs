// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and its event system
// (UnityEngine.EventSystems): state holders for graphics, buttons, toggles and scroll views, and a
// horizontal layout group that lays its children out in a row. The engine's raycast is not rebuilt:
// Engine.Click, PointerDown, Drag and the like deliver a pointer event to the object a test names,
// through its handlers, as the EventSystem would.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _Listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction a in _Listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public struct RaycastResult
    {
        public Vector3 worldPosition;
    }

    public class PointerEventData
    {
        internal PointerEventData() { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public int pointerId { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera pressEventCamera { get; internal set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class StandaloneInputModule : UIBehaviour
    {
        public bool forceModuleActive { get; set; }
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Material _Material;

        protected Graphic()
        {
            color = Color.white;
            raycastTarget = true;
        }

        public Color color { get; set; }
        public bool raycastTarget { get; set; }

        public Material material
        {
            // Each graphic with no material gets its own new material here, whereas Unity hands
            // every such graphic one shared default UI material.
            get { return _Material ?? (_Material = new Material { name = "Default UI Material" }); }
            set { _Material = value; }
        }

        /// <summary>
        /// This does nothing, so an Image never resizes to its sprite here. Unity's Image sets its
        /// size from the sprite.
        /// </summary>
        public void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Image() { fillAmount = 1f; }

        public Sprite sprite { get; set; }
        public float fillAmount { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public Text() { text = string.Empty; }

        public string text { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        Image _Image;

        public Selectable() { interactable = true; }

        public bool interactable { get; set; }

        /// <summary>The graphic the selectable tints: its object's Image.</summary>
        public Image image
        {
            // Adds an Image when the object has none. Unity's Selectable.image only returns its
            // target graphic as an Image, or null.
            get { return _Image ?? (_Image = gameObject.GetComponent<Image>() ?? gameObject.AddComponent<Image>()); }
            set { _Image = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        readonly Events.UnityEvent _OnClick = new Events.UnityEvent();

        public Events.UnityEvent onClick { get { return _OnClick; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && enabled && gameObject.activeInHierarchy) _OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public bool isOn { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the value flips, since this stub has no onValueChanged event or toggle group.
            // Unity's Toggle notifies both on a click.
            if (interactable && enabled && gameObject.activeInHierarchy) isOn = !isOn;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        RectTransform _Content;

        /// <summary>The scrolled content: a child object made on first use.</summary>
        public RectTransform content
        {
            get
            {
                // Made on first read, whereas Unity's ScrollRect.content stays null until it is
                // set.
                if (_Content == null)
                {
                    GameObject go = new GameObject("Content");
                    go.transform.SetParent(transform, false);
                    _Content = go.AddComponent<RectTransform>() as RectTransform;
                }
                return _Content;
            }
            set { _Content = value; }
        }

        public void StopMovement() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup { }

    /// <summary>While enabled, lays its active children out side by side by their widths, centred on the row.</summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
        void LateUpdate()
        {
            List<RectTransform> row = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                if (child is RectTransform && child.gameObject.activeSelf) row.Add((RectTransform)child);
            }
            float x = 0f;
            foreach (RectTransform child in row) x -= child.rect.width / 2f;
            foreach (RectTransform child in row)
            {
                child.anchoredPosition = new Vector2(x + child.rect.width / 2f, 0f);
                x += child.rect.width;
            }
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(screenPoint);
            if (cam != null) worldPoint.z = rect.position.z;
            // Always reports a hit, whereas Unity returns false when the screen ray misses the
            // rectangle's plane.
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}
