/*
 * Runs a balancing minigame. The character's lean is a small simulation: rotation feeds momentum,
 * momentum feeds rotation, and the player's sideways tilt pushes momentum against the lean. Start
 * calibrates the accelerometer and sets a random starting lean. Update grows the tilt sensitivity
 * according to difficulty and fails the round once the lean passes 0.5 either way; surviving to
 * the time limit wins. Failure plays two cutscenes in a row before the next game, and in the
 * editor the A and D keys supply the tilt.
 */
using System;
using System.Collections;
using DG.Tweening;
using Spine;
using UnityEngine;
using JalraTra.Core.Common;
using Random = UnityEngine.Random;

public class StumbleAustralianSummerController : MiniGame
{
    /// <summary>
    /// Rate of change of the lean, scaled by 0.1 when applied to rotation.
    /// </summary>
    private float momentum;
    /// <summary>
    /// Lean in units where 1 is 60 degrees on screen. Beyond ±0.5, which is 30 degrees, the round
    /// fails.
    /// </summary>
    private float rotation;
    private int fallSign;
    [SerializeField] private GameObject Stumble;
    /// <summary>
    /// Per-difficulty growth of sensitivity, indexed like timeMap, so difficulty must stay within 0
    /// to 5.
    /// </summary>
    [SerializeField] private float[] volatileMap = new[] { .01f, .012f, .014f, .016f, .018f, .02f };
    [SerializeField] private float[] timeMap = new[] { 4, 4.4f, 4.9f, 5.3f, 5.7f, 6 };
    [SerializeField] private string failurePartTwoAnimation = String.Empty;
    
    [Header("------Audio Sources------")]
    [SerializeField] private AudioSource sharkJumpAudioSource;
    [SerializeField] private AudioSource sharkBiteAudioSource;
    [SerializeField] private AudioSource waveSplashAudioSource;
    
    /// <summary>
    /// Inverse of the rotation from straight down to the measured gravity, so the pose held at
    /// calibration reads as level.
    /// </summary>
    private Matrix4x4 calibrationMatrix = Matrix4x4.identity;

    private float sensitive = 1;
    
    public override float TimeLimit => timeMap[Singleton<GameSequenceController>.Instance.Difficulty];

    protected override IEnumerator Start()
    {
        yield return base.Start();

        while (Singleton<ScoreScreenController>.Instance.IsVisible || 
               Singleton<GameSequenceController>.Instance.FasterShowing)
        {
            yield return null;
        }
        
        // Runs once the start screens are gone, so the pose held then becomes level.
        CalibrateAccelerometer();

        sensitive = 1f;
        rotation = Random.Range(.15f, .22f);
        // Half the time the starting lean is negative, giving ±0.15 to 0.22. Momentum starts at
        // twice that, in the same direction.
        rotation = Random.value < .5f ? rotation *= -1f : rotation;
        momentum = rotation * 2f;
    }

    private void Update()
    {
        if (Paused || GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || 
            Singleton<GameSequenceController>.Instance.FasterShowing)
        {
            // Recalibrates on every halted frame, so resuming takes the current pose as level.
            CalibrateAccelerometer();
            return;
        }

        // Sensitivity and the tilt's push are given per 1/60 s (the game's frame rate), whatever
        // the frame rate. For example, at difficulty 0 sensitivity reaches about 1.6 after a second.
        sensitive += volatileMap[Singleton<GameSequenceController>.Instance.Difficulty] * Time.deltaTime * 60f;

        var accelerometer = GetAccelerometer();
        // The tilt pushes opposite to its x: tilting right (positive x) drives momentum negative.
        momentum += accelerometer.x * -1f * sensitive * Time.deltaTime * 60f;

        // The lean feeds momentum, so an untouched lean grows. From rotation 0.2 and momentum 0.4,
        // momentum gains 0.2 per second and rotation about 0.04 per second at first.
        momentum += rotation * Time.deltaTime;
        rotation += (momentum * .1f) * Time.deltaTime;

        if (rotation < -.5f || rotation > .5f)
        {
            // Records which side the character fell toward.
            fallSign = (int)Mathf.Sign(rotation);
            Fail();
        }

        Stumble.transform.rotation = Quaternion.Euler(0f, 0f, rotation * 60);
    }

    protected override void HandleFailure()
    {
        CutsceneAnimation.gameObject.SetActive(true);

        // The renderer stays off while the failure animation is set. A moment later it is shown
        // and the game scene is hidden.
        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;
        CutsceneAnimation.AnimationName = FailureAnimation;

        .001f.Wait(() =>
        {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
            GameScene.SetActive(false);
        });
        
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        // The second part plays after the first cutscene finishes, and only then does the next
        // game start. The handler removes itself, so the end of part two does not start part two
        // again.
        Spine.AnimationState.CompleteDelegate partOneDone = null;
        partOneDone = delegate
        {
            CutsceneAnimation.state.Complete -= partOneDone;
            PlayFailurePartTwo();
            waveSplashAudioSource.Play();
        };
        CutsceneAnimation.state.Complete += partOneDone;
    }

    private void PlayFailurePartTwo()
    {
        // Switches the same Spine object to the second failure animation.
        CutsceneAnimation.AnimationName = failurePartTwoAnimation;

        // This handler stays attached, so the end of part two advances to the next game as a loss.
        CutsceneAnimation.state.Complete += delegate
        {
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
    }

    protected override void HandleVictory()
    {
        .63f.Wait(() =>
        {
            sharkJumpAudioSource.Play();
        });

        .7f.Wait(() =>
        {
            sharkBiteAudioSource.Play();
        });
        
        base.HandleVictory();
    }
    
    protected override void HandleTimeOut()
    {
        // Surviving until the timer ends counts as a win.
        Win();
    }

    private void CalibrateAccelerometer()
    {
        var acceleration = Input.acceleration;

        // A zero reading keeps the previous matrix.
        if (acceleration == Vector3.zero)
        {
            return;
        }

        var calibrationRotation = Quaternion.FromToRotation(new Vector3(0, 0, -1), acceleration);
        var trsMatrix = Matrix4x4.TRS(Vector3.zero, calibrationRotation, Vector3.one);
        calibrationMatrix = trsMatrix.inverse;
    }

    private Vector3 GetAccelerometer()
    {
        // In the editor the keys give a fixed half-strength x tilt that skips calibration.
        if (Application.isEditor)
        {
            if (Input.GetKey(KeyCode.A))
            {
                return Vector3.left * .5f;
            }
            
            if (Input.GetKey(KeyCode.D))
            {
                return Vector3.right * .5f;
            }

            return Vector3.zero;
        }
        
        return calibrationMatrix.MultiplyVector(Input.acceleration.normalized);
    }
}
