/*
 * Moves the Doofus character sideways by device tilt so it can catch and rethrow the nest. Its
 * animation stays frozen until the score screen and faster notice are gone. The end of the opening
 * throw launches the nest, and a later catch animation relaunches it at its Nest_Gone event. Tilt
 * is measured against a pose recalibrated while play is blocked and over the first five active
 * frames.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;
using Spine;
using JalraTra.Core.Common;
using UnityEngine;

public class Doofus2Bean : MonoBehaviour {
    /// <summary>
    /// Full sideways tilt gives an _Accel.x near 1, so the walk peaks at about 16 units per second.
    /// </summary>
    const float WalkSpeed = 16f;

    /// Function States
    public enum BeanState
    {
        InitialThrow = 0,       // Default state at start, which goes to walking.
        Walking,                // Walking state, set via animation.
        CatchAndThrow,          // Wait state, set after we're back from respite.
        Reacting                // Failure state, should hit a timeout fairly quickly.
    }

    public Doofus2Controller Controller;
    public Doofus2Nest Nest;

    bool _Calibrated = false;
    int _FrameCounter = 0;

    SkeletonAnimation _Anim;
    Vector2 _Accel = Vector2.zero;
    /// <summary>
    /// Inverse of the rotation taking straight down (0,0,-1) to the calibrated reading, so holding
    /// the device in that pose reads as flat.
    /// </summary>
    Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;
    BeanState _State = BeanState.InitialThrow;

    /// <summary>
    /// Indexed by difficulty 0 to 5; each is passed to Nest.Launch as degrees off vertical.
    /// </summary>
    static int[] _ThrowAngles = { 5, 10, 15, 20, 25, 30 };

	IEnumerator Start () {
        _Anim = GetComponent<SkeletonAnimation>();
        _Anim.state.Complete += OnAnimComplete;
        _Anim.state.Event += OnAnimEvent;
        _Anim.timeScale = 0;
        while (Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing) {
            yield return null;
        }
        _Anim.timeScale = 1;
    }

    void OnAnimEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (_State == BeanState.CatchAndThrow)
        {
            if (e.Data.Name == "Nest_Gone")
            {
                Nest.Launch(transform.position.x, _ThrowAngles[Singleton<GameSequenceController>.Instance.Difficulty]);
            }
        }
    }

    /// <summary>
    /// Either throw animation ending starts the looping walk at 1.5x. Only the opening throw
    /// launches the nest here, since the rethrow already launched at Nest_Gone.
    /// </summary>
    void OnAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (_State == BeanState.InitialThrow || _State == BeanState.CatchAndThrow)
        {
            if (_State == BeanState.InitialThrow)
            {
                Nest.Launch(transform.position.x, _ThrowAngles[Singleton<GameSequenceController>.Instance.Difficulty]);
            }

            _State = BeanState.Walking;
            _Anim.state.SetAnimation(0, "Doofus_Walk", true);
            _Anim.state.TimeScale = 1.5f;
        }
    }

    // Update is called once per frame
    void Update () {
        // While blocked or reacting, recalibrate every frame so the pose held now becomes neutral
        // on resume, and face the side the nest is on.
        if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || 
            Time.timeScale < 1.0f || _State == BeanState.Reacting || Singleton<GameSequenceController>.Instance.FasterShowing)
        {
            _FrameCounter = 0;
            CalibrateAccelerometer();
            if (Nest.transform.position.x > transform.position.x)
            {
                transform.localScale = new Vector3(0.5f, 0.5f);
            }
            else
            {
                transform.localScale = new Vector3(-0.5f, 0.5f);
            }
            return;
        }

        // Keeps recalibrating for five frames after any block, and on every frame until a reading
        // is captured.
        if (_FrameCounter < 5 || !_Calibrated)
        {
            CalibrateAccelerometer();
            ++_FrameCounter;
        }

        // The calibrated reading is normalized before z is dropped, so the x,y length is the sine
        // of the tilt from neutral; a squared length of 0.05 is about 13 degrees.
        _Accel = GetAccelerometer().normalized;

        if (_State == BeanState.Walking) {
            if (_Accel.sqrMagnitude > 0.05f) {
                if(_Accel.x >= 0)
                {
                    transform.localScale = new Vector3(-0.5f, 0.5f);
                }
                else
                {
                    transform.localScale = new Vector3(0.5f, 0.5f);
                }
            }

            var x = transform.position.x;
            // The walk limit is 80% of the orthographic half-width, e.g. size 5 at 16:9 gives
            // about 7.1; past a limit only inward movement is allowed.
            var camWidth = Controller.MainCamera.aspect * Controller.MainCamera.orthographicSize * 0.8f;
            if (x > -camWidth && _Accel.x < 0) {
                transform.Translate(Time.deltaTime * new Vector3(_Accel.x, 0, 0) * WalkSpeed);
            } else if (x < camWidth && _Accel.x > 0) {
                transform.Translate(Time.deltaTime * new Vector3(_Accel.x, 0, 0) * WalkSpeed);
            }
        } else {
            transform.localScale = new Vector3(0.5f, 0.5f);
        }
    }

    public void Catch()
    {
        _Anim.state.SetAnimation(0, "Doofus_Catch_Throw", false);
        _State = BeanState.CatchAndThrow;
        //Dispatch the audio.
        Controller.Audio.PlayOneShot(Controller.HiveCatchSFX);
    }

    public void React()
    {
        _Anim.state.SetAnimation(0, "Doofus_Nest_Bounce_Settle_Reaction", false);
        _State = BeanState.Reacting;
    }
    
    /// <summary>
    /// A zero reading leaves the previous matrix and _Calibrated untouched.
    /// </summary>
    private void CalibrateAccelerometer() {
        var accel = Input.acceleration;
        if (accel == Vector3.zero) {// a/k.a. accelerometer not available
            return;
        }
        var accelFlat = new Vector3(0f, 0f, -1f);
        var rot = Quaternion.FromToRotation(accelFlat, accel);        
        var mat = Matrix4x4.TRS(Vector3.zero, rot, Vector3.one);
        _CalibrationMatrix = mat.inverse;
        _Calibrated = true;
    }

    private Vector3 GetAccelerometer()
    {
        return _CalibrationMatrix.MultiplyVector(Input.acceleration.normalized);
    }
}
