/*
 * Controls an egg-and-spoon minigame in which running out of time counts as a win. Victory hides
 * the egg and spoon, moves the camera to a fixed spot and plays the win sound. Failure shows the
 * fire, hides the play objects and game scene, and plays the failure cutscene and sounds. It then
 * moves on as a loss after a delayed fire tween. Both outcomes check _GameOver, so only the first
 * one runs.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NumptyEaster2018Controller : MiniGame
{
	public Camera MainCamera;

	public GameObject Egg;
	public GameObject Spoon;
	public GameObject Fire;

	[Header("Audio Objects")]
	public AudioSource OtherAudio;
	public AudioSource OneShotAudio;

	public AudioClip StepSFX;
	public AudioClip FlickEggSFX;
	public AudioClip EggCrackSplatSFX;
	public AudioClip SizzleSFX;
	public AudioClip DropSFX;
	public AudioClip EggDropSplatSFX;
	public AudioClip FacePlantSFX;
	public AudioClip FireRisesSFX;
	public AudioClip WinSFX;
	public AudioClip LoseSFX;

	private float[] TimeMap = new float[]
	{
		4,
		5,
		5,
		6,
		6,
		7
	};

	/// <summary>
	/// Higher difficulty gives more time, 4 seconds at 0 up to 7 at 5; since a timeout wins, harder
	/// levels must be survived longer.
	/// </summary>
	public override float TimeLimit { get { return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty]; } }

	protected override void HandleTimeOut()
	{
		Win();
	}

	protected override void HandleVictory()
	{
		if (_GameOver)
			return;

		Egg.SetActive(false);
		Spoon.SetActive(false);
		MainCamera.transform.position = new Vector3(0, 0, -12);

		base.HandleVictory();
		OtherAudio.PlayOneShot(WinSFX);
	}

	protected override void HandleFailure()
	{
		if (_GameOver)
			return;

		Fire.SetActive(true);
		Egg.SetActive(false);
		Spoon.SetActive(false);
		MainCamera.transform.position = new Vector3(0, 0, -12);

		if (TitleAnim != null)
		{
			TitleAnim.gameObject.SetActive(false);
		}

		Singleton<TimerBarController>.Instance.Stop();
		Singleton<TimerBarController>.Instance.Hide();
		_GameOver = true;

		CutsceneAnimation.gameObject.SetActive(true);
		CutsceneAnimation.AnimationName = FailureAnimation;

		1.0f.Wait(() => OtherAudio.PlayOneShot(EggCrackSplatSFX));
		OtherAudio.PlayOneShot(LoseSFX);

		GameScene.SetActive(false);

		Fire.transform.DOMoveY(9.5f, 0.75f).SetDelay(1.5f).OnComplete(() => JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.NextGame(false));
	}
}
