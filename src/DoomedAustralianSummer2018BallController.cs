/*
 * Drives one ball from drop to removal. Until the ball touches something, Update lowers it along
 * ballFallCurve over dropLength seconds. It also keeps a shadow under the ball that grows toward
 * groundBallShadowScale as the ball nears the ground. A player contact bounces the ball to the
 * success target and a ground contact to the failure target. When the ball passes that target's x,
 * the matching event is raised and the object destroys itself, raising OnBallDestroy.
 */
using UnityEngine;

public class DoomedAustralianSummer2018BallController : MonoBehaviour
{
    [Header("----- Ball -----")]
    [SerializeField] private DoomedAustralianSummer2018Ball ball;
    [SerializeField] private AnimationCurve ballFallCurve;

    [Header("----- Shadow -----")]
    [SerializeField] private Transform ballShadow;

    private float initialBallHeight;
    private float groundLevel;
    private float dropStartTime;
    private float dropLength;
    /// <summary>
    /// Cleared by either contact, which stops Update's scripted fall so physics takes over the
    /// bounce.
    /// </summary>
    private bool onInitalDrop = true;

    /// <summary>
    /// Shadow scale when the ball is at ground level.
    /// </summary>
    [SerializeField] private Vector3 groundBallShadowScale = Vector3.zero;
    private Vector3 initialShadowScale = Vector3.zero;

    private Vector3 failedBounceTarget = Vector3.zero;
    private Vector3 successBounceTarget = Vector3.zero;

    public event System.Action OnPlayerBallCollision;
    public event System.Action OnBallGrounded;
    public event System.Action OnBallVolley;
    public event System.Action OnBallGroundedOut;

    /// <summary>
    /// Raised from OnDestroy with this controller, after the volley or grounded-out event.
    /// </summary>
    public event DoomedAustiralianSummer2018BallControllerDelegate OnBallDestroy;
    public delegate void DoomedAustiralianSummer2018BallControllerDelegate(DoomedAustralianSummer2018BallController delegateController);

    private void Start()
    {
        ball.IsKinematic = true;

        // Initialize also sets dropStartTime, so whichever of the two runs later starts the fall
        // clock.
        dropStartTime = Time.time;

        initialBallHeight = ball.transform.localPosition.y;

        initialShadowScale = ballShadow.transform.localScale;

        ball.OnGroundCollision += HandleGroundCollision;
        ball.OnPlayerCollision += HandlePlayerCollision;
    }

    private void OnDestroy()
    {
        if(OnBallDestroy != null)
        {
            OnBallDestroy(this);
        }

        ball.OnGroundCollision -= HandleGroundCollision;
        ball.OnPlayerCollision -= HandlePlayerCollision;
    }

    private void Update()
    {
        Vector3 ballPosition = ball.transform.position;
        Vector3 shadowPosition = ballShadow.transform.position;

        // Only the shadow's x follows the ball; its y and z stay where they are.
        if (!Mathf.Approximately(ballPosition.x, shadowPosition.x))
        {
            shadowPosition.x = ballPosition.x;
        }
        ballShadow.transform.position = shadowPosition;

        // InverseLerp gives 0 at the start height and 1 at the ground; with a start height of 4, a
        // ground of 0 and the ball at 1, the fraction is 0.75.
        ballShadow.localScale = Vector3.Lerp(initialShadowScale, groundBallShadowScale, Mathf.InverseLerp(initialBallHeight, groundLevel, ball.transform.localPosition.y));

        if (onInitalDrop)
        {
            Vector3 localPosition = ball.transform.localPosition;
            // The time fraction goes from 0 to 1 over dropLength and is shaped by the curve; with
            // a 2 s drop, one second in evaluates the curve at 0.5.
            localPosition.y = Mathf.Lerp(initialBallHeight,
                                         groundLevel,
                                         ballFallCurve.Evaluate(Mathf.InverseLerp(dropStartTime, dropStartTime + dropLength, Time.time)));

            ball.transform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// Needs to be called to give the ground height, drop time and both bounce targets; until then
    /// groundLevel and dropLength are 0.
    /// </summary>
    public void Initialize(Transform groundLevel, float dropTime, Vector3 successHitTarget, Vector3 failureTarget)
    {
        onInitalDrop = true;

        this.groundLevel = groundLevel.transform.localPosition.y;

        successBounceTarget = successHitTarget;
        failedBounceTarget = failureTarget;

        dropStartTime = Time.time;

        dropLength = dropTime;

        ball.IsKinematic = true;
    }

    private void HandlePlayerCollision()
    {
        onInitalDrop = false;

        ball.BounceTowards(successBounceTarget);

        // The exit handler is subscribed for this bounce only and removes itself when it runs.
        ball.OnBallPassedTargetLimit += HandleBallExitSuccess;

        if (OnPlayerBallCollision != null)
            OnPlayerBallCollision();
    }

    private void HandleGroundCollision()
    {
        onInitalDrop = false;

        ball.BounceTowards(failedBounceTarget);

        ball.OnBallPassedTargetLimit += HandleBallExitFailure;

        if (OnBallGrounded != null)
            OnBallGrounded();
    }

    private void HandleBallExitFailure()
    {
        ball.OnBallPassedTargetLimit -= HandleBallExitFailure;

        if(OnBallGroundedOut != null)
        {
            OnBallGroundedOut();
        }
        // Destroy also triggers OnDestroy, which raises OnBallDestroy and drops the ball
        // subscriptions.
        Destroy(gameObject);
    }

    private void HandleBallExitSuccess()
    {
        ball.OnBallPassedTargetLimit -= HandleBallExitSuccess;

        if (OnBallVolley != null)
            OnBallVolley();

        Destroy(gameObject);
    }
}
