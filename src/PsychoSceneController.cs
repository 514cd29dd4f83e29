/*
 * Runs the mini-game where the player must tap the one door hiding a panda instead of a psycho.
 * Difficulty-indexed tables set the time limit and how long figures stay visible. After the base
 * start, one random door is made safe, and every door then starts its peek animation. The tap
 * handling and the win or loss decision live in PsychoDoor.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PsychoSceneController : MiniGame
{
    static float[] TimeMap = new float[] { 6f, 5f, 4.5f, 4f, 3f, 2.5f };
    /// <summary>
    /// Seconds a figure stays up before dropping back, which gets shorter as difficulty rises.
    /// </summary>
    static float[] WaitTimeMap = new float[] { 0.667f, 0.5f, 0.33f, 0.167f, 0.167f, 0.167f };
    static float[] BeforeTimeMap = new float[] { 2f, 2f, 2f, 2f, 2f, 2f };

    public GameObject CutsceneBG;

    public AudioSource Audio;

    [Header("Audio Clips")]
    public AudioClip[] SwishSFX;
    public AudioClip KnockSFX;

    public PsychoDoor[] Doors = new PsychoDoor[3];

    int _SafeDoor = -1;

    public override float TimeLimit
    {
        get { return TimeMap[GameSequenceController.Instance.Difficulty]; }
    }

    public float WaitTime
    {
        get { return WaitTimeMap[GameSequenceController.Instance.Difficulty]; }
    }
    public float BeforeTime
    {
        get { return BeforeTimeMap[GameSequenceController.Instance.Difficulty]; }
    }

    public bool Tapped { get; set; }

    protected override IEnumerator Start()
    {
        yield return base.Start();
        // Every door is reset to unsafe before one is chosen, so exactly one door shows the panda.
        _SafeDoor = Random.Range(0, Doors.Length);
        for (int i = 0; i < Doors.Length; i++)
        {
            Doors[i].IsSafe = false;
        }
        Doors[_SafeDoor].IsSafe = true;
        for (int i = 0; i < Doors.Length; i++)
        {
            Doors[i].StartTween();
        }
    }

    protected override void HandleFailure()
    {
        // Shows the cutscene background before the base failure or victory handling.
        CutsceneBG.SetActive(true);
        base.HandleFailure();
    }

    protected override void HandleVictory()
    {
        CutsceneBG.SetActive(true);
        base.HandleVictory();
    }
}
