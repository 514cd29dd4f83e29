/*
 * Checks the extra-life offer at game over in a run built from two mini-game scenes. Watching the
 * "CommonLive" video restores one life and reloads the game just lost, with the score kept, and
 * the offer is made only once per run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ExtraLifeTests : RunWorld
    {
        public ExtraLifeTests() : base("Toast2Scene", "Stupe2Scene") { }

        [Fact]
        public void WatchingTheVideoAtGameOverGivesALifeBackAndLoadsTheSameGameAgain()
        {
            // PlayToGameOver loses the run's three lives. The scene and score are saved here to
            // compare with the state after the reload.
            MiniGame game = PlayToGameOver(StartRun(), 3);
            string scene = Run.CurrentGame;
            int score = Run.Score;
            ExtraLifeController offer = ExtraLifeController.Instance;
            Assert.True(offer.Visible && offer.Container.activeSelf);

            Engine.Click(offer.WatchButton.gameObject);
            Assert.Equal(new object[] { "CommonLive" }, AndroidJavaObject.Calls.Last(c => c.Method == "SDKVideoShow").Arguments);
            // The offer waits for the SDK callback; two seconds without it change nothing, and the
            // lost game still exists.
            Engine.Seconds(2f);
            Assert.True(offer.Visible);
            Assert.True(game != null);

            SDKAdaptController.instance.SDKVideoBack("CommonLive");
            // After the callback, the next game to come up is the same scene again, with one life
            // left.
            game = Next(game);
            Assert.Equal(scene, game.gameObject.scene.name);
            Assert.Equal(1, Run.LivesLeft);
            Assert.Equal(score, Run.Score);
            Assert.False(offer.Container.activeSelf || ScoreScreenController.Instance.IsVisible);
        }

        [Fact]
        public void TheLifeIsOfferedOncePerRun_TheNextLossIsGameOver()
        {
            MiniGame game = PlayToGameOver(StartRun(), 3);
            Engine.Click(ExtraLifeController.Instance.WatchButton.gameObject);
            SDKAdaptController.instance.SDKVideoBack("CommonLive");
            game = Next(game);
            int score = Run.Score;

            // A second loss ends the run at once: no offer, no lives left, and the score is kept
            // as the high score.
            game.Fail();
            Assert.True(Engine.RunUntil(() => ScoreScreenController.Instance.GameOverContainer.activeSelf, 5f));
            Assert.False(ExtraLifeController.Instance.Visible);
            Assert.Equal(0, Run.LivesLeft);
            Assert.Equal(score, PlayerPrefs.GetInt("HighScore"));
        }
    }
}
