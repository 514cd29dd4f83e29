/*
 * Runs a nail-hammering minigame. At start it switches on half as many random boards as the nail
 * goal for the difficulty. Each finished nail reports through NailComplete, and reaching the goal
 * wins. Win and loss each add a sound before the base handling.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class DimwitHalloweenController : MiniGame {

	public int NailGoal { get { return NailGoalDifficulty[GameSequenceController.Instance.Difficulty]; } }
	public override float TimeLimit { get { return TimeDifficulty[GameSequenceController.Instance.Difficulty]; } }

	/// <summary>
	/// Both tables are indexed by difficulty 0 to 5. Difficulty 4, for example, needs 6 nails and
	/// switches on 6 / 2 = 3 boards.
	/// </summary>
	static int[] NailGoalDifficulty = new int[] {2, 2, 4, 4, 6, 6};
	static float[] TimeDifficulty = new float[] {5.0f, 4.0f, 6.0f, 5.0f, 5.5f, 4.5f};

	public GameObject[] Boards;
	public AudioSource Audio;
	[Header("Sound Clips")]
	public AudioClip[] HammerSFX;
	public AudioClip LoseSFX;
	public AudioClip WinSFX;

	int _CompletedNails;

	public void NailComplete() {
		_CompletedNails++;
		if (_CompletedNails >= NailGoal) {
			Win();
		}
	}

	protected override void HandleFailure() {
		Audio.PlayOneShot(LoseSFX);
		base.HandleFailure();
	}

	protected override void HandleVictory() {
		Audio.PlayOneShot(WinSFX);
		base.HandleVictory();
	}

	protected override IEnumerator Start() {
		yield return base.Start();
		int boardCount = NailGoal / 2;
		int boards = 0;
		while(boards < boardCount) {
			int idx = Random.Range(0, Boards.Length);
			// A pick that lands on a board that is already active is drawn again without counting.
			if(Boards[idx].activeInHierarchy) continue;
			Boards[idx].SetActive(true);
			boards += 1;
		}
	}
}
