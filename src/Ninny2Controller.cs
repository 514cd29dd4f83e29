/*
 * Runs a button-order minigame. At start it draws a random sequence of distinct button indices
 * from 0 to 5, with a length set by the difficulty, and shows it in the clipboard slots. It then
 * plays an intro before enabling the gameplay. Buttons call IsCorrectButton and then
 * AdvanceSequence for each right press, and Win fires once the count reaches the difficulty's
 * length.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using JalraTra.Core.Common;


public class Ninny2Controller : MiniGame {

    public override float TimeLimit {
        get { return 9.5f; }
    }

    public GameObject NinnyHeadScratch;
    public GameObject NinnyClipboard;
    public Sprite[] ClipSymbols;
    public SpriteRenderer[] ClipSlots;
    public GameObject GameplayContainer;
    public GameObject ButtonMachine;

    public AudioSource Audio;
    [Header("SFX")]
    public AudioClip HeadRub;
    public AudioClip Fireworks;
    public AudioClip ButtonPressSFX;
    public AudioClip ExplosionSFX;

    /// <summary>
    /// Indexed by difficulty, so difficulty must be 0 to 5; for example, difficulty 2 asks for
    /// three presses.
    /// </summary>
    private static int[] SequenceLengths = new int[] {
        1, 2, 3, 4, 5, 6
    };

    /// <summary>
    /// Always six long. Entries past the difficulty's length stay -1, which hides the matching clip
    /// slot.
    /// </summary>
    private int[] _Sequence;
    private int _CurrentIndex;

    public bool IsCorrectButton(int idx) {
        // _CurrentIndex changes only in AdvanceSequence, so each correct press moves the expected
        // button along by one.
        return idx == _Sequence[_CurrentIndex];
    }

    public void AdvanceSequence() {
        _CurrentIndex++;
        if (_CurrentIndex >= SequenceLengths[Singleton<GameSequenceController>.Instance.Difficulty]) {
            Win();
        }
    }
        

    protected override IEnumerator Start() {
        //Generate sequence
        int seqLength = SequenceLengths[Singleton<GameSequenceController>.Instance.Difficulty];
        _Sequence = new int[6];
        for (int i = 0; i < 6; i++) {
            _Sequence[i] = -1;
        }

        // Removing each drawn index from the pool keeps the sequence free of repeats; for example,
        // drawing 3 leaves 0, 1, 2, 4 and 5 to pick from.
        List<int> set = new List<int> { 0, 1, 2, 3, 4, 5 };
        for (int i = 0; i < seqLength; i++) {
            var r = set[Random.Range(0, set.Count)];
            _Sequence[i] = r;
            set.Remove(r);
        }
        //Show on clipboard UI
        for (int i = 0; i < ClipSlots.Length; i++) {
            if (_Sequence[i] != -1) {
                ClipSlots[i].sprite = ClipSymbols[_Sequence[i]];
                ClipSlots[i].gameObject.SetActive(true);
            } else {
                ClipSlots[i].gameObject.SetActive(false);
            }
        }
        yield return base.Start();
        NinnyHeadScratch.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        Audio.PlayOneShot(HeadRub);
        NinnyClipboard.SetActive(true);
        ButtonMachine.SetActive(false);
        NinnyHeadScratch.SetActive(false);
        yield return new WaitForSeconds(2.5f);
        NinnyClipboard.SetActive(false);
        GameplayContainer.SetActive(true);
    }

    protected override void HandleVictory() {
        Audio.PlayOneShot(Fireworks);
        base.HandleVictory();
    }

    protected override void HandleFailure() {
        DOTweenExtensions.Wait(0.3f, () => {
            Audio.PlayOneShot(ExplosionSFX);
        });
        base.HandleFailure();
    }

}
