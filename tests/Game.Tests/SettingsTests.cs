/*
 * Covers the settings panel and the rate prompt from the hub, using HubWorld's Hub and Loaded
 * helpers and using Relaunch to check what lasts across starts. Values that must survive are
 * written out with PlayerPrefs.Save before each Relaunch. RatePromptTests sets the launch counter
 * directly and checks whether the popup opens on the title.
 */
using System.Linq;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Settings: sound, reset progress, credits, how-to, the debug stage select and exit.</summary>
    public class SettingsTests : HubWorld
    {
        [Fact]
        public void SoundSwitchedOffInSettingsStaysOffAfterARelaunch()
        {
            SettingsController settings = Hub(1f).Settings;
            settings.Show();
            Assert.True(settings.Toggle.isOn);
            Engine.Click(settings.Toggle.gameObject);
            // The click flips the toggle, and the handler is then called with the new value, just
            // as the toggle's event would call it.
            settings.ToggleSound(settings.Toggle.isOn); // the toggle's value-changed event
            Assert.Equal(0f, AudioListener.volume);
            PlayerPrefs.Save(); // as the engine writes them out when the app quits

            Relaunch();
            settings = Hub(1f).Settings;
            Assert.Equal(0f, AudioListener.volume);
            settings.Show();
            Assert.False(settings.Toggle.isOn);
        }

        [Fact]
        public void ResetAsksFirstThenClearsProgressAndGoesToTheTitle()
        {
            // Set before the hub loads, so there is progress to reset.
            PlayerPrefs.SetInt("UnlockLevel", 4);
            SettingsController settings = Hub(1f).Settings;
            settings.Show();
            settings.ResetProgress();
            Assert.True(settings.ResetConfirmContainer.activeSelf);
            // Cancelling closes the confirmation and leaves the unlock level at 4.
            settings.ResetCancel();
            Assert.Equal(4, PlayerData.Instance.GetUnlockLevel());

            settings.ResetProgress();
            settings.ResetConfirm();
            Assert.Equal(0, PlayerData.Instance.GetUnlockLevel());
            // Confirming resets the unlock level to 0, loads Title, and unloads Main.
            Loaded("Title");
            Assert.False(SceneManager.GetSceneByName("Main").isLoaded);
        }

        [Fact]
        public void CreditsScrollThenThePsychoPlaysOnce_HowToClosesFirstOnBack_ExitQuits()
        {
            SettingsController settings = Hub(1f).Settings;
            settings.Show();
            settings.GoToCredits();
            CreditsScroller credits = settings.Credits;
            Assert.False(credits.Options.activeSelf);
            // Waits up to 17 seconds for the scroll to end and the psycho to appear. The credits
            // image then sits at 5270.
            Assert.True(Engine.RunUntil(() => credits.Psycho.gameObject.activeSelf, 17f));
            Assert.Equal(5270f, credits.Credits.transform.Find("Image - Credits").GetComponent<RectTransform>().anchoredPosition.y);
            Assert.True(Engine.RunUntil(() => !credits.Psycho.gameObject.activeSelf, 2f));
            // Back from the credits closes them and shows the options again.
            settings.BackPressed();
            Assert.False(credits.IsShowing);
            Assert.True(credits.Options.activeSelf);

            settings.ShowHowToUse();
            Assert.True(HowToUse.Instance.IsShowing);
            // Back closes the how-to first and leaves the settings panel open.
            settings.BackPressed();
            Assert.False(HowToUse.Instance.IsShowing);
            Assert.True(settings.IsShowing);
            settings.ShowHowToUse();
            // A click anywhere on the how-to also closes it.
            Engine.Click(HowToUse.Instance.gameObject);
            Assert.False(HowToUse.Instance.IsShowing);

            settings.ExitGame();
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void DebugStageSelectShowsInDebugModeAndSavesTheChosenStages()
        {
            SettingsController settings = Hub(1f).Settings;
            Assert.False(settings.DebugStageSelectButton.activeSelf);

            Relaunch();
            // DebugMode is set in Hub's callback, before the hub is shown, so the stage-select
            // button appears.
            settings = Hub(1f, () => GameSequenceController.Instance.DebugMode = true).Settings;
            Assert.True(settings.DebugStageSelectButton.activeSelf);
            settings.ShowStageSelect();
            DebugStageSelectToggle[] toggles = settings.DebugStageSelect.SpawnRoot.gameObject.GetComponentsInChildren<DebugStageSelectToggle>();
            // There is one toggle for each pool scene, in pool order.
            Assert.Equal(GameSequenceController.Scenes, toggles.Select(t => t.Text.text));
            settings.DebugStageSelect.OnTurnOffAllPressed();
            toggles[2].SetOn(true);
            toggles[5].SetOn(true);
            settings.DebugStageSelect.OnOKPressed();

            // Turning all off, then on only the third and sixth, saves exactly those two scenes as
            // the available scenes.
            Assert.Equal(new[] { GameSequenceController.Scenes[2], GameSequenceController.Scenes[5] }, GameSaveManager.Instance.AvailableScenes);
            Assert.False(settings.DebugStageSelect.gameObject.activeSelf);
            Engine.Frame();
            // The toggles are gone one frame later, once their destruction has taken effect.
            Assert.Empty(settings.DebugStageSelect.SpawnRoot.gameObject.GetComponentsInChildren<DebugStageSelectToggle>());
        }
    }

    /// <summary>The rate prompt: asked at the tenth launch, once per version unless asked to ask later.</summary>
    public class RatePromptTests : HubWorld
    {
        static bool LaunchAsks(int launchesBefore)
        {
            // The value is the number of launches before this one. The relaunch below starts one
            // more launch.
            PlayerPrefs.SetInt("PlayerLaunchCount", launchesBefore);
            PlayerPrefs.Save(); // as the engine writes them out when the app quits
            Relaunch();
            SceneLoader.Instance.LoadScene("Title");
            Loaded("Title");
            return RatePopup.Instance.Popup.IsOpen;
        }

        [Fact]
        public void TheTenthLaunchAsksForARating_RatingOpensTheStorePage()
        {
            Assert.False(LaunchAsks(8));
            // Passing back the stored count makes the next launch the tenth, which asks.
            Assert.True(LaunchAsks(PlayerPrefs.GetInt("PlayerLaunchCount")));
            RatePopup.Instance.HandleRateClick();
            // Rating opens the store page, which is recorded in OpenedURLs.
            Assert.Equal(new[] { "market://details?id=com.jalratra.dumbways" }, Application.OpenedURLs);
            Assert.False(RatePopup.Instance.Popup.IsOpen);
            // A rating resets the launch counter to 0.
            Assert.Equal(0, PlayerPrefs.GetInt("PlayerLaunchCount"));
        }

        [Fact]
        public void AskLaterAsksAgainTenLaunchesOn_ARatingHoldsUntilANewVersion()
        {
            Assert.True(LaunchAsks(9));
            RatePopup.Instance.HandleAskLaterClick();
            // Asking later restarts the count, so the very next launch does not ask.
            Assert.False(LaunchAsks(PlayerPrefs.GetInt("PlayerLaunchCount")));
            Assert.True(LaunchAsks(9));
            RatePopup.Instance.HandleRateClick();
            // After a rating, even the tenth launch does not ask while RatedVersion matches.
            Assert.False(LaunchAsks(9));
            // A RatedVersion of 0 stands for an older version, so the prompt asks again.
            PlayerPrefs.SetInt("RatedVersion", 0); // rated in an older version
            Assert.True(LaunchAsks(9));
        }

        [Fact]
        public void NoThanksHoldsUntilANewVersion()
        {
            Assert.True(LaunchAsks(9));
            // No thanks also holds the prompt back at the tenth launch.
            RatePopup.Instance.HandleNeverClick();
            Assert.False(LaunchAsks(9));
        }
    }
}
