/*
 * Base class for the minigames: Start registers the game with the sequence controller, stays
 * paused until the score screen, the faster banner and the pause menu are all hidden, then shows
 * and starts the timer with TimeLimit, hooks HandleTimeOut to its time-out event and unpauses. Win
 * and Fail route to the overridable HandleVictory and HandleFailure, which stop and hide the
 * timer, set GameOver, show the cutscene with the victory or failure animation, hide the game
 * scene and go to the next game when the animation completes. OnDestroy unhooks the time-out
 * handler and turns multi-touch off.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGame : MonoBehaviour
{
    //===========
    // PROPERTIES
    //===========

    public static Vector2 SourceResolution = new Vector3(960, 640);
    /// <summary>
    /// The Vector3 initializer loses its z when stored in this Vector2, leaving a 960 by 640
    /// reference resolution.
    /// </summary>
    [Header("Base Mini Game Members")]
    public GameObject GameScene;
    public SkeletonAnimation CutsceneAnimation;
    public Animation TitleAnim;
    protected bool _Paused;
    protected bool _GameOver;
    public string VictoryAnimation = string.Empty;
    public string FailureAnimation = string.Empty;

    public virtual string GameNameText { get { return string.Empty; } }
    public virtual string InstructionText { get { return string.Empty; } }
    // #2353
    public virtual float TimeLimit { get { return 8; } }

    public bool Paused
    {
        get { return _Paused; }
        set { _Paused = value; }
    }

    public bool GameOver
    {
        get { return _GameOver; }
        set { _GameOver = value; }
    }

    //================
    // INTERNAL METHOD
    //================

    protected virtual IEnumerator Start()
    {
        // One global place!
        _Paused = true;
        // Subclasses that need single touch turn this off after base.Start returns.
        Input.multiTouchEnabled = true;
        // #5333 Ok, need to do a bunch of mostly global setting
        // instead of letting it fumble every minigame; better report,
        // more deterministic behavior and not necessary to dignose
        // so many cases one-off.
        Singleton<GameSequenceController>.Instance.SetActiveGame(this);
        // Polled once per frame; the game stays paused, with no timer running, for as long as any
        // of these overlays is showing.
        while (Singleton<ScoreScreenController>.Instance.IsVisible ||
            Singleton<GameSequenceController>.Instance.FasterShowing ||
            Singleton<PauseController>.Instance.Visible)
        {
            yield return null;
        }
        TimerBarController.Instance.Show();
        TimerBarController.Instance.Begin(TimeLimit);
        // Subscribed only after the wait, and removed in OnDestroy so the shared timer does not
        // call a destroyed game.
        TimerBarController.Instance.OnTimeOut += HandleTimeOut;
        Singleton<PauseController>.Instance.ShowPauseButton();
        _Paused = false;
        // 9-17-18 Allow override of the play animations, probably to nix
        // since its so redundant, but wanted to put them back.
        if (TitleAnim != null)
        {
            // Plays the title clip at half speed.
            TitleAnim[TitleAnim.clip.name].speed = 0.5f;
            TitleAnim.Play();
        }
    }

    protected virtual void OnDestroy()
    {
        if (TimerBarController.Instance != null)
        {
            TimerBarController.Instance.OnTimeOut -= HandleTimeOut;
        }
        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// Scales a point from the 960 by 640 reference to the current screen, e.g. x 480 on a
    /// 1920-wide screen gives 960.
    /// </summary>
    public static Vector2 ConvertPos(float x, float y)
    {
        return new Vector2(
            (x / SourceResolution.x) * Screen.width,
            (y / SourceResolution.y) * Screen.height);
    }

    public virtual void Win()
    {
        HandleVictory();
    }

    public virtual void Fail()
    {
        HandleFailure();
    }

    public virtual void OnPause(bool paused)
    {
        // Calls that would not change the paused state are ignored, so the sound controller is
        // only told about real changes.
        if ((_Paused && paused) || (!paused && !_Paused))
        {
            return;
        }

        Singleton<SFXController>.Instance.PauseAudio(paused);

        _Paused = paused;
    }

    protected virtual void HandleVictory()
    {
        if (TitleAnim != null)
        {
            TitleAnim.gameObject.SetActive(false);
        }
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        _GameOver = true;
        // #3074 Streamline success / failure cutscene animation
        CutsceneAnimation.AnimationName = VictoryAnimation;
        CutsceneAnimation.gameObject.SetActive(true);
        // An anonymous handler, so nothing unsubscribes it; it calls NextGame(true) whenever this
        // Spine state reports a completion.
        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };
        GameScene.SetActive(false);
    }

    protected virtual void HandleFailure()
    {
        if (TitleAnim != null)
        {
            TitleAnim.gameObject.SetActive(false);
        }
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        _GameOver = true;
        // #3074 Streamline success / failure cutscene animation
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.AnimationName = FailureAnimation;
        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
        GameScene.SetActive(false);
    }

    /// <summary>
    /// A game already decided, for example by an earlier win, ignores the timer running out.
    /// </summary>
    protected virtual void HandleTimeOut()
    {
        if (_GameOver)
        {
            return;
        }

        HandleFailure();
    }
}
