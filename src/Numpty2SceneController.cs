/*
 * Runs the trampoline side of the bouncing minigame. After the base start it loops a fire sound
 * and sets the trampoline's scale and height from the difficulty. While the game runs, holding the
 * mouse button drags the trampoline sideways by the pointer's offset from where the press began,
 * within the camera's half-width, with a movement sound. Victory and failure schedule timed sound
 * cues. Failure also stops the timer, plays the fall animation and moves to the next game as a
 * loss once that animation ends.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using JalraTra.Core.Common;
using System.Collections;
using System.Collections.Generic;

public class Numpty2SceneController : MiniGame
{
    public override float TimeLimit
    {
        get { return 500f; }
    }

    public SkeletonAnimation NumptyAnim;
    public Camera MainCamera;
    public Transform Trampoline;

    /// <summary>
    /// Indexed by difficulty 0 to 5, together with TrampolineOffsets: a smaller trampoline sits
    /// lower, for example half scale at y -2.85 for difficulty 4.
    /// </summary>
    static float[] TrampolineScales = new float[] {
        1, 1, 0.66f, 0.66f, 0.5f, 0.5f
    };

    static float[] TrampolineOffsets = new float[] {
        -2.62f, -2.62f, -2.77f, -2.77f, -2.85f, -2.85f
    };

    [Header("Audio")]
    public AudioSource Audio;

    public AudioClip FireLoopSFX;
    public AudioClip BounceSFX;
    public AudioClip GroundHitSFX;
    public AudioClip CrushedSFX;
    public AudioClip DriveSFX;
    public AudioClip StretcherLandSFX;
    public AudioClip StretcherFoldSFX;

    //Amblamps swapping
    public AudioSource AmblampsReverse;
    public AudioSource AmblampsSiren;

    //Trampoline sound
    public AudioSource TrampolineSource;
    /// <summary>
    /// Position after the last drag step, compared with the new one to decide whether the movement
    /// sound should start.
    /// </summary>
    private Vector3 _LastPos = Vector3.zero;

    protected override IEnumerator Start() {
        yield return base.Start();
        // Only one pointer then drives the drag.
        Input.multiTouchEnabled = false;

        Audio.clip = FireLoopSFX;
        Audio.loop = true;
        Audio.Play();

        //Trampoline scale
        Trampoline.localScale = new Vector3(TrampolineScales[Singleton<GameSequenceController>.Instance.Difficulty], TrampolineScales[Singleton<GameSequenceController>.Instance.Difficulty], 1);
        Trampoline.position = new Vector3(Trampoline.position.x, TrampolineOffsets[Singleton<GameSequenceController>.Instance.Difficulty], -3);
    }

    private Vector3 _MousePos = Vector3.zero;
    private Vector3 _TrampPos = Vector3.zero;
	void Update ()
	{
        if (_GameOver || _Paused || ScoreScreenController.Instance.IsVisible) {
            return;
        }

        // On press, store the pointer's world point and the trampoline's current x. Later frames
        // move the trampoline relative to these, so it does not jump to the pointer.
        if (Input.GetMouseButtonDown(0)) {
            _MousePos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
            _TrampPos = new Vector3(Trampoline.position.x, TrampolineOffsets[Singleton<GameSequenceController>.Instance.Difficulty], -3);
        }

        //Trampoline position
        if (Input.GetMouseButton(0)) {
            var mPos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
            var diff = mPos - _MousePos;
            // Only x follows the pointer, while y and z are forced back to the difficulty offset
            // and -3. For example, pressed at pointer x 1 with the trampoline at 0, moving the
            // pointer to 2.5 places it at 1.5.
            diff = new Vector3(_TrampPos.x, TrampolineOffsets[Singleton<GameSequenceController>.Instance.Difficulty], -3) + new Vector3(diff.x, 0, 0);
            // Half the visible width is orthographicSize × aspect. A step beyond either edge is
            // dropped, leaving the trampoline where it last was.
            if (diff.x < MainCamera.orthographicSize * MainCamera.aspect && diff.x > -MainCamera.orthographicSize * MainCamera.aspect)
            {
                Trampoline.position = diff;
                //Sound
                if (Vector3.Distance(_LastPos, diff) > 0.1f && !TrampolineSource.isPlaying)
                {
                    TrampolineSource.Play();
                }
                _LastPos = diff;
            }
        }
    }

    protected override void HandleVictory() {
        // Three delayed cues at 0.75, 0.85 and 2.05 s, with the base victory handling started
        // right away.
        DOTweenExtensions.Wait(0.75f, () => {
            Audio.PlayOneShot(StretcherLandSFX);
        });
        DOTweenExtensions.Wait(0.85f, () => {
            Audio.PlayOneShot(StretcherFoldSFX);
        });
        DOTweenExtensions.Wait(2.05f, () => {
            AmblampsSiren.Play();
            Audio.PlayOneShot(DriveSFX);
        });
        base.HandleVictory();
    }

    protected override void HandleFailure() {
        Audio.PlayOneShot(GroundHitSFX);
        DOTweenExtensions.Wait(0.25f, () => {
            AmblampsReverse.Play();
        });
        DOTweenExtensions.Wait(1.15f, () => {
            AmblampsReverse.Stop();
            Audio.PlayOneShot(CrushedSFX);
        });
        DOTweenExtensions.Wait(2.25f, () => {
            AmblampsReverse.Stop();
            Audio.PlayOneShot(DriveSFX);
        });
        // Failure does not call base.HandleFailure. It hides the title, stops and hides the timer
        // and sets _GameOver itself, which also stops Update's dragging.
        TitleAnim.gameObject.SetActive(false);
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        _GameOver = true;
        //Play Numpty's fall anim
        NumptyAnim.state.SetAnimation(0, "Numpty_Fall", false);
        // When the fall animation completes, the fire loop stops and the sequence moves on with a
        // loss (false).
        NumptyAnim.state.Complete += (state, index, loop) => {
            Audio.Stop();
            GameSequenceController.Instance.NextGame(false);
        };
    }

}
