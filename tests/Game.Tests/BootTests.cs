/*
 * Boots the game from a lone FirstLoadController and follows it through the scenes. The engine
 * runs until the splash has loaded beside the persistent scene, and then the splash's trigger is
 * fired by hand. After that the title must replace the splash, become the active scene and start
 * the title music.
 */
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests : World
    {
        [Fact]
        public void FirstLoadControllerBootsThroughTheSplashToTheTitleWithItsMusic()
        {
            GameObject first = new GameObject();
            first.AddComponent<FirstLoadController>();

            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Splash").isLoaded && !SceneLoader.Instance.IsWorking, 5f));
            Assert.True(SceneManager.GetSceneByName("Persistent").isLoaded);
            // The splash animation's event calls the trigger that its scene holds.
            Object.FindObjectOfType<SceneLoadTrigger>().LoadScene();

            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded && !SceneLoader.Instance.IsWorking, 5f));
            Assert.False(SceneManager.GetSceneByName("Splash").isLoaded);
            Assert.Equal("Title", SceneLoader.Instance.CurrentScene.SceneName);
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            TitleController title = Object.FindObjectOfType<TitleController>();
            Assert.Equal(-555f, title.StartContainer.anchoredPosition.y);

            SFXController sfx = SFXController.Instance;
            Assert.True(Engine.RunUntil(() => sfx.Music.isPlaying, 3f));
            Assert.Same(sfx.TitleMusic, sfx.Music.clip);
            // The fader must be fully clear once the music is playing.
            Assert.Equal(0f, FadeController.Instance.Fader.color.a);
            Engine.Seconds(1f);
            // The start container begins at y −555 and must sit at 0 after one simulated second.
            Assert.Equal(0f, title.StartContainer.anchoredPosition.y);
        }
    }
}
