/*
 * Runs a mini-game where the player drags beans onto goals before a difficulty-based time limit
 * runs out. Start hides one random bean and its goal, and each bean calls GoalHit when it arrives.
 * Three arrivals trigger Win. On failure the controller waits briefly, rechecks whether every
 * visible bean is already at its goal, and otherwise makes the remaining beans fail one after
 * another before the cutscene plays.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlatformSceneController : MiniGame {

    const int NumberOfBeans = 3;
    
    /// <summary>
    /// Seconds allowed per difficulty from 0 to 5, for example 1.25 s at difficulty 5.
    /// </summary>
    static float[] TimeMap = new float[] { 5, 4f, 3f, 2.5f, 2f, 1.25f };

    public Camera MainCamera;
    public PlatformBeanBehaviour[] Beans;

    public AudioSource Audio;
    
    [Header("Audio Clips")]
    public AudioClip HitSFX;
    public AudioClip DragSFX;
    public AudioClip TrainSFX;

    int _Goals = 0;

    public override float TimeLimit
    {
        get{ return TimeMap[GameSequenceController.Instance.Difficulty]; }
    }

    /// <summary>
    /// Counts arrivals and plays the drag sound for each one; the third arrival calls Win.
    /// </summary>
    public void GoalHit()
    {
        _Goals++;
        Audio.PlayOneShot(DragSFX);

        if (_Goals >= NumberOfBeans)
            Win();
    }

    protected override IEnumerator Start ()
    {
        // Picks an index from 0 to 3 and deactivates that bean and its goal, so the failure check
        // skips it as inactive.
        int randomBean = Random.Range(0, 4);
        Beans[randomBean].gameObject.SetActive(false);
        Beans[randomBean].Goal.gameObject.SetActive(false);

        yield return base.Start();
        Input.multiTouchEnabled = false;
    }

    protected override void HandleVictory()
    {
        // _GameOver makes this run once; it is set before the cutscene's completion callback moves
        // on to the next game.
        if (_GameOver) return;

        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();

        _GameOver = true;

        Audio.PlayOneShot(TrainSFX);

        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.Complete += (state, index, loop) => {
            GameSequenceController.Instance.NextGame(true);
        };        
    }

    protected override void HandleFailure()
    {
        if (_GameOver) return;

        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();

        _GameOver = true;

        // The check runs through a 0.5 Wait; if every active bean has reached its goal by then,
        // the round counts as a win.
        0.500f.Wait(() =>
        {
            bool allAtGoal = true;
            for (int i = 0; i < Beans.Length; i++)
            {
                if (!Beans[i].gameObject.activeInHierarchy) continue;

                if (!Beans[i].IsGoal)
                {
                    allAtGoal = false;
                    break;
                }
            }
            if (allAtGoal) 
            {
                Win();
                return;
            }

            TimerBarController.Instance.Stop();
            TimerBarController.Instance.Hide();

            _GameOver = true;

            // Beans fail in turn, with a 0.15 s delay per index, so bean 2 starts at 0.3 s.
            for (int i = 0; i < Beans.Length; i++)
            {
                if (Beans[i] == null) continue;
                if (Beans[i].gameObject == null) continue;
                if (!Beans[i].gameObject.activeInHierarchy) continue;
                if (Beans[i].IsGoal) continue;
                Beans[i].Fail(i * 0.150f);
            }

            // Plays the train sound and cutscene through a 2.5 Wait, after the failing beans have
            // had time to animate.
            2.5f.Wait(() => {
                Audio.PlayOneShot(TrainSFX);
                CutsceneAnimation.gameObject.SetActive(true);
                CutsceneAnimation.state.Complete += (state, index, loop) =>
                {
                    GameSequenceController.Instance.NextGame(false);
                };
            });
        });
    }
}
