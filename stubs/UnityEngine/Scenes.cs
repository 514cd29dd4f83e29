// Stand-in for the Unity engine's scene management: scenes are built from the scene table
// (SceneTable.cs) instead of scene files. A load takes effect at the start of the next frame, as
// in the engine; objects made while a scene is active belong to it, and unloading a scene
// destroys its objects.
using System.Linq;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly string Name;
        internal readonly int BuildIndex;
        internal bool Loaded;

        internal SceneData(string name, int buildIndex) { Name = name; BuildIndex = buildIndex; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData Data;

        internal Scene(SceneData data) { Data = data; }

        public string name { get { return Data == null ? null : Data.Name; } }
        public bool isLoaded { get { return Data != null && Data.Loaded; } }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.Scenes.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(Engine.Scenes[index]); }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.Scenes.FirstOrDefault(s => s.Name == name));
        }

        /// <summary>
        /// Internal in this stub, whereas Unity's SceneManager.GetActiveScene is public.
        /// </summary>
        internal static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneData); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.ActiveSceneData = scene.Data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!SceneTable.Has(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Engine.PendingSceneWork.Add(delegate
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneData s in Engine.Scenes.ToList()) Unload(s);
                }
                SceneData loaded = SceneTable.Build(sceneName);
                if (mode == LoadSceneMode.Single) Engine.ActiveSceneData = loaded;
                op._IsDone = true;
            });
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            SceneData s = Engine.Scenes.FirstOrDefault(x => x.Name == sceneName);
            if (s == null) return false;
            Unload(s);
            return true;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData s = Engine.Scenes.FirstOrDefault(x => x.Name == sceneName);
            if (s == null) return null;
            AsyncOperation op = new AsyncOperation();
            Engine.PendingSceneWork.Add(delegate
            {
                Unload(s);
                op._IsDone = true;
            });
            return op;
        }

        /// <summary>
        /// This stub will unload any scene, the last one included, which leaves no active scene.
        /// Unity refuses to unload the only loaded scene.
        /// </summary>
        static void Unload(SceneData s)
        {
            if (!Engine.Scenes.Contains(s)) return;
            foreach (GameObject go in Engine.Objects.ToList())
            {
                if (go.Alive && go.transform.parent == null && go._Scene.Data == s) Engine.DestroyNow(go);
            }
            s.Loaded = false;
            Engine.Scenes.Remove(s);
            if (Engine.ActiveSceneData == s) Engine.ActiveSceneData = Engine.Scenes.FirstOrDefault();
        }
    }
}
