/*
 * Moves and animates Doomed along x. Each call to HandlePlayerTouchInput steps Doomed toward the
 * touch position at doomedSpeed, clamped to the range given to Initialize. Doomed's first moving
 * frame starts the run animation, and a touch within TOUCH_EPSILON or HandleTouchInputComplete
 * stops it. Every animation start swaps out the one stored Complete handler, which sets the
 * follow-up loop and state. While Jumping, Doomed does not move.
 */
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class DoomedAustralianSummer2018Behaviour : MonoBehaviour
{
    [Header("----- Doomed Australian Summer 2018 -----")]
    [SerializeField] private SkeletonAnimation doomedSkeletonAnimation;
    [SerializeField] private float doomedSpeed;

    private bool lastFrameMoving;

    private float lastFrameX;
    private float minXValue;
    private float maxXValue;

    private const string IDLE_ANIMATION = "idle";
    private const string JUMP_ANIMATION = "jump";
    private const string RUN_START_ANIMATION = "run_start";
    private const string RUN_LOOP_ANIMATION = "run_cycle";
    private const string RUN_STOP_ANIMATION = "run_stop";
    /// <summary>
    /// A touch within 0.1 local units of Doomed's x counts as arrived and stops the run.
    /// </summary>
    private float TOUCH_EPSILON = 0.1f;

    private enum DoomedAnimationState
    {
        Idle,
        RunningRampUp,
        Running,
        RunningRampDown,
        Jumping,
    }

    private enum DoomedAnimationTriggers
    {
        Idle,
        Run,
        Jump,
    }

    private DoomedAnimationState currentAnimationState;
    // The one Complete handler of the animation last started; each start replaces it.
    private Spine.AnimationState.CompleteDelegate animationComplete;

    public void Initialize(float minXValue, float maxXValue)
    {
        // These limits clamp every step; if Initialize is never called, both are 0 and Doomed
        // stays at x 0.
        this.minXValue = minXValue;
        this.maxXValue = maxXValue;
    }

    public void HandlePlayerTouchInput(float position)
    {
        // Arrival is checked even during a jump, so reaching the touch point there still calls
        // HandleTouchInputComplete.
        if (Mathf.Abs(transform.localPosition.x - position) <= TOUCH_EPSILON)
        {
            HandleTouchInputComplete();
        }
        else if (currentAnimationState != DoomedAnimationState.Jumping)
        {
            // The ramp-up animation plays only on the first moving frame, not on every frame of
            // the run.
            if (!lastFrameMoving)
            {
                StartRunning();
            }

            float normalizedDirection = Mathf.Sign(position - transform.localPosition.x);

            Vector3 currentScale = transform.localScale;
            // Moving right gives an x scale of -1 and moving left gives +1, which flips the sprite
            // to face the direction of travel.
            currentScale.x = -1 * normalizedDirection;
            transform.localScale = currentScale;

            // With doomedSpeed 5 and a 0.02 s frame, Doomed steps 0.1 units toward the touch.
            Vector3 currentPosition = transform.localPosition + (Vector3.right * normalizedDirection) * (doomedSpeed * Time.deltaTime);

            currentPosition.x = Mathf.Clamp(currentPosition.x, minXValue, maxXValue);

            transform.localPosition = currentPosition;

            lastFrameMoving = true;

        }

        lastFrameX = transform.localPosition.x;
    }

    public void HandleTouchInputComplete()
    {
        // The stop animation plays only if the previous input frame moved.
        if (lastFrameMoving)
        {
            StopRunning();
        }

        lastFrameMoving = false;
    }

    public void Jump()
    {

        // Setting Jumping blocks movement in HandlePlayerTouchInput until the jump's Complete
        // handler sets the state back to Idle.
        currentAnimationState = DoomedAnimationState.Jumping;
        var jumpTrack = doomedSkeletonAnimation.state.SetAnimation(0, JUMP_ANIMATION, false);
        // The previous handler is removed first so only one Complete handler stays attached.
        doomedSkeletonAnimation.state.Complete -= animationComplete;
        animationComplete = (state, index, loop) => { doomedSkeletonAnimation.state.SetAnimation(0, IDLE_ANIMATION, true); currentAnimationState = DoomedAnimationState.Idle; };
        doomedSkeletonAnimation.state.Complete += animationComplete;
    }

    #region Family Mode Animations

    private void StartRunning()
    {
        currentAnimationState = DoomedAnimationState.RunningRampUp;
        doomedSkeletonAnimation.state.SetAnimation(0, RUN_START_ANIMATION, false);
        doomedSkeletonAnimation.state.Complete -= animationComplete;
        // After the ramp-up finishes, the run cycle loops until StopRunning or Jump replaces it.
        animationComplete = (state, index, loop) => { currentAnimationState = DoomedAnimationState.Running; doomedSkeletonAnimation.state.SetAnimation(0, RUN_LOOP_ANIMATION, true); };
        doomedSkeletonAnimation.state.Complete += animationComplete;
    }

    private void StopRunning()
    {
        currentAnimationState = DoomedAnimationState.RunningRampDown;
        doomedSkeletonAnimation.state.SetAnimation(0, RUN_STOP_ANIMATION, false);
        doomedSkeletonAnimation.state.Complete -= animationComplete;
        // After the stop animation, Doomed loops the idle animation and can ramp up again on the
        // next moving frame.
        animationComplete = (state, index, loop) => { currentAnimationState = DoomedAnimationState.Idle; doomedSkeletonAnimation.state.SetAnimation(0, IDLE_ANIMATION, true); };
        doomedSkeletonAnimation.state.Complete += animationComplete;
    }
    #endregion
}
