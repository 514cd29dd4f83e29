/*
 * Makes one rotatable dial for Bungle2Controller. A drag turns the knob to follow the pointer's
 * angle around its centre, keeping the angle difference taken at drag start, and a linked knob is
 * turned by the same pointer. When the directly dragged knob comes within 10 degrees of zero, it
 * snaps to identity and locks, and further drags are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Bungle2Knob : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IEventSystemHandler
{
	public Camera WorldCam;

	public Bungle2Knob LinkedKnob;

	public Bungle2Controller Controller;

	private float _StartAngle;

	private bool _Locked;

	private Vector3 _StartDragPos = Vector2.zero;

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!_Locked && !Controller.GameOver)
		{
			_StartDragPos = WorldCam.ScreenToWorldPoint(eventData.position) - transform.position;
			_StartAngle = Mathf.Atan2(_StartDragPos.y, _StartDragPos.x) * Mathf.Rad2Deg;
			// _StartAngle is the pointer's angle minus the knob's current angle, so the first
			// OnSubDrag keeps the current rotation rather than jumping. For example, a pointer at
			// 90 degrees over a knob at 30 degrees stores 60.
			_StartAngle -= Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
			if (LinkedKnob != null)
			{
				// The linked knob measures its own offset from the same pointer position, relative
				// to its own centre.
				LinkedKnob.OnBeginDrag(eventData);
			}
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!_Locked && !Controller.GameOver)
		{
			OnSubDrag(eventData, isDrivenByParent: false);
			if (LinkedKnob != null && !LinkedKnob._Locked)
			{
				LinkedKnob.OnSubDrag(eventData, isDrivenByParent: true);
			}
		}
	}

	public void OnSubDrag(PointerEventData eventData, bool isDrivenByParent)
	{
		Vector3 pointerOffset = WorldCam.ScreenToWorldPoint(eventData.position) - transform.position;
		transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(pointerOffset.y, pointerOffset.x) * Mathf.Rad2Deg - _StartAngle, Vector3.forward);
		// A dial sound starts only when the shared source is idle. A pointer movement of more than
		// 10 pixels this event picks DialTurn2, otherwise DialTurn1.
		if (!Controller.Audio.isPlaying)
		{
			if (eventData.delta.magnitude > 10f)
			{
				Controller.Audio.loop = false;
				Controller.Audio.clip = Controller.DialTurn2;
				Controller.Audio.Play();
			}
			else
			{
				Controller.Audio.loop = false;
				Controller.Audio.clip = Controller.DialTurn1;
				Controller.Audio.Play();
			}
		}
		// Only the knob being dragged snaps into place, within 10 degrees of zero, and is locked
		// there. A linked knob that is being driven never snaps by itself.
		if (!isDrivenByParent)
		{
			if (transform.rotation.eulerAngles.z >= 350f || transform.rotation.eulerAngles.z <= 10f)
			{
				transform.rotation = Quaternion.identity;
				_Locked = true;
				Controller.Audio.PlayOneShot(Controller.DialCorrect);
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
	}
}
