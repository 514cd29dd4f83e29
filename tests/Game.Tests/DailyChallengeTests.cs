/*
 * Drives the daily-challenge screen through the engine harness and checks, through PlayerPrefs
 * keys, which stations show as unlocked or completed after wins, losses, relaunches and retry
 * videos. Screen waits for the scene to finish loading, optionally starting the load itself, and
 * returns the controller singleton. Stations turns one flag per node into a string of digits, so a
 * whole row of stations is checked in one assert. Each test plays games with Round(true) or
 * Round(false). The scene reloads whenever play returns to it, so each test fetches the controller
 * again after every return.
 */
using System;
using System.Linq;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The daily challenges: the day's five stations, each a run of its games; wins advance, a loss starts over.</summary>
    public class DailyChallengeTests : RoundWorld
    {
        /// <summary>
        /// The number of stations cleared today, as kept in PlayerPrefs; GetInt gives 0 while the
        /// key is absent.
        /// </summary>
        static int Progress { get { return PlayerPrefs.GetInt("DailyChallenge.Progress"); } }

        /// <summary>The challenge screen once it has loaded (anew) and set its stations.</summary>
        static DailyChallengeController Screen(bool load = false)
        {
            // Without load, the caller has already started the move to the screen (a hub click or
            // a run's end), so only the wait is left to do.
            if (load) SceneLoader.Instance.LoadScene("DailyChallenges");
            // Waits up to 20 s for both the scene and the loader to finish, so the controller is
            // never read while a load is still in progress.
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("DailyChallenges").isLoaded && !SceneLoader.Instance.IsWorking, 20f));
            // The extra second lets the screen set up its popups and station states before the
            // tests read them.
            Engine.Seconds(1f);
            return DailyChallengeController.Instance;
        }

        /// <summary>
        /// Gives one digit per node in order, 1 where part(n) is active; with only the first
        /// station unlocked, UnlockedGroup gives "10000".
        /// </summary>
        static string Stations(DailyChallengeController daily, Func<DailyChallengeNode, GameObject> part)
        {
            return string.Concat(daily.Nodes.Select(n => part(n).activeSelf ? 1 : 0));
        }

        [Fact]
        public void TheHubOpensTheDaysStations_AStationRunsItsGames_WinningThemAll()
        {
            Engine.Click(Hub(1f).DailyChallengesButton.gameObject);
            DailyChallengeController daily = Screen();
            Assert.True(daily.IntroPopup.activeSelf);
            // The first visit stores today's date, which later launches compare against to keep
            // the day or start a new one.
            Assert.Equal(DateTime.Today, DateTime.Parse(PlayerPrefs.GetString("DailyChallenge.Date")).Date);
            Assert.Equal("10000", Stations(daily, n => n.UnlockedGroup));
            // Reads the game scenes that the manifest lists for the first station of the day's
            // set, indexed by DailyChallenge.Current.
            string[] games = JsonUtility.FromJson<DailyChallengeController.DailyChallengeManifest>(daily.ChallengeManifest.text)
                .Sets[PlayerPrefs.GetInt("DailyChallenge.Current")].Nodes[0].GameScenes;

            Engine.Click(daily.Nodes[0].gameObject);
            // Both sides are sorted because only which games the station plays is checked, not
            // their order; three wins must cover exactly its three games.
            Assert.Equal(games.OrderBy(s => s), new[] { Round(true), Round(true), Round(true) }.OrderBy(s => s));
            Assert.Equal(GameSequenceController.GameType.DailyChallenge, GameSequenceController.Instance.CurrentGameType);
            daily = Screen();
            Assert.Equal(1, Progress);
            Assert.True(daily.ProgressPopup.activeSelf);
            // The success popup lights one mark per cleared station; after one win, only the first
            // of its first two marks is lit.
            Assert.Equal("10", string.Concat(daily.ProgressPopup.GetComponent<DailyChallengeSuccessPopup>().Nodes.Take(2).Select(n => n.activeSelf ? 1 : 0)));
            Assert.Equal("10000", Stations(daily, n => n.Completed));
            Assert.Equal("11000", Stations(daily, n => n.UnlockedGroup));
        }

        [Fact]
        public void TheDayKeepsItsSetAndProgressAcrossLaunches_ALockedStationStartsNothing_ANewDayStartsAfresh()
        {
            Screen(true);
            int set = PlayerPrefs.GetInt("DailyChallenge.Current");
            // Two cleared stations are written straight into PlayerPrefs, and the relaunch must
            // keep them along with the set.
            PlayerPrefs.SetInt("DailyChallenge.Progress", 2);
            Relaunch();
            DailyChallengeController daily = Screen(true);
            Assert.False(daily.IntroPopup.activeSelf);
            Assert.Equal(set, PlayerPrefs.GetInt("DailyChallenge.Current"));
            Assert.Equal("11000", Stations(daily, n => n.Completed));
            Assert.Equal("11100", Stations(daily, n => n.UnlockedGroup));
            // Station 3 is still locked at progress 2, so the click must start nothing and the
            // score screen must stay unloaded.
            Engine.Click(daily.Nodes[3].gameObject);
            Engine.Seconds(2f);
            Assert.False(SceneManager.GetSceneByName("ScoreScreen").isLoaded);

            // Dating the stored day to yesterday makes the next visit a new day: the intro shows
            // again, progress is back to 0 and today's date is stored.
            PlayerPrefs.SetString("DailyChallenge.Date", DateTime.Now.AddDays(-1).ToString());
            Relaunch();
            Assert.True(Screen(true).IntroPopup.activeSelf);
            Assert.Equal(0, Progress);
            Assert.Equal(DateTime.Today, DateTime.Parse(PlayerPrefs.GetString("DailyChallenge.Date")).Date);
        }

        [Fact]
        public void ALossSendsBackToTheFirstStation_OneVideoRetryRestoresTheProgress()
        {
            Engine.Click(Hub(1f).DailyChallengesButton.gameObject);
            Engine.Click(Screen().Nodes[0].gameObject);
            Round(true); Round(true); Round(true);
            Engine.Click(Screen().Nodes[1].gameObject);
            // Losing the second station's second game sends the run back, leaving only the first
            // station unlocked.
            Round(true); Round(false);
            DailyChallengeController daily = Screen();
            Assert.True(daily.FailedPopup.activeSelf && daily.FailedPopupVideoButton.activeSelf && daily.Nodes[1].Failed.activeSelf);
            Assert.Equal("10000", Stations(daily, n => n.UnlockedGroup));

            // The retry asks the SDK for the "DayLive" video; nothing is restored until the SDK
            // calls back, as the next two seconds show.
            daily.CloseFailPopupVideo();
            Assert.Equal("DayLive", AndroidJavaObject.Calls.Last(c => c.Method == "SDKVideoShow").Arguments[0]);
            Engine.Seconds(2f);
            Assert.Equal(0, Progress);
            // The callback restores the progress and reloads the screen, and Unity's == makes the
            // destroyed controller compare equal to null.
            SDKAdaptController.instance.SDKVideoBack("DayLive");
            Assert.True(Engine.RunUntil(() => daily == null, 5f));
            daily = Screen();
            Assert.Equal("11000", Stations(daily, n => n.UnlockedGroup));

            Engine.Click(daily.Nodes[1].gameObject);
            Round(false);
            daily = Screen();
            Assert.True(daily.FailedPopup.activeSelf);
            // The video retry is offered once per day; a second loss shows the fail popup without
            // it.
            Assert.False(daily.FailedPopupVideoButton.activeSelf);
        }

        [Fact]
        public void TheRetryVideoAfterARelaunchRestoresTheProgressOfThatDay()
        {
            Screen(true);
            PlayerPrefs.SetInt("DailyChallenge.Progress", 2);
            Relaunch();
            Engine.Click(Hub(1f).DailyChallengesButton.gameObject);
            Engine.Click(Screen().Nodes[2].gameObject);
            Round(false);
            DailyChallengeController daily = Screen();
            daily.CloseFailPopupVideo();
            SDKAdaptController.instance.SDKVideoBack("DayLive");
            Assert.True(Engine.RunUntil(() => daily == null, 5f));
            // The restored progress of 2 unlocks stations 0 to 2 again after the relaunch.
            Assert.Equal("11100", Stations(Screen(), n => n.UnlockedGroup));
        }

        [Fact]
        public void TheLastStationPlaysAtItsDifficulty_ItsWinShowsTheWinPopupThatPays2500()
        {
            Screen(true);
            // Progress 4 leaves only the last station to play.
            PlayerPrefs.SetInt("DailyChallenge.Progress", 4);
            Relaunch();
            Engine.Click(Screen(true).Nodes[4].gameObject);
            Round(true);
            // Read after the first game, while the run is still in progress, the last station's
            // difficulty is 4.
            Assert.Equal(4, GameSequenceController.Instance.Difficulty);
            Round(true); Round(true);
            DailyChallengeController daily = Screen();
            Assert.True(daily.WinPopup.activeSelf);
            // Clearing the fifth station shows the win popup in place of the progress popup.
            Assert.False(daily.ProgressPopup.activeSelf);
            Assert.Equal("11111", Stations(daily, n => n.Completed));
            daily.WinPopup.GetComponent<DailyChallengeWinPopup>().Close();
            // Only closing the win popup pays, and the total must come to exactly 2500.
            Assert.Equal(2500, GameSaveManager.Instance.Money);
        }
    }
}
