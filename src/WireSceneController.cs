/*
 * Sets up and scores the wire mini-game. Start picks WireGoal distinct top slots and distinct
 * bottom slots out of four, activates them, gives pair i color i, and links each top and bottom to
 * each other. Each joined pair calls Connect; when the count reaches WireGoal, the timer stops and
 * the game wins after 0.75 seconds. The failure and victory handlers stop the drag sound and play
 * their result clip after 0.5 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;

public class WireSceneController : MiniGame
{
    /// <summary>
    /// Colors follow pair order, not slot, and WireHighlightColors gives the matching lighter shade
    /// for each.
    /// </summary>
    private static Color[] WireColors = new Color[4] { new Color(1, 0.396f, 0.45f), new Color(1f, 0.7529f, 0.266f), new Color(0.502f, 0.753f, 0.447f),new Color(0.474f, 0.647f, 0.886f) };
    private static Color[] WireHighlightColors = new Color[4] { new Color(1, 0.5529412f, 0.5921569f), new Color(1f, 0.84705883f, 0.5372549f), new Color(0.6431373f, 0.8862745f, 0.5921569f), new Color(0.63529414f, 0.77254903f, 0.9843137f) };
    /// <summary>
    /// Both tables are indexed by difficulty 0 to 5; difficulty 3, for example, gives 3 wires and
    /// 4.5 seconds.
    /// </summary>
    private static int[] WireGoalMap = new int[6] { 2, 2, 3, 3, 4, 4 };
    private static float[] TimeMap = new float[6] { 5.5f, 5.0f, 5.0f, 4.5f, 4.5f, 4.0f};

    public UnityEngine.Camera MainCamera;
    public GameObject[] WireTops;
    public GameObject[] WireBottoms;
    public Transform CutsceneBG;
    public int WireGoal
    {
        get
        {
            return WireGoalMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }
    public override float TimeLimit
    {
        get
        {
            return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }
    public AudioSource Audio;

    [Header("Audio Clips")]
    public AudioClip ConnectSFX;
    public AudioClip WinSFX;
    public AudioClip FailSFX;

    /// <summary>
    /// Set by a wire end on a wrong top-to-top or bottom-to-top contact; every drag handler checks
    /// it.
    /// </summary>
    public bool InvalidWire { get; set; }

    int _Connected;

    struct WirePair
    {
        GameObject Wire1;
        GameObject Wire2;
        SkeletonAnimation Connected;
    }

    public void Connect()
    {

        this._Connected++;

        // With WireGoal 2, the second joined pair stops the timer and schedules the win.
        if (_Connected >= WireGoal)
        {
            Singleton<TimerBarController>.Instance.Stop();
            Singleton<TimerBarController>.Instance.Hide();
            0.75f.Wait(() =>
            {
                CutsceneBG.gameObject.SetActive(true);
                Win();
            });
        }
    }

    protected override void HandleFailure()
    {
        // Wrong contacts on several wires can each report a failure, so only the first one runs;
        // _GameOver is set before the base handler.
        if (this._GameOver)
        {
            return;
        }
        this._GameOver = true;
        Audio.Stop();
        0.5f.Wait(() =>
            {
                Audio.PlayOneShot(FailSFX);
            });
        base.HandleFailure();
    }

    protected override void HandleVictory()
    {
        // Skips victory if the game already ended, for example through a failure during the
        // 0.75-second delay in Connect.
        if (this.GameOver)
        {
            return;
        }
        Audio.Stop();
        0.5f.Wait(() =>
            {
                Audio.PlayOneShot(WinSFX);
            });
        base.HandleVictory();
    }

    protected override IEnumerator Start()
    {
        List<int> idxTopList = new List<int>();
        List<int> idxBtmList = new List<int>();
        for (int i = 0; i < WireGoal; i++)
        {
            // Rejection sampling over four slots; it ends only because WireGoal is never more than
            // 4.
            int randomTopIndex = UnityEngine.Random.Range(0, 4);
            while (idxTopList.Contains(randomTopIndex))
            {
                randomTopIndex = UnityEngine.Random.Range(0, 4);
            }
            idxTopList.Add(randomTopIndex);
            int randomBtmIndex = UnityEngine.Random.Range(0, 4);
            while (idxBtmList.Contains(randomBtmIndex))
            {
                randomBtmIndex = UnityEngine.Random.Range(0, 4);
            }
            WireTops[randomTopIndex].SetActive(true);
            WireBottoms[randomBtmIndex].SetActive(true);
            // The top and its bottom get the same color so the player can match them.
            WireTops[randomTopIndex].GetComponent<SpriteRenderer>().color = WireColors[i];
            WireBottoms[randomBtmIndex].GetComponent<SpriteRenderer>().color = WireColors[i];
            WireBottoms[randomBtmIndex].GetComponent<WireBottomBehaviour>().HighlightColor = WireHighlightColors[i];
            WireBehaviour wire = WireTops[randomTopIndex].GetComponent<WireBehaviour>();
            wire.Bottom = WireBottoms[randomBtmIndex];
            wire.Indexes[0] = randomTopIndex;
            wire.Indexes[1] = randomBtmIndex;
            // Runs only after both Indexes are set, because the span animation depends on both
            // slots.
            wire.UpdateActiveSpine();
            WireBottoms[randomBtmIndex].GetComponent<WireBottomBehaviour>().Top = wire;
            // The bottom slot is recorded only after the pair is set up; the next pair's draw
            // excludes it.
            idxBtmList.Add(randomBtmIndex);
        }

        // The base start runs after all wires are placed.
        yield return base.Start();
    }
}
