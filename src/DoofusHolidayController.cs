/*
 * Sets up the ball-rolling game: the time limit and how many rock obstacles are enabled come from
 * difficulty, and win and lose sounds are delayed on top of the base handling. The ball reads its
 * paint, audio and roll-sound settings from here.
 */
using UnityEngine;
using System.Collections;

public class DoofusHolidayController : MiniGame 
{
    private static float[] TimeGoals = new [] { 8.0f, 7.75f, 7.5f, 7.25f, 7.0f, 6.5f };

    /// <summary>
    /// An entry of n enables Rocks[0] to Rocks[n-1], so Rocks needs at least two entries;
    /// difficulty 3 enables two rocks.
    /// </summary>
    private static int[] RockCount = new int[] { 0, 0, 1, 2, 2, 2 };

    public Camera MainCamera;
    public GameObject PaintPrefab, PaintHolder;
	public float PaintInterval = 0.1f;

	public GameObject[] Rocks;

    [Header("SFX")]

    public AudioSource Audio;

    public AudioClip WinSFX, LoseSFX;

    public AudioClip[] RollSFX;

    public override float TimeLimit
    {
        get { return TimeGoals[JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.Difficulty]; }
    }

    protected override IEnumerator Start()
	{
        for (int i = 0; i < RockCount[JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.Difficulty]; i++)
        {
            Rocks[i].SetActive(true);
        }

		yield return base.Start();
	}

	protected override void HandleVictory()
	{
		// The sound waits 0.75 s while the base victory handling runs at once.
		DOTweenExtensions.Wait(0.75f, delegate
		{
			Audio.PlayOneShot(WinSFX);
		});

        base.HandleVictory();
    }

    protected override void HandleFailure()
	{
		DOTweenExtensions.Wait(0.75f, delegate
		{
			Audio.PlayOneShot(LoseSFX);
		});

		base.HandleFailure();
    }
}
