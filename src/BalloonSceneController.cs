/*
 * Runs a balloon-catching minigame. Start turns four fixed screen positions into world points and
 * spawns one balloon prefab per position the difficulty calls for. Each balloon's BalloonBehavior
 * gets this controller as Controller, plus a brightness and a random drift. CatchBalloon steps a
 * frozen "4strings" animation forward one quarter per catch, and it wins once the catch count
 * reaches the difficulty's target. Failure and victory stop the looping Audio, queue one-shot
 * sounds through Wait, then hand over to the base handlers.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using System;
using System.Collections;
using UnityEngine;

public class BalloonSceneController : MiniGame
{
    [Header("Game Specific")]
    public Camera MainCamera;
    public GameObject BalloonPrefab;
    public CircleCollider2D HandCollider;
    public Transform HandAnchor;
    public Spine.Unity.SkeletonAnimation InGameAnim;
    [Header("Audio")]
    public AudioSource Audio;
    public AudioSource AudioOneShot;
    public AudioClip StringLoop;
    public AudioClip[] ConnectString;
    public AudioClip TrainZoom;
    public AudioClip[] Footsteps;

    public static Bounds WorldBounds = new Bounds(Vector3.zero, new Vector3(9.5f, 5.0f));
    /// <summary>
    /// Both tables are indexed by Difficulty and have six entries, so Difficulty must stay in 0 to
    /// 5. BalloonMap never exceeds 4, the number of spawn positions.
    /// </summary>
    private static float[] TimeLimits = new[] { 8.0f, 5.0f, 4.0f, 3.5f, 3.0f, 2.5f };
    private static int[] BalloonMap = new[] { 2, 3, 4, 4, 4, 4 };

    private Vector2[] _BalloonPositions;
    private int _CaughtBalloons;

    // Methods
    public override float TimeLimit => TimeLimits[Singleton<GameSequenceController>.Instance.Difficulty];
    
    public void CatchBalloon()
    {
        InGameAnim.state.ClearTracks();
        // The animation is rebuilt on every catch and then frozen, with both the skeleton and the
        // entry time scales at zero. It only ever shows the frame chosen below.
        var Entry = InGameAnim.state.SetAnimation(0, "4strings", false);
        InGameAnim.timeScale = 0.0f;
        // Seeks to the fraction of the clip that matches the new catch count, read before the
        // increment. The first catch (count 0) shows 1/4 of EndTime and the third shows 3/4.
        Entry.Time = (_CaughtBalloons + 1) / 4.0f * Entry.EndTime;
        Entry.TimeScale = 0.0f;
        _CaughtBalloons++;

        AudioOneShot.PlayOneShot(ConnectString[1]);
        // _GameOver is set before the delayed Win, so HandleFailure ignores any failure that
        // arrives during the 0.3 wait.
        if (_CaughtBalloons >= BalloonMap[Singleton<GameSequenceController>.Instance.Difficulty])
        {
            _GameOver = true;
            0.3f.Wait(() => {
                Win();
            });
        }
    }

    /// <summary>
    /// Editor-only wire box the size of WorldBounds, centred on the origin.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(Vector3.zero, WorldBounds.size);
    }

    protected override IEnumerator Start()
    {
        _BalloonPositions = new Vector2[] {
            MainCamera.ScreenToWorldPoint(ConvertPos(400.0f, SourceResolution.y - 300.0f)),
            MainCamera.ScreenToWorldPoint(ConvertPos(700.0f, 350.0f)),
            MainCamera.ScreenToWorldPoint(ConvertPos(510.0f, 400.0f)),
            MainCamera.ScreenToWorldPoint(ConvertPos(650.0f, 420.0f))
        };

        for (var i = 0; i < BalloonMap[Singleton<GameSequenceController>.Instance.Difficulty]; i++)
        {
            var Balloon = Instantiate(BalloonPrefab);
            // Balloons fill positions from the end of the array backwards. With 2 balloons
            // (difficulty 0), indices 3 and 2 are used.
            var posIndex = (_BalloonPositions.Length - 1) - i;
            var pos = _BalloonPositions[posIndex];
            Balloon.transform.SetParent(GameScene.transform);
            // Jitters each balloon up to 0.5 sideways and up to 0.35 upward from its base point.
            var offset = new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0.0f, 0.35f));
            Balloon.transform.position = pos + offset;
            // Each later balloon is pushed one unit further along z, so balloons sit at distinct
            // depths.
            Balloon.transform.position += new Vector3(0, 0, i);

            var Behavior = Balloon.GetComponent<BalloonBehavior>();
            Behavior.Controller = this;
            // Later balloons are brighter: i = 0 gives 1 - 3 * 0.05 = 0.85, and i = 3 gives 1.0.
            Behavior.Brightness = 1.0f - (4 - (i + 1)) * 0.05f;
            Behavior.Drift = new Vector2(UnityEngine.Random.Range(0.1f, 0.25f), UnityEngine.Random.Range(0.05f, 0.2f));
        }

        // The base start runs only after every balloon exists.
        yield return base.Start();
    }

    protected override void HandleFailure()
    {
        // Skipped once the game is already won, so a win is not overturned.
        if (_GameOver) return;
        Audio.Stop();
        // Picks the failure animation by balloon count, so difficulty 0 gives "negative2".
        FailureAnimation = "negative" + BalloonMap[Singleton<GameSequenceController>.Instance.Difficulty];
        
        // Footsteps alternate between the two clips at 0, 0.33, 0.66 and 1.0, and the train sound
        // lands at 0.4.
        AudioOneShot.PlayOneShot(Footsteps[0]);
        0.33f.Wait(() => {
            AudioOneShot.PlayOneShot(Footsteps[1]);
        });
        0.66f.Wait(() => {
            AudioOneShot.PlayOneShot(Footsteps[0]);
        });
        1.0f.Wait(() => {
            AudioOneShot.PlayOneShot(Footsteps[1]);
        });
        0.4f.Wait(() => {
            AudioOneShot.PlayOneShot(TrainZoom);
        });

        base.HandleFailure();
    }

    protected override void HandleVictory()
    {
        Audio.Stop();
        0.4f.Wait(() => {
            AudioOneShot.PlayOneShot(TrainZoom);
        });
        base.HandleVictory();
    }

}
