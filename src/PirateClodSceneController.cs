/*
 * Runs the chest shuffle. After the base start, Start picks a random safe chest, snaps each chest
 * to its anchor and lets the reveal animations play with open and close sounds. After BeforeTime
 * it performs SwapCount random pair swaps spread across WaitTime, then sets Choosing so a chest
 * tap is accepted. The chest sets Tapped to stop later taps, and a timeout counts as failure.
 */
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;

public class PirateClodSceneController : MiniGame {

	public PirateClodChest[] Chests = new PirateClodChest[3];
	public GameObject[] Anchors = new GameObject[3];
	public GameObject CutsceneBG;

	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip OneChestOpenSFX;
	public AudioClip SlashSFX;
	public AudioClip SwishSFX;
	public AudioClip ThreeChestsOpenSFX;
	public AudioClip ThreeChestsCloseSFX;

	private int _SafeChest = -1;

	/// <summary>
	/// Swaps per difficulty; with WaitTime 4 each swap lasts 1 s at difficulty 0 and about 0.29 s
	/// at difficulty 5.
	/// </summary>
	private static int[] SwapCountMap = new int[]{ 4, 6, 8, 10, 12, 14 };

	public bool Tapped {
		get;
		set;
	}

	public bool Choosing {
		get;
		set;
	}

	public override float TimeLimit {
		get {
			return 10f;
		}
	}

	public float WaitTime {
		get {
			return 4.0f;		
		}
	}

	public float BeforeTime {
		get {
			return 2.5f;		
		}
	}

	public int SwapCount {
		get {
			return SwapCountMap [Singleton<GameSequenceController>.Instance.Difficulty];
		}
	}

	protected override IEnumerator Start () {
		yield return base.Start ();
		_SafeChest = Random.Range (0, Chests.Length);
		Choosing = false;
		for (int j = 0; j < Chests.Length; j++) {
			Chests [j].IsSafe = j == _SafeChest;
			Chests [j].MoveToAnchor (Anchors [j], false, 0f);
		}
		for (int k = 0; k < Chests.Length; k++) {
			Chests [k].StartTween ();
		}

		Audio.PlayOneShot (ThreeChestsOpenSFX);
		1.7f.Wait (delegate() {
			Audio.PlayOneShot(ThreeChestsCloseSFX);
		});

		yield return new WaitForSeconds (BeforeTime);
		float swapTime = WaitTime / SwapCount;
		for (int i = 0; i < SwapCount; i++) {
			for (int j = 0; j < Chests.Length; j++) {
				Chests [j].ResetOrder ();
			}
			// This draws two distinct indices out of three: the second is drawn from 0–1 and
			// bumped by one on a clash, so first 1 and second 1 become 1 and 2. The hard-coded 3
			// assumes exactly three chests.
			int firstChestIndex = Random.Range (0, 3);
			int secondChestIndex = Random.Range (0, 2);
			if (firstChestIndex == secondChestIndex) {
				secondChestIndex++;
			}

			Debug.Log ("First: " + firstChestIndex + ", Second: " + secondChestIndex);

			Audio.PlayOneShot (SwishSFX);

			// Both anchors are read before either move, because MoveToAnchor overwrites
			// CurrentAnchor at once.
			var anchor1 = Chests [firstChestIndex].CurrentAnchor;
			var anchor2 = Chests [secondChestIndex].CurrentAnchor;

			// Moves are 0.01 s shorter than the wait, so both finish before the next swap resets
			// order and reads anchors.
			Chests [firstChestIndex].MoveToAnchor (anchor2, true, swapTime - 0.01f);
			Chests [secondChestIndex].MoveToAnchor (anchor1, false, swapTime - 0.01f);

			yield return new WaitForSeconds (swapTime);
		}
		Choosing = true;
	}

	protected override void HandleTimeOut() {
		// A timeout while paused, behind the score screen or after the game has ended is ignored.
		if (_Paused || Singleton<ScoreScreenController>.Instance.IsVisible || _GameOver) {
			return;
		}
		Audio.PlayOneShot( OneChestOpenSFX );
		Fail ();
	}

	protected override void HandleFailure ()
	{
		1.15f.Wait (delegate() {
			Audio.PlayOneShot (SlashSFX);
		});
		CutsceneBG.SetActive (true);
		// The renderer stays hidden until 0.05 s later, when it is shown in the same callback that
		// hides GameScene, so the swap to the cutscene happens in one step.
		CutsceneAnimation.GetComponent<MeshRenderer> ().enabled = false;
		if (TitleAnim != null) {
			TitleAnim.gameObject.SetActive (false);
		}
		Singleton<TimerBarController>.Instance.Stop ();
		Singleton<TimerBarController>.Instance.Hide ();
		_GameOver = true;
		CutsceneAnimation.gameObject.SetActive (true);
		CutsceneAnimation.AnimationName = FailureAnimation;
		// The next game starts when the failure animation completes.
		CutsceneAnimation.state.Complete += delegate( Spine.AnimationState state, int index, int loop ) {
			Singleton<GameSequenceController>.Instance.NextGame(false);
		};
		0.05f.Wait (delegate() {
			CutsceneAnimation.GetComponent<MeshRenderer> ().enabled = true;
			GameScene.SetActive (false);
		});
	}

	protected override void HandleVictory ()
	{
		CutsceneBG.SetActive (true);
		base.HandleVictory ();
	}
}
