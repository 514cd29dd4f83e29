using JalraTra.Core.Common;
using UnityEngine;

public class DippySceneController : MiniGame
{
	[Header("Audio")]
	public AudioSource Audio;           // Mini game's audio source.
	public AudioClip BoatLanding;
    public AudioClip BoatSink;
    public AudioClip Leak;
    public AudioClip Paddle1;
    public AudioClip Paddle2;
    public AudioClip Pirahna;
    public DippyBehaviour Dippy;        // The mini's Dippy

    /// <summary>
    /// Gets the time limit for the Dippy mini which is 7 seconds.
    /// </summary>
    /// <value>The time limit.</value>
    public override float TimeLimit
    {
        get
        {
            // Time limit for Dippy mini.
            return 7.0f;
        }
    }


    /// <summary>
    /// Called internally when the mini is created and the time limit has expired. Lets
    /// a parent class handle the specific implementation required for time out. For
    /// Dippy it just results in a failure.
    /// </summary>
    protected override void HandleTimeOut()
    {
        // Die returns early if the player has already won, but the timer is still stopped and the
        // game still marked over.
        Dippy.Die();

        // Stop the timer and hide it, game over.
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();

        // Tell the MiniGame base class that the mini has ended.
        _GameOver = true;
    }
}
