/*
 * Runs a candy-catching minigame. After a delay set by difficulty, it spawns candies at random
 * anchors, at an interval also set by difficulty, until one is missed, which fails the game.
 * Lasting the fixed 7 second limit wins. Both outcomes play a cutscene and report to the sequence
 * controller when it completes.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Spine.Unity;
using Spine;
using Random = UnityEngine.Random;

public class HaplessHalloweenController : MiniGame {

	static float[] StartTimeDifficulty =	new float[] { 1.0f, 1.0f, 0.75f, 0.75f, 0.75f, 0.75f };
	static float[] SpawnTimeDifficulty =	new float[] { 2.0f, 1.5f, 1.25f, 1.1f, 0.95f, 0.75f };

	/// <summary>
	/// Divisors for candy fall speed: 8.38 / 1.5 is about 5.59 at difficulty 0, and 8.38 / 1.0 is
	/// 8.38 at difficulty 5.
	/// </summary>
	static float[] FallSpeedDifficulty =	new float[] { 1.5f, 1.4f, 1.3f, 1.2f, 1.1f, 1.0f };

  public float FallSpeedTime { get { return 1.5f; } }

	public bool CandyMissed { get; set; }

	public Sprite[] CandySprites;
	public GameObject CandyPrefab;
	public override float TimeLimit { get { return 7.0f; } }
	public Transform[] Anchors;
	public AudioSource Audio;
	[Header("Audio Clips")]
	public AudioClip LoseSFX;
	public AudioClip CandyBucketSFX;
	public AudioClip WinCandySFX;

	protected override IEnumerator Start() {

		yield return base.Start();

		yield return new WaitForSeconds(StartTimeDifficulty[GameSequenceController.Instance.Difficulty]);

		while (!CandyMissed) {
			// While the game is paused, over or behind an interstitial, the loop waits one frame
			// at a time and spawns nothing.
			if (_Paused || _GameOver || GameSequenceController.Instance.FasterShowing || ScoreScreenController.Instance.IsVisible) {
				yield return null;
			}
			else {
				int spawnLoc = Random.Range(0, Anchors.Length);
				var parent = Anchors[spawnLoc];
				GameObject go = Instantiate(CandyPrefab, parent, false);
				go.transform.localPosition = Vector3.zero;
				go.GetComponent<SpriteRenderer>().sprite = CandySprites[Random.Range(0, CandySprites.Length)];
				go.GetComponent<HaplessHalloweenCandy>().FallSpeed = 8.38f / FallSpeedDifficulty[GameSequenceController.Instance.Difficulty];
				go.GetComponent<HaplessHalloweenCandy>().Controller = this;
				yield return new WaitForSeconds(SpawnTimeDifficulty[GameSequenceController.Instance.Difficulty]);
			}
		}

		// If the game ended between the miss and this check, no failure is raised.
		if (_GameOver) yield break;

		Fail();
	}

	protected override void HandleTimeOut() {
		// A timeout wins only while the game is still running.
		if (GameOver) return;
		Win();
	}
  protected override void HandleFailure()
  {
    // The lose sound waits 0.8 s while the failure cutscene starts.
    0.8f.Wait(delegate
      {
        Audio.PlayOneShot(LoseSFX);
      });
    TimerBarController.Instance.Stop();
    TimerBarController.Instance.Hide();
    _GameOver = true;
    CutsceneAnimation.gameObject.SetActive(true);
    CutsceneAnimation.state.SetAnimation(0, FailureAnimation, false);

    0.05f.Wait(delegate
    {
      CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
    });

    // NextGame is called from the cutscene's Complete event, so the next scene waits until the
    // animation finishes.
    CutsceneAnimation.state.Complete += delegate
    {
      Audio.Stop();
      GameSequenceController.Instance.NextGame(false);
    };
    GameScene.SetActive(false);
  }

  protected override void HandleVictory()
  {
    Audio.PlayOneShot(WinCandySFX);
    TimerBarController.Instance.Stop();
    TimerBarController.Instance.Hide();
    _GameOver = true;
    CutsceneAnimation.gameObject.SetActive(true);
    CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);

    0.05f.Wait(delegate
    {
      CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
    });

    CutsceneAnimation.state.Complete += delegate
    {
      Audio.Stop();
      GameSequenceController.Instance.NextGame(true);
    };
    GameScene.SetActive(false);
  }
}
