/*
 * Checks how a Game Center sign-in, set through GameCenterStandIn before the title loads, feeds
 * the leaderboard score into the high score and the unlock level. Also checks that the hub's
 * leaderboard button shows the leaderboard only when signed in.
 */
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Game Center: the sign-in at the title, the leaderboard's score setting the unlock level, the leaderboard button.</summary>
    public class GameCenterTests : HubWorld
    {
        /// <summary>
        /// Loads only the title, without going on to the hub, because the title is where the score
        /// is read.
        /// </summary>
        static void Title()
        {
            SceneLoader.Instance.LoadScene("Title");
            Loaded("Title");
        }

        [Fact]
        public void SignedInAtTheTitleTheLeaderboardScoreSetsTheUnlockLevel_TheButtonShowsTheLeaderboard()
        {
            // The sign-in comes before the title loads, so the title finds a score of 1350.
            GameCenterStandIn.SignIn(1350);
            MainController main = Hub(1f);
            Assert.Equal(1350, PlayerData.Instance.GetHighScore());
            // A score of 1350 maps to unlock level 6.
            Assert.Equal(6, PlayerData.Instance.GetUnlockLevel());

            Assert.False(main.GameCenterButton.activeSelf);
            // The button's object is inactive, yet invoking its onClick directly must still show
            // the leaderboard.
            main.GameCenterButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, GameCenterStandIn.TimesLeaderboardShown);
        }

        [Fact]
        public void SignedOutNothingLoads_AboveFourThousandUnlocksAll_OnlyTheFirstSignedInLaunchLoads()
        {
            MainController main = Hub(1f);
            Assert.Equal(0, PlayerData.Instance.GetHighScore());
            // While signed out, FirstTimeRun is never written, so the first signed-in launch is
            // still to come.
            Assert.False(PlayerPrefs.HasKey("FirstTimeRun"));
            main.GameCenterButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(0, GameCenterStandIn.TimesLeaderboardShown);

            Relaunch();
            GameCenterStandIn.SignIn(4001);
            Title();
            // A score above 4000 unlocks every level, up to 20.
            Assert.Equal(20, PlayerData.Instance.GetUnlockLevel());

            Relaunch();
            GameCenterStandIn.SignIn(600);
            Title();
            // The lower score of the later launch is not loaded, so both the level and the high
            // score stay as the 4001 launch set them.
            Assert.Equal(20, PlayerData.Instance.GetUnlockLevel());
            Assert.Equal(4001, PlayerData.Instance.GetHighScore());
        }
    }
}
