/*
 * Runs a tap-to-run minigame. Each pointer press plays an alternating footstep and sets an
 * acceleration. Every frame, Update blends speed toward that acceleration, decays the acceleration
 * and integrates position. Position is mapped to a character scale and downward offset, and the
 * hair flames shrink as the character grows. Reaching scale 1.5 wins. Victory advances once the
 * Spine animation completes, and failure advances after a cutscene tween.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JalraTra.Core.Common;

public class FireSceneController : MiniGame, IPointerDownHandler
{
	public SkeletonAnimation Animation;
	public Transform HairFlames;
	public Camera MainCamera;
	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip Footstep1SFX;
	public AudioClip Footstep2SFX;
	public AudioClip FallOverSFX;
	public AudioClip FireSweepSFX;

	private float _Speed;
	private float _Position;
	private float _Acc;

	private bool _HasWon;
	private bool _HasLost;

	private float _TapTimeScale;
	private float _TapCount;
	private int _TapFrameCount;

	private static float[] TimeMap = new float[]
	{
		6,
		4.5f,
		3.5f,
		3,
		2.5f,
		2.25f
	};

	/// <summary>
	/// Difficulty must index 0 to 5, and higher difficulty gives less time; for example, difficulty
	/// 2 gives 3.5 seconds.
	/// </summary>
	public override float TimeLimit { get { return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty]; } }

	protected override IEnumerator Start()
	{
		_TapTimeScale = 50f;

		yield return base.Start();

		Audio.Play();
	}

	private void Update()
	{
		if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible || _HasWon || _HasLost)
		{
			return;
		}

		// Update speed.
		_Speed = _Speed * 0.5f + _Acc * 0.5f;
		// With no taps, acceleration loses 20% per frame and speed halves toward it, so the run
		// slows to a stop.
		_Acc *= 0.8f;

		// Update our position.
		_Position += _Speed * 0.5f;

		// We do not want to slide backwards
		if (_Position < 0)
		{
			_Position = 0;
			if (_Speed < 0)
			{
				_Speed = 0;
			}
		}

		// Map position to scale.
		float targetScale = _Position * 0.005f + 0.5f;
		// Multiplying by its own absolute value squares the scale but keeps its sign. Position 0
		// gives 0.5, squared to 0.25. The win scale of 1.5 needs a base of about 1.225, which is a
		// position of about 145.
		targetScale *= Mathf.Abs(targetScale);

		// Map scale to y offset.
		float targetYOffset = Mathf.Clamp(targetScale - 0.25f, 0, 1);

		// Apply transformations.

		Animation.transform.localScale = new Vector3(targetScale, targetScale, 1);
		Animation.transform.localPosition = new Vector3(0, -targetYOffset, 0);

		// Hair flames.
		float hairScale = Mathf.Clamp(1.75f - targetScale, 0, 1);
		// Flames are at full size up to scale 0.75 and would vanish at 1.75, so they are still at
		// 0.25 when the win triggers at 1.5.
		HairFlames.transform.localScale = new Vector3(hairScale, hairScale, 1);

		// Evaluate winning state.
		if (targetScale >= 1.5f)
		{
			_HasWon = true;
			Win();
		}

		_TapFrameCount++;
	}

	protected override void HandleVictory()
	{
		Singleton<TimerBarController>.Instance.Stop();
		Singleton<TimerBarController>.Instance.Hide();
		GetComponent<AudioSource>().Stop();
		_GameOver = true;

		Animation.state.SetAnimation(0, "positive", false);

		// The game advances only when the positive animation finishes, not immediately.
		Animation.state.Complete += (state, index, loop) =>
		{
			Audio.Stop();
			Singleton<GameSequenceController>.Instance.NextGame(true);
		};
	}

	protected override void HandleFailure()
	{
		if (_GameOver)
			return;

		Singleton<TimerBarController>.Instance.Stop();
		Singleton<TimerBarController>.Instance.Hide();
		_GameOver = true;

		HairFlames.gameObject.SetActive(false);
		Animation.AnimationName = "negative";
		Animation.loop = false;

		CutsceneAnimation.gameObject.SetActive(true);
		CutsceneAnimation.AnimationName = "cut_scene";
		Audio.PlayOneShot(FallOverSFX);

		0.25f.Wait(() =>
		{
			GetComponent<AudioSource>().volume = 1f;
			Audio.PlayOneShot(FireSweepSFX);
		});

		CutsceneAnimation.transform.DOMoveY(9.5f, 0.75f).SetDelay(0.25f).OnComplete(() =>
		{
			Audio.Stop();
			JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.NextGame(false);
		});
	}

	private void HandleTouch(int sign)
	{
		if (_HasWon || _HasWon || Paused || GameOver || Singleton<ScoreScreenController>.Instance.IsVisible)
			return;

		_TapFrameCount = 0;

		// Animate boot footstep.
		float vol = 0.5f + Animation.transform.localScale.x / 1.5f * 0.5f;
		// Louder steps as the character grows: scale 0.25 gives about 0.58, and scale 1.5 gives 1.
		vol = Mathf.Clamp(vol, 0.35f, 1f);
		Singleton<SFXController>.Instance.PlayOneShot(_TapCount % 2 == 0 ? Footstep1SFX : Footstep2SFX, vol);

		++_TapCount;

		// Apply some opposite tweening pull.
		if (_Speed < 50)
		{
			_Acc = 5;
		}
		else
		{
			// Above speed 50, each tap's push falls as speed rises; for example, speed 100 gives
			// 0.5.
			_Acc = _TapTimeScale / _Speed;
			if (_Acc < 0)
			{
				_Acc = 0;
			}
			else if (_Acc > 1)
			{
				_Acc = 5;
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Vector3 worldPos = MainCamera.ScreenToWorldPoint(eventData.position);
		int sign = (int)Mathf.Sign(worldPos.x);

		HandleTouch(sign);
	}
}
