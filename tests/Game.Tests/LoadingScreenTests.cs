/*
 * Checks when the loading screen shows around SceneLoader loads. The splash's load of the title
 * shows it with a localized tip until the title is active. A load with ShowLoadingScreen off never
 * shows it, and AddToLoading keeps both the screen and the loader busy until RemoveFromLoading.
 * Visibility is the activeInHierarchy of the only LoadingScreenController.
 */
using System.Linq;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The loading screen that SceneLoader's LoadingController shows for a load.</summary>
    public class LoadingScreenTests : LaunchWorld
    {
        readonly LoadingScreenController _Screen;

        public LoadingScreenTests()
        {
            // FindObjectsOfTypeAll also returns inactive objects, so the hidden screen is found;
            // Single fails unless there is exactly one.
            _Screen = Resources.FindObjectsOfTypeAll<LoadingScreenController>().Single();
        }

        bool Shown { get { return _Screen.gameObject.activeInHierarchy; } }

        [Fact]
        public void TheSplashsLoadOfTheTitleShowsTheScreenWithATipUntilTheTitleIsActive()
        {
            // The tip is localized, so the table must be loaded first.
            Assert.True(Engine.RunUntil(() => StringLocalization.Instance.IsLoaded(), 1f));
            Assert.False(Shown);
            Object.FindObjectOfType<SceneLoadTrigger>().LoadScene();
            Assert.True(Shown);
            Assert.Equal("Tip: every game gets faster as your score goes up.", _Screen.TipText.text);
            // The splash's load shows no loading bar.
            Assert.False(_Screen.LoadingBar.gameObject.activeSelf);

            bool shownUntilActive = true;
            Assert.True(Engine.RunUntil(() =>
            {
                // Accumulates over every frame, so it ends false if the screen was ever hidden
                // before Title became the active scene.
                shownUntilActive &= Shown || SceneManager.GetActiveScene().name == "Title";
                return !SceneLoader.Instance.IsWorking;
            }, 5f));
            Assert.True(shownUntilActive);
            Assert.False(Shown);
            Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
        }

        [Fact]
        public void ALoadWithoutTheScreenKeepsItHidden_AHeldLoadKeepsItUpUntilLetGo()
        {
            SceneLoader.SceneLoadDefinition quiet = new SceneLoader.SceneLoadDefinition("Title");
            quiet.ShowLoadingScreen = false;
            SceneLoader.Instance.LoadScene(quiet);
            // Waits until the loader finishes or the screen appears, whichever comes first, so
            // even a brief show is caught.
            Assert.True(Engine.RunUntil(() => Shown || !SceneLoader.Instance.IsWorking, 5f));
            Assert.False(Shown);

            SceneLoader.Instance.LoadScene("Main");
            // Holds the load open past the point where the scene becomes active.
            SceneLoader.Instance.AddToLoading();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Main", 5f));
            Engine.Seconds(1f);
            Assert.True(Shown && SceneLoader.Instance.IsWorking);
            SceneLoader.Instance.RemoveFromLoading();
            Engine.Frame();
            // One frame after the release, both the screen and the loader are done.
            Assert.False(Shown || SceneLoader.Instance.IsWorking);
        }
    }
}
