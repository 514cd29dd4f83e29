/*
 * Runs a jump-over-obstacles minigame. The player figure runs in place while scrollers move
 * obstacles past it, and a tap calls Jump, after which Update lifts the figure along JumpCurve
 * until its progress reaches one. Each obstacle that respawns reports through ObstaclePassed, and
 * reaching the difficulty's obstacle count wins. A grounded collision ends in failure through the
 * scroller. Difficulty indexes SpeedMap and ObstacleMap, so it must lie in 0–5, and the
 * AudioSource fetched in Start carries both the gallop loop and every one-shot sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;

public class Botch2Controller : MiniGame, UnityEngine.EventSystems.IPointerDownHandler
{
    public GameObject GameBackground;
    public GameObject CutsceneBackground;
    public GameObject GrassBG;
    public SkeletonAnimation Player;
    public AnimationCurve JumpCurve;
    public float JumpHeight = 2.0f;

    /// <summary>
    /// Multiplier each scroller applies to its own speed and to its respawn countdown.
    /// </summary>
    private static float[] SpeedMap = {
        1.0f, 1.25f, 1.25f, 1.5f, 1.5f, 1.75f
    };

    private static int[] ObstacleMap = {
        3, 3, 4, 4, 5, 5
    };

    public float Speed
    {
        get
        {
            return SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    public override float TimeLimit
    {
        get
        {
            // For example, difficulty 0 has 3 obstacles at speed 1, giving (7.5 + 45) / 12 + 3 =
            // 7.375 s; difficulty 5 gives 82.5 / 21 + 5 ≈ 8.93 s.
            return ((7.5f + (15.0f * ObstacleMap[Singleton<GameSequenceController>.Instance.Difficulty])) / (Speed * 12.0f)) + 1.0f * ObstacleMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    private bool _PlayerJumping;

    public bool PlayerJumping
    {
        get
        {
            return _PlayerJumping;
        }
    }

    private float _StartY;
    private float _Integrator;

    [Header("SFX")]
    public AudioClip GallopSFX;
    public AudioClip MooseJumpSFX;
    public AudioClip MooseLandSFX;
    public AudioClip MooseStopSFX;
    public AudioClip BotchLandSFX;
    public AudioClip BotchHatSFX;
    public AudioClip VictorySFX;
    public AudioClip BulletSFX;

    private int _ObstaclesSpawned;
    private AudioSource _AudioSource;

    protected override void HandleFailure()
    {
        GrassBG.SetActive(false);
        GameBackground.SetActive(false);
        CutsceneBackground.SetActive(true);
        _AudioSource.Stop();

        DOTweenExtensions.Wait(0.05f, () => {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });

        DOTweenExtensions.Wait(0.5f, () => {
            _AudioSource.PlayOneShot(BotchHatSFX);
        });

        DOTweenExtensions.Wait(1.275f, () => {
            _AudioSource.PlayOneShot(BulletSFX);
        });

        // Backgrounds switch and sounds are queued before the base failure handling runs; the
        // cutscene renderer appears 0.05 s later.
        base.HandleFailure();
    }

    protected override void HandleVictory()
    {
        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        GrassBG.SetActive(false);
        _AudioSource.Stop();
        DOTweenExtensions.Wait(0.4f, () => {
            _AudioSource.PlayOneShot(VictorySFX);
        });

        GameBackground.SetActive(false);
        CutsceneBackground.SetActive(true);

        base.HandleVictory();
    }

    /// <summary>
    /// Empty override, so running out of time produces no result here; the run ends by passing
    /// enough obstacles or by a collision.
    /// </summary>
    protected override void HandleTimeOut()
    {
    }

    protected override IEnumerator Start()
    {
        // Resting height that every jump offsets from and returns to.
        _StartY = Player.transform.position.y;
        _AudioSource = GetComponent<AudioSource>();
        // The cutscene object is switched on for a single frame and off again before base startup.
        CutsceneAnimation.gameObject.SetActive(true);
        yield return null;
        CutsceneAnimation.gameObject.SetActive(false);
        yield return base.Start();
        // Gallop is stored as the source's clip, so later Play calls, such as on landing, restart
        // it as a loop.
        _AudioSource.clip = GallopSFX;
        _AudioSource.loop = true;
        _AudioSource.Play();
    }

    private void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing) {
            return;
        }

        if (_PlayerJumping) {
            // Height is the start height plus JumpHeight times the curve value, so the curve alone
            // shapes the arc.
            Player.transform.position = new Vector3(Player.transform.position.x, _StartY + (JumpHeight * JumpCurve.Evaluate(_Integrator)), Player.transform.position.z);

            // Landing is tested after positioning, so the final frame uses a curve value at or
            // past 1. Progress grows by 1.5 per second, so a jump lasts about 0.67 s.
            if (_Integrator >= 1.0f) {
                _Integrator = 0.0f;
                _PlayerJumping = false;
                Player.state.SetAnimation(0, "run", true);
                _AudioSource.Play();
                _AudioSource.PlayOneShot(MooseLandSFX);
            }

            _Integrator += Time.deltaTime * 1.5f;
        }
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (_GameOver || _Paused) {
            return;
        }
    }

    /// <summary>
    /// Ignored mid-jump, so repeated taps cannot restart the arc.
    /// </summary>
    public void Jump()
    {
        if (!_PlayerJumping) {
            _PlayerJumping = true;
            Player.state.SetAnimation(0, "Jump", true);
            _AudioSource.Stop();
            _AudioSource.PlayOneShot(MooseJumpSFX);
        }
    }

    public void ObstaclePassed()
    {
        if (GameOver) {
            return;
        }

        // For example, at difficulty 2 the fourth pass calls Win.
        _ObstaclesSpawned++;
        if (_ObstaclesSpawned >= ObstacleMap[Singleton<GameSequenceController>.Instance.Difficulty]) {
            Win();
        }
    }

    public void PlayHitSFX()
    {
        // Stops the gallop loop; the landing sound follows 0.775 s after the stop sound.
        _AudioSource.Stop();
        _AudioSource.PlayOneShot(MooseStopSFX);
        DOTweenExtensions.Wait(0.775f, () =>   {
            _AudioSource.PlayOneShot(BotchLandSFX);
        });
    }
}
