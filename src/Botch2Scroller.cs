/*
 * Moves its object left each frame at its own Speed times the controller's. It either wraps a UI
 * strip or recycles a world-space obstacle, which counts as passed on each respawn. Touching a
 * grounded player halts every scroller and fails the game once the stop animation finishes.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;

public class Botch2Scroller : MonoBehaviour
{
    public bool WorldSpace;
    public float RespawnDelay;
    public Botch2Controller Controller;
    public float Speed = 1.0f;

    private float _Timer;
    private bool _RespawnFlag;

    public void Stop()
    {
        Speed = 0;
    }

    private void Update()
    {
        if (Controller.GameOver || Controller.Paused) {
            return;
        }

        if (JalraTra.Core.Common.Singleton<ScoreScreenController>.Instance.IsVisible) {
            return;
        }

        if (JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.FasterShowing) {
            return;
        }

        transform.Translate(Vector3.left * Time.deltaTime * Speed * Controller.Speed);

        if (!WorldSpace) {
            // UI strips wrap from anchored x −2550 to +2550, a 5100-unit loop, with y reset to 0.
            if (GetComponent<RectTransform>().anchoredPosition.x <= -2550) {
                GetComponent<RectTransform>().anchoredPosition = new Vector2(2550, 0);
            }
        } else {
            if (transform.position.x < -7.5f) {
                // The flag loads the countdown once per exit. It then falls by time times
                // controller speed, so a delay of 1 at speed 1.5 lasts about 0.67 s.
                if (!_RespawnFlag) {
                    _Timer = RespawnDelay;
                    _RespawnFlag = true;
                }

                if (_Timer <= 0) {
                    // Re-enters at local x 8.2, then reports the pass to the controller.
                    transform.localPosition = new Vector3(8.2f, 0, transform.localPosition.z);
                    _RespawnFlag = false;
                    Controller.ObstaclePassed();
                } else {
                    _Timer -= Time.deltaTime * Controller.Speed;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("Player")) {
            return;
        }

        // A jumping player clears the obstacle, so contact is ignored.
        if (Controller.PlayerJumping) {
            return;
        }

        SkeletonAnimation playerSkeleton = collision.GetComponent<SkeletonAnimation>();
        playerSkeleton.state.SetAnimation(0, "stop", false);
        Controller.PlayHitSFX();
        Controller.GameOver = true;

        // Stop everything...
        Botch2Scroller[] all = FindObjectsOfType<Botch2Scroller>();
        for (int i = 0; i < all.Length; i++) {
            all[i].Stop();
        }

        // Failure waits for the stop animation; the handler unsubscribes before calling Fail, so
        // it runs once.
        playerSkeleton.state.Complete += PlayerStopComplete;
    }

    private void PlayerStopComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        state.Complete -= PlayerStopComplete;
        FindObjectOfType<Botch2Controller>().Fail();
    }
}
