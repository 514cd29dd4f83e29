/*
 * Runs an unscrew-the-cap minigame. A press sets the "Rotation" animation on the glue cap with
 * time scale zero, so horizontal drags scrub it by hand, and each drag sets a descent velocity.
 * FixedUpdate moves the cap by that velocity, clamps it between LowerBound and UpperBound and wins
 * when it reaches LowerBound. The velocity is then zeroed, so the cap only moves after a drag.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class Calamity2SceneController : MiniGame, IPointerDownHandler, IDragHandler, IPointerUpHandler, IEventSystemHandler
{
	private const float MAX_DESCEND_SPEED = 240f;

	private const float UpperBound = 7.31f;

	private const float LowerBound = 6f;

	private static float[] SpeedMap = new float[6] { 0.85f, 1.2f, 1.5f, 2f, 2f, 2f };

	private static float[] TimeMap = new float[6] { 5f, 5f, 5f, 4f, 4f, 4f };

	public SkeletonAnimation GlueCap;

	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip ScrewSFX;

	public AudioClip BottleSFX;

	public AudioClip SquirtSFX;

	public AudioClip FlowersSFX;

	private bool _PointerDown;

	private float _StrokeCompletion;

	private float _Velocity;

	private bool _DidDrag;

	public override float TimeLimit => TimeMap[Singleton<GameSequenceController>.Instance.Difficulty];

	public void OnDrag(PointerEventData eventData)
	{
		if (_Paused || _GameOver)
		{
			return;
		}
		TrackEntry trackEntry = GlueCap.state.Tracks.Items[0];
		if (trackEntry != null)
		{
			trackEntry.TimeScale = 0f;
			// A rightward drag from time zero wraps the scrub position to the end, so the
			// animation can keep running backwards as the drag continues.
			if (trackEntry.Time == 0f && eventData.delta.x > 0f)
			{
				trackEntry.Time = trackEntry.EndTime;
			}
			// A drag across 60% of the screen width moves the animation by one second. For
			// example, on a 1000-pixel-wide screen a 6-pixel drag gives 6 / 600 = 0.01.
			float dragStep = eventData.delta.x / (Screen.width * 0.6f);
			trackEntry.Time -= dragStep;
			// Refreshes the skeleton so the scrubbed pose shows right away.
			GlueCap.Update();
			GlueCap.state.Update(Time.deltaTime);
			_StrokeCompletion = trackEntry.Time / trackEntry.EndTime;
			// For example, dragStep 0.01 at difficulty 0 gives 0.01*240/0.85, about 2.82.
			_Velocity = dragStep * MAX_DESCEND_SPEED / SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty];
		}
		if (!_DidDrag)
		{
			Audio.PlayOneShot(ScrewSFX);
		}
		_DidDrag = true;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!_PointerDown && !_GameOver && !_Paused)
		{
			_PointerDown = true;
			TrackEntry trackEntry = GlueCap.state.SetAnimation(0, "Rotation", loop: false);
			trackEntry.TimeScale = 0f;
			_StrokeCompletion = 0f;
			_DidDrag = false;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (_PointerDown && !_GameOver && !_Paused)
		{
			_PointerDown = false;
			_StrokeCompletion = 0f;
			_DidDrag = false;
		}
	}

	private void FixedUpdate()
	{
		if (!_GameOver && !_Paused && !Singleton<ScoreScreenController>.Instance.IsVisible)
		{
			Vector3 localPosition = GlueCap.transform.localPosition;
			// Each step moves by velocity × fixedDeltaTime × 0.05. Leftward drags give negative
			// velocity and raise the cap, up to UpperBound.
			localPosition -= new Vector3(0f, _Velocity, 0f) * Time.fixedDeltaTime * 0.05f;
			localPosition.y = Mathf.Clamp(localPosition.y, LowerBound, UpperBound);
			GlueCap.transform.localPosition = localPosition;
			if (localPosition.y <= LowerBound)
			{
				Win();
			}
			// Zeroing means one drag event moves the cap for a single physics step only.
			_Velocity = 0f;
		}
	}

	protected override void HandleVictory()
	{
		0.1f.Wait(delegate
		{
			Audio.PlayOneShot(SquirtSFX);
		});
		0.35f.Wait(delegate
		{
			Audio.PlayOneShot(FlowersSFX);
		});
		base.HandleVictory();
	}

	protected override void HandleFailure()
	{
		0.1f.Wait(delegate
		{
			Audio.PlayOneShot(SquirtSFX);
		});
		0.55f.Wait(delegate
		{
			Audio.PlayOneShot(BottleSFX);
		});
		base.HandleFailure();
	}
}
