/*
 * Runs the wasp mini-game. Start spawns a difficulty-dependent number of wasps at random points
 * inside WorldBounds, then each frame Update scans them: it stops the timer once all are swatted
 * and wins once all have fallen off-screen. The wasps read Paused, GameOver, the camera and the
 * audio sources from this controller. Failure plays a cutscene with two timed sounds, hides the
 * play area and advances the game sequence when the animation completes.
 */
using JalraTra.Core.Common;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class WaspSceneController : MiniGame
{
    /// <summary>
    /// Centered at (-0.2, 0) with size 5.5 by 4.5, so x spans -2.95 to 2.55 and y spans -2.25 to
    /// 2.25. Wasps share this for spawning and edge pushing.
    /// </summary>
    public static Bounds WorldBounds = new Bounds(new Vector3(-0.2f, 0.0f, 0.0f), new Vector3(5.5f, 4.5f));
    /// <summary>
    /// Indexed by difficulty, which must be 0 to 5; difficulty 0 gives 2 wasps and difficulty 2 and
    /// above give 6.
    /// </summary>
    private static int[] WaspCountMap = new int[] { 2, 4, 6, 6, 6, 6};

    public GameObject WaspPrefab;
    public Camera MainCamera;
    public GameObject CutsceneBG;

    [Header("Audio")]
    public AudioSource LoopAudio;
    public AudioSource AudioOneShot;
    public AudioClip SlapFace;
    public AudioClip NestFall;
    public AudioClip NestHit;


    private List<WaspBehaviour> _Wasps = new List<WaspBehaviour>();

    /// <summary>
    /// Three seconds at every difficulty.
    /// </summary>
    public override float TimeLimit
    {
        get
        {
            return 3.0f;
        }
    }

    public int WaspCount
    {
        get
        {
            return WaspCountMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    protected override IEnumerator Start()
    {
        for (int i = 0; i < WaspCount; i++)
        {
            var waspObject = Instantiate<GameObject>(WaspPrefab);
            waspObject.transform.position = new Vector3(UnityEngine.Random.Range(WorldBounds.min.x, WorldBounds.max.x), UnityEngine.Random.Range(WorldBounds.min.y, WorldBounds.max.y), 0.0f);
            // Parenting the wasps under GameScene means HandleFailure hides them along with the
            // scene.
            waspObject.transform.parent = GameScene.transform;

            var wasp = waspObject.GetComponent<WaspBehaviour>();
            wasp.Controller = this;
            _Wasps.Add(wasp);
        }

        // The loop audio starts only after the base start coroutine has finished.
        yield return base.Start();
        LoopAudio.Play();
    }

    private void Update()
    {
        if (_Paused || _GameOver || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        // canComplete needs every wasp to have fallen below the screen (IsDead). allSwatted only needs
        // every wasp to be swatted. This lets the timer stop while the last wasps are still
        // falling.
        bool canComplete = true;
        bool allSwatted = true;

        // With no wasps, both flags stay true and the round is won at once.
        for (int i = 0; i < _Wasps.Count; i++)
        {
            if (!_Wasps[i].IsDead)
            {
                canComplete = false;
            }

            if (_Wasps[i].State != WaspBehaviour.STATE_DEAD)
            {
                allSwatted = false;
            }
        }

        // Stopping the timer as soon as every wasp is swatted keeps time from running out while
        // the last ones are still falling.
        if (allSwatted)
        {
            Singleton<TimerBarController>.Instance.Stop();
            Singleton<TimerBarController>.Instance.Hide();
            allSwatted = false;
        }

        if (canComplete)
        {
            LoopAudio.Stop();
            Win();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(WorldBounds.center, WorldBounds.size);
    }

    protected override void HandleFailure()
    {
        // Resets the camera in case a swat shake is still in progress.
        MainCamera.transform.position = new Vector3(0, 0, -10);
        LoopAudio.volume = 0.1f;
        AudioOneShot.PlayOneShot(NestFall);
        // NestHit plays 0.67 seconds after NestFall.
        0.67f.Wait(() =>
        {
            AudioOneShot.PlayOneShot(NestHit);
        });

        CutsceneBG.SetActive(true);
        TitleAnim.gameObject.SetActive(false);
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.AnimationName = FailureAnimation;
        // When the failure animation finishes, the loop audio stops and the sequence moves on with
        // a failed result.
        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            LoopAudio.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
        GameScene.SetActive(false);
    }

    protected override void HandleVictory()
    {
        // Resets the camera from any shake before the base victory handling runs.
        MainCamera.transform.position = new Vector3(0, 0, -10);
        CutsceneBG.SetActive(true);
        base.HandleVictory();
    }
}
