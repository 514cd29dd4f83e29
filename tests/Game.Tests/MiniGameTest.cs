using System;
using System.Collections.Generic;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plays one mini-game as a run loads it: the game boots to Main, a run of just that scene is
    /// started through GameSequenceController (a playlist of one, at the difficulty asked), and the
    /// round is played until GameSequenceController.NextGame receives its result.
    /// </summary>
    public abstract class MiniGameTest : World
    {
        protected T Play<T>(string scene, int difficulty = 0) where T : MiniGame
        {
            SceneLoader.Instance.LoadScene("Main");
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            GameSaveManager.Instance.AvailableScenes = new List<string> { scene };
            GameSequenceController.Instance.Initialize(GameSequenceController.GameType.Playlist, null, difficulty);
            T game = null;
            Assert.True(Engine.RunUntil(() => (game = UnityEngine.Object.FindObjectOfType<T>()) != null && !game.Paused, 10f),
                scene + " did not start");
            Assert.Equal(scene, GameSequenceController.Instance.CurrentGame);
            return game;
        }

        /// <summary>Runs frames until NextGame has the round's result: true for a win, false for a loss, null if none came.</summary>
        protected static bool? RoundResult(float maxSeconds = 20f)
        {
            GameSequenceController run = GameSequenceController.Instance;
            bool ended = Engine.RunUntil(() => run.DidWin || run.LivesLeft < GameSequenceController.BASE_LIVES, maxSeconds);
            if (!ended) return null;
            return run.DidWin;
        }
    }
}
