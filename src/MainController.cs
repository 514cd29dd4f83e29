/*
 * Drives the title screen. Start runs as a coroutine that sets up holiday decor, store buttons,
 * music and the row of unlocked dancers, then fades in and shows What's New and the coin counter.
 * Unless every character is unlocked, it next plays the train sequence that brings in the newest
 * character, and it ends by showing the next unlock hint. Update toggles the free-coin video
 * button from a PlayerPrefs timestamp and maps Escape to closing the topmost overlay. The button
 * handlers hide the ad banner, block repeat presses and fade to black before handing off to
 * another controller or scene.
 */
using System;
using DG.Tweening;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

using UnityEngine.SocialPlatforms;


public class MainController : MonoBehaviour
{
    public Animation TrainAnim;
    public Sprite EnabledVideoSprite;
    public Button VideoButton;
    public GameObject VideoButtonAll;
    public Button PlayButton;
    public Button BuildAButton;
    public Button DailyChallengesButton;
    public GameObject VideoNew;
    public GameObject GameCenterButton;
    public SettingsController Settings;
    public GameObject RestorePurchasesButton;
    public WhatsNewController WhatsNew;
    [Header("Speech Bubbles")]
    public TitleSpeechBubble DunceSpeech;
    public TitleSpeechBubble CharacterBubble;
    public TitleSpeechBubble VideoSpeech;
    public TitleSpeechBubble NewBubble;
    [Header("Dance Unlocks")]
    public List<GameObject> Dancers;
    public Transform DancerAnchor;
    public Transform[] TrainAnchors;
    public BeanAppearance BuildABeanDancer;
    [Header("Title Screen Purchases")]
    public ProductItem RemoveAdsProduct;
    public ProductItem CoinDoublerProduct;
    [Header("Holiday Update Specific")]
    public GameObject ValentineStation;
    public GameObject EasterStation;

    private bool _VideoEnabled;
    public static MainController instance;
    public GameObject AwardPanel;
    public GameObject NotNetworkPanel;
    public GameObject BannerContainer;

    /// <summary>
    /// Assigns the static instance on each Awake, so the most recently awoken title screen is the
    /// one referenced.
    /// </summary>
    private void Awake()
    {
        instance = this;

    }
	// Use this for initialization
	IEnumerator Start () {
        
 
        EasterStation.SetActive(GameSaveManager.Instance.HolidayState == GameSaveManager.WhatsNewHolidayState.Active);

        // (Easter Holiday Event):
        //   - only show NEW! if user HAS NOT built their own bean
        if (!GameSaveManager.Instance.HasEnteredBuildABean) 
        {
            NewBubble.Show();
        }
        
        // Purchase buttons are bound only if store products have already arrived; otherwise both
        // are hidden for this visit to the title screen.
        if (StoreController.Instance.ProductsReceived)
        {
            StoreController.Instance.SetProductForNonConsumable(RemoveAdsProduct);
            StoreController.Instance.SetProductForNonConsumable(CoinDoublerProduct);
        }
        else
        {
            RemoveAdsProduct.gameObject.SetActive(false);
            CoinDoublerProduct.gameObject.SetActive(false);
        }

        

        int charsUnlocked = PlayerData.Instance.CharactersUnlocked();

        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();

        PauseController.Instance.HidePauseButton();

        // Start the music if there is none
        if (!SFXController.Instance.Music.isPlaying)
        {
            SFXController.Instance.PlayMusic(SFXController.Instance.TitleMusic);
        }

        // Dancer i is shown only when i < charsUnlocked - 1. With 3 characters unlocked, dancers 0
        // and 1 appear, and index 2 is held back for the train to deliver.
        for (int i = 0; i < Dancers.Count; i++)
        {
            if (i < (charsUnlocked - 1))
            {
                Dancers[i].SetActive(true);
            }
            else
            {
                Dancers[i].SetActive(false);
            }
        }
        if (GameSaveManager.Instance.UseBeanInGame)
        {
            BuildABeanDancer.gameObject.SetActive(true);

            BuildABeanDancer.LoadBeanState(GameSaveManager.Instance.CurrentBean);
            BuildABeanDancer.RebuildCharacter();
            BuildABeanDancer.ApplyColorToSlots();
            BuildABeanDancer.PlayAnimation(BuildABeanDancer.CurrentIdleName, true);
            BuildABeanDancer.Animation.Update(0.01f);
        }
        else
        {
            BuildABeanDancer.gameObject.SetActive(false);
            
        }

        // Setting this flag will stop the "NEW!" speech bubbles from showing up
        PlayerData.Instance.SetHasSeenNewThings();

        _VideoEnabled = true;

        VideoButton.GetComponent<Image>().sprite = EnabledVideoSprite;

        FadeController.Instance.FadeFromBlack(null);

        // Waits one second after the fade starts before the popups and the train sequence begin.
        yield return new WaitForSeconds(1f);

        //Show WhatsNew
        ShowWhatsNew();
        StoreController.Instance.ShowCoinCounter();

        // Index of the newest character, clamped so that 0 unlocked characters still picks dancer
        // 0 and counts past the list pick the last dancer.
        GameObject trainGuy = Dancers[Mathf.Clamp(charsUnlocked - 1, 0, Dancers.Count - 1)];
        // With every character unlocked, the newest dancer simply appears; otherwise it rides in
        // on the train.
        if (charsUnlocked >= PlayerData.CharactersForLevel.Length)
        {
            trainGuy.SetActive(true);
        }
        else
        {
            // Animate the train guy away!
            Vector3 lastPos = trainGuy.transform.position;

            // The dancer is parented to its train anchor so it moves with the train animation; its
            // world position was saved just before so it can be put back later.
            trainGuy.transform.SetParent(TrainAnchors[Mathf.Clamp(charsUnlocked - 1, 0, Dancers.Count - 1)]);
            trainGuy.transform.localPosition = new Vector3(0, 0, -.2f);
            trainGuy.SetActive(true);

            TrainAnim.Play("Train - Intro");


            // Each clip is awaited by polling isPlaying once per frame, so the clips run strictly
            // one after another.
            while (TrainAnim.isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(.5f);

            TrainAnim.Play("Train - Doors");
            while (TrainAnim.isPlaying)
            {
                yield return null;
            }

            // Names the newly delivered character in the bubble, using level index charsUnlocked -
            // 1 to match the dancer chosen above.
            CharacterBubble.Text = PlayerData.Instance.GetCharacterAtLevel(charsUnlocked - 1);
            CharacterBubble.Show();

            yield return new WaitForSeconds(2f);

            CharacterBubble.Hide();

            TrainAnim.Play("Train - Doors Close");
            while (TrainAnim.isPlaying)
            {
                yield return new WaitForSeconds(.5f);
            }


            // Returns the dancer to its spot among the others before the train leaves.
            trainGuy.transform.SetParent(DancerAnchor);
            trainGuy.transform.position = lastPos;
            
            TrainAnim.Play("Train - Outro");
        }

        string hint = PlayerData.Instance.GetNextUnlockMessage();
        if (!string.IsNullOrEmpty(hint))
        {
            DunceSpeech.Text = hint;
            DunceSpeech.Show();
        }

        yield return new WaitForSeconds(1f);

        // Frees assets that are no longer referenced once the title screen has settled.
        Resources.UnloadUnusedAssets();
	}

    void Update()
    {

        // The free-coin video button is shown only when the DayGoldTimer timestamp is at least
        // five minutes from the current local time in either direction; without the key, the
        // button's state is left unchanged.
        if (PlayerPrefs.HasKey("DayGoldTimer"))
        {
            DateTime time = DateTime.Parse(PlayerPrefs.GetString("DayGoldTimer"));
            if (Math.Abs((DateTime.Now - time).TotalSeconds) >= 5 * 60)
            {
                VideoButtonAll.gameObject.SetActive(true);
            }
            else
            {
                VideoButtonAll.gameObject.SetActive(false);
            }
        }

        // Escape closes one layer per press, checked in this order: store, What's New, settings,
        // playlist; with none open, it quits the application.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (StoreController.Instance.IsShowing)
            {
                StoreController.Instance.BackPressed();
            }
            else if (WhatsNew.gameObject.activeInHierarchy) {
                WhatsNew.Close();
            }
            else if (Settings.IsShowing) 
            {
                Settings.BackPressed();
            }
            else if (PlaylistController.Instance.IsOpen) 
            {
                PlaylistController.Instance.BackPressed();
            }
            else
            {
                Application.Quit();
            }
        }
    }


    //Show WhatsNew
    public void ShowWhatsNew() 
    {
        if (GameSaveManager.Instance.ShowWhatsNew) 
        {
            WhatsNew.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The banner is hidden on every press, but the store opens only when no fade is running.
    /// </summary>
    public void ShowStore()
   {

        SDKAdaptController.BannerOperation("false");


        if (!FadeController.Instance.IsFading)
        {

            StoreController.Instance.Show(true);
            SFXController.Instance.PlayButtonSound();
        }


    }

    public void ShowPlaylistEditor()
    {

        SDKAdaptController.BannerOperation("false");
        if (!FadeController.Instance.IsFading)
        {
            SFXController.Instance.PlayButtonSound();
            PlaylistController.Instance.Open();
        }
    }

    public void ShowVideoAD() {
    }

    /// <summary>
    /// Kills all tweens and disables Play before fading, so a second press cannot start the
    /// sequence again; the game sequence starts in the fade's completion callback.
    /// </summary>
    public void StartSequence()
    {
        //开始游戏，隐藏banner
        SDKAdaptController.BannerOperation("false");

        StoreController.Instance.HideCoinCounter();

        SFXController.Instance.PlayButtonSound();

        DOTween.KillAll();
        PlayButton.interactable = false;

        FadeController.Instance.FadeToBlack(()=> {
            GameSequenceController.Instance.Initialize(GameSequenceController.GameType.Normal);
        });
    }

    /// <summary>
    /// Same hand-off as StartSequence, but it also disables the Build A Bean button and loads the
    /// BuildABean scene once the screen is black.
    /// </summary>
    public void ShowBuildABean()
    {


        SDKAdaptController.BannerOperation("false");


        DOTween.KillAll();

        SFXController.Instance.PlayButtonSound();

        PlayButton.interactable = false;
        BuildAButton.interactable = false;

        FadeController.Instance.FadeToBlack(() =>
        {
            SceneLoader.Instance.LoadScene("BuildABean");
        });
    }

	/// <summary>
	/// Disables all three navigation buttons, then loads the DailyChallenges scene after the fade
	/// to black.
	/// </summary>
	public void ShowDailyChallenges ()
	{
		SDKAdaptController.BannerOperation("false");


		DOTween.KillAll();

		SFXController.Instance.PlayButtonSound();

		PlayButton.interactable = false;
		BuildAButton.interactable = false;
		DailyChallengesButton.interactable = false;

		FadeController.Instance.FadeToBlack(() =>
		{
			SceneLoader.Instance.LoadScene("DailyChallenges");
		});
	}

    public void AwardPanelShow() {

        //显示领取金币界面，banner消失
        SDKAdaptController.BannerOperation("false");

        AwardPanel.SetActive(true);
    }

    /// <summary>
    /// Without internet reachability, shows the offline panel instead of requesting free coins; the
    /// award panel is closed in both cases.
    /// </summary>
    public void PlayMusicVideo() {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NotNetworkPanel.SetActive(true);
        }
        else
        {
            StoreController.Instance.HandleFreeCoinsClick();
        }
        AwardPanel.SetActive(false);
    }

    public void InitiatePurchase(ProductItem product)
    {
        SFXController.Instance.PlayButtonSound();
        StoreController.Instance.InitiatePurchase(product);
    }

    /// <summary>
    /// Hides this title screen object and the store's coin counter together.
    /// </summary>
    public void KillTheUI()
    {
        this.gameObject.SetActive(false);
        StoreController.Instance.CoinCounter.SetActive(false);
    }
}
