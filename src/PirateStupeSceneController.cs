/*
 * Runs a cannon mini-game where a barrel sweeps back and forth, a dotted arc previews the shot and
 * a tap launches the body along that arc. Start spawns a fixed pool of dots and picks a random
 * barrel angle; Update then either redraws the preview and moves the angle (Aiming) or moves the
 * body along the projectile formula (Shooting). OnPointerDown is the only Aiming-to-Shooting
 * switch, and HandleTimeOut reuses it so a timeout still fires. The fall check in Update ends the
 * round with Fail, while the public TriggerWin ends it with Win.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class PirateStupeSceneController : MiniGame, IPointerDownHandler
{
    /// <summary>
    /// Update acts only in Aiming and Shooting; End leaves the scene still until the base class
    /// takes over.
    /// </summary>
    private enum State
    {
        Aiming,
        Shooting,
        End
    }

    /// <summary>
    /// Sweep rate of the barrel in degrees per second, indexed by difficulty, so Difficulty must
    /// stay within 0 to 5.
    /// </summary>
    private static float[] SpeedMap = new float[] { 8f, 10f, 12f, 14f, 16f, 20f };
    /// <summary>
    /// Share of the full flight time that the preview shows, indexed by difficulty; values of 1 or
    /// more show every dot.
    /// </summary>
    private static float[] TrajMap = new float[] { 1.2f, 0.75f, 0.5f, 0.5f, 0.25f, 0.125f };

    public GameObject DotPrefab;
    public Transform DotParent;

    public Transform CannonParent;
    public Transform StupeParent;

    public Collider2D StupeCollider;
    public Collider2D BoatCollider;

    public SkeletonAnimation ExplosionAnim;
    public GameObject WickAnim;

    public AudioSource Audio;
    
    [Header("AudioClips")]
    public AudioClip CannonSFX;
    public AudioClip LandSFX;
    public AudioClip WaterSFX;

    /// <summary>
    /// Pool of preview dots created once in Start and reused every frame by toggling them on and
    /// off.
    /// </summary>
    GameObject[] _SpawnedDots;

    State _State = State.Aiming;

    public float TrajectoryPercentage
    {
        get { return TrajMap[GameSequenceController.Instance.Difficulty]; }
    }

    public int NumberOfDots
    {
        get { return 25; }
    }

    public float Speed
    {
        get { return SpeedMap[GameSequenceController.Instance.Difficulty]; }
    }

    /// <summary>
    /// Barrel angle range in degrees: x is the lower bound and y the upper bound of the sweep.
    /// </summary>
    public Vector2 AlphaBounds
    {
        get { return new Vector2(45f, 87f); }
    }

    /// <summary>
    /// Launch speed and current launch angle in degrees; Alpha is overwritten in Start and changed
    /// every aiming frame.
    /// </summary>
    public float V0 = 5.000f; // m/s
    public float Alpha = 15.000f;

    /// <summary>
    /// +1 while the angle rises and -1 while it falls, flipped at each bound in Update.
    /// </summary>
    int _AlphaDirection = 1;
    float _FlightTime;
    Vector3 _StupeInitPos;
    Vector3 _StupePrevPos;

    /// <summary>
    /// Spawns the dots and sets a random starting angle before base.Start runs, then waits for the
    /// score screen and the faster overlay to close.
    /// </summary>
    protected override IEnumerator Start()
    {
        _SpawnedDots = new GameObject[NumberOfDots];

        for (int i = 0; i < NumberOfDots; i++)
        {
            _SpawnedDots[i] = Instantiate(DotPrefab);
            _SpawnedDots[i].transform.SetParent(DotParent);
        }

        Alpha = UnityEngine.Random.Range(AlphaBounds.x, AlphaBounds.y);
        CannonParent.rotation = Quaternion.Euler(0f, 0f, Alpha);

        yield return base.Start();

        while (ScoreScreenController.Instance.IsVisible || GameSequenceController.Instance.FasterShowing) yield return null;
    }

    private void Update()
    {
        if (_GameOver || _Paused || ScoreScreenController.Instance.IsVisible || GameSequenceController.Instance.FasterShowing) return;

        // Time for the arc to come back to launch height, 2·V0·sin(α)/g; at V0 5 and α 45 it is
        // 7.07/9.81 ≈ 0.72 s.
        var flightDuration = 2f * V0 * Mathf.Sin(Alpha * Mathf.Deg2Rad) / 9.810f;

        if (_State == State.Aiming)
        {
            for (int i = 0; i < NumberOfDots; i++)
            {
                // Samples the flight at evenly spaced times from flightDuration/25 up to
                // flightDuration, so dot i sits at fraction (i + 1) / 25 of the flight time.
                var t = flightDuration / NumberOfDots * (i + 1);

                // A dot is hidden once its share of the flight reaches TrajectoryPercentage; at
                // 0.5 dots 0 to 11 show (12/25 = 0.48), and at 0.125 only dots 0 to 2 show (3/25 =
                // 0.12).
                if ((t / flightDuration) >= TrajectoryPercentage)
                {
                    _SpawnedDots[i].gameObject.SetActive(false);
                    continue;
                }

                _SpawnedDots[i].gameObject.SetActive(true);
                _SpawnedDots[i].transform.localPosition = new Vector3(
                    V0 * t * Mathf.Cos(Alpha * Mathf.Deg2Rad),
                    V0 * t * Mathf.Sin(Alpha * Mathf.Deg2Rad) - 0.5f * 9.810f * t * t,
                    0f
                );
            }

            CannonParent.rotation = Quaternion.Euler(0f, 0f, Alpha);

            // Moves the angle by Speed degrees per second; at difficulty 0 one full sweep across
            // the 42 degree range takes 42/8 = 5.25 s.
            Alpha += _AlphaDirection * Time.deltaTime * Speed;

            // Clamps to the bound and reverses direction, so the angle ping-pongs between 45 and
            // 87 degrees.
            if (Alpha > AlphaBounds.y)
            {
                Alpha = AlphaBounds.y;
                _AlphaDirection = -1;
            }

            if (Alpha < AlphaBounds.x)
            {
                Alpha = AlphaBounds.x;
                _AlphaDirection = 1;
            }
        }

        if (_State == State.Shooting)
        {
            // _FlightTime is the elapsed flight time in seconds; the same formula as the dots
            // places the body on the previewed arc.
            StupeParent.localPosition = _StupeInitPos + new Vector3(
                V0 * _FlightTime * Mathf.Cos(Alpha * Mathf.Deg2Rad),
                V0 * _FlightTime * Mathf.Sin(Alpha * Mathf.Deg2Rad) + 0.5f * -9.810f * _FlightTime * _FlightTime,
                0f
            );

            // Advanced after the position is set, so the first shooting frame places the body
            // exactly at its launch point.
            _FlightTime += Time.deltaTime;

            // Points the body's right axis along its motion since the last frame, so it tilts with
            // the arc.
            var dir = (StupeParent.localPosition - _StupePrevPos).normalized;
            StupeParent.right = dir;
            _StupePrevPos = StupeParent.localPosition;

            // Dropping to local height -1.42 or lower counts as a miss; End stops further movement
            // and a water sound is scheduled with Wait at 0.575 before Fail.
            if (_StupePrevPos.y <= -1.420f)
            {
                _State = State.End;

                0.575f.Wait(() => {
                    Audio.PlayOneShot(WaterSFX);
                });
                
                Fail();
            }
        }
    }

    /// <summary>
    /// Ignored while the game is over, paused or an overlay shows, and after the first shot, so
    /// only one launch happens per round.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (_GameOver || _Paused || ScoreScreenController.Instance.IsVisible || GameSequenceController.Instance.FasterShowing) return;

        if (_State != State.Aiming) return;

        Audio.PlayOneShot(CannonSFX);

        _State = State.Shooting;
        StupeParent.gameObject.SetActive(true);

        _FlightTime = 0f;
        // Starts the body at the barrel's rotation and stores its launch point, which the flight
        // formula in Update adds its offset to.
        StupeParent.rotation = CannonParent.rotation;
        _StupePrevPos = _StupeInitPos = StupeParent.transform.localPosition;

        ExplosionAnim.gameObject.SetActive(true);
        // The handler removes itself on completion, so the explosion hides after one play.
        ExplosionAnim.state.Complete += OnExplosionAnimComplete;
        WickAnim.gameObject.SetActive(false);
    }

    void OnExplosionAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        ExplosionAnim.state.Complete -= OnExplosionAnimComplete;
        ExplosionAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// eventData is not read by OnPointerDown, so passing null fires the cannon at whatever angle
    /// the barrel has.
    /// </summary>
    protected override void HandleTimeOut()
    {
        OnPointerDown(null);
    }

    protected override void HandleFailure()
    {
        // Enables the cutscene's mesh renderer through a 0.03 Wait before the base failure
        // handling runs.
        0.030f.Wait(()=> {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });

        base.HandleFailure();
    }

    protected override void HandleVictory()
    {
        0.030f.Wait(() => {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });
        
        base.HandleVictory();
    }

    /// <summary>
    /// Sets End so Update stops moving the body, stands it upright and schedules the landing sound
    /// with Wait at 0.2 before Win.
    /// </summary>
    public void TriggerWin()
    {
        _State = State.End;
        StupeParent.right = Vector3.up;

        0.2f.Wait(() => {
            Audio.PlayOneShot(LandSFX);
        });
        
        Win();
    }
}
