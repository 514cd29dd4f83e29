/*
 * Runs one crossing gate. Open waits 0.25 s, plays the train animation with its whoosh, and polls
 * until that animation stops. It then starts the front gate's opening transition with the gate and
 * green sounds, and sets the back gate to normal speed. When the transition completes, the handler
 * unsubscribes itself, plays the open animation and tells the controller it is safe to walk.
 * InSafeZone tracks whether a Goal-tagged collider is inside this gate's trigger.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Stumble2Gate : MonoBehaviour
{
    public static string RedLightIdle = "Ped_Crossing_Red_Light_Idle";
    public static string GreenLightIdle = "Ped_Crossing_Green_Light_Idle";
    public static string GreenLightOpen = "Ped_Crossing_Green_Light_Open";
    public static string GreenLightOpenTransition = "Ped_Crossing_Green_Light_Open_Transition";

    public SkeletonAnimation FrontGate;
    public SkeletonAnimation BackGate;

    public Stumble2SceneController Controller;

    public bool InSafeZone { get; private set; }

    public void Open()
    {
        StartCoroutine(OpenCoroutine());
    }

    /// <summary>
    /// Unsubscribes first, so later completions on the front gate don't call SafeToWalk again.
    /// </summary>
    private void GreenLightOpenComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        FrontGate.state.Complete -= GreenLightOpenComplete;
        FrontGate.state.SetAnimation(0, GreenLightOpen, false);
        Controller.SafeToWalk();
    }

    private IEnumerator OpenCoroutine()
    {
        yield return new WaitForSeconds(0.25f);
        Controller.TrainRush.Play();
        Controller.Audio.PlayOneShot(Controller.TrainWhooshSFX);
        // The gate opens only after the train animation is over.
        while (Controller.TrainRush.isPlaying)
        {
            yield return null;
        }
        // Subscribed before SetAnimation so the transition's completion is caught.
        FrontGate.state.Complete += GreenLightOpenComplete;
        FrontGate.state.SetAnimation(0, GreenLightOpenTransition, false);
        Controller.Audio.PlayOneShot(Controller.GateSFX);
        Controller.Audio.PlayOneShot(Controller.GreenSFX);
        BackGate.timeScale = 1.0f;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Goal"))
        {
            InSafeZone = true;
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Goal"))
        {
            InSafeZone = false;
        }
    }
}
