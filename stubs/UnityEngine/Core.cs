// Stand-in for the Unity engine's static services: Time (driven by Engine's frame loop), Debug
// (logs kept in Engine.Logs), Application, Screen, SystemInfo, PlayerPrefs (a real store, kept in a
// file under Application.persistentDataPath), Caching, Gizmos, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    /// <summary>
    /// Time changes only through Reset, Advance and FixedStep, which hand back scaled and unscaled
    /// steps. Application and PlayerPrefs subscribe to Engine.Resetting. After a reset, Application
    /// is back to English, a reachable network, no quit request and no opened URLs. PlayerPrefs
    /// drops its cached values and reloads them from the file on its next access. Most of the
    /// remaining members return fixed values or ignore their arguments.
    /// </summary>
    public static class Time
    {
        static float _TimeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        internal static float unscaledDeltaTime { get; private set; }
        internal static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; }

        public static float timeScale
        {
            get { return _TimeScale; }
            set { _TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            unscaledTime = 0f;
            fixedDeltaTime = 0.02f;
            _TimeScale = 1f;
        }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * _TimeScale;
            time += deltaTime;
        }

        /// <summary>Inside the fixed step deltaTime is fixedDeltaTime, as in Unity; after it, the frame's step again.</summary>
        internal static void FixedStep(bool inside)
        {
            deltaTime = inside ? fixedDeltaTime : unscaledDeltaTime * _TimeScale;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here, whereas Unity returns true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        static void Write(string level, object message)
        {
            string line = level + (message == null ? "Null" : message.ToString());
            Engine.Logs.Add(line);
            if (Engine.LogToConsole) Console.WriteLine(line);
        }

        public static void Log(object message) { Write(string.Empty, message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34
    }

    public static class Application
    {
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>The device this stand-in plays: an Android phone.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always false here, whereas Unity returns true while running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }

        /// <summary>Set by a test to play a device in another language.</summary>
        public static SystemLanguage systemLanguage { get; set; }

        /// <summary>Set by a test to play a device without a network.</summary>
        public static NetworkReachability internetReachability { get; set; }

        /// <summary>True once the game asked to quit; the stand-in records it and goes on.</summary>
        internal static bool QuitRequested;

        public static void Quit()
        {
            QuitRequested = true;
        }

        /// <summary>Every URL the game asked the device to open, in order; the stand-in opens none.</summary>
        internal static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
        }

        static Application()
        {
            Clear();
            Engine.Resetting += Clear;
        }

        static void Clear()
        {
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            QuitRequested = false;
            OpenedURLs.Clear();
        }
    }

    public enum ScreenOrientation { LandscapeLeft = 3 }

    public static class Screen
    {
        /// <summary>The game's layout size, 960×640.</summary>
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static ScreenOrientation orientation { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed 2048 here, whereas Unity reports the device's actual system memory in megabytes.
        /// </summary>
        public static int systemMemorySize { get { return 2048; } }
    }

    /// <summary>Kept in persistentDataPath/playerprefs.json, written at each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _Values;

        static PlayerPrefs()
        {
            Engine.Resetting += delegate { _Values = null; };
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (_Values != null) return _Values;
                _Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    JsonData data = JsonMapper.ToObject(File.ReadAllText(FilePath));
                    foreach (string key in data.Keys)
                    {
                        JsonData v = data[key];
                        _Values[key] = v.IsInt ? (object)(int)v : (string)v;
                    }
                }
                return _Values;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<string, object> pair in Values)
            {
                data[pair.Key] = pair.Value is int ? new JsonData((int)pair.Value) : new JsonData((string)pair.Value);
            }
            File.WriteAllText(FilePath, data.ToJson());
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; Write(); }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; Write(); }
        public static void DeleteKey(string key) { Values.Remove(key); Write(); }
        public static void DeleteAll() { Values.Clear(); Write(); }
        public static void Save() { Write(); }
    }

    public static class Caching
    {
        /// <summary>
        /// Always false here, so nothing ever counts as cached; Unity answers from its real asset
        /// bundle cache.
        /// </summary>
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing here, whereas Unity draws the wire box in the Scene view while gizmos are
        /// being drawn.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, whereas Unity keeps it in a public header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>AddComponent adds the named components first, where the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;
        public RequireComponent(Type requiredComponent) { Types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { Types = new[] { requiredComponent, requiredComponent2 }; }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
