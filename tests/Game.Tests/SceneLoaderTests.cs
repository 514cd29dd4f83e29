/*
 * Tests SceneLoader's additive loading, unloading and scene stack, then the framework's drag, drop
 * and dropdown UI elements. Each loader test starts from the World's first scene, issues loads,
 * and waits for IsWorking to clear before checking which scenes are loaded. FrameworkUITests adds
 * a tagged main camera away from the origin, so screen positions and world positions differ.
 */
using System.Linq;
using JalraTra.Core.SceneManagement;
using JalraTra.Core.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SceneLoaderTests : World
    {
        [Fact]
        public void LoadSceneLoadsAdditivelySetsActiveAndRaisesLoaded_SecondLoadWhileWorkingIsDropped()
        {
            int loadedCount = 0;
            // Counts OnSceneLoaded raises across both LoadScene calls below.
            SceneLoader.Instance.OnSceneLoaded += () => loadedCount++;

            SceneLoader.Instance.LoadScene("Title");
            // Issued while the Title load is still working, so it is dropped: only one load event
            // is raised and Main never loads.
            SceneLoader.Instance.LoadScene("Main");
            Assert.True(SceneLoader.Instance.IsWorking);

            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            Assert.Equal(1, loadedCount);
            Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Main").isLoaded);
            // The first scene stays loaded because every load is additive.
            Assert.True(SceneManager.GetSceneByName(Engine.FirstSceneName).isLoaded);
            Assert.NotNull(Object.FindObjectOfType<TitleController>());
            Assert.Equal("Title", SceneLoader.Instance.CurrentScene.SceneName);
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ALoadWithTheScreenUnloadsEveryOldScene()
        {
            // These scenes are loaded straight through SceneManager, not through the loader. A
            // load with the loading screen still unloads them.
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
            // Without the loading screen, the old scene is unloaded only after the new one is up.
            title.ShowLoadingScreen = false;
            SceneLoader.Instance.LoadScene(title);
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            SceneLoader.SceneLoadDefinition main = new SceneLoader.SceneLoadDefinition("Main");
            main.ShowLoadingScreen = false;
            SceneLoader.Instance.LoadScene(main);
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            // The unload of Title may finish after IsWorking has cleared, so this waits up to one
            // more second.
            Assert.True(Engine.RunUntil(() => !SceneManager.GetSceneByName("Title").isLoaded, 1f));
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
        }

        [Fact]
        public void TheFirstSceneStacksNothing_GoingBackThenDoesNothing()
        {
            SceneLoader.SceneLoadDefinition title = new SceneLoader.SceneLoadDefinition("Title");
            // The first load asks to stack the previous scene, but there is none, so the stack
            // stays empty.
            title.StackPreviousScene = true;
            SceneLoader.Instance.LoadScene(title);
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            Assert.False(SceneLoader.Instance.HasStackedScenes);
            SceneLoader.Instance.LoadPreviousScene();
            // Going back with an empty stack starts no load.
            Assert.False(SceneLoader.Instance.IsWorking);
        }
    }

    /// <summary>The framework's drag, drop and dropdown elements, under a main camera away from the origin.</summary>
    public class FrameworkUITests : World
    {
        public FrameworkUITests()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // The camera is placed off the origin, so a world position that merely copies screen
            // coordinates would fail the check.
            camera.transform.position = new Vector3(4f, 2f, -10f);
        }

        [Fact]
        public void ADraggedElementIsUnderThePointerOnACanvasSeenByTheCamera()
        {
            DragElement drag = new GameObject("Item").AddComponent<DragElement>();
            drag.SpawnLocation = new GameObject("Canvas").AddComponent<RectTransform>();
            Engine.Frame();
            Vector2 to = new Vector2(700f, 500f);
            Engine.Drag(drag.gameObject, new Vector2(100f, 100f), to, hold: true);
            // Only x and y are compared, to three decimals, because the z of the converted point
            // depends on the camera's depth.
            Vector3 under = Camera.main.ScreenToWorldPoint(to), at = drag.Meta.SpawnedObject.transform.position;
            Assert.Equal(under.x, at.x, 3);
            Assert.Equal(under.y, at.y, 3);
            // The drag was held with hold: true, so the pointer is released here.
            Engine.MouseUp();
        }

        [Fact]
        public void AnElementDroppedOnAZoneReachesAListenerOfDropsAlone()
        {
            DragElement drag = new GameObject("Item").AddComponent<DragElement>();
            DropElement zone = new GameObject("Zone").AddComponent<DropElement>();
            DragElement.Metadata dropped = null;
            // The zone's listener records the metadata of whatever is dropped on it.
            zone.OnElementDrop += m => dropped = m;
            Engine.Frame();
            Engine.Drag(drag.gameObject, new Vector2(100f, 100f), new Vector2(300f, 200f), dropOn: zone.gameObject);
            Assert.True(dropped != null && dropped.WasDropped);
        }

        /// <summary>
        /// Builds a DropdownItem whose child Text shows the given label.
        /// </summary>
        static DropdownItem Item(string label)
        {
            GameObject item = new GameObject(label);
            new GameObject("Label").AddComponent<Text>().transform.SetParent(item.transform, false);
            item.GetComponentInChildren<Text>().text = label;
            return item.AddComponent<DropdownItem>();
        }

        [Fact]
        public void DropdownItemsShowTheirOptions_TheChosenOneShowsOnTheClosedDropdown()
        {
            Dropdown dropdown = new GameObject("Dropdown").AddComponent<Dropdown>();
            dropdown.Template = Item("Template");
            dropdown.Active = Item("Active");
            dropdown.AddOption("Easy");
            dropdown.AddOption("Hard");
            Engine.Frame();

            Engine.Click(dropdown.Active.gameObject);
            Engine.Frame();
            Text[] shown = dropdown.Grid.gameObject.GetComponentsInChildren<Text>();
            // With Easy and Hard added, the opened grid lists only Hard.
            Assert.Equal(new[] { "Hard" }, shown.Select(t => t.text));
            // Clicking the item that holds the text chooses it, and the closed dropdown's Active
            // item then shows that label.
            Engine.Click(shown[0].transform.parent.gameObject);
            Assert.Equal("Hard", dropdown.Active.gameObject.GetComponentInChildren<Text>().text);
        }
    }
}
