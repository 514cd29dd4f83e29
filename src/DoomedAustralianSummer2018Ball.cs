/*
 * Moves a volleyball and reports what it touches. While the ball is kinematic, trigger contacts
 * with Player or Obstacle objects raise the matching event. BounceTowards hands the ball to
 * physics with a computed launch velocity. A coroutine then raises OnBallPassedTargetLimit once
 * the ball crosses the target's x.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class DoomedAustralianSummer2018Ball : MonoBehaviour
{
    [SerializeField] private Collider2D volleyball;
    [SerializeField] private Rigidbody2D ballRigidBody;

    public bool IsKinematic
    {
        get { return ballRigidBody.isKinematic; }
        set { ballRigidBody.isKinematic = value; }
    }

    public event System.Action OnPlayerCollision;
    public event System.Action OnGroundCollision;
    public event System.Action OnBallPassedTargetLimit;

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Contacts count only while the ball is kinematic. BounceTowards clears that, so after one
        // reported contact no more are reported until IsKinematic is set again.
        if(!IsKinematic) //Ball is in play
            return;

        // The Player tag is checked first, and an event with no subscribers is skipped.
        if (other.CompareTag("Player") && OnPlayerCollision != null)
        {
            OnPlayerCollision();
        }
        else if (other.CompareTag("Obstacle") && OnGroundCollision != null)
        {
            OnGroundCollision();
        }
    }

    public void BounceTowards(Vector3 targetPoint)
    {
        float distanceToTarget = Vector3.Distance(transform.position, targetPoint);

        Vector3 direction = new Vector3(targetPoint.x, targetPoint.y, 0) - new Vector3(transform.position.x, transform.position.y, 0);
        float horizontalDistance = direction.x;
        Vector3 normalizedVector = direction.normalized;

        // The launch speed is set so the ball peaks at the height targetPoint.y, with equal rise
        // and fall times. With gravity -9.81, y 2 and an x distance of 3, the speed is about 6.26
        // up, the flight lasts about 1.28 s and the x speed is about 2.35.
        float initialYVelocity = Mathf.Sqrt(-2f * Physics2D.gravity.y * targetPoint.y);
        float riseTime = Mathf.Sqrt(-2f * targetPoint.y / Physics2D.gravity.y);
        float fallTime = Mathf.Sqrt(-2f * targetPoint.y / Physics2D.gravity.y);
        float flightTime = riseTime + fallTime;
        float xVelocity = horizontalDistance / flightTime;

        ballRigidBody.isKinematic = false;
        ballRigidBody.velocity = new Vector3(xVelocity, initialYVelocity, 0);

        StartCoroutine(WaitForBallToClearHorizontalPosition(targetPoint));
    }

    private IEnumerator WaitForBallToClearHorizontalPosition(Vector3 targetPoint)
    {
        Vector3 planeDirection = Vector3.right;

        // For a target at x 3 the direction is left, so the wait lasts while the ball's x is at
        // most 3; for a negative target x it lasts until the ball passes left of it.
        if (targetPoint.x >= 0)
            planeDirection = Vector3.left;
        yield return new WaitWhile(() => {
            return IsPointInsideHalfPlane(transform.position, targetPoint, planeDirection);
        });

        if (OnBallPassedTargetLimit != null)
            OnBallPassedTargetLimit();
    }

    private bool IsPointInsideHalfPlane(Vector2 point, Vector2 planeOrigin, Vector2 dir)
    {
        // The direction here is purely horizontal, so only the x difference decides the result.
        return Vector2.Dot(point - planeOrigin, dir) >= 0;
    }
}
