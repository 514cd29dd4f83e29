/*
 * Runs a dial minigame. The current difficulty picks how many Bungle2Knob dials are active
 * (KnobCount) and whether neighbouring dials are linked (Linked), and each active dial starts at a
 * random angle. Start waits until the score, speed-up and pause screens are gone, then plays the
 * intro, switches to the game view and starts the timer bar. Update spins the dryer with
 * accelerating speed and wins once every active knob has identity rotation, which Bungle2Knob sets
 * when it locks a dial.
 */
using System;
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Bungle2Controller : MiniGame
{
	/// <summary>
	/// Indexed by difficulty 0 to 5, for example difficulty 4 keeps knobs 0 to 2 active.
	/// </summary>
	public static int[] KnobCount = new int[6] { 1, 2, 3, 2, 3, 3 };

	/// <summary>
	/// Only difficulties 3 to 5 link an active knob to a neighbour.
	/// </summary>
	public static bool[] Linked = new bool[6] { false, false, false, true, true, true };

	public GameObject IntroGroup;

	public GameObject GameGroup;

	public GameObject IntroBG;

	public GameObject GameBG;

	public Bungle2Knob[] Knobs;

	public GameObject[] KnobShadows;

	public SkeletonAnimation DryerAnim;

	public Camera WorldCamera;

	[Header("Audio")]
	public AudioSource Audio;

	public AudioClip DialCorrect;

	public AudioClip DialTurn1;

	public AudioClip DialTurn2;

	public AudioClip TShirt;

	public AudioClip Ding;

	public AudioClip Wink;

	public AudioClip Splat;

	private bool _Spinning;

	private float _CurSpeed;

	public float SpinStartSpeed = 1f;

	public float SpinMaxSpeed = 3f;

	public float SpinAccel = 0.5f;

	public override float TimeLimit => 6f;

	protected override IEnumerator Start()
	{
		_Paused = true;
		Input.multiTouchEnabled = true;
		Singleton<GameSequenceController>.Instance.SetActiveGame(this);
		// Index of the highest active knob; knobs past it and their shadows are hidden.
		int lastKnob = KnobCount[Singleton<GameSequenceController>.Instance.Difficulty] - 1;
		for (int i = 0; i < Knobs.Length; i++)
		{
			if (i > lastKnob)
			{
				Knobs[i].gameObject.SetActive(value: false);
				KnobShadows[i].SetActive(value: false);
				continue;
			}
			if (Linked[Singleton<GameSequenceController>.Instance.Difficulty])
			{
				// Even difficulties link a knob to the next one and odd difficulties to the
				// previous one. At difficulty 3, with two knobs, knob 1 drives knob 0 and knob 0
				// drives none; at difficulty 4, knob 0 drives 1 and knob 1 drives 2.
				if (Singleton<GameSequenceController>.Instance.Difficulty % 2 == 0 && i + 1 < Knobs.Length)
				{
					Knobs[i].LinkedKnob = Knobs[i + 1];
				}
				else if (Singleton<GameSequenceController>.Instance.Difficulty % 2 == 1 && i - 1 >= 0)
				{
					Knobs[i].LinkedKnob = Knobs[i - 1];
				}
			}
			// The integer Range excludes its maximum, so starts fall from 30 to 329 degrees,
			// outside the 10-degree snap window in Bungle2Knob.
			Knobs[i].transform.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(30, 330));
		}
		while (Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing || Singleton<PauseController>.Instance.Visible)
		{
			yield return null;
		}
		Singleton<PauseController>.Instance.ShowPauseButton();
		DryerAnim.timeScale = 1f;
		_CurSpeed = SpinStartSpeed;
		// When the current dryer animation completes, the loop switches to "spin" and Update
		// begins rotating.
		DryerAnim.state.Complete += delegate
		{
			DryerAnim.AnimationName = "spin";
			_Spinning = true;
		};
		_Paused = false;
		Audio.PlayOneShot(Wink);
		yield return new WaitForSeconds(2.5f);
		IntroGroup.SetActive(value: false);
		IntroBG.SetActive(value: false);
		GameGroup.SetActive(value: true);
		GameBG.SetActive(value: true);
		Singleton<TimerBarController>.Instance.Show();
		Singleton<TimerBarController>.Instance.Begin(TimeLimit);
		Singleton<TimerBarController>.Instance.OnTimeOut += HandleTimeOut;
		if (TitleAnim != null)
		{
			TitleAnim[TitleAnim.clip.name].speed = 0.5f;
			TitleAnim.Play();
		}
	}

	private void Update()
	{
		if (GameOver || Paused || Singleton<ScoreScreenController>.Instance.IsVisible || !_Spinning)
		{
			return;
		}
		float acceleration = SpinAccel;
		// Once speed passes the cap, it is pinned to SpinMaxSpeed and acceleration stops. With the
		// defaults, speed climbs from 1 at 0.5 per second and reaches 3 after about 4 seconds.
		if (Mathf.Abs(_CurSpeed) > Mathf.Abs(SpinMaxSpeed))
		{
			_CurSpeed = SpinMaxSpeed;
			acceleration = 0f;
		}
		int solvedKnobs = 0;
		for (int i = 0; i < Knobs.Length; i++)
		{
			// Only an exact identity rotation counts, which a knob reaches only when Bungle2Knob
			// snaps and locks it.
			if (Knobs[i].gameObject.activeInHierarchy && Knobs[i].transform.rotation == Quaternion.identity)
			{
				solvedKnobs++;
			}
		}
		if (solvedKnobs == KnobCount[Singleton<GameSequenceController>.Instance.Difficulty])
		{
			// Setting _GameOver at once makes the guard at the top skip later frames, so the win
			// is not triggered again during the delay.
			_GameOver = true;
			Audio.PlayOneShot(Ding);
			0.5f.Wait(delegate
			{
				Win();
			});
		}
		DryerAnim.transform.Rotate(0f, 0f, _CurSpeed * Time.deltaTime);
		_CurSpeed += acceleration * Time.deltaTime;
	}

	protected override void HandleFailure()
	{
		GameBG.SetActive(value: false);
		IntroBG.SetActive(value: true);
		Audio.PlayOneShot(Splat);
		base.HandleFailure();
	}

	protected override void HandleVictory()
	{
		GameBG.SetActive(value: false);
		IntroBG.SetActive(value: true);
		0.95f.Wait(delegate
		{
			Audio.PlayOneShot(TShirt);
		});
		base.HandleVictory();
	}
}
