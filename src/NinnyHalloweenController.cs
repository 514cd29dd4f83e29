/*
 * Runs a memory game: Start draws a random sequence of distinct symbols, shows them on clipboard
 * slots during an intro, then hides them, reveals the buttons and starts the timer. Buttons call
 * IsCorrectButton and AdvanceSequence as each one lands and read ClickCount and SequenceLength to
 * limit taps; completing the sequence wins. Victory and failure each stop and hide the timer, play
 * a cutscene and move to the next game with the result when it completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using JalraTra.Core.Common;

public class NinnyHalloweenController : MiniGame
{
    /// <summary>
    /// The longest length is 5, equal to the five symbols, so drawing without repeats never runs
    /// out.
    /// </summary>
    private static int[] SequenceLengths = new int[] { 2, 2, 3, 4, 4, 5 };

    public GameObject NinnyHeadScratch;

    public GameObject NinnyClipboard;

    public Sprite[] ClipSymbols;

    public SpriteRenderer[] ClipSlots;

    public GameObject GameplayContainer;

    public AudioSource Audio;
    
    [Header("SFX")]

    public AudioClip HeadRub;

    public AudioClip[] PotionSFX;

    public AudioClip ButtonPress;

    public AudioClip ExplosionSFX;

    public AudioClip WolfHowlSFX;

    /// <summary>
    /// Always six entries; positions past the sequence length stay -1 so their slots are hidden.
    /// </summary>
    private int[] _Sequence;

    private int _CurrentIndex;

    public override float TimeLimit
    {
        get { return 11.5f; }
    }

    public int SequenceLength
    {
        get { return SequenceLengths[Singleton<GameSequenceController>.Instance.Difficulty]; }
    }

    public int SequenceIndex
    {
        get { return _CurrentIndex; }
    }

    /// <summary>
    /// Counts taps, while _CurrentIndex counts correct landings; the two differ while buttons are
    /// still falling.
    /// </summary>
    public int ClickCount { get; set; }

    public bool IsCorrectButton(int idx)
    {
        // Order matters: only the symbol at the current position matches.
        return idx == _Sequence[_CurrentIndex];
    }

    public void AdvanceSequence()
    {
        _CurrentIndex++;

        // At difficulty 2 the length is 3, so the third correct landing makes _CurrentIndex 3 and
        // wins.
        if(_CurrentIndex >= SequenceLengths[Singleton<GameSequenceController>.Instance.Difficulty])
            Win();
    }

    protected override IEnumerator Start()
    {
        int seqLength = SequenceLengths[Singleton<GameSequenceController>.Instance.Difficulty];

        _Sequence = new int[6];

        for (int i = 0; i < 6; i++)
        {
            _Sequence[i] = -1;
        }

        List<int> set = new List<int>
        {
            0, 1, 2, 3, 4
        };

        for (int i = 0; i < seqLength; i++)
        {
            // Each drawn symbol is removed from the pool; drawing 3 from {0..4} leaves four, then
            // three, candidates, so all entries are distinct.
            int r = set[Random.Range(0, set.Count)];
            _Sequence[i] = r;
            set.Remove(r);
        }

        // ClipSlots may hold at most six slots, the size of _Sequence.
        for (int i = 0; i < ClipSlots.Length; i++)
        {
            if(_Sequence[i] != -1)
            {
                ClipSlots[i].sprite = ClipSymbols[_Sequence[i]];
                ClipSlots[i].gameObject.SetActive(true);
            }
            else
            {
                ClipSlots[i].gameObject.SetActive(false);
            }
        }

        // The sequence and slots are set before the base start runs; the intro follows it.
        yield return base.Start();
        
        NinnyHeadScratch.SetActive(true);
        // Head scratch lasts 1.5 s, then the clipboard shows the sequence for 2.5 s.
        yield return new WaitForSeconds(1.5f);
        Audio.PlayOneShot(HeadRub);
        NinnyClipboard.SetActive(true);
        NinnyHeadScratch.SetActive(false);
        yield return new WaitForSeconds(2.5f);
        NinnyClipboard.SetActive(false);

        GameplayContainer.SetActive(true);

        // The timer starts only after the intro, and its timeout is routed to HandleTimeOut.
        Singleton<TimerBarController>.Instance.Show();
        Singleton<TimerBarController>.Instance.Begin(TimeLimit);
        Singleton<TimerBarController>.Instance.OnTimeOut += HandleTimeOut;
    }

    protected override void HandleVictory()
    {
        Audio.PlayOneShot(WolfHowlSFX);

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);
        // The cutscene mesh is turned on 0.05 s after its animation is set.
        DOTweenExtensions.Wait(0.05f, () => { CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true; });

        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            Audio.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };

        GameScene.SetActive(false);
    }

    protected override void HandleFailure()
    {
        // The explosion sound starts 0.3 s after failure; the rest runs at once.
        DOTweenExtensions.Wait(0.3f, delegate
        {
            Audio.PlayOneShot(ExplosionSFX);
        });

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;
        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.SetAnimation(0, FailureAnimation, false);
        DOTweenExtensions.Wait(0.05f, () => { CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true; });

        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            Audio.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };

        GameScene.SetActive(false);
    }
}
