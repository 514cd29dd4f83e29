/*
 * Makes an organ piece draggable and rotatable. A drag moves it under the pointer in world space,
 * and a click turns its sprite and shadow 90 degrees. SnapToSolution locks it, tweens it to a
 * given position and asks the controller for the next organ. Three flags gate input: _Rotating
 * blocks drags and clicks during a turn, _Grabbed blocks clicks during a drag, and _Locked blocks
 * everything after snapping. Controller must be set before any input, because drag and click read
 * its camera and audio.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class Dunce2Organ : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
{
	public enum OrganType
	{
		Heart,
		Lungs,
		KidneyL,
		KidneyR
	}

	public Dunce2Controller Controller;

	public GameObject Sprite;
	public GameObject Shadow;

	public OrganType Type;

	public bool IsDragging { get { return _Grabbed; } }

	private bool _Rotating;
	private bool _Grabbed;
	private bool _Locked;

	private void Start()
	{
		Sprite.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).From().OnComplete(() => { });
		transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.0f), 0.35f, 0, 1f);
		Shadow.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).From();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		_Grabbed = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (_Rotating || _Locked)
			return;
		
		if (_Grabbed)
		{
			Vector3 newPos = Controller.MainCamera.ScreenToWorldPoint(eventData.position);
			// The pointer position is converted with zero z, which would give the camera's depth,
			// so the organ's own z is kept.
			newPos.z = transform.position.z;
			transform.position = newPos;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		_Grabbed = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (_Rotating || _Grabbed || _Locked)
			return;
		
		_Rotating = true;

		Vector3 spriteRot = Sprite.transform.rotation.eulerAngles;
		Vector3 shadowRot = Shadow.transform.localRotation.eulerAngles;

		// Rotate the sprite and shadow.
		Sprite.transform.DORotate(spriteRot + new Vector3(0, 0, 90), 0.15f, RotateMode.Fast).OnComplete(() =>
		{
			_Rotating = false;
		});
		Shadow.transform.DORotate(shadowRot + new Vector3(0, 0, 90), 0.15f, RotateMode.Fast);

		// Make the object popup slightly whilst rotating.
		transform.position += Vector3.up * 0.01f;

		// Play rotate sound effect.
		Controller.Audio.PlayOneShot(Controller.RotateSFX);
	}

	public void SnapToSolution(Vector3 pos)
	{
		// A goal calls this on every physics step while the organ stays in its trigger; without
		// the guard, each step would spawn another organ.
		if (_Locked)
			return;

		Shadow.SetActive(false);
		transform.DOMove(pos, 0.25f);
		_Locked = true;

		// Tell the controller to generate the next object if available.
		Controller.GenerateOrgan();

		// Play a correct sfx.
		Controller.Audio.PlayOneShot(Controller.SplatOrganSFX);
	}

	public void SetRotation(Quaternion rot)
	{
		Sprite.transform.rotation = rot;
		Shadow.transform.rotation = rot;
	}
}
