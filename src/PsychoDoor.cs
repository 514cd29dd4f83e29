/*
 * Controls one door in the door-picking mini-game, which hides either a psycho or a panda that
 * peeks out once. PsychoSceneController sets IsSafe to choose which figure is visible and calls
 * StartTween to run the peek. The first tap on any door, shared through the controller's Tapped
 * flag, stops the timer and plays the door animation; when that animation completes, the round is
 * won if the door was safe and lost otherwise.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PsychoDoor : MonoBehaviour
{
    public Spine.Unity.SkeletonAnimation Animation;
    public PsychoSceneController Controller;

    public GameObject Psycho;
    public GameObject Panda;

    bool _IsSafe = false;
    /// <summary>
    /// Setting the value turns on exactly one of the two figures: the panda when the door is safe,
    /// the psycho otherwise.
    /// </summary>
    public bool IsSafe
    {
        get { return _IsSafe; }
        set {
            _IsSafe = value;
            if (_IsSafe) {
                Psycho.SetActive(false);
                Panda.SetActive(true);
            }
            else {
                Psycho.SetActive(true);
                Panda.SetActive(false);
            }
        }
    }

    public void StartTween()
    {
        // Both figures use the same delay, so they rise together; the float range runs from 1 to
        // BeforeTime (2 at every difficulty).
        var time = Random.Range(1f, Controller.BeforeTime);
        // Rises 0.4 units in 0.167 s, stays up for WaitTime and then drops back, with a swish
        // sound at each end.
        Psycho.transform.DOLocalMoveY(Psycho.transform.localPosition.y + 0.4f, 0.167f).SetEase(Ease.OutQuad).SetDelay(time).OnComplete(() => {
            Controller.Audio.PlayOneShot(Controller.SwishSFX[0]);
            Psycho.transform.DOLocalMoveY(Psycho.transform.localPosition.y - 0.4f, 0.167f).SetEase(Ease.OutQuad).SetDelay(Controller.WaitTime).OnComplete(()=>
            {
                Controller.Audio.PlayOneShot(Controller.SwishSFX[1]);
            });
        });
        Panda.transform.DOLocalMoveY(Panda.transform.localPosition.y + 0.4f, 0.167f).SetEase(Ease.OutQuad).SetDelay(time).OnComplete(() => {
            Controller.Audio.PlayOneShot(Controller.SwishSFX[0]);
            Panda.transform.DOLocalMoveY(Panda.transform.localPosition.y - 0.4f, 0.167f).SetEase(Ease.OutQuad).SetDelay(Controller.WaitTime).OnComplete(()=>
            {
                Controller.Audio.PlayOneShot(Controller.SwishSFX[1]);
            });
        });
    }

    void OnMouseDown()
    {
        // Tapped is shared by all doors, so only the first tap across the scene counts.
        if (Controller.Paused || ScoreScreenController.Instance.IsVisible || Controller.Tapped) return;
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        Controller.Tapped = true;
        Controller.Audio.PlayOneShot(Controller.KnockSFX);
        Animation.AnimationName = "Mini_Game";
        Animation.state.Complete += (state, index, loop) =>
        {
            if (_IsSafe)
                Controller.Win();
            else
                Controller.Fail();
        };
    }
}
