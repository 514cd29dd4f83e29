/*
 * Forwards each begin, drag and end event on this dot to the assigned KidneySceneController, which
 * holds all of the stitching logic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;

public class KidneyDot : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public KidneySceneController Controller;
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		Controller.OnBeginDrag(eventData);
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		Controller.OnDrag(eventData);
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		Controller.OnEndDrag(eventData);
	}
}
