using UnityEngine;
using JalraTra.Core.Common;
using Spine.Unity;
using DG.Tweening;
using System.Collections;

// Controller for the toaster-and-sink mini-game.
public class Toast2SceneController : MiniGame
{
    // Spine assets for the Dummkopf and his sink
    public SkeletonAnimation   Dummkopf;
    public SkeletonAnimation   Sink;

    // Spine animation names for the Dummkopf and his sink
    public static string       DummkopfFailAnim = "Neg_Dummkopf_Electrocuted";
    public static string       DummkopfWinAnim = "Positive_Eats_Toast";
    public static string       SinkFailAnim = "Neg_Sink_Splash_Toaster_Fall";
    public static string       SinkWinAnim = "Sink_Fork_Check";

    // Main camera.
    public Camera              MainCamera;

    // All difficulties have their own container object. The chosen
    //  container is activated when the mini-game starts.
    public GameObject[]        DifficultyContainers;

    // Time allowed to complete this mini-game.
    public override float      TimeLimit { get { return 6.0f; } }

    // Audio.
    [Header("Audio")]
    public AudioSource         Audio;
    public AudioClip           WashingSFX;
    public AudioClip[]         SplashSFX;
    public AudioClip           WinSFX;
    public AudioClip           SlideSFX;
    public AudioClip           ZapSFX;

    private FallingItem[]      _FallingItems;

    // Stops all falling items.
    public void StopAllFallingItems()
    {
        // Items that already fell are dynamic and are left alone; only kinematic ones are stopped.
        for (int i = 0; i < _FallingItems.Length; i++)
            if (_FallingItems[i].GetComponent<Rigidbody2D>().isKinematic)
                _FallingItems[i].Stop();
    }

    // Called when the script is initialized.
    override protected IEnumerator Start()
    {
        // The container must be active before the base start-up and before the items are collected
        // below.
        DifficultyContainers[Singleton<GameSequenceController>.Instance.Difficulty].SetActive(true);
        yield return base.Start();
        // Single touch keeps one finger from dragging two items at once.
        Input.multiTouchEnabled = false;

        // Start playing the washing sound.
        Audio.clip = WashingSFX;
        Audio.loop = true;
        Audio.Play();

        // Get a reference to the falling items.
        _FallingItems = DifficultyContainers[Singleton<GameSequenceController>.Instance.Difficulty].GetComponentsInChildren<FallingItem>();
    }

    /// <summary>
    /// Surviving until time runs out is the win condition in this game.
    /// </summary>
    override protected void HandleTimeOut()
    {
        Win();
    }

    // Called when the game is over due to failure.
    override protected void HandleFailure()
    {
        // Several items can reach the water; only the first failure runs the end sequence.
        if (_GameOver)
            return;

        TitleAnim.gameObject.SetActive(false);
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        Audio.Stop();
        Audio.PlayOneShot(SplashSFX[0]);
        Audio.PlayOneShot(ZapSFX, 0.4f);

        // Play negative Spine animation for the Dummkopf and his sink.
        Dummkopf.state.SetAnimation(0, DummkopfFailAnim, false);
        Sink.state.SetAnimation(0, SinkFailAnim, false);

        // The next game starts when the Dummkopf animation completes, not the sink's.
        Dummkopf.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            // Go to the next game, with victory flag set to false.
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
    }

    // Called when the game is over due to victory.
    override protected void HandleVictory()
    {
        // Frames the win animation close up; these values set the view only for the victory scene.
        MainCamera.transform.position = new Vector3(0.0f, -1.67f, -10.0f);
        MainCamera.orthographicSize = 2.43f;
        TitleAnim.gameObject.SetActive(false);
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        Audio.Stop();
        // The win sound is delayed to line up with the win animation.
        DOTweenExtensions.Wait (1.1f, delegate {
            Audio.PlayOneShot (WinSFX);
        });

        // Bring the Dummkopf and his sink forward on the Z axis
        Dummkopf.transform.Translate(0.0f, 0.0f, -2.0f);
        // Moving them toward the camera by 2 units draws them in front of the items.
        Sink.transform.Translate(0.0f, 0.0f, -2.0f);

        // Play positive Spine animation for the Dummkopf and his sink.
        Dummkopf.state.SetAnimation(0, DummkopfWinAnim, false);
        Sink.state.SetAnimation(0, SinkWinAnim, false);

        Dummkopf.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            // Go to the next game, with victory flag set to true.
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };
    }
}
