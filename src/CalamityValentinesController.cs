/*
 * Runs a tracing minigame in which dragging the pointer drops paint blobs along the path. Each
 * HeartLineSegment flags itself covered when a Goal-tagged collider enters it, and Update declares
 * victory once every segment reports covered. Victory plays a mid cutscene on CutsceneMid, whose
 * Spine Complete event chains into the win background and the victory animation; that animation's
 * completion calls NextGame(true). Failure swaps to the loss background and then runs the base
 * MiniGame handling. Input and the win check are skipped while the game is over, paused or the
 * score screen is showing.
 */
using System.Collections;
using System.Collections.Generic;
using JalraTra.Core.Common;
using Spine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CalamityValentinesController : MiniGame, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [Header("Game-Specific")]
    public GameObject PaintBlobPrefab;
    public Transform  PaintHolder;
    public GameObject WinBG;
    public GameObject LossBG;
    public GameObject GameBG;
    public GameObject CutsceneMid;

    public Camera MainCamera;
    public AudioSource OneShotSource;
    public HeartLineSegment[] LineSegments;

    /// <summary>
    /// Time accumulated from drag callbacks since the last blob; it is reset on pointer up and
    /// after each blob is placed.
    /// </summary>
    private float _PaintTimer = 0f;
    public float  PaintInterval = 0.5f;
    /// <summary>
    /// Screen position where the last blob was spawned; it is not cleared on pointer up, so a new
    /// stroke's first direction is measured from the previous stroke's last blob.
    /// </summary>
    private Vector2 _LastMousePos = Vector2.zero;

    [Header("AudioClips")]
    public AudioClip[] SnipSFX;
    public AudioClip   SlideSFX;
    public AudioClip   WinSFX;
    public AudioClip   LossSFX;

    // Time limits per difficulty
    private static float[] TimeLimits = new[] { 10f, 9f, 8f, 7f, 6f, 5f };

    /// <summary>
    /// Indexed by the sequence difficulty, so the difficulty must lie in 0–5; difficulty 2, for
    /// example, gives a limit of 8.
    /// </summary>
    public override float TimeLimit => TimeLimits[Singleton<GameSequenceController>.Instance.Difficulty];

    // Start is called before the first frame update
    protected override IEnumerator Start()
    {
        yield return base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        // With an empty LineSegments array the check stays true, and victory fires on the first
        // unguarded frame.
        var coveredCheck = true;
        for (int i = 0; i < LineSegments.Length; i++)
        {
            if (!LineSegments[i].IsCovered)
            {
                coveredCheck = false;
                break;
            }
        }

        if (coveredCheck)
        {
            HandleVictory();
        }
    }

    protected override void HandleVictory()
    {
        // Returns early once the game is over, so a second victory or a late call cannot restart
        // the cutscene.
        if (_GameOver)
        {
            return;
        }

        // Play 'slide away' SFX
        DOTweenExtensions.Wait(0.8f, () =>
        {
            OneShotSource.PlayOneShot(SlideSFX);
        });
        // Setting _GameOver also makes Update and OnDrag return early from now on.
        _GameOver = true;

        if (TitleAnim != null)
        {
            TitleAnim.gameObject.SetActive(false);
        }

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();

        // Start cutscene
        CutsceneAnimation.AnimationName = VictoryAnimation;
        CutsceneMid.SetActive(true);
        // The win sequence continues in State_Complete when CutsceneMid's Spine track finishes.
        CutsceneMid.GetComponent<Spine.Unity.SkeletonAnimation>().state.Complete += State_Complete;

        // It's a scene switch
        GameScene.SetActive(false);
    }

    private void State_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        GameBG.SetActive(false);
        WinBG.SetActive(true);
        CutsceneMid.SetActive(false);

        DOTweenExtensions.Wait(1f, () =>
        {
            OneShotSource.PlayOneShot(WinSFX);
        });
        
        // Start victory animation
        CutsceneAnimation.gameObject.SetActive(true);
        // Enabling the mesh renderer goes through Wait(0.05f), while SetAnimation below sets the
        // victory track immediately; HandleFailure uses the same step.
        DOTweenExtensions.Wait(0.05f, () =>
        {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });

        CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);
        // Completion of the victory animation is what advances the sequence as a win.
        CutsceneAnimation.state.Complete += (s, i, l) =>
        {
            Singleton<GameSequenceController>.Instance.NextGame(true);     // start next round
        };
    }

    protected override void HandleFailure()
    {
        if (_GameOver)
        {
            return;
        }

        GameBG.SetActive(false);
        LossBG.SetActive(true);

        OneShotSource.PlayOneShot(LossSFX);
        DOTweenExtensions.Wait(0.05f, () =>
        {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });

        // Unlike HandleVictory, _GameOver is not set here before the base handler is called.
        base.HandleFailure();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the pointer restarts the paint interval, so a new drag waits a full
        // PaintInterval before its first blob.
        _PaintTimer = 0f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        if (!OneShotSource.isPlaying)
        {
            // A random snip clip plays only when the shared one-shot source is silent, which keeps
            // snips from stacking.
            OneShotSource.PlayOneShot(SnipSFX[Random.Range(0, SnipSFX.Length)]);
        }
        // Time accrues per drag callback rather than per frame, so holding the pointer still adds
        // nothing.
        _PaintTimer += Time.deltaTime;

        if (_PaintTimer >= PaintInterval)
        {
            // Normalizing makes the squared length either 1 or 0, so this test only rejects a drag
            // that has not moved since the last blob.
            var delta = (eventData.position - _LastMousePos).normalized;
            if (delta.sqrMagnitude > 0.1f)
            {
                var paintObj        = Instantiate(PaintBlobPrefab);
                paintObj.transform.parent   = PaintHolder;
                // The blob takes the raycast's world x and y at a fixed depth of -0.5, and it is
                // rotated so its local right axis follows the drag direction; moving straight up,
                // for example, gives delta (0,1).
                paintObj.transform.position = new Vector3(eventData.pointerCurrentRaycast.worldPosition.x, eventData.pointerCurrentRaycast.worldPosition.y, -0.5f);
                paintObj.transform.right    = delta;

                // The timer and the anchor position reset only when a blob is actually placed.
                _PaintTimer = 0f;
                _LastMousePos = eventData.position;
            }
        }
    }
}
