using UnityEngine;
using JalraTra.Core.Common;
using System.Collections;

// Mini-game where the fork is lifted out of the toaster.
public class ToastSceneController : MiniGame
{
    // Main camera.
    public Camera           MainCamera;

    // Time limits per difficulty. In seconds.
    static float[]          TimeMap = { 8.0f, 6.5f, 5.0f, 4.5f, 3.5f, 3.0f };

    /// <summary>
    /// Difficulty must be 0 to 5 to index this table.
    /// </summary>
    public override float   TimeLimit { get { return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty]; } }

    // Sounds for this mini-game.
    [Header("Audio Clips")]
    public AudioClip        WinSFX;
    public AudioClip        ZipSFX;
    public AudioSource      Audio;

    // Runs the base class start-up.
    protected override IEnumerator Start()
    {
        yield return base.Start();
    }

    // Called when the game is over due to victory.
    override protected void HandleVictory()
    {
        Audio.PlayOneShot(WinSFX);
        // The sound is played before the base handler, which ends the game.
        base.HandleVictory();
    }

    // Called when the game is over due to failure.
    override protected void HandleFailure()
    {
        Audio.PlayOneShot(ZipSFX);
        base.HandleFailure();
    }
}
