/*
 * Runs a mini-game in which a spinning dryer must be slowed to a stop before the timer ends. Start
 * waits briefly, picks a random spin direction and gives all three speed settings that direction's
 * sign. Spinning begins only once the dryer's start animation completes. Each frame, Update
 * accelerates the spin up to a cap. While the pointer is held, Update tracks which quadrant
 * collider lies under it. Each time the pointer enters the next quadrant in the spin direction,
 * the spin slows. Once the speed drops below a fifth of the start speed, the dryer straightens,
 * the timer stops and the game is won 0.5 s later.
 */
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

public class DryerSceneController : MiniGame
{
    public Camera MainCamera;
    public GameObject CutsceneBG;
    public SkeletonAnimation DryerAnim;
    public float SpinStartSpeed = 1;
    public float SpinMaxSpeed = 3;
    public float SpinAccel = 0.5f;
    public Collider2D[] Quadrants;
    public AudioSource Audio;
    public AudioSource LoopingAudio;

    [Header("Audio Clips")]
    public AudioClip GameStartSFX;
    public AudioClip SplatFailSFX;
    public AudioClip SuccessSFX;

    private bool _Spinning;
    private int _SpinDir = 1;
    private float _CurSpeed;

    private float _MouseDownTimer;
    private bool _MouseDown;
    private Collider2D _ActiveQuadrant;
    private Collider2D _TargetQuadrant;

    private float[] TimeMap = { 5, 4, 4, 3, 3, 3 };

    public override float TimeLimit
    {
        get
        {
            return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    protected override IEnumerator Start()
    {
        yield return base.Start();

        yield return new WaitForSeconds(0.25f);
        DryerAnim.timeScale = 1;

        int spinRand = UnityEngine.Random.Range(0, 2);
        if (spinRand == 1)
        {
            _SpinDir = -1;
        }
        else
        {
            _SpinDir = 1;
        }

        // Signing all three values makes speed and acceleration share the spin's direction. With
        // _SpinDir -1 and the defaults, they become -1, -3 and -0.5.
        SpinStartSpeed *= _SpinDir;
        SpinMaxSpeed *= _SpinDir;
        SpinAccel *= _SpinDir;
        _CurSpeed = SpinStartSpeed;

        Audio.PlayOneShot(GameStartSFX);

        // Only the start animation's end starts the spin; the handler then removes itself.
        AnimationState.CompleteDelegate startComplete = null;
        startComplete = delegate(AnimationState state, int index, int loop)
        {
            DryerAnim.state.Complete -= startComplete;
            DryerAnim.AnimationName = "spin";

            _Spinning = true;
            LoopingAudio.Play();
        };
        DryerAnim.state.Complete += startComplete;
    }

    protected override void HandleFailure()
    {
        CutsceneBG.SetActive(true);
        LoopingAudio.Stop();
        Audio.PlayOneShot(SplatFailSFX);

        base.HandleFailure();
    }

    protected override void HandleVictory()
    {
        CutsceneBG.SetActive(true);
        LoopingAudio.Stop();
        Audio.PlayOneShot(SuccessSFX);

        base.HandleVictory();
    }


    private void Update()
    {
        if (GameOver || Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        if (_Spinning == false)
            return;

        float accel = SpinAccel;

        // The checks compare magnitudes, so they work in both spin directions.
        if (Mathf.Abs(_CurSpeed) > Mathf.Abs(SpinMaxSpeed))
        {
            _CurSpeed = SpinMaxSpeed;
            accel = 0;
        }


        // With a start speed of 1, the win threshold is a magnitude of 0.2. Setting _Spinning to
        // false makes every later frame return early, so Win is scheduled only once.
        if (Mathf.Abs(_CurSpeed) < Mathf.Abs(SpinStartSpeed * 0.2f))
        {

            _CurSpeed *= 0.75f;
            SpinAccel = 0f;
            _Spinning = false;

            DryerAnim.transform.DORotate(Vector3.zero, 0.35f);

            Singleton<TimerBarController>.Instance.Stop();
            DOTweenExtensions.Wait(0.5f, () => { Win(); });
        }


        DryerAnim.transform.Rotate(0f, 0f, _CurSpeed * Time.deltaTime);
        _CurSpeed = _CurSpeed + accel * Time.deltaTime;

        // While the pointer is held, the first quadrant found under it becomes the active one
        // whenever none is set.
        if (Input.GetMouseButton(0))
        {
            _MouseDownTimer = 0;
            _MouseDown = true;
            if (_ActiveQuadrant == null)
            {
                for (int i = 0; i < Quadrants.Length; i++)
                {
                    if (Quadrants[i].OverlapPoint(MainCamera.ScreenToWorldPoint(Input.mousePosition)))
                    {
                        _ActiveQuadrant = Quadrants[i];

                        CalculateTargetQuadrant(i);

                        break;
                    }
                }
            }
        }

        if(Input.GetMouseButtonUp(0))
        {
            _MouseDown = false;
            _MouseDownTimer = 0;
        }

        if (_MouseDown)
        {
            for (int i = 0; i < Quadrants.Length; i++)
            {
                if (Quadrants[i].OverlapPoint(MainCamera.ScreenToWorldPoint(Input.mousePosition)))
                {
                    // Each entry into the target quadrant subtracts a step with the spin's own
                    // sign, so the speed's magnitude shrinks. With SpinAccel 0.5 and a 0.016 s
                    // frame, the step is 0.24.
                    if (Quadrants[i] == _TargetQuadrant)
                    {
                        _MouseDownTimer = 0;

                        _CurSpeed -= SpinAccel * Time.deltaTime * 30;
                        _ActiveQuadrant = _TargetQuadrant;

                        CalculateTargetQuadrant(i);

                        break;
                    }
                    else if (Quadrants[i] != _ActiveQuadrant)
                    {
                        _ActiveQuadrant = Quadrants[i];

                        CalculateTargetQuadrant(i);
                    }
                }
            }
        }

        if (_MouseDown)
        {
            _MouseDownTimer += Time.deltaTime;
        }
    }

    private void CalculateTargetQuadrant(int activeQuadrant)
    {
        // Steps one quadrant in the spin direction and wraps around. With four quadrants,
        // direction -1 from 0 gives -1, which becomes 3; direction 1 from 3 gives 4, and 4 % 4 is
        // 0.
        int targetIndex = activeQuadrant + _SpinDir;

        if (targetIndex < 0)
        {
            targetIndex = Quadrants.Length + targetIndex;
        }

        _TargetQuadrant = Quadrants[targetIndex % Quadrants.Length];
    }
}
