using System;
using System.Collections.Generic;
using System.Linq;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plays one mini-game as a run loads it: the game boots to Main, a run of just that scene is
    /// started through GameSequenceController (a playlist of one, at the difficulty asked), Play
    /// returns once the game's Start has begun the timer, and the round is played until
    /// GameSequenceController.NextGame receives its result.
    /// </summary>
    public abstract class MiniGameTest : World
    {
        int _ResultsBefore;

        static int Results()
        {
            return Analytics.Events.Count(e => e.Key == "UserWinGame" || e.Key == "UserFailGame");
        }

        protected T Play<T>(string scene, int difficulty = 0) where T : MiniGame
        {
            SceneLoader.Instance.LoadScene("Main");
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            GameSaveManager.Instance.AvailableScenes = new List<string> { scene };
            GameSequenceController.Instance.Initialize(GameSequenceController.GameType.Playlist, null, difficulty);
            T game = Running<T>(null, 10f, scene + " did not start");
            Assert.Equal(scene, GameSequenceController.Instance.CurrentGame);
            _ResultsBefore = Results();
            return game;
        }

        /// <summary>The game other than the last one, once its Start has begun the timer.</summary>
        static T Running<T>(T last, float seconds, string failure) where T : MiniGame
        {
            T game = null;
            Assert.True(Engine.RunUntil(() => (game = UnityEngine.Object.FindObjectOfType<T>()) != null && game != last && game._Started && !game.Paused, seconds),
                failure);
            return game;
        }

        /// <summary>The playlist's next round once it runs; the last round gave exactly one result.</summary>
        protected T NextRound<T>(T last) where T : MiniGame
        {
            T game = Running(last, 20f, "no next round");
            Assert.Equal(_ResultsBefore + 1, Results());
            _ResultsBefore = Results();
            return game;
        }

        /// <summary>
        /// Runs frames, doing eachFrame (the player's input) before each, until NextGame has the
        /// round's result (as it reports it to Analytics): true for a win, false for a loss, null if
        /// none came.
        /// </summary>
        protected bool? RoundResult(float maxSeconds = 20f, Action eachFrame = null)
        {
            if (!Engine.RunUntil(() =>
            {
                if (Results() > _ResultsBefore) return true;
                if (eachFrame != null) eachFrame();
                return false;
            }, maxSeconds)) return null;
            return GameSequenceController.Instance.DidWin;
        }
    }
}
