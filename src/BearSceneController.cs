/*
 * Runs a timing minigame with a looping HUD bar animation. The player must tap while the bar's
 * normalised time lies in one of two windows placed symmetrically about its midpoint. Start
 * freezes the bar and runs the base start. It then waits a delay that shrinks with difficulty and
 * tweens the bar's time scale up to the difficulty's speed over one second. Update fails a missed
 * window and re-arms _Tapped each half-cycle, while OnPointerDown fails taps outside the windows
 * and starts a duck whose completion either pokes again or wins after three dodges. Both endings
 * hide the timer and play a Bean animation, then report to GameSequenceController when it
 * completes.
 */
using JalraTra.Core.Common;
using System.Collections;
using Spine.Unity;
using Spine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.EventSystems;

public class BearSceneController : MiniGame, IPointerDownHandler
{
    public SkeletonAnimation HUDBar;
    public SkeletonAnimation Bean;
    public SkeletonAnimation Bear;
    public AudioSource Audio;
    [Header("AudioClips")]
    public AudioClip BearDodgeSFX;
    public AudioClip BearSuccessSFX;
    public AudioClip BearBiteSFX;
    public AudioClip BearBurpSFX;

    private bool _Tapped;
    private bool _Dodging;
    private int _DodgeSuccess = 0;
    /// <summary>
    /// These are halved to form the windows [0.198, 0.32) and [1 - 0.32, 1 - 0.198) = [0.68, 0.802)
    /// of each bar cycle.
    /// </summary>
    private float SafePercentStart = 0.396f;
    private float SafePercentEnd = 0.64f;
    /// <summary>
    /// Bar playback speed per difficulty, reached by the tween in Start.
    /// </summary>
    private float[] SpeedMap = new[] { 1.0f, 1.2f, 1.3f, 1.4f, 1.5f, 1.65f };

    // Methods

    public override float TimeLimit => base.TimeLimit;

    protected override IEnumerator Start()
    {
        HUDBar.timeScale = 0.0f;
        yield return base.Start();

        // The delay is 0.75 / clamp(Difficulty + 1, 1, 3): 0.75 s at difficulty 0, 0.375 s at 1,
        // and 0.25 s from 2 up.
        yield return new WaitForSeconds(0.75f / Mathf.Clamp(Singleton<GameSequenceController>.Instance.Difficulty + 1, 1, 3));

        DG.Tweening.DOTween.To(() => HUDBar.timeScale, x => HUDBar.timeScale = x, SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty], 1.0f);
    }

    private void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible) return;

        var currentTrack = HUDBar.state.Tracks.Items[0];
        // The looping track time keeps growing, so the modulo folds it into one cycle and normTime
        // stays in [0, 1).
        var time = currentTrack.time % currentTrack.endTime;
        var normTime = time / currentTrack.endTime;
        Debug.Log(_Tapped);
        Debug.Log(normTime);
        if (!_Tapped)
        {
            // A miss counts when the bar passes a window's far edge without a tap: past 0.32 in
            // the first half, or past 0.802 in the second. After three dodges a miss no longer
            // fails.
            if ((normTime <= 0.5f && normTime > SafePercentEnd / 2.0f) || (normTime > 0.5f && normTime > (1.0f - SafePercentStart / 2.0f)))
            {
                if (_DodgeSuccess < 3)
                {
                    Fail();
                }
            }
        }

        // These reset zones follow each window: (0.5, 0.65) after the first and (0, 0.1) after the
        // second. A tap therefore covers only the window it was made in.
        if ((normTime > 0.5f && normTime < 0.65f) || (normTime > 0.0f && normTime < 0.1f))
        {
            _Tapped = false;
        }
    }

    protected override void HandleFailure()
    {
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        HUDBar.gameObject.SetActive(false);
        // The bite sound is delayed by 1.45 through Wait, to fall inside the "negative" animation.
        1.45f.Wait(() => Audio.PlayOneShot(BearBiteSFX));
        _GameOver = true;
        Bean.loop = false;
        Bean.state.SetAnimation(0, "negative", false);
        // OnLoseGame unsubscribes itself, so the loss is reported only once.
        Bean.state.Complete += OnLoseGame;
    }

    private void OnLoseGame(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        Bean.state.Complete -= OnLoseGame;
        Singleton<GameSequenceController>.Instance.NextGame(false);
    }

    protected override void HandleVictory()
    {
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        HUDBar.gameObject.SetActive(false);
        0.5f.Wait(() => Audio.PlayOneShot(BearSuccessSFX));
        1.2f.Wait(() => Audio.PlayOneShot(BearBurpSFX));
        _GameOver = true;
        Bean.loop = false;
        Bean.state.SetAnimation(0, "positive", false);
        Bean.state.Complete += OnWinGame;
    }

    private void OnWinGame(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        Bean.state.Complete -= OnWinGame;
        Singleton<GameSequenceController>.Instance.NextGame(true);
    }

    /// <summary>
    /// Lasting until the timer runs out counts as a win.
    /// </summary>
    protected override void HandleTimeOut()
    {
        Win();
    }

    private void DuckComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Once the game has ended, a finishing duck neither pokes again nor calls Win a second
        // time.
        if (_GameOver) return;
        _Dodging = false;
        Bean.state.Complete -= DuckComplete;
        // The third dodge ends in Win here rather than in OnPointerDown, so the duck animation
        // finishes first.
        if (_DodgeSuccess < 3)
        {
            Bean.state.SetAnimation(0, "poke", true);
        }
        else
        {
            Win();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameOver || Paused || Singleton<ScoreScreenController>.Instance.IsVisible || _Dodging) return;

        var currentTrack = HUDBar.state.Tracks.Items[0];
        var time = currentTrack.time % currentTrack.endTime;
        var normTime = time / currentTrack.endTime;
        // Accepts a tap only inside [0.198, 0.32) or [0.68, 0.802). A tap at 0.25 passes, and one
        // at 0.4 fails.
        if (!((normTime >= (SafePercentStart / 2.0f) && normTime < (SafePercentEnd / 2.0f)) || (normTime >= 1.0f - (SafePercentEnd / 2.0f) && normTime < 1.0f - (SafePercentStart / 2.0f))))
        {
            Fail();
            return;
        }

        if (_Dodging) return;

        Audio.PlayOneShot(BearDodgeSFX);

        Bean.state.SetAnimation(0, "duck", false);
        Bean.state.Complete += DuckComplete;
        _Tapped = true;
        // _Dodging blocks further taps until DuckComplete clears it, and _Tapped stops Update from
        // failing the window just used.
        _Dodging = true;
        _DodgeSuccess++;

        // On the third dodge the timer stops and the bar freezes, so neither a timeout nor the
        // miss check can act before the duck finishes.
        if (_DodgeSuccess >= 3)
        {
            Singleton<TimerBarController>.Instance.Stop();
            Singleton<TimerBarController>.Instance.Hide();
            HUDBar.timeScale = 0.0f;
        }
    }
}
