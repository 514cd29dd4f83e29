/*
 * Tests the pause menu over a run started by RunWorld: the pause button, the continue and quit
 * buttons, the app going to the background, and the Escape key. Pausing is checked on every layer
 * at once: the menu container, the mini game, the run, AudioListener.pause, Time.timeScale and the
 * music. The timer bar's CurrentTime must not move while paused. Quitting must unload the played
 * scene, skip the score screen and land on Main with time restored and the run cleared.
 */
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class PauseTests : RunWorld
    {
        /// <summary>
        /// The two scene names are passed to RunWorld's constructor.
        /// </summary>
        public PauseTests() : base("Toast2Scene", "Stupe2Scene") { }

        static PauseController Pause { get { return PauseController.Instance; } }

        [Fact]
        public void PauseButtonStopsTimeAudioAndTheGame_ContinueGoesOn()
        {
            MiniGame game = StartRun();
            Engine.Click(Pause.PauseButton);
            // The timer is read right after the click; two seconds later it must be unchanged
            // because Time.timeScale is 0.
            float timer = TimerBarController.Instance.CurrentTime;
            Engine.Seconds(2f);
            Assert.True(Pause.PauseContainer.activeSelf && game.Paused && Run.Paused && AudioListener.pause);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(SFXController.Instance.Music.isPlaying);
            Assert.Equal(timer, TimerBarController.Instance.CurrentTime);

            Engine.Click(Pause.ContinueButton.gameObject);
            Engine.Seconds(1f);
            Assert.False(Pause.PauseContainer.activeSelf || game.Paused || Run.Paused || AudioListener.pause);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(SFXController.Instance.Music.isPlaying);
            // After one second at full speed the timer should move by about 1; the window from 0.9
            // to 1.1 allows for a frame boundary landing just before or after the second.
            Assert.InRange(TimerBarController.Instance.CurrentTime, timer + 0.9f, timer + 1.1f);
        }

        [Fact]
        public void QuitEndsTheRunAndLoadsMain()
        {
            MiniGame game = StartRun();
            string scene = Run.CurrentGame;
            Engine.Click(Pause.PauseButton);
            Engine.Click(Pause.QuitButton.gameObject);
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Main").isLoaded && !SceneLoader.Instance.IsWorking, 5f));
            Assert.False(SceneManager.GetSceneByName(scene).isLoaded || SceneManager.GetSceneByName("ScoreScreen").isLoaded);
            // Unity's == reports a destroyed object as null, so this holds once the mini game's
            // scene has been unloaded.
            Assert.True(game == null);
            Assert.Equal(1f, Time.timeScale);
            // Quitting must also hide the pause menu, its button and the timer bar, and leave
            // LivesLeft at 3 with no current game.
            Assert.False(Pause.Visible || Pause.PauseButton.activeSelf || TimerBarController.Instance.gameObject.activeSelf);
            Assert.Null(Run.CurrentGame);
            Assert.Equal(3, Run.LivesLeft);
        }

        [Fact]
        public void GoingToTheBackgroundPausesAGameInPlay_NotTheScoreScreen_TheBackKeyTogglesIt()
        {
            MiniGame game = StartRun();
            Engine.SendToAll("OnApplicationPause", true);
            Assert.True(Pause.Visible && game.Paused);
            Assert.Equal(0f, Time.timeScale);
            Engine.KeyDown(KeyCode.Escape);
            Engine.Frame();
            Assert.False(Pause.Visible || game.Paused);
            // Escape is released and a frame run before the second press, so the next KeyDown
            // counts as a new press and toggles the menu back on.
            Engine.KeyUp(KeyCode.Escape);
            Engine.Frame();
            Engine.KeyDown(KeyCode.Escape);
            Engine.Frame();
            Assert.True(Pause.Visible && game.Paused);
            Engine.Click(Pause.ContinueButton.gameObject);

            game.Win();
            Assert.True(Engine.RunUntil(() => ScoreScreenController.Instance.IsVisible, 5f));
            // Once the score screen is visible, going to the background must not open the pause
            // menu.
            Engine.SendToAll("OnApplicationPause", true);
            Assert.False(Pause.Visible);
            Next(game);
        }
    }
}
