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
    }
}
