/*
 * Runs the airplane minigame. It forwards pointer-down events to the plane as taps, picks the time
 * limit and motion speed from the shared difficulty, and resolves the outcome: running out of time
 * wins, and the plane's crash reports failure through Fail.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;

public class AirplaneSceneController : MiniGame,IPointerDownHandler
{
	public Camera MainCamera;
	public AirplaneBehavior Airplane;

	[Header("Audio")]
	public AudioSource Audio;
	public AudioClip PlaneDive;
	public AudioClip PlaneCrash;
	public AudioClip SeveredHead;

    /// <summary>
    /// Both arrays are indexed by difficulty 0 to 5, so difficulty 2 gives 4 seconds and a motion
    /// multiplier of 0.85.
    /// </summary>
    private float[] TimeMap = new float[] { 3.0f, 4.0f, 4.0f, 5.0f, 5.0f, 6.0f };
    private float[] AccelMap = new float[] { 0.75f, 0.8f, 0.85f,  0.9f, 0.95f, 1.0f };

    public float AccelRate
    {
        get
        {
            return AccelMap[GameSequenceController.Instance.Difficulty];
        }
    }

    public override float TimeLimit
    {
        get
        {
            return TimeMap[GameSequenceController.Instance.Difficulty];
        }
    }

	// Use this for initialization
	protected override IEnumerator Start()
	{
		yield return base.Start();
        Audio.Play();
	}

	/// <summary>
	/// Surviving until the timer runs out counts as a win.
	/// </summary>
	protected override void HandleTimeOut()
	{
		Win();
	}

	protected override void HandleVictory()
    {
        // A crashed plane, or one already frozen by an earlier victory, ends here, so
        // NextGame(true) runs at most once after each crash-free run.
        if(Airplane.Dead)
        {
            return;
        }

		// Freezes the plane so that it stops moving during the 0.5 s wait before the next game.
		Airplane.Reset();

		DOTweenExtensions.Wait(0.5f, delegate
		{
			GameSequenceController.Instance.NextGame(true);
		});
	}

	protected override void HandleFailure()
	{
		TimerBarController.Instance.Stop();
		TimerBarController.Instance.Hide();
		_GameOver = true;
		GameSequenceController.Instance.NextGame(false);
	}

	public void StopAllClouds()
	{
		AirplaneClouds[] clouds = FindObjectsOfType<AirplaneClouds>();
		foreach (var cloud in clouds)
		{
			// Setting Speed to zero stops each cloud where it is.
			if (cloud != null)
				cloud.Speed = 0;
		}
	}

	#region Pointer and touch events
	public void OnPointerDown(PointerEventData eventData)
	{
		if(Paused || GameOver || ScoreScreenController.Instance.IsVisible)
		{
			return;
		}

		Airplane.Tap();
	}
	#endregion
}
