/*
 * Treats running out the timer as a win, and adds sound cues to the base victory and failure
 * handling.
 */
using DG.Tweening;
using UnityEngine;

public class Putz2Controller : MiniGame
{
    public Camera MainCamera;

    [Header("Audio")]
    public AudioSource Audio;
    public AudioClip GullHitSFX;
    public AudioClip DoorChimeSFX;
    public AudioClip HardLandingSFX;
    public AudioClip TrainRushSFX;
    public AudioClip TrainWinSFX;
    
    protected override void HandleTimeOut()
    {
        Win();
    }

    protected override void HandleVictory()
    {
        // The door chime is scheduled with a 4 Wait, while the train sound plays at once.
        4f.Wait(() =>
        {
            Audio.PlayOneShot(DoorChimeSFX);
        });

        Audio.PlayOneShot(TrainWinSFX);
        
        base.HandleVictory();
    }

    protected override void HandleFailure()
    {
        // The landing and train-rush sounds are scheduled through Wait at 0.2 and 2.7 before the
        // base failure handling runs.
        0.2f.Wait(() =>
        {
            Audio.PlayOneShot(HardLandingSFX);
        });
        2.7f.Wait(() =>
        {
            Audio.PlayOneShot(TrainRushSFX);
        });

        base.HandleFailure();
    }
}
