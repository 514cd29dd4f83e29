/*
 * Runs the Doofus round: a six-second limit whose timeout counts as a win unless the nest has
 * already been dropped. Victory and failure both stop and hide the timer bar, flag game over, and
 * show the cutscene in place of the game scene. Each then moves to the next game when the cutscene
 * completes.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using UnityEngine;

public class Doofus2Controller : MiniGame
{
    public Camera MainCamera;
    public Transform Bean;
    public Transform Nest;

    public AudioSource Audio;

    [Header("SFX")]
    public AudioClip HiveTossSFX;
    public AudioClip HiveCatchSFX;
    public AudioClip HiveDropSFX;
    public AudioClip WinkSFX;
    public AudioClip WinBuzzSFX;
    public AudioClip LossBuzzSFX;

    /// <summary>
    /// Set by the nest when it hits the ground, before its drop animation ends.
    /// </summary>
    bool _HasLost = false;
    public override float TimeLimit
    {
        get {
            return 6f;
        }
    }

    public void SetLossFlag()
    {
        _HasLost = true;
    }

    protected override void HandleTimeOut()
    {
        // A timeout during the drop sequence does nothing, leaving the failure to that sequence.
        if (_HasLost)
        {
            return;
        }
        Win();
    }

    protected override void HandleFailure()
    {
        // Mirrors the cutscene horizontally when the nest landed left of the bean.
        if (Nest.position.x < Bean.position.x)
        {
            CutsceneAnimation.transform.localScale = new Vector3(
                -CutsceneAnimation.transform.localScale.x,
                CutsceneAnimation.transform.localScale.y,
                1f);
        }
        
        if (TitleAnim != null)
        {
            TitleAnim.gameObject.SetActive(false);
        }
        // Stop the timer and hide it, time's out.
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.SetAnimation(0, FailureAnimation, false);
        // The renderer is switched on 0.05 seconds after the failure animation is set on the now
        // active cutscene.
        DOTweenExtensions.Wait(.05f, () => {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });
        CutsceneAnimation.state.Complete += (state, index, loop) => {
            // Stops the looping loss buzz the nest started before moving on.
            Audio.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
        GameScene.SetActive(false);
    }

    protected override void HandleVictory()
    {

        //Start the win jingle.
        Audio.clip = WinBuzzSFX;
        // The win buzz loops at half volume; the wink plays 1.75 seconds in at volume scale 2.
        Audio.loop = true;
        Audio.volume = 0.5f;
        Audio.Play();
        DOTweenExtensions.Wait(1.75f, () =>
        {
            Audio.PlayOneShot(WinkSFX, 2f);
        });
        if (TitleAnim != null) {
            TitleAnim.gameObject.SetActive(false);
        }
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();

        //We need to tell the base Mini that the game has ended.  We don't want users proceeding the game until the Spine animation has run its course.
        _GameOver = true;

        //We wait until the animation completes, then we proceed to the success screen
        CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);
        CutsceneAnimation.gameObject.SetActive(true);
        DOTweenExtensions.Wait(.05f, () => {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });
        CutsceneAnimation.state.Complete += (state, index, loop) => { Singleton<GameSequenceController>.Instance.NextGame(true); };

        GameScene.SetActive(false);
    }
}
