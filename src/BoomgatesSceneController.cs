/*
 * Runs a letter-ordering minigame. Start draws a difficulty-dependent number of distinct letters
 * from Letters, spawns a button and reveals a block for each, then sorts the chosen indices into
 * word order. Letter buttons call IsNextLetter and GetBlockFromIndex, and report back through
 * PopLetter and CheckWin, which drain the list from the front until an empty list wins. Difficulty
 * indexes TimeMap and LetterMap, so it must lie in 0–5. Both endings stop the timer, play a
 * cutscene with timed sounds and advance the sequence when it completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using JalraTra.Core.Common;

public class BoomgatesSceneController : MiniGame
{
    /// <summary>
    /// Seconds allowed per difficulty level, from 7 at level 0 down to 3 at level 5.
    /// </summary>
    private static float[] TimeMap = {
        7.0f, 6.5f, 6.0f, 5.0f, 4.0f, 3.0f
    };
    
    private static int[] LetterMap = {
        2, 3, 3, 4, 4, 4
    };

    private static string[] Letters = {
        "P", "A", "T", "I", "E", "N", "C", "E"
    };

    public override float TimeLimit
    {
        get
        {
            return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    public GameObject LetterButtonPrefab;
    public Transform LetterRow;
    public Transform Canvas;

    public GameObject[] LetterBlocks;

    private List<int> _Selected = new List<int>();

    public AudioSource BellLoop;
    public AudioSource OtherAudio;

    [Header("Audio Clips")]
    public AudioClip LetterSnapSFX;
    public AudioClip IncorrectSFX;
    public AudioClip TrainZoomSFX;
    public AudioClip CarDriveSFX;
    public AudioClip CrashSFX;
    public AudioClip TrainTootSFX;

    protected override IEnumerator Start()
    {
        // Indices into Letters that can still be drawn; removing each pick means no index is
        // chosen twice.
        List<int> available = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7 };

        while (_Selected.Count < LetterMap[Singleton<GameSequenceController>.Instance.Difficulty]) {
            int pick = Random.Range(0, available.Count);
            int idx = available[pick];

            available.RemoveAt(pick);

            // Letters holds "E" at indices 4 and 7, so drawing one removes the other from the pool
            // and two identical letters never appear together.
            if (Letters[idx] == "E") {
                int idx2 = -1;
                for (int i = 0; i < Letters.Length; i++) {
                    if (i != idx && Letters[i] == "E") {
                        idx2 = i;
                        break;
                    }
                }

                if (idx2 >= 0) {
                    int available_idx = available.IndexOf(idx2);
                    if (available_idx >= 0) {
                        available.RemoveAt(available_idx);
                    }
                }
            }

            _Selected.Add(idx);
            
            GameObject letter = Instantiate(LetterButtonPrefab);
            // SetParent keeps world position, so the scale is reset to one afterwards and the
            // row's layout group places the button.
            letter.transform.SetParent(LetterRow);
            letter.transform.localScale = Vector3.one;
            letter.transform.position = Vector3.zero;
            letter.GetComponent<BoomgatesLetterButton>().Text = Letters[idx];
            letter.GetComponent<BoomgatesLetterButton>().Controller = this;
            letter.GetComponent<BoomgatesLetterButton>().Index = idx;
        }

        for (int i = 0; i < _Selected.Count; i++) {
            LetterBlocks[_Selected[i]].SetActive(true);
        }

        // Sorting makes _Selected[0] the earliest chosen letter in the word. For example, draws of
        // 5, 0 and 2 become [0, 2, 5], so P, then T, then N must be placed.
        _Selected.Sort();

        yield return base.Start();

        BellLoop.Play();

        // Slides the row to y −323 over 0.2 s, then disables the layout group so it stops
        // repositioning the buttons.
        LetterRow.GetComponent<RectTransform>().DOAnchorPosY(-323.0f, 0.2f).OnComplete(() => {
            LetterRow.GetComponent<HorizontalLayoutGroup>().enabled = false;
        });
    }

    protected override void HandleVictory()
    {
        // Toot plays at once, train zoom at 0.5 s and car drive at 1.0 s; the failure path plays
        // car and toot together and a crash at 1.0 s.
        OtherAudio.PlayOneShot(TrainTootSFX, 0.5f);
        DOTweenExtensions.Wait(0.5f, () => {
            OtherAudio.PlayOneShot(TrainZoomSFX, 1);
        });

        DOTweenExtensions.Wait(1.0f, () => {
            OtherAudio.PlayOneShot(CarDriveSFX, 1);
        });

        TitleAnim.gameObject.SetActive(false);

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;
        CutsceneAnimation.AnimationName = VictoryAnimation;
        CutsceneAnimation.gameObject.SetActive(true);

        // The bell keeps ringing until the cutscene ends, then the sequence advances with a win.
        CutsceneAnimation.state.Complete += delegate {
            BellLoop.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };

        GameScene.SetActive(false);
    }

    protected override void HandleFailure()
    {
        OtherAudio.PlayOneShot(TrainTootSFX, 0.5f);
        OtherAudio.PlayOneShot(CarDriveSFX, 0.5f);
        DOTweenExtensions.Wait(0.5f, () => {
            OtherAudio.PlayOneShot(TrainZoomSFX, 1);
        });

        DOTweenExtensions.Wait(1.0f, () => {
            OtherAudio.PlayOneShot(CrashSFX, 1);
        });

        TitleAnim.gameObject.SetActive(false);
        
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.AnimationName = FailureAnimation;
        CutsceneAnimation.state.Complete += delegate {
            BellLoop.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
        
        GameScene.SetActive(false);
    }

    /// <summary>
    /// True only for the lowest remaining index. At least one letter must remain, since indexing an
    /// empty list throws.
    /// </summary>
    public bool IsNextLetter(int idx)
    {
        if (idx == _Selected[0]) {
            return true;
        }

        return false;
    }

    public Transform GetBlockFromIndex(int idx)
    {
        return LetterBlocks[idx].transform;
    }

    public void PopLetter()
    {
        // Removes the letter just placed. When none remain, the timer bar stops and hides at once,
        // while Win waits for CheckWin.
        _Selected.RemoveAt(0);
        if (_Selected.Count == 0) {
            Singleton<TimerBarController>.Instance.Stop();
            Singleton<TimerBarController>.Instance.Hide();
        }
    }

    public void CheckWin()
    {
        // Does nothing once the game has ended, so a late placement cannot call Win again.
        if (GameOver) {
            return;
        }

        if (_Selected.Count == 0) {
            Win();
        } 
    }
}
