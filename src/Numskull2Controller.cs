/*
 * Sets up a survive-the-timer minigame. Before the base start it spawns four or five random
 * asteroids inside the screen's world bounds, each at least MinDistance from Numskull, and nudges
 * overlapping ones apart. Reaching the 5 s timeout wins. Victory shows the cutscene, starts a
 * delayed looping sound, hides the game scene and moves on as a win when the cutscene ends. Both
 * outcome handlers and the timeout do nothing once _GameOver is set.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using JalraTra.Core.Common;
using System.Collections;

public class Numskull2Controller : MiniGame {
    public const float MinDistance = 3.5f;

    public Camera MainCamera;
    public GameObject[] AsteroidPrefabs;
    public Transform Numskull;
    public AudioSource Audio;

    [Header("AudioClips")]
    public AudioClip LassooLoopSFX;
    public AudioClip AsteroidPopSFX;
    public AudioClip NumskullHitSFX;
    public AudioClip NumskullCrushSFX;

    /// <summary>
    /// Only the zero centre of this default matters; Start replaces the extents from the camera.
    /// </summary>
    public Bounds WorldBounds = new Bounds(Vector3.zero, new Vector3(8f, 5f));

    public override float TimeLimit {
        get { return 5f; }
    }

    protected override IEnumerator Start() {
        // The screen's top-right corner in world space is used as the half-size, so with the
        // camera centred on the origin the bounds span the visible area.
        WorldBounds.extents = MainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1));
        // Integer Random.Range excludes its upper bound, so this yields 4 or 5.
        var numAsteroids = Random.Range(4, 6);
        for (int i = 0; i < numAsteroids; i++) {
            var x = Random.Range(WorldBounds.min.x, WorldBounds.max.x);
            var y = Random.Range(WorldBounds.min.y, WorldBounds.max.y);
            var pos = new Vector3(x, y, 0);
            // Redraws until the point is at least 3.5 from Numskull.
            while (Vector3.Distance(Numskull.position, pos) < MinDistance) {
                x = Random.Range(WorldBounds.min.x, WorldBounds.max.x);
                y = Random.Range(WorldBounds.min.y, WorldBounds.max.y);
                pos = new Vector3(x, y, 0);
            }
            var go = Instantiate(AsteroidPrefabs[Random.Range(0, AsteroidPrefabs.Length)], pos, Quaternion.identity);

            // Every collider within the new asteroid's radius, including its own, moves straight
            // away from Numskull by half its own radius. Each one must be a CircleCollider2D for
            // the radius read.
            var cols = Physics2D.OverlapCircleAll(pos, go.GetComponent<CircleCollider2D>().radius);
            foreach (var item in cols) {
                item.transform.Translate((item.transform.position - Numskull.position).normalized * (item as CircleCollider2D).radius * 0.5f);
            }

            go.GetComponent<Numskull2Asteroid>().Controller = this;
            go.transform.SetParent(GameScene.transform);
        }
        yield return base.Start();
    }

    /// <summary>
    /// A timeout means Numskull survived, so it wins unless the game already ended.
    /// </summary>
    protected override void HandleTimeOut() {
        if (_GameOver) {
            return;
        }
        Win();
    }

    protected override void HandleFailure() {
        if (_GameOver) {
            return;
        }
        DOTweenExtensions.Wait(0.05f, () => {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });
        DOTweenExtensions.Wait(0.7f, () => {
            Audio.PlayOneShot(NumskullCrushSFX);
        });
        base.HandleFailure();
    }

    protected override void HandleVictory() {
        // Victory is handled here without base.HandleVictory. It stops and hides the timer, sets
        // _GameOver and plays VictoryAnimation on the cutscene before handing off to the sequence.
        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        DOTweenExtensions.Wait(0.7f, () => {
            Audio.clip = LassooLoopSFX;
            Audio.loop = true;
            Audio.Play();
        });
        if (TitleAnim != null) {
            TitleAnim.gameObject.SetActive(false);
        }
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        _GameOver = true;
        CutsceneAnimation.AnimationName = VictoryAnimation;
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.Complete += (state, index, loop) => {
            Audio.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };
        GameScene.SetActive(false);
    }

}
