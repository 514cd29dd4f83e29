/*
 * Moves the pumpkin sideways while it is dragged. OnDrag aims at the pointer's world x and keeps
 * the pumpkin's own y and z. Update moves it halfway to that target each frame until the drag ends
 * or the mouse button is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HaplessHalloweenPumpkin : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
	public Camera GameCamera;
	bool _IsDragging;

	Vector3 _Target = Vector3.zero;

	public void OnBeginDrag(PointerEventData eventData) {
		_IsDragging = true;
	}

	public void OnEndDrag(PointerEventData eventData) {
		_IsDragging = false;
	}

	private void Update() {
		if(_IsDragging) {
			transform.position = Vector3.Lerp(transform.position, _Target, 0.5f);
			if(Input.GetMouseButtonUp(0)) _IsDragging = false;
		}
	}

	public void OnDrag(PointerEventData eventData) {
		if(_IsDragging) {
			_Target = new Vector3(GameCamera.ScreenToWorldPoint(eventData.position).x, transform.position.y, transform.position.z);
		}
	}

}
