/*
 * Moves a cup horizontally with the pointer. Drag events set a target at the pointer's world x,
 * with y and z at zero. Each frame while dragging, the cup moves halfway toward that target, so it
 * eases in rather than snapping. Releasing the mouse button also ends dragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;
using DG.Tweening;

public class Pillock2Cup : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public Camera GameCamera;

    private bool _IsDragging;
    private Vector3 _Target = Vector3.zero;

    public void OnBeginDrag(PointerEventData eventData)
    {
        _IsDragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _IsDragging = false;
    }

    void Update()
    {
        if (_IsDragging)
        {
            transform.position = Vector3.Lerp(transform.position, _Target, 0.5f);
            if (Input.GetMouseButtonUp(0)) {
                _IsDragging = false;
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_IsDragging) {
            _Target = new Vector3(GameCamera.ScreenToWorldPoint(eventData.position).x, 0, 0);
        }
    }
}
