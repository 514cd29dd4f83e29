// Stand-in for the Unity engine's downloads and asset bundles. No call leaves this machine: a
// file:// URL or a path is read from disk, an http(s) URL is fetched only from this machine
// (localhost), anything else fails as without a network; the game's own .NET web requests
// (HttpWebRequest) go through a proxy on this machine, where nothing listens unless a test points
// WebRequest.DefaultWebProxy at a server of its own. The engine's bundle format is not
// rebuilt: a bundle is a folder of its assets (text files become TextAssets; other assets are
// blanks named by the file), and the manifest asset "AssetBundleManifest" is a JSON file of that
// name: {"bundles": {"name": {"hash": "…", "dependencies": ["…"]}}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LitJson;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly Dictionary<string, string> Fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) { Fields[fieldName] = value; }
    }

    /// <summary>Fetches from disk or from this machine.</summary>
    internal static class Fetch
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>At each reset: the game's own web requests go to a port of this machine where nothing listens.</summary>
        internal static void KeepRequestsHere() { WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9/"); }

        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://")) return new Uri(url).LocalPath;
            if (url.Contains("://")) return null;
            // A path into the Android package (dataPath + "!assets/…") reads its assets: StreamingAssets.
            string package = Application.dataPath + "!assets/";
            if (url.StartsWith(package)) return Path.Combine(Application.streamingAssetsPath, url.Substring(package.Length));
            return url;
        }

        internal static Task<byte[]> Start(string url, WWWForm form)
        {
            string path = LocalPath(url);
            if (path != null)
            {
                return Task.FromResult(File.Exists(path) ? File.ReadAllBytes(path) : Directory.Exists(path) ? new byte[0] : null);
            }
            Uri uri = new Uri(url);
            if (!uri.IsLoopback) return Task.FromException<byte[]>(new HttpRequestException("Cannot resolve destination host"));
            return Task.Run(async () =>
            {
                HttpResponseMessage r = form == null
                    ? await Client.GetAsync(uri)
                    : await Client.PostAsync(uri, new FormUrlEncodedContent(form.Fields));
                r.EnsureSuccessStatusCode();
                return await r.Content.ReadAsByteArrayAsync();
            });
        }

        internal static string Error(Task<byte[]> task, string url)
        {
            if (!task.IsCompleted) return null;
            if (task.IsFaulted) return task.Exception.GetBaseException().Message;
            return task.Result == null ? "Couldn't open file " + url : null;
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string _Url;
        readonly Task<byte[]> _Task;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            _Url = url;
            _Task = Fetch.Start(url, form);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }

        public override bool keepWaiting { get { return !isDone; } }
        public bool isDone { get { return _Task.IsCompleted; } }
        public string error { get { return Fetch.Error(_Task, _Url); } }
        public byte[] bytes { get { return isDone && error == null ? _Task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public AssetBundle assetBundle { get { return isDone && error == null ? AssetBundle.Open(_Url) : null; } }

        public void Dispose() { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle _Bundle;
        public AssetBundle assetBundle { get { return _Bundle; } }
    }

    public sealed class AssetBundle : Object
    {
        static readonly List<string> _Open = new List<string>();
        string _Folder;

        static AssetBundle()
        {
            Engine.Resetting += delegate { _Open.Clear(); };
        }

        /// <summary>A bundle's folder, from a URL or path; null where it is missing or already open, as the engine refuses a second load.</summary>
        internal static AssetBundle Open(string url)
        {
            string folder = Fetch.LocalPath(url);
            if (folder == null || !Directory.Exists(folder)) return null;
            folder = Path.GetFullPath(folder);
            if (_Open.Contains(folder))
            {
                Debug.LogError("The AssetBundle '" + url + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            _Open.Add(folder);
            return new AssetBundle { _Folder = folder, name = Path.GetFileName(folder) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest { _Bundle = Open(path), _IsDone = true };
        }

        IEnumerable<string> Files { get { return Directory.GetFiles(_Folder).OrderBy(f => f); } }

        public string[] GetAllAssetNames()
        {
            return Files.Select(f => Path.GetFileName(f).ToLowerInvariant()).ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            string file = Files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase));
            return file == null ? null : (T)Load(file, typeof(T));
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Files.Select(f => Load(f, typeof(T))).OfType<T>().ToArray();
        }

        static Object Load(string file, Type type)
        {
            if (type == typeof(AssetBundleManifest)) return AssetBundleManifest.FromFile(file);
            if (type == typeof(TextAsset) || type == typeof(Object)) return TextAsset.FromFile(file);
            return Placeholders.NewAsset(type, Path.GetFileNameWithoutExtension(file));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            _Open.Remove(_Folder);
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        JsonData _Bundles;

        internal static AssetBundleManifest FromFile(string file)
        {
            return new AssetBundleManifest { _Bundles = JsonMapper.ToObject(File.ReadAllText(file))["bundles"], name = "AssetBundleManifest" };
        }

        public string[] GetAllAssetBundles() { return _Bundles.Keys.ToArray(); }

        public string[] GetAllAssetBundlesWithVariant() { return GetAllAssetBundles().Where(n => n.Contains('.')).ToArray(); }

        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Collect(assetBundleName, all);
            return all.ToArray();
        }

        void Collect(string name, List<string> all)
        {
            if (!_Bundles.ContainsKey(name) || !_Bundles[name].ContainsKey("dependencies")) return;
            foreach (JsonData d in _Bundles[name]["dependencies"])
            {
                string dep = (string)d;
                if (all.Contains(dep)) continue;
                all.Add(dep);
                Collect(dep, all);
            }
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return _Bundles.ContainsKey(assetBundleName) && _Bundles[assetBundleName].ContainsKey("hash")
                ? new Hash128((string)_Bundles[assetBundleName]["hash"]) : new Hash128();
        }
    }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest : IDisposable
    {
        readonly string _Url;
        Task<byte[]> _Task;

        UnityWebRequest(string url) { _Url = url; }

        public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri); }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) { return new UnityWebRequest(uri); }

        public AsyncOperation Send()
        {
            _Task = Fetch.Start(_Url, null);
            return new AsyncOperation { _Check = () => _Task.IsCompleted };
        }

        internal bool IsDone { get { return _Task != null && _Task.IsCompleted; } }

        public string error { get { return _Task == null ? null : Fetch.Error(_Task, _Url); } }
        public bool isNetworkError { get { return error != null; } }

        internal AssetBundle Bundle() { return IsDone && error == null ? AssetBundle.Open(_Url) : null; }

        public void Dispose() { }
    }

    public static class DownloadHandlerAssetBundle
    {
        public static AssetBundle GetContent(UnityWebRequest www) { return www.Bundle(); }
    }
}
