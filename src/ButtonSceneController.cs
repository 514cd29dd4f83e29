/*
 * Runs a don't-press-the-button minigame in which the round time shrinks with difficulty through
 * TimeMap. Reaching the time-out without a press wins. A press while play is allowed plays the
 * push animation, and the round fails when that animation completes; _Pressed lets only one of the
 * two outcomes run.
 */
using System.Collections;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSceneController : MiniGame, IPointerDownHandler, IEventSystemHandler
{
	private static float[] TimeMap = new float[6] { 5f, 4.5f, 4f, 4f, 3.5f, 3f };

	public SkeletonAnimation Button;

	public Image Background;

	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip WinSFX;

	public AudioClip FailSFX;

	public AudioClip PressSFX;

	private bool _Pressed;

	/// <summary>
	/// For example, difficulty 4 gives 3.5 seconds.
	/// </summary>
	public override float TimeLimit => TimeMap[Singleton<GameSequenceController>.Instance.Difficulty];

	protected override IEnumerator Start()
	{
		yield return base.Start();
	}

	protected override void HandleTimeOut()
	{
		if (!_Pressed)
		{
			Background.color = new Color(0.42352942f, 0.3882353f, 0.5254902f);
			Audio.PlayOneShot(WinSFX, 0.4f);
			Win();
			_Pressed = true;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!Paused && !_Pressed && !Singleton<ScoreScreenController>.Instance.IsVisible && !GameOver)
		{
			_Pressed = true;
			Audio.PlayOneShot(PressSFX, 0.4f);
			Button.AnimationName = "push";
			Button.state.Complete += delegate
			{
				Background.color = new Color(0.42352942f, 0.3882353f, 0.5254902f);
				Fail();
				Audio.PlayOneShot(FailSFX, 0.4f);
			};
		}
	}
}
