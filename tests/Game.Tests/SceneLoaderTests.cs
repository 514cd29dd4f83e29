using JalraTra.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SceneLoaderTests : World
    {
        [Fact]
        public void LoadSceneLoadsAdditivelySetsActiveAndRaisesLoaded_SecondLoadWhileWorkingIsDropped()
        {
            int loadedCount = 0;
            SceneLoader.Instance.OnSceneLoaded += () => loadedCount++;

            SceneLoader.Instance.LoadScene("Title");
            SceneLoader.Instance.LoadScene("Main");
            Assert.True(SceneLoader.Instance.IsWorking);

            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            Assert.Equal(1, loadedCount);
            Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Main").isLoaded);
            Assert.True(SceneManager.GetSceneByName(Engine.FirstSceneName).isLoaded);
            Assert.NotNull(Object.FindObjectOfType<TitleController>());
            Assert.Equal("Title", SceneLoader.Instance.CurrentScene.SceneName);
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ALoadWithTheScreenUnloadsEveryOldScene()
        {
            SceneManager.LoadSceneAsync("Splash", LoadSceneMode.Additive);
            SceneManager.LoadSceneAsync("Title", LoadSceneMode.Additive);
            SceneLoader.Instance.LoadScene("Main");
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            Assert.False(SceneManager.GetSceneByName("Splash").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
        }

        [Fact]
        public void ALoadWithoutTheScreenUnloadsThePreviousSceneAfter()
        {
            SceneLoader.SceneLoadDefinition title = new SceneLoader.SceneLoadDefinition("Title");
            title.ShowLoadingScreen = false;
            SceneLoader.Instance.LoadScene(title);
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            SceneLoader.SceneLoadDefinition main = new SceneLoader.SceneLoadDefinition("Main");
            main.ShowLoadingScreen = false;
            SceneLoader.Instance.LoadScene(main);
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            Assert.True(Engine.RunUntil(() => !SceneManager.GetSceneByName("Title").isLoaded, 1f));
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
        }

        [Fact]
        public void TheFirstSceneStacksNothing_GoingBackThenDoesNothing()
        {
            SceneLoader.SceneLoadDefinition title = new SceneLoader.SceneLoadDefinition("Title");
            title.StackPreviousScene = true;
            SceneLoader.Instance.LoadScene(title);
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            Assert.False(SceneLoader.Instance.HasStackedScenes);
            SceneLoader.Instance.LoadPreviousScene();
            Assert.False(SceneLoader.Instance.IsWorking);
        }
    }
}
