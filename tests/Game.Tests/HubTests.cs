/*
 * Defines HubWorld, the base for tests that boot the game from its title, and the tests of the
 * main hub and score screen that build on it. Hub loads Title and then Main through SceneLoader,
 * waiting in Loaded after each load. Between the two loads an optional hook sets saved state that
 * the hub must find when it starts. Holiday sets GameSaveManager's holiday state by reflection.
 * The tests seed PlayerPrefs or the save, open the hub, and check its dancers, bubbles, popups,
 * video rewards, Escape handling and scene buttons, relaunching where persistence matters.
 */
using System;
using System.IO;
using System.Linq;
using JalraTra.Core.SceneManagement;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>A world where the game launches anew: the game's own statics that outlive its objects start over too.</summary>
    public abstract class HubWorld : World
    {
        /// <summary>Boots to the title (the managers' scene loads with it), sets what the player's past left, opens the hub.</summary>
        protected static MainController Hub(float seconds, Action before = null)
        {
            SceneLoader.Instance.LoadScene("Title");
            Loaded("Title");
            // The hook runs once the title and the managers loaded with it exist, but before the
            // hub starts, so the hub reads what the hook sets.
            if (before != null) before();
            SceneLoader.Instance.LoadScene("Main");
            Loaded("Main");
            // Gives the hub's arrival animations time to run before the caller asserts.
            Engine.Seconds(seconds);
            return MainController.instance;
        }

        protected static void Loaded(string scene)
        {
            // The scene name is passed as the assert message, so a timed-out wait names the scene
            // it was waiting for.
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded && !SceneLoader.Instance.IsWorking, 5f), scene);
        }

        protected static void Holiday(bool active)
        {
            // PropertyInfo.SetValue reaches the property's setter even when only its getter is
            // public.
            typeof(GameSaveManager).GetProperty("HolidayState").SetValue(GameSaveManager.Instance,
                active ? GameSaveManager.WhatsNewHolidayState.Active : GameSaveManager.WhatsNewHolidayState.Inactive);
        }
    }

    /// <summary>The main hub: its dancers and train, bubbles, What's New, free-coins button, Escape and buttons.</summary>
    public class HubTests : HubWorld
    {
        [Fact]
        public void TitleStartOpensTheHubWhereTheNewestDancerArrivesByTrainThenTheUnlockHint()
        {
            // Level 3 is set before the title loads, so the hub starts with four dancers and the
            // fourth is the newest arrival.
            PlayerPrefs.SetInt("UnlockLevel", 3);
            SceneLoader.Instance.LoadScene("Title");
            Loaded("Title");
            // StartSequence is the title's own way into the hub, where Hub loads Main through
            // SceneLoader.
            UnityEngine.Object.FindObjectOfType<TitleController>().StartSequence();
            Loaded("Main");
            MainController main = MainController.instance;
            Engine.Seconds(1.5f);

            Assert.Equal(new[] { true, true, true, true, false }, main.Dancers.Take(5).Select(d => d.activeSelf));
            // The newest dancer first rides on its train anchor, then stands at DancerAnchor once
            // the speech shows.
            Assert.Same(main.TrainAnchors[3], main.Dancers[3].transform.parent);
            Assert.True(StoreController.Instance.CoinCounter.activeSelf);
            Assert.True(Engine.RunUntil(() => main.CharacterBubble.gameObject.activeSelf, 3f));
            Assert.Equal(PlayerData.CharactersForLevel[3], main.CharacterBubble.TextObject.text);
            Assert.True(Engine.RunUntil(() => main.DunceSpeech.gameObject.activeSelf, 6f));
            Assert.Same(main.DancerAnchor, main.Dancers[3].transform.parent);
            Assert.Equal("超过 600 分解锁下个角色.", main.DunceSpeech.TextObject.text);
            // Opening the hub clears the title's new-things flag.
            Assert.False(PlayerData.Instance.GetHasNewThingsOnTitle());
        }

        [Fact]
        public void TheVideoAtLevelFiveIsNoCharacter_LevelSixBringsTheSixthByTrain()
        {
            PlayerPrefs.SetInt("UnlockLevel", 6);
            MainController main = Hub(1.5f);
            Assert.Equal(6, main.Dancers.Count(d => d.activeSelf));
            // At level 6 the newest dancer, index 5, arrives on the train.
            Assert.Same(main.TrainAnchors[5], main.Dancers[5].transform.parent);
            Assert.True(Engine.RunUntil(() => main.CharacterBubble.gameObject.activeSelf, 3f));
            Assert.Equal(PlayerData.CharactersForLevel[5], main.CharacterBubble.TextObject.text);
        }

        [Fact]
        public void EveryCharacterUnlockedSkipsTheTrain_TheCustomBeanDancesWhenUsedInGame()
        {
            PlayerPrefs.SetInt("UnlockLevel", 20);
            // The hook sets UseBeanInGame before the hub starts, so the hub sees it.
            MainController main = Hub(2f, () => GameSaveManager.Instance.UseBeanInGame = true);

            Assert.All(main.Dancers, d => Assert.True(d.activeSelf));
            // With every dancer already present, no train animation plays.
            Assert.False(main.TrainAnim.isPlaying);
            Assert.Equal("恭喜你!你的火车站已经坐满了人.", main.DunceSpeech.TextObject.text);
            Assert.True(main.BuildABeanDancer.gameObject.activeSelf);
            Assert.Equal("Idle", main.BuildABeanDancer.Animation.AnimationName);
            Assert.True(main.BuildABeanDancer.Animation.loop);
        }

        [Fact]
        public void NewBubbleShowsUntilBuildABeanIsVisited_EasterStationOnlyWhileTheHolidayIsActive()
        {
            MainController main = Hub(1f, () => Holiday(true));
            Assert.True(main.NewBubble.gameObject.activeSelf);
            Assert.True(main.EasterStation.activeSelf);
            Assert.False(main.BuildABeanDancer.gameObject.activeSelf);

            GameSaveManager.Instance.HasEnteredBuildABean = true; // as the editor's Start sets it
            // Saving and letting a frame pass before Relaunch puts the flag into the save that the
            // next launch loads.
            GameSaveManager.Instance.Save();
            Engine.Frame();
            Relaunch();
            main = Hub(1f, () => Holiday(false));
            Assert.False(main.NewBubble.gameObject.activeSelf);
            Assert.False(main.EasterStation.activeSelf);
        }

        [Fact]
        public void WhatsNewShowsWhileWanted_DontShowIsKept_ItsPlaylistButtonOpensThePlaylist()
        {
            MainController main = Hub(1.5f, () => { Holiday(true); GameSaveManager.Instance.ShowWhatsNew = true; });
            Assert.True(main.WhatsNew.gameObject.activeSelf);

            // Ticking DontShow before TakeMeThere writes the choice to save.json, which is read
            // back raw with LitJson.
            main.WhatsNew.DontShow.isOn = true;
            main.WhatsNew.TakeMeThere();
            Engine.Frame();
            Assert.True(PlaylistController.Instance.IsOpen);
            Assert.False((bool)JsonMapper.ToObject(File.ReadAllText(Path.Combine(DataPath, "save.json")))["ShowWhatsNew"]);

            // Setting the flag in memory and then reloading shows that the saved false wins.
            GameSaveManager.Instance.ShowWhatsNew = true;
            GameSaveManager.Instance.LoadData();
            Assert.False(GameSaveManager.Instance.ShowWhatsNew);
        }

        [Fact]
        public void FreeCoinsVideoPaysAHundred_TheButtonComesBackAfterFiveMinutes_OfflineShowsThePanel()
        {
            MainController main = Hub(1f);
            Engine.Click(main.VideoButton.gameObject);
            main.PlayMusicVideo();
            // The last recorded SDKVideoShow must ask for the "AwardCoin" video.
            Assert.Equal("AwardCoin", AndroidJavaObject.Calls.Last(c => c.Method == "SDKVideoShow").Arguments[0]);
            // The callback pays 100 and disables both the hub's video button and the store's
            // free-money button.
            SDKAdaptController.instance.SDKVideoBack("AwardCoin");
            Engine.Frame();
            Assert.Equal(100, GameSaveManager.Instance.Money);
            Assert.False(main.VideoButtonAll.activeSelf);
            Assert.False(StoreController.Instance.FreeMoneyButton.interactable);

            // Backdating the timer by 130 s leaves 2m50s of the five-minute wait; 2m49s is also
            // accepted in case a second ticks over before the frame.
            PlayerPrefs.SetString("DayGoldTimer", DateTime.Now.AddSeconds(-130).ToString());
            Engine.Frame();
            Assert.Matches("^2m(50|49)s$", TextOpretion.instance.text2.text);
            // Backdating by five minutes ends the wait, and both buttons come back.
            PlayerPrefs.SetString("DayGoldTimer", DateTime.Now.AddMinutes(-5).ToString());
            Engine.Frame();
            Assert.True(main.VideoButtonAll.activeSelf);
            Assert.True(StoreController.Instance.FreeMoneyButton.interactable);

            // When offline, no video is requested: the panel shows, and SDKVideoShow stays at its
            // one earlier call.
            Application.internetReachability = NetworkReachability.NotReachable;
            main.PlayMusicVideo();
            Assert.True(main.NotNetworkPanel.activeSelf);
            Assert.Single(AndroidJavaObject.Calls, c => c.Method == "SDKVideoShow");
        }

        [Fact]
        public void EscapeClosesTheStoreThenWhatsNewThenSettingsThenThePlaylistThenQuits()
        {
            MainController main = Hub(1.5f, () => GameSaveManager.Instance.ShowWhatsNew = true);
            PlaylistController.Instance.Open();
            // The playlist's buy popup is closed so that a single Escape closes the playlist
            // itself.
            PlaylistController.Instance.CloseBuyPopup();
            main.Settings.Show();
            // The layers are opened in reverse of the order Escape must close them, so the store
            // is on top.
            main.ShowStore();
            // Each check is true while its layer is open; the last stays true until a quit is
            // requested, so the fifth Escape must request the quit.
            foreach (Func<bool> open in new Func<bool>[] { () => StoreController.Instance.IsShowing, () => main.WhatsNew.gameObject.activeSelf,
                () => main.Settings.IsShowing, () => PlaylistController.Instance.IsOpen, () => !Application.QuitRequested })
            {
                Assert.True(open());
                // Press and release each get their own frame, so both are seen.
                Engine.KeyDown(KeyCode.Escape);
                Engine.Frame();
                Engine.KeyUp(KeyCode.Escape);
                Engine.Frame();
                Assert.False(open());
            }
        }

        [Fact]
        public void PlayBuildABeanAndDailyChallengesButtonsEachLoadTheirScene()
        {
            foreach (string scene in new[] { "ScoreScreen", "BuildABean", "DailyChallenges" })
            {
                // Each button gets a fresh launch, so no scene left by the previous button can
                // count.
                Relaunch();
                MainController main = Hub(1f);
                Engine.RethrowErrors = false; // what those scenes hold is their own jobs'
                Engine.Click((scene == "ScoreScreen" ? main.PlayButton : scene == "BuildABean" ? main.BuildAButton : main.DailyChallengesButton).gameObject);
                Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded, 3f), scene);
            }
        }
    }

    /// <summary>The score screen's pledge and share popup.</summary>
    public class ShareAndPledgeTests : HubWorld
    {
        /// <summary>
        /// Loads the score screen directly, without playing a round.
        /// </summary>
        static ScoreScreenController ScoreScreen()
        {
            SceneLoader.Instance.LoadScene("ScoreScreen");
            Loaded("ScoreScreen");
            return ScoreScreenController.Instance;
        }

        [Fact]
        public void APromisedPledgeIsKept_ThenOnlyItsBubbleShows_ACancelledOneIsNot()
        {
            ScoreScreenController score = ScoreScreen();
            score.ShowPledge();
            // Asking for a pledge plays the blink animation on track 0.
            Assert.Equal("blink", score.PledgeAnim.AnimationState.GetCurrent(0).Animation.Name);
            score.CancelPledge();
            Assert.True(Engine.RunUntil(() => !score.PledgeContainer.gameObject.activeSelf, 2f));
            Assert.False(PlayerData.Instance.HasPledged());

            score.ShowPledge();
            score.PromisePledge();
            // Promising disables the yes button at once; the pledge is then saved within two
            // seconds, and its bubble shows and hides within four.
            Assert.False(score.PledgeYesButton.interactable);
            Assert.True(Engine.RunUntil(() => PlayerData.Instance.HasPledged(), 2f));
            Assert.True(score.PledgeBubble.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => !score.PledgeBubble.gameObject.activeSelf, 4f));

            Relaunch();
            score = ScoreScreen();
            score.ShowPledge();
            Assert.Null(score.PledgeAnim.AnimationState.GetCurrent(0)); // not asked again
            Assert.True(score.PledgeBubble.gameObject.activeSelf);
        }

        [Fact]
        public void SharePopupRecordsFramesWhileTheDeathAnimationPlays_ThenDropsTheFirst()
        {
            ScoreScreenController score = ScoreScreen();
            // The popup hides the score screen's Contents and plays Death01 while frames are
            // recorded.
            score.ShowSharePopup();
            Assert.True(score.SharePopup.activeSelf);
            Assert.False(score.Contents.activeSelf);
            Assert.Equal("Death01", score.CustomShareAnim.Animation.AnimationName);
            Engine.Seconds(0.5f);
            int recorded = score.CaptureCamera.Frames.Count;
            // Half a second gives between 4 and 13 frames, to allow for frame timing.
            Assert.InRange(recorded, 4, 13);
            // Recording stops when the share step logs its authentication attempt, so the frame
            // count stays the same after that.
            Assert.True(Engine.RunUntil(() => Engine.Logs.Contains("[FB] Attempting to authenticate..."), 1f));
            recorded = score.CaptureCamera.Frames.Count;
            Engine.Seconds(0.5f);
            Assert.Equal(recorded, score.CaptureCamera.Frames.Count);
            // With the first frame dropped, the first frame kept is 412 pixels high.
            Assert.Equal(412, score.CaptureCamera.Frames[0]._Height);
        }
    }
}
