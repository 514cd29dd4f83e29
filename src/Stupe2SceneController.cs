/*
 * Runs a lane-dodging runner. The ground scrolls backward along the forward direction at a speed
 * set by difficulty, cacti from a round-robin pool are placed a couple of screens ahead, and drags
 * across the lanes move the plane. Start waits for the base start, derives the forward and
 * sideways directions from ForwardAngle, places lanes 0 and 2 and the barriers around lane 1, and
 * fills screens 1 to 3. Surviving to the 8 s limit counts as a win, and hitting a cactus fails.
 * Both outcomes hide the scene and play a cutscene whose completion advances the game sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using JalraTra.Core.Common;
using Spine;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class Stupe2SceneController : MiniGame, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public Stupe2Cactus[] Cacti;
    public GameObject[] LaneMarkers;

    public Camera MainCamera;

    public Stupe2Behavior Airplane;
    public GameObject Ground;

    public GameObject TopWall;
    public GameObject BottomWall;
    public GameObject TopBarrier;
    public GameObject BottomBarrier;

    public float ForwardAngle;

    public float ScreenLength = 5.0f;
    public float StartOffset = 2.5f;
    public float LaneDistance = 4.0f;

    public float BarrierLength;

    public float DragDistance = 0.3f;

    [Header("Audio")]
    public AudioSource Audio;
    public AudioClip PlaneCrash;
    public AudioClip PlaneWoosh;
    public AudioClip PlaneFlyAway;

    /// <summary>
    /// This is only a default; Start overwrites it from ForwardAngle.
    /// </summary>
    public Vector2 _ForwardDirection = new Vector2(0.8040f, 0.5950f);

    /// <summary>
    /// Cacti per screen by difficulty. The whole part is guaranteed and the fraction is the chance
    /// of one more, e.g. 1.75 means one cactus plus a 75% chance of a second.
    /// </summary>
    private float[] SpawnChanceMap = {
        1.5f,
        1.5f,
        1.75f,
        1.5f,
        1.75f,
        2.0f
    };

    /// <summary>
    /// Screens per second; Speed multiplies this by ScreenLength, e.g. 0.75 * 5 = 3.75 units per
    /// second.
    /// </summary>
    private float[] SpeedMap = {
        0.5f,
        0.75f,
        0.75f,
        1.0f,
        1.0f,
        1.0f
    };

    public float Speed => SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty] * ScreenLength;

    public float SpawnChance => SpawnChanceMap[Singleton<GameSequenceController>.Instance.Difficulty];

    public override float TimeLimit => 8.0f;

    public Vector2 ForwardDirection => _ForwardDirection;

    public float DistanceTravelled => _DistanceTravelled;

    Vector2 _CurrentTouchPosition = Vector2.zero;
    /// <summary>
    /// Screen point of the press or of the last lane change; drags are measured from here.
    /// </summary>
    Vector2 _LaneTouchPosition = Vector3.zero;

    bool _PointerDown = false;
    /// <summary>
    /// Unit direction 55 degrees clockwise of forward; lanes are spaced along it and drags are
    /// projected onto it.
    /// </summary>
    Vector2 _SwipeRight;

    /// <summary>
    /// Next index into the Cacti pool, wrapping to 0.
    /// </summary>
    int _NextCactus = 0;
    int _CurrentScreen = 0;
    float _DistanceTravelled = 0;

    protected override IEnumerator Start()
    {
        yield return base.Start();

        Input.multiTouchEnabled = false;

        Ground.transform.position = Vector3.zero;

        _ForwardDirection = new Vector2(Mathf.Cos(ForwardAngle * Mathf.Deg2Rad), Mathf.Sin(ForwardAngle * Mathf.Deg2Rad));
        _SwipeRight = new Vector2(Mathf.Cos((ForwardAngle - 55) * Mathf.Deg2Rad),
            Mathf.Sin((ForwardAngle - 55) * Mathf.Deg2Rad));

        // Lanes 0 and 2 sit LaneDistance on either side of lane 1.
        LaneMarkers[0].transform.position = (Vector2)LaneMarkers[1].transform.position - _SwipeRight * LaneDistance;
        LaneMarkers[2].transform.position = (Vector2)LaneMarkers[1].transform.position + _SwipeRight * LaneDistance;

        // The barriers sit halfway between the middle lane and each outer lane.
        TopBarrier.transform.position = (Vector2)LaneMarkers[1].transform.position - _SwipeRight * (LaneDistance)/2;
        BottomBarrier.transform.position = (Vector2)LaneMarkers[1].transform.position + _SwipeRight * (LaneDistance) / 2;

        Audio.Play();

        // Screens 1 to 3 are filled up front; Update then adds screen 4 on entering screen 2.
        _CurrentScreen = 1;
        MakeCactusesForScreen(1);
        MakeCactusesForScreen(2);
        MakeCactusesForScreen(3);

        TopWall.SetActive(true);
        BottomWall.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (_GameOver ||
            _Paused ||
            JalraTra.Core.Common.Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        // The ground moves opposite to forward, so the plane appears to fly forward.
        Ground.transform.position += (Vector3)(-_ForwardDirection * Speed * Time.deltaTime);

        // Travelled distance is the ground's distance from the origin, which works because Start
        // zeroes it and it moves along a single line.
        var pos = Ground.transform.position.magnitude;
        _DistanceTravelled = pos;

        pos -= StartOffset;

        // E.g. distance 13 gives (13 - 2.5) / 5 = 2.1, so screen 2; entering it spawns screen 4,
        // keeping cacti two screens ahead.
        var screen = (int)(pos / ScreenLength);
        if (screen > _CurrentScreen)
        {
            _CurrentScreen = screen;
            MakeCactusesForScreen(_CurrentScreen + 2);
        }
    }

    protected override void HandleTimeOut()
    {
        // A dead plane is already on the failure path, so time-out does nothing.
        if (Airplane.Dead)
        {
            return;
        }

        Win();
    }

    /// <summary>
    /// Replaces the base handling with a fly-away cutscene. It is skipped if the plane already
    /// crashed.
    /// </summary>
    protected override void HandleVictory()
    {
        if (Airplane.Dead)
        {
            return;
        }

        JalraTra.Core.Common.Singleton<TimerBarController>.Instance.Stop();
        JalraTra.Core.Common.Singleton<TimerBarController>.Instance.Hide();
        Audio.Stop();

        // Set before the cutscene so Update and drag input stop.
        _GameOver = true;
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);
        Audio.PlayOneShot(PlaneFlyAway);
        CutsceneAnimation.state.Complete += (Spine.AnimationState state, Int32 index, Int32 loop) =>
        {
            Audio.Stop();
            // Advances the sequence as a success once the cutscene finishes.
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };

        GameScene.SetActive(false);
        TopWall.SetActive(false);
        BottomWall.SetActive(false);
    }

    /// <summary>
    /// Mirrors HandleVictory with the failure animation and NextGame(false); there is no dead check
    /// because failure comes from the crash.
    /// </summary>
    protected override void HandleFailure()
    {
        JalraTra.Core.Common.Singleton<TimerBarController>.Instance.Stop();
        JalraTra.Core.Common.Singleton<TimerBarController>.Instance.Hide();

        _GameOver = true;
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.SetAnimation(0, FailureAnimation, false);
        CutsceneAnimation.state.Complete += (Spine.AnimationState state, Int32 index, Int32 loop) =>
        {
            Audio.Stop();
            JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.NextGame(false);
        };

        GameScene.SetActive(false);
        TopWall.SetActive(false);
        BottomWall.SetActive(false);
    }

    public void HitCactus()
    {
        Fail();
    }

    public void MakeCactusesForScreen(int screen)
    {
        // Lanes are drawn without replacement, so no lane gets two cacti on one screen.
        var availableLanes = new List<int>();
        for (var i = 0; i < LaneMarkers.Length; ++i)
        {
            availableLanes.Add(i);
        }

        var spawnChance = SpawnChance;

        // With the table's maximum of 2.0, at most two of the three lanes are filled, so one lane
        // always stays free.
        while (spawnChance - 1.0f >= 0.0f)
        {
            spawnChance -= 1.0f;
            var lane = availableLanes[Random.Range(0, availableLanes.Count)];
            availableLanes.Remove(lane);
            SetNextCactus(lane, screen);
        }

        // A leftover of 0 never passes this test, since Random.value is at least 0.
        var rand = Random.value;

        if (rand < spawnChance)
        {
            var lane = availableLanes[Random.Range(0, availableLanes.Count)];
            availableLanes.Remove(lane);
            SetNextCactus(lane, screen);
        }
    }

    public void SetNextCactus(int lane, int screen)
    {
        // The pool is reused in order, so the oldest placed cactus moves first.
        Cacti[_NextCactus].SetPosition(lane, screen);
        ++_NextCactus;
        if (_NextCactus >= Cacti.Length)
        {
            _NextCactus = 0;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Airplane.Dead || _GameOver)
        {
            return;
        }

        // The offset is projected onto the sideways direction and measured in screen heights, e.g.
        // with DragDistance 0.3 a 300 px move on a 1000 px screen changes one lane.
        var diff = eventData.position - _LaneTouchPosition;
        var dist = Vector2.Dot(diff, _SwipeRight) / Screen.height;

        if (Mathf.Abs(dist) > DragDistance)
        {
            // Resetting the anchor lets one long drag step through lanes one at a time.
            _LaneTouchPosition = eventData.position;
            // A negative projection moves to a lower lane index; lanes stay within 0 to 2.
            if (dist < 0.0f)
            {
                if (Airplane.CurrentLane > 0)
                {
                    Airplane.StrafeToLane(Airplane.CurrentLane - 1);
                }
            }
            else if (Airplane.CurrentLane < 2)
            {
                Airplane.StrafeToLane(Airplane.CurrentLane + 1);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Extra presses are ignored until release.
        if (_PointerDown || Airplane.Dead)
        {
            return;
        }
        _PointerDown = true;
        // pressPosition is where the press began.
        _LaneTouchPosition = eventData.pressPosition;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_PointerDown || Airplane.Dead)
        {
            return;
        }
        _PointerDown = false;
    }
}
