using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;
using JalraTra.Core.Common;

// A bean in the TrainJumpSceneController mini-game.
public class TrainBeanBeahviour : MonoBehaviour 
{
    // How quickly do they walk?
    [SerializeField] private float  _WalkSpeed = 1.0f;

    // How high do they jump?
    [SerializeField] private float  _JumpHeight = 2.0f;

    // How quickly do they fall?
    [SerializeField] private float  _FallSpeed = 2.0f;

    // The six possible states.
    public enum State { Walking, Jumping, Falling, Dead, Safe, Failure }

    // The state.
    private State                   _State;

    // Animation integrator for the jump curve.
    private float                   _Integrator = 0.0f;

    // Starting Y position. Last resting place before falling.
    private float                   _StartY = 0.0f;

    // Set when another bean has failed.
    private bool                    _GameIsOver;

    // Controller.
    public TrainJumpSceneController Controller;

    // Phone, for falling state.
    public GameObject               Phone;

    // The beans can use any curve they want.
    public AnimationCurve           JumpCurve;

    // Shadow (for jumping).
    public Transform                Shadow;

    // Track the animation.
    private SkeletonAnimation       _Animation;

    // Returns state.
    public State CurrentState { get { return _State; } }

    // Another bean failed. Prevents this bean from falling afterwards.
    public void GameIsOver()
    {
        // Only affects the gap check; beans already falling keep falling.
        _GameIsOver = true;
    }

    // Mark this for instant failure. Used during the secondary failure animation.
    public void MarkForFailure()
    {
        // Overrides any state, including Safe, to play the look animation.
        SetState(State.Failure);
    }

    // Touch or mouse was pressed.
    public void JumpPressed()
    {
        if (_State == State.Walking)
        {
            SetState(State.Jumping);
        }
    }

    // Initialize.
    void Start()
    {
        _StartY = transform.position.y;
        _Animation = GetComponent<SkeletonAnimation>();

        // Begin walking state
        SetState(State.Walking);
    }

    void Update()
    {
        // Exit early if game is over
        if ( Controller.Paused ||  Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        // Walking and jumping both advance x, so a jump carries the bean across the gap.
        if (_State == State.Walking || _State == State.Jumping)
        {
            // Move right
            transform.Translate(Vector3.right * _WalkSpeed * Time.deltaTime * Controller.Speed);

            // Move the shadow with the body
            Shadow.transform.position = new Vector3(transform.position.x, Shadow.transform.position.y, Shadow.transform.position.z);

            if (_State == State.Jumping)
            {
                // Set position using the jump curve
                transform.position = new Vector3(transform.position.x, _StartY + _JumpHeight * JumpCurve.Evaluate(_Integrator), transform.position.z);

                // Landing goes back to Walking at ground height; a landing inside the gap then
                // falls next frame.
                if (_Integrator >= 1.0f)
                {
                    _Integrator = 0.0f;
                    SetState(State.Walking);
                }

                // Reaching 4.41 while still in the air also counts as safe.
                if (transform.position.x >= 4.41f)
                    SetState(State.Safe);

                // The curve is sampled from 0 to 1, so a jump lasts 1 / Speed seconds; at Speed 2
                // that is 0.5 s.
                _Integrator += Time.deltaTime * Controller.Speed;
            }

            if (_State == State.Walking)
            {
                // There is a gap in the platform
                if (transform.position.x >= 2.25f)
                {
                    // The gap spans x 2.25 to 3.08; walking inside it falls unless another bean
                    // already failed.
                    if (transform.position.x < 3.08f)
                    {
                        if (!_GameIsOver)
                            SetState(State.Falling);
                    }
                }

                // Checkpoint for victory
                if (transform.position.x >= 4.41f)
                {
                    SetState(State.Safe);
                }
            }
        }
        else if (_State == State.Falling)
        {
            transform.Translate(Vector3.down * _FallSpeed * Time.deltaTime);

            // Out of bounds
            if (transform.position.y < -6.0f)
                SetState(State.Dead);
        }
    }

    void SetState(State s)
    {
        _State = s;

        switch (s)
        {
            case State.Walking:
            // Zero out integrator
            _Integrator = 0.0f;

            // Zero out position (in case it was left above the starting level from jumping)
            transform.position = new Vector3(transform.position.x, _StartY, transform.position.z);

            // Play walking animation
            _Animation.AnimationName = "walk";
            _Animation.loop = true;
            // Walk animation plays faster on harder difficulties, matching movement speed.
            _Animation.timeScale = Controller.Speed;
                break;

            case State.Jumping:
            _Integrator = 0.0f;

            // Freeze the animation and play the jump sound
            _Animation.timeScale = 0.0f;
            Controller.GetComponent<AudioSource>().Play();
                break; 

            case State.Falling:
            Phone.SetActive(true);

            // Play falling animation
            _Animation.AnimationName = "negative_fall";
            _Animation.loop = false;
            // Unsubscribed in FallComplete so the handler runs only once.
            _Animation.state.Complete += this.FallComplete;

            // Change Z value for falling
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.17f);

            // Disable shadow
            Shadow.gameObject.SetActive(false);

            // Play SFX.
            Controller.Audio.PlayOneShot(Controller.FailSFX);
                break;

            case State.Safe:
                // Hide
                gameObject.SetActive(false);
                Shadow.gameObject.SetActive(false);

                Controller.MarkSafe();
                break;

            case State.Dead:
                // Hide
                gameObject.SetActive(false);

                // Tell controller
                DOTweenExtensions.Wait(0.5f, delegate
                {
                    Controller.Fail();
                });
                break;

            case State.Failure:
                _Animation.timeScale = 1.0f;
                _Animation.state.SetAnimation(0, "negative_look_01", false);
                break;
        }
    }

    // Freeze the animation once the fall is complete.
    private void FallComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    { 
        // Freezing on the last frame keeps the bean in its fallen pose.
        _Animation.state.Complete -= this.FallComplete;
        _Animation.timeScale = 0.0f; // Let the game stop the other beans
    }
}
