/*
 * Runs a butter-painting minigame. ButterHandler moves a butter collider over the pan by device
 * tilt. Update stamps a butter sprite at the butter's position every PaintInterval seconds, and
 * the round is won once every PukeCheck segment reports it is covered. Difficulty picks both the
 * time limit and the butter's scale from two parallel six-entry arrays, so difficulty must stay
 * within 0 to 5. A win runs HandleVictory as a coroutine: it swaps the pan and butter for the
 * bacon, plays the victory cutscene and advances the sequence when that cutscene completes.
 * Failure queues two sounds before the base handling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JalraTra.Core.Common;

public class BaconController : MiniGame
{
    // Time limits per difficulty level.
    private static float[] TimeLimits = { 8, 7.5f, 7, 7, 7, 7 };

    /// <summary>
    /// Butter collider scale for each difficulty, indexed the same way as TimeLimits. Start applies
    /// it, and each paint stamp is 1.2 times this, e.g. 1.8 at difficulty 0.
    /// </summary>
    private static float[] Scales = { 1.5f, 1.5f, 1.4f, 1.35f, 1.25f, 1.25f };

    public Camera MainCamera;

    public ButterHandler Butter;

    public GameObject RealPan;

    public GameObject ButterPrefab;

    public GameObject Bacon;

    public PukeCheck[] PukeSegments;

    public Transform PaintHolder;

    [Header("Audio")]

    public AudioSource Audio;

    public AudioClip BaconSizzle;

    public AudioClip BaconHitSFX;

    public AudioClip SnakeMunchSFX;

    public AudioClip SnakeBiteSFX;

    public AudioClip SnakePatSFX;

    public AudioClip HeadRubSFX;

    /// <summary>
    /// Seconds since the last paint stamp. It is reset to zero rather than reduced, so at most one
    /// stamp is made per frame even when a frame lasts several intervals.
    /// </summary>
    private float _PaintTimer = 0f;

    public float PaintInterval = .01f;

    public override float TimeLimit => TimeLimits[Singleton<GameSequenceController>.Instance.Difficulty];
    
    /// <summary>
    /// The minimum amount (based on pukeSegments) that we need to cover in order
    /// to move on to the win state.
    /// </summary>
    private const float GOAL_THRESHOLD = 1f;

    protected override IEnumerator Start()
    {
        // The bacon stays hidden until HandleVictory shows it and scales it up.
        Bacon.SetActive(false);

        // Set the scale of the collider to match the visible butter's size circle.
        Butter.transform.localScale = Scales[Singleton<GameSequenceController>.Instance.Difficulty] * Vector3.one;

        // When the game is paused, over, behind the score screen or slowed, this waits a single
        // frame before the base start; it does not loop.
        if (Paused || GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || Time.timeScale < 1)
        {
            yield return null;
        }

        yield return base.Start();

        // The sizzle loops until failure or victory stops it.
        Audio.clip = BaconSizzle;
        Audio.loop = true;
        Audio.Play();
    }

    private void Update()
    {
        // No painting and no win check while the round is halted or the score screen is up.
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible) { return; }

        _PaintTimer += Time.deltaTime;

        if (_PaintTimer >= PaintInterval)
        {
            var butterObject = Instantiate(ButterPrefab);
            butterObject.transform.SetParent(PaintHolder);
            butterObject.transform.position = Butter.transform.position;
            // Z is flattened to 0 so all stamps share one depth whatever the butter's z is.
            butterObject.transform.position = new Vector3(butterObject.transform.position.x, butterObject.transform.position.y, 0f);
            // Copies the rotation of the butter's first child, which ButterHandler turns toward
            // the tilt, so each stamp follows the butter's heading.
            butterObject.transform.rotation = Butter.transform.GetChild(0).rotation;
            butterObject.transform.localScale = Butter.transform.localScale * 1.2f;
            _PaintTimer = 0f;
        }

        // Each covered segment adds 1/N. With four segments, three covered gives 0.75, and only
        // all four reach GOAL_THRESHOLD. An empty PukeSegments array leaves progress at 0.
        var progress = 0f;

        for (var i = 0; i < PukeSegments.Length; i++)
        {
            if (PukeSegments[i].IsCovered){ progress += 1f / PukeSegments.Length; }
        }

        if (progress >= GOAL_THRESHOLD)
        {
            // StartCoroutine runs HandleVictory up to its first yield at once, and HandleVictory
            // sets _GameOver before that yield, so the early return above keeps it from starting
            // again next frame.
            StartCoroutine(HandleVictory());
        }
    }

    protected override void HandleFailure()
    {
        // Stops the looping sizzle; the two one-shot sounds are queued 0.1 s and 1.85 s after
        // failure.
        Audio.Stop();
        .1f.Wait(() =>
        {
            Audio.PlayOneShot(HeadRubSFX);
        });

        1.85f.Wait(() =>
        {
            Audio.PlayOneShot(SnakeBiteSFX);
        });
        
        base.HandleFailure();
    }

    protected IEnumerator HandleVictory()
    {
        // Set first so that Update and the butter's movement stop at once.
        _GameOver = true;

        TitleAnim.gameObject.SetActive(false);

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();

        RealPan.SetActive(false);

        Butter.gameObject.SetActive(false);

        Bacon.SetActive(true);

        .45f.Wait(() =>
        {
            Audio.PlayOneShot(BaconHitSFX);
        });

        // Waits for the bacon's DOTween scale-up to 1 over half a second, then holds one more
        // second before the cutscene.
        yield return Bacon.transform.DOScale(1f, .5f).WaitForCompletion();

        yield return new WaitForSeconds(1f);

        Audio.Stop();
        .9f.Wait(() =>
        {
            Audio.PlayOneShot(SnakeMunchSFX);
        });

        1.5f.Wait(() =>
        {
            Audio.PlayOneShot(SnakePatSFX);
        });

        // The cutscene's completion, not a timer, moves the sequence on to the next game as a win.
        CutsceneAnimation.AnimationName = VictoryAnimation;
        CutsceneAnimation.gameObject.SetActive(true);

        CutsceneAnimation.state.Complete += delegate
        {
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };

        GameScene.SetActive(false);
    }
}
