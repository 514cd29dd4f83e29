/*
 * Drives a tap-to-flap plane. A tap sets a flag that FixedUpdate consumes, which replaces the
 * vertical velocity with an upward push, while gravity pulls the plane down on each physics step
 * and the nose tilts between MaxUpAngle and MaxDownAngle. A trigger tagged Goal ends the run with
 * a crash animation, timed sounds and a call to the controller's Fail. A trigger tagged Cloud
 * blocks any further flaps. Nothing moves while the controller is paused or over, the score screen
 * is visible, or the plane is dead.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class AirplaneBehavior : MonoBehaviour
{
    /// <summary>
    /// Mathf.Lerp maps 0 to this nose-up tilt and 1 to MaxDownAngle, so an interpolation value of
    /// 0.5 gives -20 degrees.
    /// </summary>
    public const float MaxUpAngle = 20f;
    public const float MaxDownAngle = -60f;

    public AirplaneSceneController Controller;

    public SkeletonAnimation Animation;

    public SpriteRenderer Shadow;
    public SpriteRenderer Cloud;

    public float Gravity = -9f;
    public float FlapSpeed = 100f;

    /// <summary>
    /// True while the nose swings toward the dive; false while it swings back up after a flap.
    /// </summary>
    private bool _Falling;
    private float _FallInterp;
    private float _RiseInterp;

    private Vector3 _Velocity = Vector3.zero;

    private bool _ScreenTap;

    /// <summary>
    /// Counts the one-second grace period before physics starts.
    /// </summary>
    private float _StartTimer;

    private bool _Dead;

    /// <summary>
    /// Set by a Cloud trigger; after that, taps no longer flap.
    /// </summary>
    private bool _CloudHit;

    public bool Dead => _Dead;

    /// <summary>
    /// Setting _Dead freezes the plane, because FixedUpdate and the trigger handler return early
    /// once it is true.
    /// </summary>
    public void Reset()
    {
        _Falling = false;
        _Dead = true;
        _RiseInterp = 0;
        _FallInterp = 0;

        transform.rotation = Quaternion.identity;
        GetComponent<Rigidbody2D>().velocity = Vector3.zero;
    }

    // Use this for initialization
    private void Start()
    {
        _Falling = false;
        _FallInterp = 0.35f;

        _CloudHit = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if(Controller.Paused || Controller.GameOver || _Dead || ScoreScreenController.Instance.IsVisible)
        {
            return;
        }
    }

    private void FixedUpdate()
    {
        if(Controller.Paused || Controller.GameOver || _Dead || ScoreScreenController.Instance.IsVisible)
        {
            return;
        }

        // A tap during the grace period ends it early, but _ScreenTap is not cleared here, so that
        // tap also flaps on the next step.
        if(_StartTimer < 1.0f)
        {
            _StartTimer += Time.deltaTime;

            if(_ScreenTap)
            {
                _StartTimer = 1.0f;
            }
        }
        else
        {
            if(!_Falling)
            {
                // The rise value falls at 7 per second from the last fall value, so a full dive
                // (1) swings back to nose-up in about 1/7 s. Lerp clamps negative values to
                // MaxUpAngle.
                _RiseInterp -= Time.deltaTime * 7;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(MaxUpAngle, MaxDownAngle, _RiseInterp)));

                if(_RiseInterp <= 0)
                {
                    _Falling = true;
                    _FallInterp = 0;
                }
            }
            else
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(MaxUpAngle, MaxDownAngle, _FallInterp)));
                // The dive tilt grows over one second and stays at MaxDownAngle once the value
                // reaches 1.
                _FallInterp += Time.deltaTime;
                _FallInterp = Mathf.Min(1, _FallInterp);
            }

            if(_ScreenTap && !_CloudHit)
            {
                _Falling = false;
                _RiseInterp = _FallInterp;
                // This replaces the velocity instead of adding to it. With FlapSpeed 100, a 0.02 s
                // step and AccelRate 1, the plane rises at 2 units/s.
                _Velocity = Vector3.up * FlapSpeed * Time.deltaTime * Controller.AccelRate;
            }

            // With Gravity -9, a 0.02 s step and AccelRate 1, the plane loses 0.18 units/s of
            // upward speed on each step.
            _Velocity += Vector3.up * Gravity * Time.deltaTime * Controller.AccelRate;
            // The body's velocity is overwritten from _Velocity on every step.
            GetComponent<Rigidbody2D>().velocity = _Velocity;
            // Clearing the flag makes one tap give exactly one flap.
            _ScreenTap = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(_Dead)
            return;

        if(col.CompareTag("Goal"))
        {
            _Dead = true;
            Controller.Audio.PlayOneShot(Controller.PlaneDive);

            Cloud.DOFade(0, 1);

            GetComponent<Rigidbody2D>().velocity = _Velocity = Vector3.zero;
            // Snaps the plane to a fixed ground height and levels it before the crash animation
            // plays.
            transform.position = new Vector3(transform.position.x, -0.942744f, transform.position.z);
            transform.up = Vector3.up;

            TimerBarController.Instance.Stop();
            TimerBarController.Instance.Hide();

            //hit ground, fail
            Animation.state.SetAnimation(0, "negative", false);
            Animation.loop = false;
            // When the non-looping animation finishes, it is frozen on its last frame, and Fail is
            // called 0.25 s later.
            Animation.state.Complete += delegate(Spine.AnimationState state, int index, int loop)
            {
                Animation.timeScale = 0;

                DOTweenExtensions.Wait(0.25f, delegate
                {
                    Controller.Fail();
                });
            };

            // The crash sound plays 0.35 s after impact and the second sound 0.2 s after that; the
            // shadow and all clouds stop at the same moment.
            DOTweenExtensions.Wait(0.35f, delegate
            {
                Controller.Audio.Stop();
                Controller.Audio.PlayOneShot(Controller.PlaneCrash);

                DOTweenExtensions.Wait(0.2f, delegate
                {
                    Controller.Audio.PlayOneShot(Controller.SeveredHead);
                });

                Shadow.gameObject.SetActive(false);
                Controller.StopAllClouds();
            });
        }
        else if(col.CompareTag("Cloud"))
        {
            // A cloud hit stops the timer and shows the Cloud sprite; the plane then falls until
            // it reaches the Goal trigger.
            TimerBarController.Instance.Stop();
            TimerBarController.Instance.Hide();
            _CloudHit = true;
            Cloud.gameObject.SetActive(true);
        }
    }

    public void Tap()
    {
        _ScreenTap = true;
    }
}
