/*
 * Runs the title screen. Start sets up input, sign-in and the rate popup, then after a short delay
 * fades in, plays the title music and slides the start panel into place. StartSequence fades out
 * and loads the Main scene. Escape, which Android's back button also raises, quits the app.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalraTra.Core.Common;
using Spine.Unity;
using JalraTra.Core.SceneManagement;
using JalraTra.Core.Social;
using DG.Tweening;
using UnityEngine.UI;

public class TitleController : MonoBehaviour
{

    public RectTransform StartContainer;

    public Button StartButton;
    public SkeletonGraphic Anim;
    public AudioClip TitlePop;

    // Use this for initialization
    IEnumerator Start()
    {
        Input.multiTouchEnabled = false;
        Singleton<SocialManager>.Instance.Authenticate(OnAuthenticationSuccess);
        Singleton<TimerBarController>.Instance.Hide();
        if (Singleton<RatePopup>.Instance.ShouldShowPopup())
        {
            Singleton<RatePopup>.Instance.OpenPopup();
        }
        // Parks the start panel 555 units below its resting place; the fade callback slides it
        // back to y 0 over 0.5 seconds.
        StartContainer.anchoredPosition = new Vector2(0, -555);

        yield return new WaitForSeconds(0.75f);

        Singleton<FadeController>.Instance.FadeFromBlack(delegate ()
        {

            Singleton<SFXController>.Instance.PlayMusic(Singleton<SFXController>.Instance.TitleMusic);


            StartContainer.DOAnchorPosY(0, 0.5f);
            Anim.timeScale = 1;

            1.875f.Wait(delegate ()
            {
                Singleton<SFXController>.Instance.PlayOneShot(TitlePop);
            });
        });
    }




    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void StartSequence()
    {
        Singleton<SFXController>.Instance.PlayButtonSound();

        // Stops every running tween, such as the panel slide, before the fade-out starts; killing
        // after FadeToBlack would stop the new fade too.
        DOTween.KillAll();
        // Disabled so a second tap cannot start another fade and scene load.
        StartButton.interactable = false;

        Singleton<FadeController>.Instance.FadeToBlack(
            delegate ()
            {
                Singleton<SceneLoader>.Instance.LoadScene("Main");
            });
    }

    /// <summary>
    /// Called when the authentication completes
    /// </summary>
    /// <param name="success"></param>
    private void OnAuthenticationSuccess(bool success)
    {
        // Load scores for the first time, aka pre-load
        if (success && !PlayerPrefs.HasKey("FirstTimeRun"))
        {
            // Reached only after a successful sign-in, and only while FirstTimeRun is absent from
            // PlayerPrefs.
            Debug.Log("[GC] Loading scores from Leaderboard");
            Singleton<LeaderboardController>.Instance.Initialize("HighScore");
        }
    }
}
