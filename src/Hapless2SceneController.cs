/*
 * Runs a sneak-past-the-bear game: each tap starts one tiptoe step that slides the character right
 * at MoveSpeed until the step animation completes. Tapping again mid-step, or the timer running
 * out, wakes the bear. Reaching the Goal's x while the bear sleeps wins, and the end of the
 * wake-up animation calls Fail through OnBearAwake. The tap handler, Update and the Spine Complete
 * callbacks share _Moving, while _BearWaking blocks taps and timeouts once waking starts.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class Hapless2SceneController : MiniGame, IPointerDownHandler
{
    public float MoveSpeed = 0.01f;

    /// <summary>
    /// Less time at higher difficulty.
    /// </summary>
    private float[] TimeMap = new float[] { 10.5f, 9.5f, 8.5f, 7.5f, 6.5f, 5.5f };

    public SkeletonAnimation Bean, Bear;

    /// <summary>
    /// _RightFootNext alternates the two tiptoe animations; _PlayShhh lets the opening shush sound
    /// play only until the first step.
    /// </summary>
    private bool _Moving, _BearWaking, _RightFootNext = true, _PlayShhh = true;
    /// <summary>
    /// Index into HaplessSteps, held at the last clip once reached.
    /// </summary>
    private int _Steps = 0;

    public AudioSource Audio, StepAudio;

    public GameObject Goal;

    [Header("AudioClips")]

    public AudioClip BearSuccessSFX;

    public AudioClip BearBiteSFX, BearGrowl, BearSnoreSFX, HaplessWink, HaplessStepFail, HaplessWinSteps, HaplessShhh;

    public AudioClip[] HaplessSteps;

    public override float TimeLimit
    {
        get { return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty]; }
    }

    protected override IEnumerator Start()
    {
        CutsceneAnimation.gameObject.SetActive(false);

        yield return base.Start();

        // Only one touch is tracked, so extra fingers do not register as extra taps.
        Input.multiTouchEnabled = false;

        GameScene.SetActive(true);

        Reset();
    }

    private void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        if(_Moving)
        {
            Bean.transform.position += Vector3.right * Time.deltaTime * MoveSpeed;

            if (Bean.transform.position.x >= Goal.transform.position.x)
            {
                // Reaching the goal stops movement even mid-step; if the bear is already waking,
                // no win happens and the failure comes from OnBearAwake instead.
                _Moving = false;

                if (!_BearWaking)
                {
                    Win();
                }
            }
        }
    }

    protected override void HandleFailure()
    {
        base.HandleFailure();

        // Advancing the skeleton slightly and refreshing bones makes the bear's pose current
        // immediately.
        Bear.Update(0.01f);
        Bear.skeleton.UpdateWorldTransform();

        DOTweenExtensions.Wait(0.8f, delegate
        {
            Audio.PlayOneShot(BearBiteSFX);
        });
    }

    private void OnBearAwake(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Unsubscribing first makes this run once per wake-up on the reused animation state.
        Bear.state.Complete -= OnBearAwake;
        Fail();
        _BearWaking = false;
    }

    protected override void HandleVictory()
    {
        base.HandleVictory();

        StepAudio.Stop();
        Audio.Stop();

        Bear.Update(0.01f);
        Bear.skeleton.UpdateWorldTransform();

        DOTweenExtensions.Wait(0.2f, delegate
        {
            Audio.PlayOneShot(HaplessWinSteps);
        });

        DOTweenExtensions.Wait(2.8f, delegate
        {
            Audio.PlayOneShot(BearSuccessSFX);
        });

        DOTweenExtensions.Wait(3.1f, delegate
        {
            Audio.PlayOneShot(HaplessWink);
        });
    }

    protected override void HandleTimeOut()
    {
        // Ignores the timeout once the game has ended or the bear is already waking.
        if (_GameOver || _BearWaking)
            return;

        WakeUpBear();
    }

    public void Reset()
    {
        Bear.state.SetAnimation(0, "Bear_Sleep", true);
        Bear.loop = true;
        Bear.Update(0.01f);
        Bear.skeleton.UpdateWorldTransform();

        Audio.Play();

        Bean.loop = false;

        // The sound check runs again 0.3 s later, so a tap in that window clears _PlayShhh and
        // silences the shush.
        if(_PlayShhh)
        {
            Bean.state.SetAnimation(0, "Hapless_Shhh", false);
            Bean.state.TimeScale = 1.0f;
            Bean.Update(0.01f);
            Bean.skeleton.UpdateWorldTransform();
        }

        DOTweenExtensions.Wait(0.3f, delegate
        {
            if(_PlayShhh)
                Audio.PlayOneShot(HaplessShhh);
        });

        _BearWaking = false;
        _GameOver = false;
        _Steps = 0;
        _PlayShhh = true;
    }

    private void WakeUpBear()
    {
        Audio.Stop();
        // Stopping the timer keeps a timeout from firing during the wake-up animation.
        Singleton<TimerBarController>.Instance.Stop();

        _BearWaking = true;

        Bear.state.SetAnimation(0, "Bear_Wake_Up", false);
        Bear.loop = false;

        // Removing before adding keeps a repeated wake-up from subscribing twice.
        Bear.state.Complete -= OnBearAwake;
        Bear.state.Complete += OnBearAwake;

        DOTweenExtensions.Wait(0.3f, delegate
        {
            Audio.PlayOneShot(BearGrowl);
        });
    }

    private void StepComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // The end of the step animation clears _Moving, so the next tap counts as a new step
        // rather than a mistake.
        _Moving = false;
        Bean.state.Complete -= StepComplete;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_GameOver || _BearWaking || Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        // Tapping before the current step finishes is the mistake that wakes the bear.
        if (_Moving)
        {
            StepAudio.pitch = 1.0f;
            StepAudio.Stop();
            StepAudio.PlayOneShot(HaplessStepFail);
            WakeUpBear();
        }
        else
        {
            _PlayShhh = false;
            _Moving = true;

            Bean.loop = false;
            Bean.state.SetAnimation(0, _RightFootNext ? "Hapless_Tiptoe1" : "Hapless_Tiptoe2", false);

            // With four clips, the fourth tap and every later one reuse the last clip.
            StepAudio.PlayOneShot(HaplessSteps[_Steps]);
            if (_Steps < HaplessSteps.Length - 1)
                _Steps++;

            Bean.state.Complete -= StepComplete;
            Bean.state.Complete += StepComplete;

            _RightFootNext = !_RightFootNext;
        }
    }
}
