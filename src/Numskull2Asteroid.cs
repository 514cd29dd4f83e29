/*
 * Handles an asteroid in a tap-to-clear minigame. Once the game is ready, it gets a single force
 * toward Numskull, applied off-centre so it also spins. Pressing a Large or Medium asteroid may,
 * by chance, split it into pieces: Large spawns AsteroidPrefabs[1] and Medium spawns
 * AsteroidPrefabs[0]. The asteroid then plays a poof, turns off its collider and sprite, and
 * destroys itself when the poof ends. Contact with the Player-tagged collider fails the game.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;
using JalraTra.Core.Common;
using System.Collections;

public class Numskull2Asteroid : MonoBehaviour, IPointerDownHandler
{

    /// <summary>
    /// Chance that a tapped non-Small asteroid splits, by difficulty 0 to 5, tested as Random.value
    /// &lt;= p; for example, 0.75 at difficulty 5.
    /// </summary>
    public static float[] BreakProbabilities = new float[] {
        0.3f, 0.3f, 0.35f, 0.4f, 0.5f, 0.75f
    };

    /// <summary>
    /// Number of pieces spawned on a split, by difficulty.
    /// </summary>
    public static int[] MaxBreakage = new int[] {
        2, 2, 3, 3, 3, 4
    };

    public enum AsteroidType {
        Small, Medium, Large
    }

    public Numskull2Controller Controller;
    public AsteroidType Type = AsteroidType.Large;
    public SkeletonAnimation PoofAnim;

    public float FloatForce = 35f;
    public float ForceOffset = 3f;
    private Rigidbody2D _Rigidbody;

    IEnumerator Start() {
        //Wait until game is ready to begin
        while (Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing || Singleton<PauseController>.Instance.Visible) {
            yield return null;
        }
        _Rigidbody = GetComponent<Rigidbody2D>();
        // Pushes toward Numskull at a random offset from the asteroid so it also spins.
        _Rigidbody.AddForceAtPosition((Controller.Numskull.position - transform.position).normalized * FloatForce, (Vector2)transform.position + Random.insideUnitCircle * ForceOffset);
    }

    public void OnPointerDown(PointerEventData eventData) {
        //Asteroid has been popped!
        if (Type != AsteroidType.Small) {
            var r = Random.value;
            if (r <= BreakProbabilities[Singleton<GameSequenceController>.Instance.Difficulty]) {
                //Create splits
                var dir = (Controller.Numskull.position - transform.position).normalized;
                // The two perpendiculars to the Numskull direction; pieces alternate sides, each pair
                // further out than the last, so they do not stack.
                var side = new Vector3(dir.y, -dir.x, 0);
                var otherSide = new Vector3(-dir.y, dir.x, 0);
                var max = MaxBreakage[Singleton<GameSequenceController>.Instance.Difficulty];
                for (int i = 0; i < max; i++) {
                    var pos = transform.position;
                    // Integer i / 2 sets the distance. i=0 goes to side ×0.5r, i=1 to otherSide
                    // ×0.5r, i=2 to side ×1r, and i=3 to otherSide ×1r.
                    pos += (i % 2 == 0 ? side : otherSide) * GetComponent<CircleCollider2D>().radius * 0.5f * (i / 2 + 1);
                    var go = Instantiate(Type == AsteroidType.Large ? Controller.AsteroidPrefabs[1] : Controller.AsteroidPrefabs[0], pos, Quaternion.identity);
                    // Each piece gets the controller and the game scene as parent, so its own
                    // Start, taps and splits behave like the original's.
                    go.GetComponent<Numskull2Asteroid>().Controller = Controller;
                    go.transform.SetParent(Controller.GameScene.transform);
                }
            }
        }
        Controller.Audio.PlayOneShot(Controller.AsteroidPopSFX);
        PoofAnim.gameObject.SetActive(true);
        // With the collider off, the asteroid can't be tapped again or hit Numskull while the poof
        // plays. The object itself lasts until the poof's Complete fires.
        GetComponent<Collider2D>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = false;
        PoofAnim.state.Complete += OnAnimComplete;
    }

    void OnAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            Controller.Audio.PlayOneShot(Controller.NumskullHitSFX);
            Controller.Fail();
        }
    } 

}
