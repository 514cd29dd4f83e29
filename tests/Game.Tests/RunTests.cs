/*
 * Drives whole runs from the Main scene through mini-games, the score screen and game over, and
 * checks score, lives, difficulty, saved coins and the double-coin video. RunWorld's constructor
 * rewrites the shared static GameSequenceController.Scenes so that every pool slot names one of
 * the given mini-games. Dispose puts the saved array back, so later test classes draw from the
 * full pool again. StartRun has to come first. Next then waits for each following game,
 * PlayToGameOver spends all three lives, and Decline clears the extra-life offer so game-over
 * checks can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Normal runs from the Main screen. The pool's 60 scenes are played by mini-games whose Win and
    /// Fail end their rounds at once (by turns), so a run plays whatever it draws.
    /// </summary>
    public abstract class RunWorld : World
    {
        /// <summary>
        /// Captured when the type is initialised, before any constructor rewrites the pool, so
        /// Dispose can restore the original array.
        /// </summary>
        static readonly string[] Sixty = GameSequenceController.Scenes;

        protected static GameSequenceController Run { get { return GameSequenceController.Instance; } }

        protected RunWorld(params string[] games)
        {
            // Fills the pool's slots by cycling through the given games: with two games, slot 0
            // gets the first, slot 1 the second, slot 2 the first again, and so on. An empty games
            // array makes i % games.Length divide by zero.
            GameSequenceController.Scenes = Sixty.Select((s, i) => games[i % games.Length]).ToArray();
        }

        public override void Dispose()
        {
            // Without this, every later test class would draw only this class's games.
            GameSequenceController.Scenes = Sixty;
            base.Dispose();
        }

        /// <summary>Boots to Main and presses Play (its handler); the first game once it runs.</summary>
        protected static MiniGame StartRun()
        {
            SceneLoader.Instance.LoadScene("Main");
            // Play is pressed only after the loader has finished, because FindObjectOfType finds
            // no MainController until Main is loaded.
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            Object.FindObjectOfType<MainController>().StartSequence();
            // With null as the last game, any unpaused mini-game counts as the first.
            return Next(null);
        }

        /// <summary>The game after the last one once its timer runs; the watcher is called each frame.</summary>
        protected static MiniGame Next(MiniGame last, Action watch = null)
        {
            MiniGame game = null;
            // Polls every frame for up to 20 seconds. A game counts only when it differs from the
            // last one and is not paused, so the finished game still in its scene is skipped.
            Assert.True(Engine.RunUntil(() =>
            {
                // The watcher runs before the check, so it sees every frame of the transition,
                // including the frames where the faster cue is up.
                if (watch != null) watch();
                game = Object.FindObjectOfType<MiniGame>();
                return game != null && game != last && !game.Paused;
            }, 20f), "no next game");
            return game;
        }

        /// <summary>Wins some games, loses three (after three wins the score is above zero); the score screen is up.</summary>
        protected static MiniGame PlayToGameOver(MiniGame game, int wins)
        {
            // With wins = 3 the loop runs five times: three Wins, then two Fails, each followed by
            // Next. The Fail after the loop takes the third life. With wins = 0 it is three Fails
            // in a row.
            for (int i = 0; i < wins + 2; i++)
            {
                if (i < wins) game.Win(); else game.Fail();
                game = Next(game);
            }
            game.Fail();
            // Waits for both the visible score screen and zero lives, so callers start from a
            // finished run.
            Assert.True(Engine.RunUntil(() => ScoreScreenController.Instance.IsVisible && Run.LivesLeft == 0, 5f));
            return game;
        }

        /// <summary>Says no to the extra life where it is offered; the game-over panel once its coins are counted.</summary>
        protected static ScoreScreenController Decline()
        {
            ScoreScreenController screen = ScoreScreenController.Instance;
            // Half a second lets the extra-life offer appear before its visibility is read. It is
            // clicked away only when it is shown.
            Engine.Seconds(0.5f);
            if (ExtraLifeController.Instance.Visible) Engine.Click(ExtraLifeController.Instance.NoThanksButton.gameObject);
            Assert.True(Engine.RunUntil(() => screen.GameOverContainer.activeSelf, 5f));
            // Leaves time for the coin count to finish before callers read totals.
            Engine.Seconds(2f);
            return screen;
        }
    }

    public class RunTests : RunWorld
    {
        public RunTests() : base("Toast2Scene", "Stupe2Scene") { }

        [Fact]
        public void PlayStartsANormalRun_EachGameEndsOnTheScoreScreenWithScoreAndLivesThenTheNextLoads()
        {
            MiniGame game = StartRun();
            ScoreScreenController screen = ScoreScreenController.Instance;
            Assert.Equal(GameSequenceController.GameType.Normal, Run.CurrentGameType);
            Assert.True(SceneManager.GetSceneByName("ScoreScreen").isLoaded);
            Assert.Equal(Run.CurrentGame, game.gameObject.scene.name);
            Assert.True(TimerBarController.Instance.gameObject.activeSelf && PauseController.Instance.PauseButton.activeSelf);
            Engine.Seconds(1f);
            // After one second the timer reads about 1, which shows it counts up from zero.
            Assert.InRange(TimerBarController.Instance.CurrentTime, 0.9f, 1.1f);

            game.Win();
            Assert.True(Engine.RunUntil(() => screen.IsVisible, 5f));
            game = Next(game);
            Assert.False(screen.IsVisible);
            // The score after one win must fall between 40 and 141.
            Assert.InRange(Run.Score, 100 - 60, 100 + 41);
            Assert.Equal(Run.Score.ToString(), screen.TotalScore.text);
            Assert.Equal(3, Run.LivesLeft);

            game.Fail();
            Assert.True(Engine.RunUntil(() => screen.IsVisible, 5f));
            Assert.Equal(2, Run.LivesLeft);
            // The third life icon (index 2) plays the lost-life animation after the first Fail.
            Assert.Equal("Kidney_grave", screen.Lives[2].AnimationState.GetCurrent(0).Animation.Name);
            Next(game);
        }

        [Fact]
        public void DifficultyRisesEveryThirdGameWithTheFasterCueUpToFive_TheEightGameSequenceIsDrawnAgainWhenUsedUp()
        {
            MiniGame game = StartRun();
            List<int> levels = new List<int>(), cued = new List<int>();
            // Sixteen straight wins cover two passes over the eight-game sequence.
            for (int i = 0; i < 16; i++)
            {
                levels.Add(Run.Difficulty);
                game.Win();
                bool faster = false;
                // Each frame's result is ORed into faster, so a cue that shows only briefly
                // between games is still recorded. The index (Difficulty - 1) % 4 picks one of
                // four cue objects.
                game = Next(game, () => faster |= Run.FasterShowing && Run.Fasters[(Run.Difficulty - 1) % 4].gameObject.activeSelf);
                if (faster) cued.Add(Run.Difficulty);
            }
            // The sequence holds 8 games: the 9th starts it again and counts from its start.
            Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 2, 2, 3, 3, 3, 4, 4, 4, 5, 5 }, levels);
            // The faster cue showed at levels 1 to 4 but not when level 5 was reached.
            Assert.Equal(new[] { 1, 2, 3, 4 }, cued);
            // At this point the loop music is the fourth clip of GameLoopMUS.
            Assert.Same(Run.GameLoopMUS[3], SFXController.Instance.Music.clip);
            Assert.DoesNotContain(Run.Fasters, f => f.gameObject.activeSelf);
        }

        [Fact]
        public void GameOverKeepsTheHighScoreUnlockAndCoins_TheDoubleCoinVideoDoublesTheNextRunsCoins()
        {
            PlayToGameOver(StartRun(), 3);
            ScoreScreenController screen = Decline();
            // Coins are 7.5% of the score, truncated: a score of 400 gives 30 coins.
            int first = Run.Score, coins = (int)(first * 0.075f);
            Assert.Equal(first, PlayerPrefs.GetInt("HighScore"));
            Assert.Equal(1, PlayerData.Instance.GetUnlockLevel());
            Assert.Equal(coins, GameSaveManager.Instance.Money);
            Assert.Equal("获得金币: " + coins, screen.CoinScore.text);
            Assert.True(screen.DoubleGoldButton.gameObject.activeSelf);

            // The double-coin video: the ad SDK is asked, and its answer starts the doubler and goes to Main.
            screen.DoubleVideoShow();
            // The double-coin request goes to the ad SDK with the single argument
            // "DoubleCoin_Over". Nothing is granted until SDKVideoBack answers.
            Assert.Equal(new object[] { "DoubleCoin_Over" }, AndroidJavaObject.Calls.Last(c => c.Method == "SDKVideoShow").Arguments);
            SDKAdaptController.instance.SDKVideoBack("DoubleCoin_Over");
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Main").isLoaded && !SceneLoader.Instance.IsWorking, 5f));
            Assert.False(SceneManager.GetSceneByName("ScoreScreen").isLoaded);
            // Returning to Main unloads both the score screen and the last mini-game.
            Assert.False(SceneManager.GetSceneByName(Run.CurrentGame).isLoaded);

            PlayToGameOver(StartRun(), 3);
            screen = Decline();
            Assert.True(screen.CoinsDoubledText.activeSelf);
            // The second run's coins are doubled: the earlier total plus twice the truncated 7.5%
            // of the new score.
            Assert.Equal(coins + 2 * (int)(Run.Score * 0.075f), GameSaveManager.Instance.Money);
            Assert.Equal(Math.Max(first, Run.Score), PlayerPrefs.GetInt("HighScore"));
            // The best-score text depends on whether the second run beat the first.
            Assert.Equal(Run.Score > first ? "那是你最好的成绩!" : "最高分: " + first, screen.BestScoreText.text);
        }

        [Fact]
        public void PlayAgainStartsAFreshNormalRunOnAFreshScoreScreen()
        {
            // With zero wins the run ends after three Fails.
            MiniGame game = PlayToGameOver(StartRun(), 0);
            ScoreScreenController old = Decline();
            old.OnPlayAgain();
            Next(game);
            Assert.Equal(GameSequenceController.GameType.Normal, Run.CurrentGameType);
            Assert.Equal(3, Run.LivesLeft);
            Assert.Equal(0, Run.Score);
            // Unity's overloaded == reports a destroyed object as null, so this shows the old
            // score screen was destroyed and a new one replaced it.
            Assert.True(old == null);
            Assert.False(ScoreScreenController.Instance.IsVisible);
        }
    }

    public class TimeoutTests : RunWorld
    {
        public TimeoutTests() : base("BalloonScene") { }

        [Fact]
        public void WhenTheTimerRunsOutTheGameLoses()
        {
            MiniGame game = StartRun();
            // Runs until 0.2 seconds before the limit. The game must not be over yet, and must be
            // over within the next half second.
            Engine.Seconds(game.TimeLimit - 0.2f);
            Assert.False(game.GameOver);
            Assert.True(Engine.RunUntil(() => game.GameOver, 0.5f));
            Assert.True(Engine.RunUntil(() => ScoreScreenController.Instance.IsVisible, 5f));
            Next(game);
            // Running out of time counts as a loss and costs one life.
            Assert.False(Run.DidWin);
            Assert.Equal(2, Run.LivesLeft);
        }
    }
}
