/*
 * Controls the player's car as a state machine over PlayerState. After an opening watch animation
 * the car is Moving, and Update scrolls the Environment left at a difficulty-scaled speed. Holding
 * the mouse button brakes into Idle, and releasing it drives on. Meeting a "Goal" trigger reads
 * that BoneheadGate's state: a lowered gate causes a crash and a loss once the crash animation
 * completes, a passing train makes the car wait until the gate is Up, and a raised gate lets it
 * through. Gates call GatePassed as they scroll off, and reaching the difficulty's gate count
 * plays the win animation and a camera move before EndGame(true). On timeout, GameOver switches to
 * ForceMove, which keeps driving and cannot brake.
 */
using JalraTra.Core.Common;
using System;
using Spine.Unity;
using Spine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class BoneheadCar : MonoBehaviour
{
    public enum PlayerState
    {
        Start,
        Moving,
        Idle,
        Fail,
        WaitForTrain,
        Win,
        ForceMove
    };
    private const string NegativeAnim = "Negative_Break_Through_Barrier_Get_Hit_By_Train";
    private const string DriveAnim = "Bonhead_Drive_Anim";
    private const string IdleAnim = "Bonhead_Idle";
    private const string WatchAnim = "Bonhead_Drive_Watch_Anim";
    private const string WinAnim = "Positive_Bonhead_In_Traffic";
    private const string StopAnim = "Bonhead_Stop";

    public Boomgates2SceneController Controller;
    public Transform Environment;
    public Transform Lines;
    [Header("Audio")]
    public AudioSource Audio;
    public AudioClip CrashSFX;
    public AudioClip TrainSFX;
    public AudioClip BrakeSFX;
    public AudioClip EngineSFX;
    public AudioClip CarHornsSFX;
    public AudioClip CarRevSFX;

    public float BaseSpeed = 1.0f;

    /// <summary>
    /// BoneheadLine keeps an identical table. If the two differ, the lines move at a different
    /// speed from the Environment.
    /// </summary>
    private static float[] _SpeedModifiers = new[] { 1.0f, 1.5f, 2.0f, 2.5f, 3.0f, 3.5f };
    /// <summary>
    /// Gates needed to win per difficulty: one at 0, two at 1 and 2, three from 3 up.
    /// </summary>
    private static int[] _GateCount = new[] { 1, 2, 2, 3, 3, 3 };

    private PlayerState _State;
    public PlayerState State => _State;

    private SkeletonAnimation _Anim;
    private BoneheadGate _WaitGate;
    private int _Gates = 0;

    public void GameOver()
    {
        // A finished car ignores the timeout. From any other state, including braking or waiting,
        // it is forced to drive on.
        if (_State == PlayerState.Fail || _State == PlayerState.Win) return;
        _Anim.state.SetAnimation(0, DriveAnim, true);
        _State = PlayerState.ForceMove;
    }

    public void GatePassed()
    {
        _Gates++;
        // Gates report in once each, so for difficulty 1 the second call to GatePassed wins.
        if (_Gates >= _GateCount[Singleton<GameSequenceController>.Instance.Difficulty])
        {
            Controller.TitleAnim.gameObject.SetActive(false);
            _State = PlayerState.Win;
            Environment.gameObject.SetActive(false);
            0.65f.Wait(() => {
                Audio.PlayOneShot(CarRevSFX);
            });
            1.65f.Wait(() => {
                Audio.PlayOneShot(CarHornsSFX);
            });
            Singleton<TimerBarController>.Instance.Stop();
            Singleton<TimerBarController>.Instance.Hide();
            _Anim.state.SetAnimation(0, WinAnim, false);
            // WinComplete unsubscribes itself before starting the camera tweens.
            _Anim.state.Complete += WinComplete;
        }
    }

    private void WinComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _Anim.state.Complete -= WinComplete;
        Controller.MainCamera.DOOrthoSize(12.0f, 2.0f);
        // The result is reported only when the two-second pan to x = 12.1 completes, alongside a
        // zoom to orthographic size 12.
        Controller.MainCamera.transform.DOMoveX(12.1f, 2.0f).OnComplete(() =>
        {
            Controller.EndGame(true);
        });
    }

    private void Start()
    {
        _Anim = GetComponent<SkeletonAnimation>();
        _Anim.state.SetAnimation(0, WatchAnim, false);
        // While in Start the car neither scrolls nor reacts to triggers, until this handler
        // switches it to Moving.
        _Anim.state.Complete += WatchAnimComplete;
        _State = PlayerState.Start;
    }

    private void WatchAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _Anim.state.Complete -= WatchAnimComplete;
        _State = PlayerState.Moving;
        _Anim.state.SetAnimation(0, DriveAnim, true);
    }

    private void Update()
    {
        if (Controller.GameOver || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible) return;
        if (_State == PlayerState.Moving || _State == PlayerState.ForceMove)
        {
            // Distance per second is BaseSpeed times the difficulty modifier. BaseSpeed 1 at
            // difficulty 2 moves the Environment 2 units a second.
            Environment.Translate(Vector3.left * BaseSpeed * _SpeedModifiers[Singleton<GameSequenceController>.Instance.Difficulty] * Time.deltaTime);
            // Braking needs Moving, so ForceMove can't stop. The press is caught only in the frame
            // the button goes down, and the Idle branch waits for the release.
            if (Input.GetMouseButtonDown(0) && _State == PlayerState.Moving)
            {
                Audio.PlayOneShot(BrakeSFX);
                _State = PlayerState.Idle;
                _Anim.state.SetAnimation(0, StopAnim, false);
            }
        }
        else if (_State == PlayerState.Idle)
        {
            if (Input.GetMouseButtonUp(0))
            {
                _State = PlayerState.Moving;
                _Anim.state.SetAnimation(0, DriveAnim, true);
            }
        }
        else if (_State == PlayerState.WaitForTrain)
        {
            // While waiting the Environment does not scroll, and driving resumes once the
            // remembered gate reaches Up.
            if (_WaitGate != null && _WaitGate.State == BoneheadGate.GateState.Up)
            {
                _State = PlayerState.Moving;
                _Anim.state.SetAnimation(0, DriveAnim, true);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Goal"))
        {
            // Triggers met during Start, WaitForTrain, Fail or Win are ignored.
            if (_State == PlayerState.Moving || _State == PlayerState.ForceMove || _State == PlayerState.Idle)
            {
                BoneheadGate gate = col.GetComponent<BoneheadGate>();
                if (gate.State == BoneheadGate.GateState.Down)
                {
                    _State = PlayerState.Fail;
                    _Anim.state.SetAnimation(0, NegativeAnim, false);
                    _Anim.state.Complete += NegativeAnimComplete;
                    // The car is moved to a fixed local spot for the crash animation, and the
                    // Environment is hidden.
                    _Anim.transform.localPosition = new Vector3(3.9f, 0.03f, 0.0f);
                    Environment.gameObject.SetActive(false);
                    Audio.PlayOneShot(TrainSFX);
                    Audio.PlayOneShot(CrashSFX);
                    Singleton<TimerBarController>.Instance.Stop();
                    Singleton<TimerBarController>.Instance.Hide();
                }
                else if (gate.State == BoneheadGate.GateState.Train)
                {
                    _State = PlayerState.WaitForTrain;
                    _Anim.state.SetAnimation(0, IdleAnim, true);
                    _WaitGate = gate;
                }
            }
        }
    }

    private void NegativeAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        Controller.EndGame(false);
    }
}
