/*
 * Runs a crossing minigame in which the camera scrolls while the character walks, until the player
 * taps. Start sets the animation speed from difficulty, activates one random gate, and sets the
 * time limit to the travel time to the death zone. A tap stops travel and plays a turn. When the
 * turn ends, being in the active gate's safe zone opens that gate; otherwise Death starts a
 * walk-away that ends 0.8 s later with a train hit and Fail. SafeToWalk, called by the gate,
 * starts the same walk-away without the train.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class Stumble2SceneController : MiniGame, IPointerClickHandler
{
    /// <summary>
    /// Speed multiplier per difficulty 0 to 5; it scales both the animation and the camera scroll.
    /// </summary>
    private readonly float[] SpeedCurves = new[]
    {
        1.0f,
        1.08f,
        1.19f,
        1.31f,
        1.47f,
        1.67f
    };

    public Camera MainCamera;

    public Vector2 TravelVector;
    public Vector2 AwayVector = Vector2.zero;

    public SkeletonAnimation StumbleAnim;
    public GameObject DeathZone;
    public Stumble2Gate[] Gates;
    public UnityEngine.Animation TrainRush;

    public AudioSource Audio;
    [Header("SFX")]
    public AudioClip GateSFX;
    public AudioClip GreenSFX;
    public AudioClip TrainWhooshSFX;
    public AudioClip TrainHitSFX;
    public AudioClip GutsBounceSFX;

    private bool _Traveling = true;
    private bool _WalkingAway;
    private float _Timer;
    private bool _Dead;
    private Stumble2Gate _ActiveGate;

    /// <summary>
    /// Overwritten in Start before base.Start runs.
    /// </summary>
    private float _TimeLimit = 80.0f;

    public override float TimeLimit => _TimeLimit;

    public bool WalkingAway => _WalkingAway;

    public void SafeToWalk()
    {
        // Clearing _Dead makes Update only move the character, with no train sequence.
        _Dead = false;
        _WalkingAway = true;
        StumbleAnim.state.SetAnimation(0, "Stumble_Walk_Away", true);
    }

    /// <summary>
    /// Left empty, so reaching the time limit triggers nothing from this class.
    /// </summary>
    protected override void HandleTimeOut()
    {
    }

    /// <summary>
    /// Also called by the death zone trigger. Setting _Dead makes Update start the train at 0.5 s
    /// and fail at 0.8 s.
    /// </summary>
    public void Death()
    {
        _Traveling = false;
        StumbleAnim.state.SetAnimation(0, "Stumble_Walk_Away", true);
        _WalkingAway = true;
        _Dead = true;
    }

    protected override IEnumerator Start()
    {
        // E.g. at level 3 the animation runs at 2 * 1.31 = 2.62 times normal speed.
        StumbleAnim.timeScale = 2.0f * SpeedCurves[Singleton<GameSequenceController>.Instance.Difficulty];

        for (var i = 0; i < Gates.Length; ++i)
        {
            Gates[i].gameObject.SetActive(false);
        }

        // Integer Random.Range excludes the maximum, so every gate index can be picked.
        _ActiveGate = Gates[Random.Range(0, Gates.Length)];
        _ActiveGate.gameObject.SetActive(true);

        var speed = 3.5f * SpeedCurves[Singleton<GameSequenceController>.Instance.Difficulty];
        // Matches the camera scroll of 3.5 * multiplier units per second if TravelVector has
        // length 1, e.g. 14 units at level 0 gives 4 s.
        _TimeLimit = Vector3.Distance(StumbleAnim.transform.position, DeathZone.transform.position) / speed;
        yield return base.Start();
    }

    private void Update()
    {
        if (_GameOver ||
            _Paused ||
            Singleton<ScoreScreenController>.Instance.IsVisible || 
            Singleton<GameSequenceController>.Instance.FasterShowing)
        {
            return;
        }

        if (_Traveling)
        {
            MainCamera.transform.Translate(TravelVector * Time.deltaTime * 3.5f * SpeedCurves[Singleton<GameSequenceController>.Instance.Difficulty]);
        }

        if (_WalkingAway)
        {
            // Walk-away speed does not depend on difficulty.
            StumbleAnim.transform.Translate(AwayVector * Time.deltaTime * 3.5f);

            // _Timer advances only during the walk-away and is reset once the death sequence
            // finishes.
            _Timer += Time.deltaTime;
            if (_Dead)
            {
                // The isPlaying check keeps the train from restarting every frame after 0.5 s.
                if (_Timer >= 0.5f && !TrainRush.isPlaying)
                {
                    TrainRush.Play();
                    Audio.PlayOneShot(TrainWhooshSFX);
                }
                if (_Timer >= 0.8f)
                {
                    // Stopping the walk-away ends this branch, so the hit, Fail and the delayed
                    // guts sound run only once.
                    _WalkingAway = false;
                    Audio.PlayOneShot(TrainHitSFX);
                    _Timer = 0;
                    StumbleAnim.transform.position = new Vector3(StumbleAnim.transform.position.x, StumbleAnim.transform.position.y, -0.05f);
                    StumbleAnim.gameObject.SetActive(false);
                    TrainRush.gameObject.SetActive(false);
                    MainCamera.transform.position = new Vector3(0, 0, -10);
                    Fail();
                    DOTweenExtensions.Wait(
                        0.2f,
                        () =>
                        {
                            Audio.PlayOneShot(GutsBounceSFX);
                        }
                    );
                }
            }
        }
    }

    private void StumbleHitByTrain(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        StumbleAnim.state.Complete -= StumbleHitByTrain;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible || 
            Singleton<GameSequenceController>.Instance.FasterShowing)
        {
            return;
        }
        // Only the first tap while traveling counts; clearing _Traveling blocks repeats.
        if (_Traveling && !_Dead)
        {
            _Traveling = false;
            // Subscribed before SetAnimation so the turn's completion is caught.
            StumbleAnim.state.Complete += StumbleTurnComplete;
            StumbleAnim.state.SetAnimation(0, "Stumble_Turn", false);
        }
    }

    /// <summary>
    /// The safe zone is checked when the turn finishes, not at tap time.
    /// </summary>
    private void StumbleTurnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        StumbleAnim.state.Complete -= StumbleTurnComplete;
        if (!_ActiveGate.InSafeZone)
        {
            Death();
        }
        else
        {
            _ActiveGate.Open();
        }
    }

    protected override void HandleVictory()
    {
        // The camera and character are reset before the base victory handling runs.
        MainCamera.transform.position = new Vector3(0, 0, -10);
        StumbleAnim.gameObject.SetActive(false);
        base.HandleVictory();
    }
}
