/*
 * Runs a pick-one-bottle round in which only one bottle shows a year later than the calendar year.
 * Start draws the calendar year, gives every slot an earlier year from GenerateDate, shows as many
 * slots as the difficulty allows, and then turns one shown slot into the safe bottle with a later
 * year. A bottle tap reaches PillSelected, which stops the timer, removes the matching cutscene
 * pill and lets the Spine animation run. When that animation next reports completion, the chosen
 * bottle's IsSafe decides between Win and Fail.
 */
using System.Collections;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;

public class PillSceneController : MiniGame {

	private int _Year;

	private bool _PillSelected;

	public bool IsPillSelected {
		get {
			return _PillSelected;
		}
	}

	public PillBottle[] PillSlots;

	public GameObject[] CustcenePills;

	public TextMeshPro CalendarText;

	public SkeletonAnimation Animation;

	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip SelectSFX;

	public AudioClip SuccessSFX;

	public AudioClip FailSFX;

	/// <summary>
	/// Seconds allowed per difficulty; both maps have six entries, so Difficulty must lie in 0–5.
	/// </summary>
	private float[] TimeMap = new float[]{ 6f, 5f, 4f, 3.5f, 3.5f, 3.5f };

	/// <summary>
	/// Bottles shown per difficulty; each value must not exceed PillSlots.Length, and CustcenePills
	/// must be at least as long as PillSlots because the two share indices.
	/// </summary>
	private int[] BottleMap = new int[]{ 3, 4, 4, 5, 5, 6 };

	public override float TimeLimit {
		get {
			return TimeMap [Singleton<GameSequenceController>.Instance.Difficulty];
		}
	}

	public void PillSelected(PillBottle bottle) {
		_PillSelected = true;
		Audio.PlayOneShot (SelectSFX);
		Singleton<TimerBarController>.Instance.Stop ();
		for (int i = 0; i < PillSlots.Length; i++) {
			// Slots and cutscene pills are matched by index, so the pill at the tapped bottle's
			// index is the one removed.
			if (bottle == PillSlots [i]) {
				Destroy (CustcenePills [i]);
				break;
			}
		}

		Animation.timeScale = 1f;
		// The outcome waits for the animation to finish; bottle is captured, so the handler judges
		// the bottle actually tapped.
		Animation.state.Complete += delegate( Spine.AnimationState state, int index, int loop ) {
			if( bottle.IsSafe ) {
				Win();
			}
			else {
				Fail();
			}
			
		};

	}

	protected override void HandleFailure () {
		Audio.PlayOneShot (FailSFX);
		base.HandleFailure ();
	}

	protected override void HandleVictory () {
		Audio.PlayOneShot (SuccessSFX);
		base.HandleVictory ();
	}

	protected override IEnumerator Start () {
		// Integer Random.Range excludes its upper bound, so the year is 1950–2050.
		_Year = Random.Range (1950, 2051);
		int bottleCount = BottleMap [Singleton<GameSequenceController>.Instance.Difficulty];
		CalendarText.text = _Year.ToString ();
		// The safe year is 1–10 years after the calendar year, while GenerateDate is always at
		// least 2 years before it, so the two can never collide.
		int safeDate = _Year + Random.Range (1, 11);
		for (int i = 0; i < PillSlots.Length; i++) {
			// Slots past the bottle count are hidden but still get a date and the controller
			// reference.
			PillSlots [i].gameObject.SetActive (i < BottleMap [Singleton<GameSequenceController>.Instance.Difficulty]);
			CustcenePills [i].SetActive (i < BottleMap [Singleton<GameSequenceController>.Instance.Difficulty]);
			PillSlots [i].Text.text = GenerateDate ().ToString();
			PillSlots [i].IsSafe = false;
			PillSlots [i].Controller = this;
		}
		// The range 0..bottleCount-1 keeps the safe bottle among the shown slots.
		int safeBottle = Random.Range (0, bottleCount);
		PillSlots [safeBottle].Text.text = safeDate.ToString ();
		PillSlots [safeBottle].IsSafe = true;
		yield return base.Start ();
	}

	private int GenerateDate() {
		// One roll picks a band: under 0.05 gives 51–200 years earlier, under 0.15 gives 16–50,
		// under 0.30 gives 6–15, and the remaining 70% give 2–5.
		float rn = Random.value;

		if (rn < 5/100f ) {
			return _Year - Random.Range( 51, 201 );
		}
		else if (rn < 15/100f ) {
			return _Year - Random.Range( 16, 51 );
		}
		else if (rn < 30/100f ) {
			return _Year - Random.Range( 6, 16 );
		}
		else {
			return _Year - Random.Range( 2, 6 );		
		}
	}
}
