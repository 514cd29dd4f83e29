/*
 * Runs a two-lane running minigame. Pointer drags move Doomed between lane 0 and lane 1, while the
 * ground slides forward and a ring of reused pylons is placed, one for each screen length
 * travelled. Start begins the engine loop and places the first pylon. It then holds PylonsReady
 * false for 1.3 seconds, so during that time neither the ground nor the pylons move. Reaching the
 * time limit counts as a win and HitPylon counts as a loss. Both outcomes hide the timer, play a
 * cutscene and report the result to GameSequenceController when that cutscene's animation
 * completes.
 */
using UnityEngine;
using System.Collections;
using JalraTra.Core.Common;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;

public class Doomed2Controller : MiniGame, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public Doomed2Pylon[] Pylons;
    public GameObject[] LaneMarkers;
    public float ScreenLength = 5f;
    public Camera MainCamera;
    public GameObject Ground;
    public Doomed2Behaviour Doomed;
    public float DragDistance = 0.3f;
    public Transform CutsceneCar;
    public SkeletonAnimation CarAnim;
    public SkeletonAnimation CutsceneAnimationFail;
    public Transform Lines;

    [Header("Audio")]
    public AudioSource Audio;
    public AudioClip WinSFX;
    public AudioClip Crash;
    public AudioClip Engine;
    public AudioClip DriveOff;


    private const string FAIL_LEFT_ANIM = "Negative_Cutscene_left";
    private const string FAIL_RIGHT_ANIM = "Negative_Cutscene_right";
    /// <summary>
    /// Both tables are indexed by the sequence difficulty, so Difficulty must be 0 to 5; only the
    /// SpawnChance property reads the first one.
    /// </summary>
    private float[] SpawnChanceMap = new float[] { 1.5f, 1.5f, 1.75f, 1.5f, 1.75f, 2f};
    private float[] SpeedMap = new float[] { 1f, 1.2f, 1.4f, 1.6f, 1.8f, 2f};

    /// <summary>
    /// Ground speed in world units per second; at difficulty 2 with ScreenLength 5 it is 1.4 × 5 =
    /// 7.
    /// </summary>
    public float Speed => SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty] * ScreenLength;
    public float SpawnChance => SpawnChanceMap[Singleton<GameSequenceController>.Instance.Difficulty];

    public override float TimeLimit { get { return 8f; } }
    public float DistanceTravelled { get { return _DistanceTravelled; } }
    public float PylonMoveSpeed = 2f;
    /// <summary>
    /// Pylons and road lines move at this speed instead of the ground's, for example 1.4 × 2 = 2.8
    /// at difficulty 2.
    /// </summary>
    public float RealPylonSpeed => SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty] * PylonMoveSpeed;

    public bool PylonsReady { get; set; }

    private bool _PointerDown;
    private Vector2 _CurrentTouchPosition = Vector2.zero;
    /// <summary>
    /// The point the current swipe is measured from; it is reset on pointer down and after each
    /// lane change, so one long drag can step lanes once per DragDistance.
    /// </summary>
    private Vector2 _LaneTouchPosition = Vector3.zero;
    private Vector2 _SwipeRight;

    private int _NextPylon;

    /// <summary>
    /// Starts at 1 because Start places the screen-1 pylon itself, so Update adds the next one only
    /// at screen 2.
    /// </summary>
    private int _CurrentScreen;
    private float _DistanceTravelled;

    protected override IEnumerator Start()
    {
        yield return base.Start();
        Input.multiTouchEnabled = false;

        Ground.transform.position = Vector3.zero;

        _SwipeRight = new Vector2(1, 0);
        Audio.clip = Engine;
        Audio.loop = true;
        Audio.Play();
        // The handler removes itself on its first call, so only the first animation CarAnim
        // completes is followed by the driving loop.
        CarAnim.state.Complete += PullUpComplete;

        _CurrentScreen = 1;
        MakePylonsForScreen(1);
        PylonsReady = false;

        yield return new WaitForSeconds(1.3f); //Wait for car pullup anim to finish

        PylonsReady = true;
    }

    void PullUpComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        CarAnim.state.Complete -= PullUpComplete;
        CarAnim.state.SetAnimation(0, "Car_Drive_Loop", true);
    }

    void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        // The road lines scroll even while PylonsReady is false, so they already move during the
        // pull-up wait.
        Lines.transform.Translate(Vector3.forward * RealPylonSpeed * Time.deltaTime);

        if (!PylonsReady)
            return;

        Ground.transform.position = (Ground.transform.position + (Vector3.forward * Speed * Time.deltaTime));

        // Start puts the ground at the origin and it only moves along forward, so its magnitude is
        // the distance travelled.
        float distanceTravelled = Ground.transform.position.magnitude;
        _DistanceTravelled = distanceTravelled;
        // With ScreenLength 5, a distance of 10 gives screen 2 and places a pylon; if one frame
        // crosses two boundaries, only the later screen gets a pylon.
        int screen = (int)(distanceTravelled / ScreenLength);

        if(screen > _CurrentScreen)
        {
            _CurrentScreen = screen;
            MakePylonsForScreen(_CurrentScreen);
        }
    }

    protected override void HandleTimeOut()
    {
        if (_GameOver)
            return;
        // Running out of time before any game over is treated as a win.
        Win();
    }

    protected override void HandleVictory()
    {
        if (_GameOver)
            return;

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();

        Audio.Stop();
        _GameOver = true;

        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneCar.gameObject.SetActive(true);
        // A timeScale of 0 freezes the cutscene car until the 0.5 s callback sets it back to 1.
        CutsceneCar.GetComponent<SkeletonAnimation>().timeScale = 0; //Pause car until doomed gets in
        CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);

        Audio.PlayOneShot(WinSFX);

        DOTweenExtensions.Wait(0.5f, delegate () //Doomed jump into car
        {
            CutsceneCar.GetComponent<SkeletonAnimation>().timeScale = 1; //Start car back up, doomed is in the car now
            Doomed.gameObject.SetActive(false); //Doomed dissapears into car by now
            CarAnim.gameObject.SetActive(false);
            // The gameplay scene, Doomed and the driving car are hidden only here, after 0.5 s, so
            // they stay visible at the start of the cutscene.
            GameScene.SetActive(false);
        });

        DOTweenExtensions.Wait(2.07f, delegate () //Change sorting order so doomed isnt in front of the boss
        {
            CutsceneAnimation.GetComponent<Renderer>().sortingOrder = -2;
        });

        // The result goes to NextGame(true) when the victory cutscene's animation completes; the
        // handler is not removed afterwards.
        CutsceneAnimation.state.Complete += (state, index, loop) => { Audio.Stop();  Singleton<GameSequenceController>.Instance.NextGame(true); };
    }

    protected override void HandleFailure()
    {
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();

        _GameOver = true;
        CutsceneAnimationFail.gameObject.SetActive(true);

        Audio.PlayOneShot(DriveOff);

        DOTweenExtensions.Wait(0.2f, delegate ()
        {
            Audio.PlayOneShot(Crash);
        });
   
        // A pylon hit in lane 1 plays the right-hand crash cutscene, and lane 0 plays the left
        // one.
        if (Doomed.CurrentLane > 0)
            CutsceneAnimationFail.state.SetAnimation(0, FAIL_RIGHT_ANIM, false);
        else
            CutsceneAnimationFail.state.SetAnimation(0, FAIL_LEFT_ANIM, false);
        CutsceneAnimationFail.state.Complete += (state, index, loop) => { Audio.Stop(); Singleton<GameSequenceController>.Instance.NextGame(false); };
        // The scene is hidden at once here, unlike the delayed hide on the win path.
        GameScene.SetActive(false);
    }

    public void HitPylon()
    {  
        Fail();
    }

    public void MakePylonsForScreen(int screen)
    {
        float chance = SpawnChance;

        int lane = 0;

        // The integer overload of Random.Range excludes its maximum, so the roll is 0 to 100; 51
        // of the 101 values pick lane 0 and 50 pick lane 1.
        int randomLane = Random.Range(0, 101);

        if (randomLane <= 50)
            lane = 0;
        else
            lane = 1;

        SetNextPylon(lane, screen);
    }

    public void SetNextPylon(int lane, int screen)
    {
        // Pylons are reused round-robin, so with 3 pylons the fourth placement moves the first one
        // again; the array must not be empty.
        Pylons[_NextPylon].SetPosition(lane, screen);
        _NextPylon++;
        if (_NextPylon >= Pylons.Length)
            _NextPylon = 0;
    }

    #region Input

    public void OnDrag(PointerEventData eventData)
    {
        if (Doomed.Dead || _GameOver)
            return;

        Vector2 delta = eventData.position - _LaneTouchPosition;
        // Only sideways drag counts, as a fraction of screen height; with DragDistance 0.3 on a
        // 1080-pixel-high screen, the finger must move more than 324 pixels sideways.
        float dragDistanceScalar = Vector2.Dot(delta, _SwipeRight) / Screen.height;

        if (Mathf.Abs(dragDistanceScalar) > DragDistance)
        {
            _LaneTouchPosition = eventData.position;

            // A left swipe lowers the lane and a right swipe raises it, kept within 0 and 1; a
            // swipe past the edge still resets the start point.
            if (dragDistanceScalar < 0)
            {
                if (Doomed.CurrentLane > 0)
                {
                    Doomed.StrafeToLane(Doomed.CurrentLane - 1);
                }
            }
            else
            {
                if (Doomed.CurrentLane < 1)
                {
                    Doomed.StrafeToLane(Doomed.CurrentLane + 1);
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A second press is ignored while one is held, so the swipe origin keeps its first value.
        if (_PointerDown || Doomed.Dead)
            return;

        _PointerDown = true;
        // pressPosition is where this press began, so lane swipes are measured from the first
        // touch.
        _LaneTouchPosition = eventData.pressPosition;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_PointerDown || Doomed.Dead)
            return;
        _PointerDown = false;
    }

    #endregion
}
