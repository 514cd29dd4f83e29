/*
 * Moves the bouncing character in a trampoline minigame. It waits until the score screen, the
 * speed-up notice and the pause menu are gone, pauses 1.5 s, then jumps and launches itself on a
 * ballistic arc. Each contact with a Goal-tagged trampoline relaunches it toward a random x
 * between the two Target markers, until the difficulty's bounce count is used up. The next contact
 * freezes it and plays a final bounce, and the controller wins when that animation ends. Touching
 * an Obstacle fails the game and pins the body in place.
 */
using UnityEngine;
using Spine.Unity;
using JalraTra.Core.Common;
using System.Collections;

public class Numpty2Behavior : MonoBehaviour
{

    /// <summary>
    /// Relaunches allowed, by difficulty. For example, with 1 at difficulty 0, the first Goal
    /// contact relaunches (count 0 &lt; 1) and the second finishes the game.
    /// </summary>
    static int[] BounceGoal = new int[] {
        1, 2, 3, 4, 5, 6
    };

    static string NumptyJumpAnim = "Numpty_Jump";
    static string NumptyFallLoop = "Numpty_Fall_Loop";

    public Transform[] Target;
    public Numpty2SceneController Controller;

    private SkeletonAnimation _Anim;
    private int _BounceCount;

    IEnumerator Start() {
        _Anim = transform.GetChild(0).GetComponent<SkeletonAnimation>();
        //Wait until game is ready to begin
        while (Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing || Singleton<PauseController>.Instance.Visible) {
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        _Anim.state.SetAnimation(0, NumptyJumpAnim, false);
        // JumpComplete removes itself, so the fall loop is set only once, right after the jump.
        _Anim.state.Complete += JumpComplete;
        float f = Random.Range(Target[0].position.x, Target[1].position.x);
        Launch(new Vector3(0, Target[0].position.y, transform.position.z));
    }

    void JumpComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        _Anim.state.Complete -= JumpComplete;
        _Anim.state.SetAnimation(0, NumptyFallLoop, true);
    }

    void Update() {
        if (Controller.GameOver || Controller.Paused) {
            return;
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.CompareTag("Obstacle")) {
            Controller.Fail();
            // Resets the visual child's rotation, drops the body to a fixed ground height and
            // makes it kinematic with zero velocity, so physics no longer moves it.
            transform.GetChild(0).up = Vector3.up;
            transform.position = new Vector3(transform.position.x, -3.19f, transform.position.z);
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            GetComponent<Rigidbody2D>().isKinematic = true;
        }
        else if (col.CompareTag("Goal")) {
            if (_BounceCount < BounceGoal[Singleton<GameSequenceController>.Instance.Difficulty]) {
                var x = Random.Range(Target[0].position.x, Target[1].position.x);
                Launch(new Vector3(x, Target[0].position.y, transform.position.z));
                col.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Trampoline_Bounce", false);
                Controller.Audio.PlayOneShot(Controller.BounceSFX);
                _BounceCount++;
            }
            else {
                GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                GetComponent<Rigidbody2D>().isKinematic = true;
                _Anim.state.SetAnimation(0, "Positive_Trampoline_Bounce", false);
                col.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Trampoline_Bounce", false);
                // The win is deferred until the final bounce animation finishes;
                // FinalBounceComplete unsubscribes before calling Win.
                _Anim.state.Complete += FinalBounceComplete;
                Controller.GameOver = true;
                Controller.Audio.PlayOneShot(Controller.BounceSFX);
            }
        }
    }

    void FinalBounceComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        state.Complete -= FinalBounceComplete;
        Controller.Win();
    }

    /// <summary>
    /// Picks a velocity whose arc peaks at height 2.76 and comes down at targetLocation. upVel
    /// comes from v = sqrt(2gh), the rise and fall times from t = sqrt(2h/g), and vx covers the x
    /// gap in their sum. For example, with gravity -9.81 and start and target y at 0, upVel ≈ 7.36
    /// and each half takes ≈ 0.75 s, so a 3-unit gap gives vx = 2. Both heights must be below 2.76,
    /// or the square roots give NaN.
    /// </summary>
    void Launch(Vector3 targetLocation) {
        var distance = Vector3.Distance(transform.position, targetLocation);
        var direction = new Vector3(targetLocation.x, targetLocation.y, 0) - new Vector3(transform.position.x, transform.position.y, 0);
        var xVel = direction.x;
        var dir = direction.normalized;

        //calculate the fall time
        float maxHeight = 2.76f;
        float upVel = Mathf.Sqrt(-2f * Physics2D.gravity.y * (maxHeight - transform.position.y));
        float upTime = Mathf.Sqrt(-2f * (maxHeight - transform.position.y) / Physics2D.gravity.y);
        float downTime = Mathf.Sqrt(-2f * (maxHeight - targetLocation.y) / Physics2D.gravity.y);
        float tTime = upTime + downTime;

        //calculate the x velocity
        float vx = xVel / tTime;
        // Making the body dynamic lets gravity act on the velocity set next.
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().velocity = new Vector3(vx, upVel, 0);
    }

}
