using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;

// Mini game where the player has to brake a car before it passes the stop sign.
public class BoneheadValentineController : MiniGame
{
    // Main camera, reset to its origin when the game ends.
    public Camera                   MainCamera;


    /// <summary>
    /// Stop sign x per difficulty, indexed by difficulty 0 to 5.
    /// </summary>
    public static readonly float[]  StopDistances = {
                                                10.0f,
                                                11.0f,
                                                12.0f,
                                                14.0f,
                                                16.0f,
                                                17.85f
                                            };
    /// <summary>
    /// Car speeds per difficulty; braking deceleration is set equal to this.
    /// </summary>
    public static readonly float[]  Speeds = { 14, 14, 14, 16, 16, 16};

    // Car.
    public BoneheadValentinePlayer  Player;

    // Audio objects.
    [Header("Audio Objects")]
    public AudioSource              LoopAudio;
    public AudioSource              OneShotAudio;
    public AudioClip                FallSFX;
    public AudioClip                CrashSFX;
    public AudioClip                BrakeSFX;
    public AudioClip                WinSFX;

    // Stop sign, placed according to difficulty
    public Transform                StopSign;

    // Initialization.
    protected override IEnumerator Start()
    {
        int diff = Singleton<GameSequenceController>.Instance.Difficulty;

        StopSign.localPosition = new Vector3(StopDistances[diff], 1.53f, 5.0f);

        Player.Speed = Speeds[diff];
        // With decel equal to speed, a full brake stops the car in 1 second; at speed 14 it
        // travels 7 units.
        Player.BrakeDecel = Player.Speed;

        yield return base.Start();

        // The car starts moving only after this delay, counted after the base start-up.
        yield return new WaitForSeconds(1.5f); // Wait for stuff to intialize and get out of the way

        // Start car.
        Player.Go();

        LoopAudio.Play();
    }

    // 'Fail' from the countdown.
    override protected void HandleFailure()
    {
        // The Goal trigger and the countdown may both fail; only the first call runs.
        if (_GameOver) return;
        _GameOver = true;

        MainCamera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);

        LoopAudio.Stop();
        LoopAudio.PlayOneShot(FallSFX);

        DOTweenExtensions.Wait(2.0f, delegate 
        {
            LoopAudio.PlayOneShot(CrashSFX);
        });

        base.HandleFailure();
    }

    // Win/success call.
    override protected void HandleVictory()
    {
        // Update calls Win every frame while stopped; the guard relies on the base handler setting
        // _GameOver.
        if (_GameOver) return;

        LoopAudio.pitch = 1;
        LoopAudio.Stop();

        // Wait, play win audio
        DOTweenExtensions.Wait(2.7f, delegate {
            LoopAudio.PlayOneShot(WinSFX);
        });

        // The cutscene and camera are repositioned at the origin, not at the car.
        CutsceneAnimation.transform.position = new Vector3(0.0f, -3.0f, 0.0f);
        MainCamera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);

        base.HandleVictory();
    }
}
