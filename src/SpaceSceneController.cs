/*
 * Sets up the space minigame. Start sizes the play area to the camera view and reshapes the edge
 * collider into a closed rectangle around it. It then places the player, puts the helmet at least
 * MinDistance away, and adds a difficulty-dependent number of asteroids kept clear of both. The
 * helmet is pushed only after the base start completes. Victory plays its sound at once, while
 * failure schedules its sound 0.475 s later. Difficulty indexes two six-entry tables, so it must
 * be 0 to 5.
 */
using System.Collections;
using System.Collections.Generic;
using JalraTra.Core.Common;
using UnityEngine;

public class SpaceSceneController : MiniGame
{
    public const float MinDistance = 3.75f;

    /// <summary>
    /// Seconds allowed per difficulty level 0 to 5; higher levels get less time.
    /// </summary>
    private static float[] TimeLimits = new[]
    {
        7.0f, 6.0f, 5.5f, 5.0f, 4.5f, 4.0f
    };

    /// <summary>
    /// Asteroid count per difficulty: level 0 spawns none, and levels 3 and 4 both spawn three.
    /// </summary>
    private static int[] AsteroidMap = new[]
    {
        0, 1, 2, 3, 3, 4
    };

    public Camera MainCamera;
    public GameObject Player;
    public GameObject Helmet;
    public GameObject AsteroidPrefab;
    public EdgeCollider2D WorldCollider;

    public Bounds WorldBounds = new Bounds(Vector3.zero, new Vector3(8.0f, 5.0f));

    public AudioSource Audio;
    [Header("Audio Clips")]
    public AudioClip WinSFX;
    public AudioClip FailSFX;

    public override float TimeLimit => TimeLimits[Singleton<GameSequenceController>.Instance.Difficulty];

    protected override IEnumerator Start()
    {
        // When play is blocked, this waits a single frame and then carries on with setup.
        if (Paused ||
            GameOver ||
            Singleton<ScoreScreenController>.Instance.IsVisible ||
            Singleton<GameSequenceController>.Instance.FasterShowing ||
            Time.timeScale < 1) {
            yield return null;
        }
        // Top-right screen corner in world units; if the camera is centred on the origin, this is
        // the half-size of the view, e.g. (8, 5) gives a 16 by 10 area.
        WorldBounds.extents =
            MainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1.0f));

        // The collider needs at least five points; the fifth repeats the first to close the
        // rectangle.
        var pts = WorldCollider.points;
        pts[0] = new Vector2(-WorldBounds.extents.x, WorldBounds.extents.y);
        pts[1] = new Vector2(WorldBounds.extents.x, WorldBounds.extents.y);
        pts[2] = new Vector2(WorldBounds.extents.x, -WorldBounds.extents.y);
        pts[3] = new Vector2(-WorldBounds.extents.x, -WorldBounds.extents.y);
        pts[4] = new Vector2(-WorldBounds.extents.x, WorldBounds.extents.y);

        WorldCollider.points = pts;

        // The player's x stays 0.5 short of the right edge.
        var x = Random.Range(WorldBounds.min.x, WorldBounds.max.x - 0.5f);
        var y = Random.Range(WorldBounds.min.y, WorldBounds.max.y);

        Player.transform.position = new Vector3(x, y, 0);

        x = Random.Range(WorldBounds.min.x, WorldBounds.max.x);
        y = Random.Range(WorldBounds.min.y, WorldBounds.max.y);
        var newPos = new Vector3(x, y, 0);
        // Redraws until the helmet is at least 3.75 units from the player; redraws keep x 1.5
        // inside the left edge.
        while (Vector3.Distance(Player.transform.position, newPos) < MinDistance)
        {
            x = Random.Range(WorldBounds.min.x + 1.5f, WorldBounds.max.x);
            y = Random.Range(WorldBounds.min.y, WorldBounds.max.y);
            newPos = new Vector3(x, y, 0);
        }
        Helmet.transform.position = newPos;

        for (var i = 0; i < AsteroidMap[Singleton<GameSequenceController>.Instance.Difficulty]; ++i)
        {
            var asteroid = Instantiate(AsteroidPrefab);
            asteroid.transform.parent = GameScene.transform;

            x = Random.Range(WorldBounds.min.x, WorldBounds.max.x);
            y = Random.Range(WorldBounds.min.y, WorldBounds.max.y);
            var asteroidPos = new Vector3(x, y, 0);
            // Asteroids only need half that clearance, 1.875 units, from both the player and the
            // helmet.
            while (Vector3.Distance(Player.transform.position, asteroidPos) < MinDistance/2 
                || Vector3.Distance(Helmet.transform.position, asteroidPos) < MinDistance/2)
            {
                x = Random.Range(WorldBounds.min.x, WorldBounds.max.x);
                y = Random.Range(WorldBounds.min.y, WorldBounds.max.y);
                asteroidPos = new Vector3(x, y, 0);
            }
            asteroid.transform.position = asteroidPos;
        }

        // The helmet stays still until the base start has finished.
        yield return base.Start();

        Helmet.GetComponent<SpaceHelmet>().Initialize();
    }

    /// <summary>
    /// Editor outline of the play area, always centred on the origin.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(Vector3.zero, WorldBounds.size);
    }

    protected override void HandleVictory()
    {
        Audio.PlayOneShot(WinSFX);
        base.HandleVictory();
    }

    protected override void HandleFailure()
    {
        // Only the sound is delayed by 0.475 s; base failure handling runs immediately.
        DOTweenExtensions.Wait(
            0.475f,
            () =>
            {
                Audio.PlayOneShot(FailSFX);
            }
        );
        base.HandleFailure();
    }
}
