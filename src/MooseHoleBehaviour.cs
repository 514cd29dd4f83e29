/*
 * A hole the player covers by pressing on it, or by sliding onto it with the mouse button held;
 * releasing or leaving uncovers it. Each frame it aims its blood spawner by its horizontal
 * position and shows the covered state through the checkmark, the spawner and the sprite scale.
 * The scene controller counts Covered holes to decide the win.
 */
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.EventSystems;

public class MooseHoleBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public MooseBloodSpawner Spawner;
	public GameObject Checkmark;
	public Transform Sprite;

	private bool _Covered;

	public bool Covered
	{
		get { return _Covered; }
	}

	private void Start()
	{
		_Covered = false;
	}

	private void Update()
	{
		if (MooseSceneController.Instance.GameOver || MooseSceneController.Instance.Paused ||
            Singleton<ScoreScreenController>.Instance.IsVisible)
		{
			return;
		}
		// Tilts the blood by horizontal position: x 3.5 against a bound of 7 gives alpha 0.5 and a
		// 16 degree rotation; holes left of zero tilt the other way.
		float alpha = (transform.position.x / MooseSceneController.Bounds.x);
		Spawner.transform.rotation = Quaternion.Euler(0f, 0f, 32f * alpha);
		if (Covered)
		{
			Checkmark.SetActive(true);
			// Turning the spawner off stops new drops; drops already spawned keep falling.
			Spawner.enabled = false;
			Sprite.localScale = new Vector3(0.85f, 0.85f, 0.85f);
		}
		else
		{
			Checkmark.SetActive(false);
			Spawner.enabled = true;
			Sprite.localScale = Vector3.one;
		}
	}

	public void OnCovered()
	{
		// The sound plays only on the change from uncovered to covered.
		if (!_Covered)
		{
			_Covered = true;
			MooseSceneController.Instance.Audio.PlayOneShot(MooseSceneController.Instance.HoleCoverSFX);
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		OnCovered();
	}

	public void OnPointerUp(PointerEventData data)
	{
		_Covered = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		bool mouseHeld = Input.GetMouseButton(0);
		if (mouseHeld)
		{
			OnCovered();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_Covered = false;
	}
}
