/*
 * Keeps a local set of Unity asset bundles and loads them on demand. A singleton turns each
 * requested name into a concrete bundle name, makes sure the bundle and its manifest dependencies
 * are downloaded or present, and loads them through throttled request objects. It reference-counts
 * each loaded bundle so that dependencies unload with the bundles that use them. Init picks a
 * resolution variant, reads the streamed and preloaded lists from a settings asset and starts
 * loading the platform manifest bundle. The download, preload, background and load coroutines wait
 * for that manifest, and once it is in, a JSON bundle named Manifest fills the LiveOps tables that
 * put version folders into names. Entries that are loading or loaded sit in two lists that the
 * public Find, Load and Unload methods search, and a preload can pause the background downloader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JalraTra.Core.Common;
using LitJson;

namespace JalraTra.Core.AssetManagement
{
    /// <summary>
    /// The asset manager is responsible for maintaining a local set of asset bundles. 
    /// The manager downloads asset bundles for your platform from the URL specified in the asset
    /// manager settings and stores the bundles in the cache. When you request an asset from
    /// an asset bundle, it will be loaded from the cache if it exists.
    /// </summary>
    public class AssetManager : Singleton<AssetManager>
    {
        /// <summary>
        /// Used only in Server mode when Debug.isDebugBuild is true. AssetDownloadURL appends the
        /// client version, "/AssetBundles/", the platform name and a slash directly, so a base "X/"
        /// with version 1.0 gives "X/1.0/AssetBundles/&lt;platform&gt;/"; the value must end with
        /// its own separator.
        /// </summary>
        [Tooltip("The URL to download asset bundles in Debug builds.")]
        public string AssetURLDevelopment;
        /// <summary>
        /// Release counterpart of AssetURLDevelopment, chosen in Server mode when
        /// Debug.isDebugBuild is false.
        /// </summary>
        [Tooltip("The URL to download asset bundles in Release builds.")]
        public string AssetURLProduction;
        /// <summary>
        /// Threshold for LogMessage: errors are logged at any setting, warnings when this is
        /// Verbose or Warning, and verbose messages only when it is Verbose.
        /// </summary>
        [Tooltip("The minimum level of messages to log.")]
        public Log LogMode;
        /// <summary>
        /// Selects UnityWebRequest over WWW for remote downloads and hashed loads; the request type
        /// for streaming-assets loads does not depend on it.
        /// </summary>
        [Tooltip("Whether or not to use the new UnityWebRequest system.")]
        public bool UseWebRequest;
                
        /// <summary>
        /// Names the settings asset file under Assets/Resources that Init loads by its Resources
        /// name.
        /// </summary>
        public const string STREAMED_ASSET_BUNDLE_SETTINGS_FILE = "Assets/Resources/PRStreamedAssetBundleSettings.asset";
        /// <summary>
        /// Cap on failed attempts in BackgroundDownloadInternal; the counter is never reset, so
        /// five failures in total, not five in a row, end the loop.
        /// </summary>
        private const int MAXIMUM_BACKGROUND_DOWNLOAD_ERRORS = 5;
        
        /// <summary>
        /// Set to Streamed in Init and not changed anywhere else in this class; it drives
        /// AssetDownloadURL, ManifestDownloaded and IsBundleStreamed, and while it is Streamed
        /// every bundle counts as streamed.
        /// </summary>
        private Mode _ActiveMode;
        /// <summary>
        /// Copied into _AssetVariants by Init, after which the device-chosen variant is inserted in
        /// front of them, so these always rank below it.
        /// </summary>
        [Tooltip("Default variants to apply to this AssetManager.")]
        public List<string> DefaultVariants = new List<string>();
        /// <summary>
        /// Zero or a negative value removes the cap in GenerateAssetBundleRequest; with 1, every
        /// coroutine that needs a request spins a frame at a time until the single active request
        /// is disposed.
        /// </summary>
        [Tooltip("The number of asset bundle loads or downloads that can occur simultaneously.")]
        public int RequestLimit = 1;
        
        /// <summary>
        /// Handshake with PreloadAssetsInternal: the preloader sets PauseRequested, the background
        /// loop answers with Paused before its next bundle, and the preloader later restores the
        /// state it found.
        /// </summary>
        private BackgroundDownloadState _BackgroundDownloaderState = BackgroundDownloadState.Inactive;
        
        /// <summary>
        /// List of asset bundles that are currently being downloaded:
        /// - CHECK to see if the bundle is currently being downloaded
        /// - IF it is, simply WAIT until it is done
        /// </summary>
        private List<string> _DownloadingAssetBundles = new List<string>();
        
        /// <summary>
        /// List of asset bundles that have been downloaded (or, at the very least, where requested to be downloaded)
        /// - CHECK if the bundle is already or has been downloaded
        /// - IF it is downloaded already, simply RETURN
        /// - ELSEIF it is currently being downloaded, simply WAIT until it is done
        /// </summary>
        private List<string> _DownloadedAssetBundles = new List<string>();

        /// <summary>
        /// List of asset bundles that are currently being loaded:
        /// - CHECK to see if the bundle is currently being loaded
        /// - IF it is, simply WAIT until it is done
        /// </summary>
        private List<LoadedAssetBundle> _LoadingAssetBundles = new List<LoadedAssetBundle>();

        /// <summary>
        /// List of asset bundles that are currently loaded:
        /// - CHECK if the bundle is already or has been loaded
        /// - IF it is loaded already, increase the reference count and simply RETURN it
        /// </summary>
        private List<LoadedAssetBundle> _LoadedAssetBundles = new List<LoadedAssetBundle>();

        /// <summary>
        /// Cache from the raw requested string to the result of RemapName. It is keyed on the exact
        /// incoming string, case included, and nothing in this class clears it, so the first result
        /// computed for a string is the one returned on every later call.
        /// </summary>
        private Dictionary<string, string> _AssetBundleRemappedNames = new Dictionary<string, string>();

        /// <summary>
        /// Name prefixes from the settings asset; IsBundleStreamed matches them with StartsWith
        /// against remapped names.
        /// </summary>
        private List<string> _StreamedAssetBundles = new List<string>();
        /// <summary>
        /// Exact names from the settings asset; IsBundlePreloaded compares them with the remapped
        /// name, so entries only match when written in remapped form (lower-case, with LiveOps
        /// version and variant applied).
        /// </summary>
        private List<string> _PreloadedAssetBundles = new List<string>();

        // Dependency Tracking
        private string[] _AllAssetBundlesWithVariant = new string[0];
        /// <summary>
        /// Cache of manifest dependencies per remapped bundle name, filled by
        /// FindAssetBundleDependencies; callers receive the cached array itself, so they must not
        /// modify it.
        /// </summary>
        private Dictionary<string, string[]> _AllAssetBundleDependencies = new Dictionary<string, string[]>();
        /// <summary>
        /// Set by whichever manifest coroutine succeeds; the download, preload, load and background
        /// coroutines spin a frame at a time until it is non-null.
        /// </summary>
        private AssetBundleManifest _AssetBundleManifest;
        /// <summary>
        /// Set to true only by DownloadManifestInternal on success; the streamed manifest load
        /// leaves it false, and in Streamed mode ManifestDownloaded does not read it.
        /// </summary>
        private bool _ManifestDownloaded = false;

        // Variant Handling
        private List<string> _AssetVariants = new List<string>();
        /// <summary>
        /// Exposes the live list, not a copy. Index order is priority in RemapVariantName, with the
        /// lower index winning, and changes made through it only affect names not yet cached by
        /// RemapName.
        /// </summary>
        public List<string> AssetVariants
        {
            get { return _AssetVariants; }
        }

        // LiveOps Handling
        private List<LiveOpsTable> _LiveOpsTables = new List<LiveOpsTable>();

        /// <summary>
        /// Requests handed out by GenerateAssetBundleRequest and not yet passed to
        /// DisposeAssetBundleRequest; its count is what RequestLimit caps.
        /// </summary>
        private List<AssetBundleRequest> _ActiveRequests = new List<AssetBundleRequest>();

        /// <summary>
        /// Base location for remote bundles and the prefix of Unity cache keys. It is null in
        /// Streamed and Simulation modes, and C# string concatenation treats that null as empty, so
        /// a key built from it is then just the bundle name.
        /// </summary>
        private string AssetDownloadURL
        {
            get
            {
                if (_ActiveMode == Mode.Server)
                {
                    if(Debug.isDebugBuild)
                        return AssetURLDevelopment + GameClientVersion.Version + "/AssetBundles/" + Utils.PlatformName + "/";
                    else
                        return AssetURLProduction + GameClientVersion.Version + "/AssetBundles/" + Utils.PlatformName + "/";
                }
                else if (_ActiveMode == Mode.Local)
                {
                    return "file://" + Application.dataPath + "/../AssetBundles/" + Utils.PlatformName + "/";
                }
                else
                {
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Returns true, so every DownloadAssets check in this class takes its true branch.
        /// </summary>
        private bool DownloadAssets
        {
            get { return true; }
        }
        
        /// <summary>
        /// Have we downloaded the list of available asset bundles from the server.
        /// </summary>
        /// <returns>True if we have downloaded the list.</returns>
        public bool ManifestDownloaded
        {
            get
            {
                // UnityEngine.Object converts to bool as "not null and not destroyed", so in
                // Streamed mode this becomes true as soon as LoadStreamedManifestInternal stores
                // the manifest, before the LiveOps tables have been read.
                if (_ActiveMode == Mode.Streamed)
                {
                    // NOTE: For now if the manifest has loaded, I consider the download to be done.
                    return _AssetBundleManifest;
                }
                else
                {
                    // Outside Streamed mode both the flag set by DownloadManifestInternal and a
                    // live manifest object are required.
                    if(DownloadAssets)
                        return _ManifestDownloaded && _AssetBundleManifest;
                    else
                        return _ManifestDownloaded;
                }
            }
        }

        /// <summary>
        /// The current network abstraction object.
        /// This object is set to the base implementation by default.
        /// </summary>
        public INetworkValidator NetworkValidator { get; set; }

        /// <summary>
        /// The current download abstraction object.
        /// This object is set to the base implementation by default.
        /// </summary>
        public IDownloadErrorResolver DownloadErrorResolver { get; set; }
        #region public methods

        /// <summary>
        /// Runs once through the Singleton base. It fills in default network and error helpers only
        /// if none were assigned beforehand, builds the variant priority list, reads the streamed
        /// settings, and starts the streamed manifest load without awaiting it, so bundle requests
        /// made right after Init wait on that coroutine.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            if (NetworkValidator == null)
            {
                NetworkValidator = new BaseNetworkValidator();
            }

            if (DownloadErrorResolver == null)
            {
                DownloadErrorResolver = new BaseDownloadErrorResolver();
            }

            // DefaultVariants are copied first so that the device variant inserted below lands in
            // front of them at index 0.
            for (int i = 0; i < DefaultVariants.Count; ++i)
            {
                _AssetVariants.Add(DefaultVariants[i]);
            }

            _ActiveMode = Mode.Streamed;

            string variant = string.Empty;
            // Example: a 2732x2048 screen gives 2732, which is at least 2048, so "2x" is chosen
            // without checking memory; a 1920x1080 screen gives 1920 and falls through to the RAM
            // test.
            int maxDimension = Mathf.Max(Screen.width, Screen.height);
            if ( maxDimension >= 2048 )
            {
                // iPad Pro
                // Samsung Galaxy Tab S3 (9.7 inch)
                // Samsung Galaxy Tab A (10.1 inch)
                variant = "2x";
            }
            else
            {
                // SystemInfo.systemMemorySize is in megabytes: 300 gives "1x", while 1024 or 4096
                // give "2x".
                int SystemRAMInMB = SystemInfo.systemMemorySize;
                if ( SystemRAMInMB < 512 )
                {
                    // Minimum spec android tablet like LG G Pad and ASUS_T00Q
                    variant = "1x";
                }
                else if ( SystemRAMInMB < 2048 )
                {
                    // iPhone/iPad 12.9, Google Pixel, HTC Nexus 9, HP_Envy_x2
                    variant = "2x";
                }
                else
                {
                    // Samsung SM-G955U(S8) / 4GB 
                    // Samsung SM-N950U(Note8) / 6GB
                    variant = "2x";
                }
            }
            // Index 0 is the top priority in RemapVariantName, ahead of every default variant; if
            // DefaultVariants already holds the same string, IndexOf finds this first copy.
            _AssetVariants.Insert(0, variant);

            // Loaded by Resources name. A missing asset leaves both lists empty, so nothing
            // matches as streamed or preloaded except through the Streamed mode check itself.
            StreamedAssetBundleSettings settings = (Resources.Load("PRStreamedAssetBundleSettings", typeof(StreamedAssetBundleSettings)) as StreamedAssetBundleSettings);
            if (settings)
            {
                _StreamedAssetBundles.AddRange(settings.StreamedAssets);
                _PreloadedAssetBundles.AddRange(settings.PreloadedAssets);
            }

            if (DownloadAssets)
            {
                // Started, not awaited: Init returns while the manifest bundle is still loading.
                StartCoroutine(LoadStreamedManifestInternal());
            }
        }

        /// <summary>
        /// Download the list of all available asset bundles:
        /// - CHECK that manifest is available
        /// - IF it is available, simply RETURN
        /// - ELSEIF it is currently being downloaded, simply WAIT until it is done
        /// </summary>
        public void DownloadManifest()
        {
            // Fire-and-forget form of DownloadManifestAndWait; callers that need the outcome poll
            // ManifestDownloaded.
            StartCoroutine(DownloadManifestAndWait());
        }

        /// <summary>
        /// Load the manifest as a coroutine.
        /// </summary>
        /// <returns>Returns info on the manifest load state.</returns>
        public IEnumerator DownloadManifestAndWait()
        {
            if( DownloadAssets )
            {
                // Streamed mode already began its own manifest load in Init, so nothing is fetched
                // here and the coroutine ends at once, even if that load is still running.
                if (_ActiveMode == Mode.Streamed)
                {
                    yield break;
                }
                else
                {
                    // In the other modes the remote manifest is fetched, and the call retries
                    // until it succeeds.
                    yield return DownloadManifestInternal();
                }
            }
        }

        /// <summary>
        /// Download an AssetBundle with given name.
        /// </summary>
        /// <param name="assetBundleName">The name of the AssetBundle to download.</param>
        public void DownloadAssetBundle(string assetBundleName, bool isOptional)
        {
            // Starts the download without waiting. Repeated calls for the same name merge in
            // DownloadAssetBundleInternal through the downloading and downloaded lists.
            if (DownloadAssets)
            {
                StartCoroutine(DownloadAssetBundleInternal(assetBundleName, isOptional));
            }
        }

        /// <summary>
        /// Download an AssetBundle with given name as a coroutine.
        /// </summary>
        /// <param name="assetBundleName">The name of the AssetBundle to download.</param>
        /// <returns>Returns info on the download.</returns>
        public IEnumerator DownloadAssetBundleAndWait(string assetBundleName, bool isOptional)
        {
            if (DownloadAssets)
            {
                // isOptional reaches NetworkValidator.ValidateNetwork for this bundle and for each
                // of its dependencies.
                yield return DownloadAssetBundleInternal(assetBundleName, isOptional);
            }
        }

        /// <summary>
        /// Load an AssetBundle with given name.
        /// </summary>
        /// <param name="assetBundleName">The name of the AssetBundle to load.</param>
        /// <returns>Returns the loaded asset bundle.</returns>
        public LoadedAssetBundle LoadAssetBundle(string assetBundleName, Scope bundleScope = Scope.Scene, bool suppressWarnings = false)
        {
            // Remapping first means the lookup and any new entry use the concrete name. For
            // example, a request for "UI", with "ui.2x" in the manifest and "2x" as the top
            // variant, loads "ui.2x".
            assetBundleName = RemapName(assetBundleName);

            if (DownloadAssets)
            {
                // Searches the loading list before the loaded one, so a bundle still in flight is
                // shared rather than requested twice.
                LoadedAssetBundle loadedAssetBundle = FindLoadedAssetBundle(assetBundleName);
                if (loadedAssetBundle == null)
                {
                    // A new entry starts with one reference. StartCoroutine runs
                    // LoadAssetBundleInternal up to its first yield before returning, so the entry
                    // is already in _LoadingAssetBundles when this method returns, and an
                    // immediate second call finds it.
                    loadedAssetBundle = new LoadedAssetBundle(assetBundleName);
                    loadedAssetBundle.SetScope(bundleScope);
                    StartCoroutine(LoadAssetBundleInternal(loadedAssetBundle, bundleScope, suppressWarnings));
                }
                else
                {
                    // Scope values are ordered None < Dependent < Scene < Manual, so a request can
                    // only raise a scope. Moving from Dependent to Scene adds a reference for the
                    // scene on top of the one the dependents hold. Example: a Dependent entry with
                    // count 1, requested as Scene, becomes Scene with count 2; a further Manual
                    // request makes it Manual with count 3.
                    if (bundleScope > loadedAssetBundle.Scope)
                    {
                        if (loadedAssetBundle.Scope == Scope.Dependent && bundleScope == Scope.Scene)
                        {
                            loadedAssetBundle.AddReference();
                        }

                        // Raising to Scene records the current scene name, which
                        // UnloadSceneAssetBundles matches later.
                        loadedAssetBundle.SetScope(bundleScope);
                    }
                    
                    // Every request for an existing Manual entry, including a repeat at the same
                    // scope, adds a reference that one UnloadLoadedAssetBundle call must match;
                    // repeats at Scene or Dependent add none.
                    if (loadedAssetBundle.Scope == Scope.Manual)
                    {
                        loadedAssetBundle.AddReference();
                    }
                }

                // Returned at once, possibly still loading; check IsLoaded or yield
                // WaitForCompletion before reading assets from it.
                return loadedAssetBundle;
            }

            return new LoadedAssetBundle(assetBundleName);
        }

        /// <summary>
        /// Find a loading or loaded AssetBundle.
        /// </summary>
        /// <param name="assetBundleName">The name of the AssetBundle to find.</param>
        /// <returns>Returns the loaded asset bundle, or null if none was found.</returns>
        public LoadedAssetBundle FindLoadedAssetBundle(string assetBundleName)
        {
            // Returns null when the name is in neither list; a non-null result may still be
            // loading.
            assetBundleName = RemapName(assetBundleName);

            LoadedAssetBundle loadedAssetBundle = FindLoadingAssetBundleInternal(assetBundleName);
            if (loadedAssetBundle == null)
            {
                loadedAssetBundle = FindLoadedAssetBundleInternal(assetBundleName);
            }

            return loadedAssetBundle;
        }

        /// <summary>
        /// Preload given AssetBundle List.
        /// </summary>
        /// <param name="preloadBundleNames">The name List of the AssetBundle to preload.</param>
        public void PreloadAssets(List<string> preloadBundleNames, AssetManagerLoadingDelegate onPreloadStart, AssetManagerLoadingDelegate onPreloadProgress)
        {
            // Both delegates are invoked without a null check, so callers must pass real
            // callbacks.
            StartCoroutine(PreloadAssetsInternal(preloadBundleNames, onPreloadStart, onPreloadProgress));
        }

        /// <summary>
        /// Start the background downloader.
        /// This will download all required AssetBundles in the background.
        /// </summary>
        public void StartBackgroundDownloader()
        {
            // Only an Inactive downloader starts; while a preload holds it Paused, or while the
            // loop runs, further calls do nothing. The loop sets Inactive again when it ends,
            // after which a new call restarts it from the full manifest list.
            if (_BackgroundDownloaderState == BackgroundDownloadState.Inactive)
            {
                _BackgroundDownloaderState = BackgroundDownloadState.Active;
                StartCoroutine(BackgroundDownloadInternal());
            }
        }

        /// <summary>
        /// Look up the dependencies of a particular AssetBundle.
        /// </summary>
        /// <param name="assetBundleName">The name of the AssetBundle to lookup.</param>
        /// <returns>Returns a list of dependencies.</returns>
        public string[] FindAssetBundleDependencies(string assetBundleName)
        {
            // A cache miss asks _AssetBundleManifest directly, so the manifest must be set before
            // this is called; the coroutines here wait for it first. Unity's GetAllDependencies
            // returns both direct and indirect dependencies, so one pass over the result covers
            // the whole tree.
            assetBundleName = RemapName(assetBundleName);

            if (DownloadAssets)
            {
                if (_AllAssetBundleDependencies.ContainsKey(assetBundleName))
                {
                    return _AllAssetBundleDependencies[assetBundleName];
                }

                string[] dependencies = _AssetBundleManifest.GetAllDependencies(assetBundleName);
                // The ContainsKey check above guarantees that this key is new, so Add cannot throw
                // for a duplicate.
                _AllAssetBundleDependencies.Add(assetBundleName, dependencies);
                return dependencies;
            }

            return new string[0];
        }

        /// <summary>
        /// Unload the given AssetBundle, decerementing its reference count.
        /// </summary>
        /// <param name="assetBundleName">The name of the AssetBundle to unload.</param>
        public void UnloadLoadedAssetBundle(string assetBundleName)
        {
            if (DownloadAssets)
            {
                // Unlike ForceUnloadAssetBundle, this only drops one reference; the bundle, and
                // through UnloadAssetBundleInternal its hold on its dependencies, go away when the
                // count reaches zero.
                LoadedAssetBundle loadedAssetBundle = FindLoadedAssetBundle(assetBundleName);

                if (loadedAssetBundle == null)
                {
                    LogMessage(Log.Warning, "Attempting to unload asset bundle [" + assetBundleName + "] but it could not be found.");
                }
                else
                {
                    loadedAssetBundle.RemoveReference();
                }
            }
        }

        /// <summary>
        /// Forcefully unload the AssetBundle with given name.
        /// If the Asset Manager still thinks references to this object exist it will unload them without warning.
        /// You should use <see cref="UnloadLoadedAssetBundle"/>.
        /// </summary>
        /// <param name="assetBundleName"></param>
        public void ForceUnloadAssetBundle(string assetBundleName)
        {
            assetBundleName = RemapName(assetBundleName);
            
            // An entry found only in the loading list is passed on, but UnloadAssetBundleInternal
            // acts only on the loaded list, so a bundle that is still loading is left alone. The
            // bundle's own count is ignored, while each dependency still loses one reference.
            LoadedAssetBundle asset = FindLoadedAssetBundle(assetBundleName);
            if (asset != null)
            {
                UnloadAssetBundleInternal(asset);
            }
        }

        /// <summary>
        /// Unload any scene AssetBundles that match the given name.
        /// </summary>
        /// <param name="sceneName"></param>
        public void UnloadSceneAssetBundles(string sceneName)
        {
            // Matches are gathered first because RemoveReference can reach zero and remove entries
            // from _LoadedAssetBundles, which would shift indexes in a loop over that same list.
            List<LoadedAssetBundle> unloadList = new List<LoadedAssetBundle>();

            for (int i = 0; i < _LoadedAssetBundles.Count; i++)
            {
                LoadedAssetBundle loaded = _LoadedAssetBundles[i];
                // Scope is tested before SceneName, which only SetScope(Scene) fills in, so
                // entries without a scene name are never dereferenced.
                if (loaded.Scope == Scope.Scene && loaded.SceneName.Equals(sceneName))
                {
                    unloadList.Add(loaded);
                }
            }

            for (int i = 0; i < unloadList.Count; i++)
            {
                // One reference per bundle: a Scene bundle that dependents also reference stays
                // loaded until they release it as well.
                unloadList[i].RemoveReference();
            }
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Load the manifest asset bundle.
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadStreamedManifestInternal()
        {
            // Chooses how the platform manifest bundle is read from streaming assets: WWW on an
            // Android device, and LoadFromFileAsync elsewhere whatever UseWebRequest says.
            AssetBundleRequest.Type requestType = AssetBundleRequest.Type.None;
            
            if (Application.platform == RuntimePlatform.Android && !Application.isEditor)
            {
                requestType = AssetBundleRequest.Type.WWW;
            }
            else
            {
                if (UseWebRequest)
                {
                    requestType = AssetBundleRequest.Type.AssetBundleCreateRequest;
                }
                else
                {
                    requestType = AssetBundleRequest.Type.AssetBundleCreateRequest;
                }
            }

            AssetBundleRequest assetBundleRequest = null;
            
            // This area needs to be protected from the Streaming Assets workaround because
            // the Application.streamingAssetsPath is for Android a long Application.dataPath
            // relative path
            string manifestDownloadLocation = Application.streamingAssetsPath + "/AssetBundles/";

            // The manifest bundle is named after the platform and is loaded without a hash, since
            // no manifest exists yet to supply one. The loop waits a frame at a time while
            // RequestLimit is reached.
            while (!GenerateAssetBundleRequest(requestType, manifestDownloadLocation, Utils.PlatformName, false, out assetBundleRequest))
            {
                yield return null;
            }

            // Yielding the nested IEnumerator makes this coroutine resume only after the request
            // has finished.
            yield return assetBundleRequest.Send();

            if (!assetBundleRequest.IsError)
            {
                AssetBundle manifestBundle = assetBundleRequest.AssetBundle;
                // The manifest object is kept while its bundle is unloaded with false, which
                // leaves objects already loaded from the bundle alive.
                _AssetBundleManifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                _AllAssetBundlesWithVariant = _AssetBundleManifest.GetAllAssetBundlesWithVariant();

                manifestBundle.Unload(false);
                // Released before the live-event load, which waits for a request of its own.
                DisposeAssetBundleRequest(assetBundleRequest);
                
                // Loads the LiveOps JSON, which itself goes through DownloadAssetBundleAndWait and
                // LoadAssetBundle and therefore needs the manifest stored above.
                yield return DownloadLiveOpsManifestInternal();
            }
            else
            {
                // Nothing is retried on failure: the manifest stays null, so every coroutine that
                // waits for it keeps waiting.
                LogMessage(Log.Error, "Error loading asset bundle manifest from streaming assets folder [" + assetBundleRequest.ErrorMessage + "].");
                DisposeAssetBundleRequest(assetBundleRequest);
            }
            
            // The flag ends up false in both outcomes; in Streamed mode ManifestDownloaded does
            // not read it.
            _ManifestDownloaded = false;
        }

        /// <summary>
        /// Download the manifest asset bundle.
        /// </summary>
        /// <returns></returns>
        private IEnumerator DownloadManifestInternal()
        {
            // Retries without limit. Each failure disposes the request, runs DownloadErrorResolver
            // and waits for IsDone before trying again, so the loop only ends after a successful
            // download.
            while (true)
            {
                AssetBundleRequest.Type requestType = AssetBundleRequest.Type.None;
                if (UseWebRequest)
                {
                    requestType = AssetBundleRequest.Type.UnityWebRequest;
                }
                else
                {
                    requestType = AssetBundleRequest.Type.WWW;
                }

                AssetBundleRequest assetBundleRequest = null;
                // Throttled like every other request; the remote manifest file is named after the
                // platform and fetched without a hash.
                while (!GenerateAssetBundleRequest(requestType, AssetDownloadURL, Utils.PlatformName, false, out assetBundleRequest))
                {
                    yield return null;
                }

                yield return assetBundleRequest.Send();

                if (!assetBundleRequest.IsError)
                {
                    AssetBundle manifestBundle = assetBundleRequest.AssetBundle;
                    _AssetBundleManifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                    _AllAssetBundlesWithVariant = _AssetBundleManifest.GetAllAssetBundlesWithVariant();

                    manifestBundle.Unload(false);

                    DisposeAssetBundleRequest(assetBundleRequest);

                    _ManifestDownloaded = true;

                    break;
                }

                // The download was not successful so we need logging and error processing.
                LogMessage(Log.Error, "Download manifest failed [" + assetBundleRequest.ErrorMessage + "].");
                DisposeAssetBundleRequest(assetBundleRequest);

                _ManifestDownloaded = false;

                // The resolver decides how long to hold off before the next attempt; this loop
                // polls IsDone once per frame.
                DownloadErrorResolver.Resolve();
                while (!DownloadErrorResolver.IsDone)
                {
                    yield return null;
                }
            }

            // Both the flag and the manifest object were just set, so every successful download is
            // followed by the LiveOps load.
            if (ManifestDownloaded)
            {
                yield return DownloadLiveOpsManifestInternal();
            }
        }

        /// <summary>
        /// Download the LiveOps manifest.
        /// </summary>
        /// <returns></returns>
        private IEnumerator DownloadLiveOpsManifestInternal()
        {
            // The LiveOps data is an ordinary bundle named Manifest (lower-cased to manifest by
            // RemapName). It is downloaded and then loaded with Manual scope, which gives it a
            // reference of its own.
            yield return DownloadAssetBundleAndWait("Manifest", false);

            LoadedAssetBundle loadedAsset = LoadAssetBundle("Manifest", Scope.Manual);
            // Spins once per frame; if the load keeps failing, LoadAssetBundleInternal retries and
            // this coroutine waits with it.
            while (!loadedAsset.IsLoaded)
            {
                yield return null;
            }

            // Cleared only once the bundle has loaded, so the previous tables stay in use until
            // then.
            _LiveOpsTables.Clear();
            
            TextAsset liveOpsManifest = loadedAsset.LoadAsset<TextAsset>("Manifest");
            // Expected shape:
            // {"assets":[{"name":"Events","assets":[{"id":"Halloween","version":"v2"}]}]}. That
            // example produces one LiveOpsTable named Events holding one LiveOpsAsset.
            JsonData manifestData = JsonMapper.ToObject(liveOpsManifest.text);
            JsonData tablesData = manifestData["assets"];
            for (int i = 0; i < tablesData.Count; i++)
            {
                JsonData tableData = tablesData[i];
                LiveOpsTable table = new LiveOpsTable((string)tableData["name"]);

                JsonData assetsData = tableData["assets"];
                for (int j = 0; j < assetsData.Count; j++)
                {
                    JsonData assetData = assetsData[j];
                    // Id and version are stored exactly as given; RemapLiveOpsName lower-cases the
                    // table name and id but inserts the version as written.
                    table.Assets.Add(new LiveOpsAsset((string)assetData["id"], (string)assetData["version"]));
                }

                _LiveOpsTables.Add(table);
            }
        }

        /// <summary>
        /// Download the given AssetBundle.
        /// </summary>
        /// <param name="assetBundleName">The name of the AssetBundle to download.</param>
        /// <returns></returns>
        private IEnumerator DownloadAssetBundleInternal(string assetBundleName, bool isOptional)
        {
            // Waits for the manifest because the dependency lists and hashes come from it.
            while (_AssetBundleManifest == null)
            {
                yield return null;
            }

            assetBundleName = RemapName(assetBundleName);

            // Listed names return at once. A name is listed when its download succeeded, when it
            // was found in the cache or when it counts as streamed, so a failed attempt can be
            // retried by a later call.
            if (_DownloadedAssetBundles.Contains(assetBundleName))
            {
                yield break;
            }

            // Another coroutine owns this download. Waiting until the name leaves the downloading
            // list gives this caller the same completion point without a second request, whether
            // or not that attempt succeeded.
            if (_DownloadingAssetBundles.Contains(assetBundleName))
            {
                while (_DownloadingAssetBundles.Contains(assetBundleName))
                {
                    yield return null;
                }

                yield break;
            }

            // Marked before the first yield below so that a concurrent caller takes the waiting
            // branch.
            _DownloadingAssetBundles.Add(assetBundleName);

            // Get the dependencies for this bundle
            string[] dependencies = FindAssetBundleDependencies(assetBundleName);

            // Download each assetbundle the asset rely on.
            for (int i = 0; i < dependencies.Length; i++)
            {
                // Dependencies are fetched one after another before the bundle itself; each goes
                // through the same merging checks and gets the same isOptional value.
                yield return DownloadAssetBundleInternal(dependencies[i], isOptional);
            }

            // Streamed bundles are marked downloaded without touching the network; while the mode
            // is Streamed, this branch handles every name.
            if (IsBundleStreamed(assetBundleName))
            {
                _DownloadedAssetBundles.Add(assetBundleName);
                _DownloadingAssetBundles.Remove(assetBundleName);
                yield break;
            }

            // The cache key is AssetDownloadURL plus the name, together with the manifest hash.
            // WWWRequest and UWRRequest pass the same pair when checkHash is true, so a bundle
            // they fetched shows as cached here.
            bool isCached = Caching.IsVersionCached(AssetDownloadURL + assetBundleName, _AssetBundleManifest.GetAssetBundleHash(assetBundleName));
            if (!isCached)
            {
                // isOptional is handed to the validator. When Proceed is false the bundle stays
                // out of the downloaded list, so a later call tries again.
                NetworkValidator.ValidateNetwork(isOptional);
                while (!NetworkValidator.IsDone)
                {
                    yield return null;
                }

                if (NetworkValidator.Proceed)
                {
                    AssetBundleRequest.Type requestType = AssetBundleRequest.Type.None;
                    if (UseWebRequest)
                    {
                        requestType = AssetBundleRequest.Type.UnityWebRequest;
                    }
                    else
                    {
                        requestType = AssetBundleRequest.Type.WWW;
                    }

                    AssetBundleRequest assetBundleRequest = null;
                    // checkHash true sends the request through Unity's cache under the manifest
                    // hash.
                    while (!GenerateAssetBundleRequest(requestType, AssetDownloadURL, assetBundleName, true, out assetBundleRequest))
                    {
                        yield return null;
                    }

                    yield return assetBundleRequest.Send();

                    // Only success lists the name as downloaded. An error is logged, and the
                    // removal below still takes the name out of the downloading list so it can be
                    // retried.
                    if (!assetBundleRequest.IsError)
                    {
                        LogMessage(Log.Verbose, "Asset bundle [" + assetBundleName + "] downloaded.");
                        _DownloadedAssetBundles.Add(assetBundleName);
                    }
                    else
                    {
                        LogMessage(Log.Error, "Error [" + assetBundleRequest.ErrorMessage + "] when downloading asset bundle [" + assetBundleName + "].");
                    }

                    // Disposed in both outcomes, which frees the RequestLimit slot.
                    DisposeAssetBundleRequest(assetBundleRequest);
                }
            }
            else
            {
                _DownloadedAssetBundles.Add(assetBundleName);
                LogMessage(Log.Verbose, "Asset bundle [" + assetBundleName + "] already cached.");
            }

            // Callers waiting in the branch above resume once the name is removed here.
            _DownloadingAssetBundles.Remove(assetBundleName);
        }

        /// <summary>
        /// Preload the requested AssetBundle List.
        /// </summary>
        /// <param name="preloadBundleNames">The name List of the AssetBundle to preload.</param>
        /// <returns></returns>
        private IEnumerator PreloadAssetsInternal(  List<string> preloadBundleNames, 
                                                    AssetManagerLoadingDelegate onPreloadStart, 
                                                    AssetManagerLoadingDelegate onPreloadProgress  )
        {
            // Remembers the downloader state so it can be restored at the end. An Active loop is
            // asked to pause, and this waits until the loop confirms with Paused before its next
            // bundle; an Inactive one is marked Paused so that StartBackgroundDownloader does
            // nothing during the preload.
            BackgroundDownloadState stateToReturn = _BackgroundDownloaderState;
            if (_BackgroundDownloaderState == BackgroundDownloadState.Active)
            {
                _BackgroundDownloaderState = BackgroundDownloadState.PauseRequested;
                while (_BackgroundDownloaderState == BackgroundDownloadState.PauseRequested)
                {
                    yield return null;
                }
            }
            else if (_BackgroundDownloaderState == BackgroundDownloadState.Inactive)
            {
                _BackgroundDownloaderState = BackgroundDownloadState.Paused;
            }

            List<string> requiresBundleNames = new List<string>();
            if (DownloadAssets)
            {
                while (_AssetBundleManifest == null)
                {
                    yield return null;
                }

                for (int i = 0; i < preloadBundleNames.Count; i++)
                {
                    // Each name is sorted: if it is neither streamed nor cached it must be
                    // downloaded, and otherwise its dependencies are checked as well.
                    string preloadBundleName = RemapName(preloadBundleNames[i]);
                    if (!IsBundleStreamed(preloadBundleName) && !Caching.IsVersionCached(preloadBundleName, _AssetBundleManifest.GetAssetBundleHash(preloadBundleName)))
                    {
                        requiresBundleNames.Add(preloadBundleName);
                    }
                    else
                    {
                        // A bundle that is present but has a missing dependency joins the download
                        // list once; the dependency scan stops at the first gap.
                        bool allDependenciesCached = true;
                        string[] dependencies = FindAssetBundleDependencies(preloadBundleName);
                        for (int j = 0; j < dependencies.Length; j++)
                        {
                            string dependencyBundleName = RemapName(dependencies[j]);
                            if (!IsBundleStreamed(dependencyBundleName) && !Caching.IsVersionCached(dependencyBundleName, _AssetBundleManifest.GetAssetBundleHash(dependencyBundleName)))
                            {
                                requiresBundleNames.Add(preloadBundleName);
                                allDependenciesCached = false;
                                break;
                            }
                        }

                        if (allDependenciesCached)
                        {
                            // Bundles whose dependencies are all present run through
                            // DownloadAssetBundleInternal right away and are not counted in the
                            // progress totals.
                            yield return DownloadAssetBundleInternal(preloadBundleName, false);
                        }
                    }
                }

                // Progress counts bundles: with two bundles to fetch, the callbacks receive (0,2),
                // then (1,2) and (2,2) as each finishes.
                onPreloadStart(0, requiresBundleNames.Count);
                for (int i = 0; i < requiresBundleNames.Count; i++)
                {
                    yield return DownloadAssetBundleInternal(requiresBundleNames[i], false);
                    onPreloadProgress(i + 1, requiresBundleNames.Count);
                }
            }
            else
            {
                onPreloadStart(0, 0);
            }
            
            // Restores what was found: Active lets the paused loop carry on from its wait, and
            // Inactive lets StartBackgroundDownloader run again.
            _BackgroundDownloaderState = stateToReturn;
        }
        
        /// <summary>
        /// Loop to download all known AssetBundles.
        /// </summary>
        /// <returns></returns>
        private IEnumerator BackgroundDownloadInternal()
        {
            while (_AssetBundleManifest == null)
            {
                yield return null;
            }

            int errorCount = 0;
            // Works on a copy of the manifest's full bundle list and always takes the first entry,
            // so a bundle that fails stays at the front and is tried again on the next pass.
            List<string> assetBundleNames = new List<string>(_AssetBundleManifest.GetAllAssetBundles());

            while (assetBundleNames.Count > 0)
            {
                string assetBundleName = assetBundleNames[0];
                assetBundleName = RemapName(assetBundleName);

                // Pause point: a request from PreloadAssetsInternal is confirmed here, between
                // bundles and never in the middle of a download.
                if (_BackgroundDownloaderState == BackgroundDownloadState.PauseRequested)
                {
                    _BackgroundDownloaderState = BackgroundDownloadState.Paused;
                }

                while (_BackgroundDownloaderState == BackgroundDownloadState.Paused)
                {
                    yield return null;
                }

                // Background downloads are marked optional, and that flag is passed on to
                // NetworkValidator.
                yield return DownloadAssetBundleInternal(assetBundleName, true);
                // Success is judged by Unity's cache, under the same URL and hash key that
                // DownloadAssetBundleInternal uses.
                if (Caching.IsVersionCached(AssetDownloadURL + assetBundleName, _AssetBundleManifest.GetAssetBundleHash(assetBundleName)))
                {
                    assetBundleNames.Remove(assetBundleName);
                }
                else
                {
                    // Example: with failures on attempts 2, 3, 6, 7 and 9, the loop stops after
                    // the ninth attempt even if bundles remain.
                    errorCount++;
                    if (errorCount >= MAXIMUM_BACKGROUND_DOWNLOAD_ERRORS)
                    {
                        break;
                    }
                }
            }

            // Reset in both endings, so StartBackgroundDownloader can begin a fresh pass later.
            _BackgroundDownloaderState = BackgroundDownloadState.Inactive;
        }

        /// <summary>
        /// Download the requested LoadedAssetBundle, then initilize it.
        /// </summary>
        /// <param name="loadedAssetBundle">The LoadedAssetBundle to load.</param>
        /// <param name="bundleScope">The scope in which to load the LoadedAssetBundle in.</param>
        /// <param name="suppressWarnings">Should warnings be suppressed for this asset bundle.</param>
        /// <returns></returns>
        private IEnumerator LoadAssetBundleInternal(LoadedAssetBundle loadedAssetBundle, Scope bundleScope, bool suppressWarnings)
        {
            if (DownloadAssets)
            {
                // Both checks compare instances, not names. They let a recursive call for a
                // dependency that another coroutine is already loading wait for that load instead
                // of starting a second one.
                if (_LoadedAssetBundles.Contains(loadedAssetBundle))
                {
                    yield break;
                }

                if (_LoadingAssetBundles.Contains(loadedAssetBundle))
                {
                    while (_LoadingAssetBundles.Contains(loadedAssetBundle))
                    {
                        yield return null;
                    }

                    yield break;
                }

                // Added before waiting for the manifest so that concurrent Find calls already see
                // this entry.
                _LoadingAssetBundles.Add(loadedAssetBundle);

                while (_AssetBundleManifest == null)
                {
                    yield return null;
                }

                string[] assetBundleDependencies = FindAssetBundleDependencies(loadedAssetBundle.Name);

                // Download each assetbundle the asset rely on.
                for (int i = 0; i < assetBundleDependencies.Length; i++)
                {
                    string assetBundleDependency = RemapName(assetBundleDependencies[i]);
                    // Missing dependencies are fetched inline, with a warning unless suppressed. A
                    // dependency counts as present when it is streamed, when it is in the cache,
                    // or when the bundle being loaded is in the preloaded list.
                    if (!IsBundleStreamed(assetBundleDependency) && !IsBundlePreloaded(loadedAssetBundle.Name) && !Caching.IsVersionCached(AssetDownloadURL + assetBundleDependency, _AssetBundleManifest.GetAssetBundleHash(assetBundleDependency)))
                    {
                            if (!suppressWarnings)
                            {
                                    LogMessage(Log.Warning, "Asset requested from asset bundle that is missing dependencies [" + loadedAssetBundle.Name + "].");
                            }
                            yield return DownloadAssetBundleInternal(assetBundleDependency, false);
                    }
                }

                // Same test for the bundle itself; a bundle requested before its download finished
                // is fetched here with isOptional false.
                if (!IsBundleStreamed(loadedAssetBundle.Name) && !IsBundlePreloaded(loadedAssetBundle.Name) && !Caching.IsVersionCached(AssetDownloadURL + loadedAssetBundle.Name, _AssetBundleManifest.GetAssetBundleHash(loadedAssetBundle.Name)))
                {
                    if (!suppressWarnings)
                    {
                        LogMessage(Log.Warning, "Asset requested from asset bundle that hasn't been downloaded [" + loadedAssetBundle.Name + "].");
                    }
                    yield return DownloadAssetBundleInternal(loadedAssetBundle.Name, false);
                }

                // Load dependent bundles, waiting for any that are not loaded yet
                for (int i = 0; i < assetBundleDependencies.Length; i++)
                {
                    string assetBundleDependency = RemapName(assetBundleDependencies[i]);
                    // Each dependency ends up with one more reference held for this bundle. A
                    // loaded entry gains one, an entry another coroutine is loading gains one
                    // before this waits on it, and a new entry starts with its initial one.
                    // UnloadAssetBundleInternal gives these back.
                    LoadedAssetBundle loadedDependencyBundle = FindLoadedAssetBundle( assetBundleDependency );
                    if( loadedDependencyBundle == null ) 
                    {
                        loadedDependencyBundle = new LoadedAssetBundle( assetBundleDependency );
                        // New dependency entries are Dependent, the lowest scope above None, so a
                        // later direct request can raise them.
                        loadedDependencyBundle.SetScope( Scope.Dependent );
                    }

                    if( !loadedDependencyBundle.IsLoaded ) 
                    {
                        // One that another caller is loading gains a reference for this bundle too.
                        if( _LoadingAssetBundles.Contains( loadedDependencyBundle ) )
                        {
                            loadedDependencyBundle.AddReference();
                        }
                        yield return LoadAssetBundleInternal( loadedDependencyBundle, Scope.Dependent, suppressWarnings );
                    } 
                    else 
                    {
                        loadedDependencyBundle.AddReference();
                    }
                }
                
                // Load the asset bundle itself, retrying until it succeeds
                while (true)
                {
                    AssetBundleRequest.Type requestType = AssetBundleRequest.Type.None;
                    string assetDownloadURL = string.Empty;
                    bool checkHash = false;
                    
                    // Outside the editor, some bundles are read from the app's streaming assets:
                    // the streamed ones, and the preloaded ones while no server manifest has been
                    // downloaded. Everything else, and every load in the editor, goes through
                    // AssetDownloadURL with a hash, which Unity serves from its cache when the
                    // bundle is there.
                    if (!Application.isEditor)
                    {
                        // && binds tighter than ||, so the ManifestDownloaded test applies only to
                        // the preloaded case.
                        if (IsBundleStreamed( loadedAssetBundle.Name ) || IsBundlePreloaded( loadedAssetBundle.Name ) && !ManifestDownloaded)
                        {
                            // This path needs to be protected for the streaming assets workaround because
                            // the Application.streamingAssetsPath is for Android a long Application.dataPath
                            // relative path
                            assetDownloadURL = Application.streamingAssetsPath + "/AssetBundles/";

                            if (Application.platform == RuntimePlatform.Android)
                            {
                                // On Android the bundle is read straight from the .apk with
                                // LoadFromFileAsync, using the dataPath + "!assets" path form
                                // instead of the streaming assets path.
                                requestType = AssetBundleRequest.Type.AssetBundleCreateRequest;
                                // Inside the .apk file it saved like that
                                assetDownloadURL = Application.dataPath + "!assets/AssetBundles/";
                            }
                            else
                            {
                                if (UseWebRequest)
                                {
                                    requestType = AssetBundleRequest.Type.AssetBundleCreateRequest;
                                }
                                else
                                {
                                    requestType = AssetBundleRequest.Type.AssetBundleCreateRequest;
                                }
                            }
                        }
                        else
                        {
                            assetDownloadURL = AssetDownloadURL;
                            checkHash = true;
                            if (UseWebRequest)
                            {
                                requestType = AssetBundleRequest.Type.UnityWebRequest;
                            }
                            else
                            {
                                requestType = AssetBundleRequest.Type.WWW;
                            }
                        }
                    }
                    else
                    {
                        assetDownloadURL = AssetDownloadURL;
                        checkHash = true;
                        if (UseWebRequest)
                        {
                            requestType = AssetBundleRequest.Type.UnityWebRequest;
                        }
                        else
                        {
                            requestType = AssetBundleRequest.Type.WWW;
                        }
                    }
                    
                    AssetBundleRequest assetBundleRequest = null;
                    // Local file loads pass checkHash false, since LoadFromFileAsync takes no
                    // hash.
                    while (!GenerateAssetBundleRequest(requestType, assetDownloadURL, loadedAssetBundle.Name, checkHash, out assetBundleRequest))
                    {
                        yield return null;
                    }

                    yield return assetBundleRequest.Send();

                    // On success the bundle goes to the entry and the entry moves to the loaded
                    // list; the request is disposed before the loop exits.
                    if (!assetBundleRequest.IsError)
                    {
                        loadedAssetBundle.SetAssetBundle(assetBundleRequest.AssetBundle);
                        _LoadedAssetBundles.Add(loadedAssetBundle);

                        DisposeAssetBundleRequest(assetBundleRequest);

                        break;
                    }
                    else
                    {
                        // On failure the request is disposed, DownloadErrorResolver acts, and the
                        // whole selection runs again, with no limit on attempts.
                        LogMessage(Log.Error, "Error [" + assetBundleRequest.ErrorMessage + "] when loading asset bundle from cache [" + loadedAssetBundle.Name + "].");
                    }

                    DisposeAssetBundleRequest(assetBundleRequest);

                    DownloadErrorResolver.Resolve();
                    while (!DownloadErrorResolver.IsDone)
                    {
                        yield return null;
                    }
                }
                // Leaving the loading list releases any coroutine waiting on this entry at the
                // check near the top.
                _LoadingAssetBundles.Remove(loadedAssetBundle);
            }
        }

        /// <summary>
        /// Unload the given LoadedAssetBundle, as well as all it's dependent bundles.
        /// </summary>
        /// <param name="loadedAssetBundle">The LoadedAssetBundle to unload.</param>
        private void UnloadAssetBundleInternal(LoadedAssetBundle loadedAssetBundle)
        {
            // Only entries in the loaded list are handled, so a call for a bundle that is still
            // loading, or already unloaded, does nothing.
            if (_LoadedAssetBundles.Contains(loadedAssetBundle))
            {
                LogMessage(Log.Verbose, "AssetBundle unloaded [" + loadedAssetBundle.Name + "].");

                // Unload(true) also destroys objects already loaded from the bundle, so any
                // references to them become invalid.
                loadedAssetBundle.AssetBundle.Unload(true);
                _LoadedAssetBundles.Remove(loadedAssetBundle);

                // Unload each assetbundle the asset relies on.
                string[] assetBundleDependencies = FindAssetBundleDependencies(loadedAssetBundle.Name);
                // Drops the one reference per dependency that LoadAssetBundleInternal added; a
                // dependency that reaches zero unloads in turn and releases its own dependencies.
                for (int i = 0; i < assetBundleDependencies.Length; i++)
                {
                    string assetBundleDependency = RemapName(assetBundleDependencies[i]);
                    LoadedAssetBundle assetBundle = FindLoadedAssetBundle(assetBundleDependency);
                    if (assetBundle != null)
                    {
                        assetBundle.RemoveReference();
                    }
                }
            }
        }

        /// <summary>
        /// While the mode is Streamed every name counts as streamed. Otherwise the remapped name is
        /// compared by prefix: an entry "ui/" matches both "ui/menu.2x" and "ui/hud".
        /// </summary>
        private bool IsBundleStreamed(string assetBundleName)
        {
            if (_ActiveMode == Mode.Streamed)
            {
                return true;
            }

            assetBundleName = RemapName(assetBundleName);

            for (int i = 0; i < _StreamedAssetBundles.Count; ++i)
            {
                if (assetBundleName.StartsWith(_StreamedAssetBundles[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Exact match on the remapped name, unlike the prefix test used for streamed bundles.
        /// </summary>
        private bool IsBundlePreloaded(string assetBundleName)
        {
            assetBundleName = RemapName(assetBundleName);

            return _PreloadedAssetBundles.Contains(assetBundleName);
        }

        /// <summary>
        /// Find an AssetBundle that is currently being loaded.
        /// </summary>
        /// <param name="assetBundleName">The name of the bundle to find.</param>
        /// <returns>Returns the AssetBundle with given name.</returns>
        private LoadedAssetBundle FindLoadingAssetBundleInternal(string assetBundleName)
        {
            // The search name is remapped for each element; after the first call, RemapName's
            // cache turns this into a dictionary lookup.
            return _LoadingAssetBundles.Find(delegate(LoadedAssetBundle x)
            {
                return x.Name.Equals(RemapName(assetBundleName));
            });
        }

        /// <summary>
        /// Find an AssetBundle that has been loaded.
        /// </summary>
        /// <param name="assetBundleName">The name of the bundle to find.</param>
        /// <returns>Returns the AssetBundle with given name.</returns>
        private LoadedAssetBundle FindLoadedAssetBundleInternal(string assetBundleName)
        {
            // Same search over the loaded list; returns null when the name is absent.
            return _LoadedAssetBundles.Find(delegate(LoadedAssetBundle x)
            {
                return x.Name.Equals(RemapName(assetBundleName));
            });
        }

        /// <summary>
        /// Turns a requested name into a concrete bundle name by lower-casing it, inserting a
        /// LiveOps version and then choosing a variant. Results are cached by the exact input
        /// string, so "UI" and "ui" are separate keys. A null name throws from the dictionary
        /// lookup.
        /// </summary>
        private string RemapName(string assetBundleName)
        {
            if (_AssetBundleRemappedNames.ContainsKey(assetBundleName))
            {
                return _AssetBundleRemappedNames[assetBundleName];
            }

            string remappedName = assetBundleName.ToLower();
            remappedName = RemapLiveOpsName(remappedName);
            remappedName = RemapVariantName(remappedName);
            _AssetBundleRemappedNames[assetBundleName] = remappedName;
            
            return remappedName;
        }

        /// <summary>
        /// Uses the first table and asset whose lower-cased "table/id/" prefix starts the name, and
        /// rebuilds the name as prefix, version, a slash and the rest. With table Events, id
        /// Halloween and version v2, "events/halloween/bg" becomes "events/halloween/v2/bg".
        /// "events/halloween/v2/bg" loses "events/halloween/v2" and becomes
        /// "events/halloween/v2//bg"; collapsing the double slash gives the same result. Names with
        /// no match come back unchanged.
        /// </summary>
        private string RemapLiveOpsName(string assetBundleName)
        {
            for (int i = 0; i < _LiveOpsTables.Count; i++)
            {
                LiveOpsTable table = _LiveOpsTables[i];
                for (int j = 0; j < table.Assets.Count; j++)
                {
                    LiveOpsAsset loAsset = table.Assets[j];
                    string remappedName = table.Name.ToLower() + "/" + loAsset.ID.ToLower() + "/";
                    if (assetBundleName.StartsWith(remappedName))
                    {
                        assetBundleName = assetBundleName.Replace(remappedName + loAsset.Version, string.Empty);
                        assetBundleName = assetBundleName.Replace(remappedName, string.Empty);
                        string finalRemappedString = remappedName + loAsset.Version + "/" + assetBundleName;
                        return finalRemappedString.Replace("//", "/");
                    }
                }
            }

            return assetBundleName;
        }

        /// <summary>
        /// Chooses among manifest bundles with variants whose part before the first dot equals that
        /// of the name, ranked by the variant's index in _AssetVariants, lowest first. A variant
        /// not in the list ranks just below all listed ones. Example: candidates ui.1x and ui.2x
        /// with variants ["2x"] score MaxValue-1 and 0, so ui.2x wins. A name with no candidate is
        /// returned unchanged.
        /// </summary>
        private string RemapVariantName(string assetBundleName)
        {
            if (DownloadAssets)
            {
                string[] nameParts = assetBundleName.Split('.');
                int bestVariantPriority = int.MaxValue;
                int bestVariantIndex = -1;

                for (int i = 0; i < _AllAssetBundlesWithVariant.Length; ++i)
                {
                    string[] variantNameParts = _AllAssetBundlesWithVariant[i].Split('.');
                    // Only the base parts are compared, so a request for "ui.1x" still resolves to
                    // "ui.2x" when 2x ranks higher.
                    if (!variantNameParts[0].Equals(nameParts[0]))
                    {
                        continue;
                    }

                    int priority = _AssetVariants.IndexOf(variantNameParts[1]);
                    if (priority == -1)
                    {
                        priority = int.MaxValue - 1;
                    }

                    if (priority < bestVariantPriority)
                    {
                        bestVariantPriority = priority;
                        bestVariantIndex = i;
                    }
                }

                // Reached when only unlisted variants matched. The first such candidate in
                // manifest order is kept, because later ones with the same score do not compare as
                // lower.
                if (bestVariantPriority == int.MaxValue - 1)
                {
                    LogMessage(Log.Warning, "Ambigious variant chosen because there was no matching active variant: " + _AllAssetBundlesWithVariant[bestVariantIndex] + ".");
                }

                if (bestVariantIndex == -1)
                {
                    return assetBundleName;
                }
                else
                {
                    assetBundleName = _AllAssetBundlesWithVariant[bestVariantIndex];
                    return assetBundleName;
                }
            }
            else // Simulation Mode
            {
                for (int i = 0; i < AssetVariants.Count; ++i)
                {
                    if (Directory.Exists(Application.dataPath + "/AssetBundles/Live/" + assetBundleName + "/" + AssetVariants[i]))
                    {
                        assetBundleName = "live/" + assetBundleName + "/" + AssetVariants[i];
                        return assetBundleName;
                    }

                    if (Directory.Exists(Application.dataPath + "/AssetBundles/Pending/" + assetBundleName + "/" + AssetVariants[i]))
                    {
                        assetBundleName = "pending/" + assetBundleName + "/" + AssetVariants[i];
                        return assetBundleName;
                    }
                }

                if (Directory.Exists(Application.dataPath + "/AssetBundles/Live/" + assetBundleName))
                {
                    assetBundleName = "live/" + assetBundleName;
                    return assetBundleName;
                }

                if (Directory.Exists(Application.dataPath + "/AssetBundles/Pending/" + assetBundleName))
                {
                    assetBundleName = "pending/" + assetBundleName;
                    return assetBundleName;
                }

                return assetBundleName;
            }
        }

        /// <summary>
        /// Returns false with a null request while RequestLimit requests are active, and callers
        /// retry once per frame. On true the request is counted in _ActiveRequests until
        /// DisposeAssetBundleRequest runs, so each successful call must be matched by exactly one
        /// dispose or the slot stays taken. With checkHash, the manifest hash for the name is
        /// passed, which makes Unity read from or fill its cache.
        /// </summary>
        private bool GenerateAssetBundleRequest(AssetBundleRequest.Type requestType, string assetDownloadURL, string assetBundleName, bool checkHash, out AssetBundleRequest assetBundleRequest)
        {
            if ( (RequestLimit > 0) && (_ActiveRequests.Count >= RequestLimit) )
            {
                assetBundleRequest = null;
                return false;
            }

            switch (requestType)
            {
                case AssetBundleRequest.Type.WWW:
                    if (checkHash)
                    {
                        assetBundleRequest = WWWRequest.GenerateRequest(assetDownloadURL, assetBundleName, _AssetBundleManifest.GetAssetBundleHash(assetBundleName));
                    }
                    else
                    {
                        assetBundleRequest = WWWRequest.GenerateRequest(assetDownloadURL, assetBundleName);
                    }
                    break;

                case AssetBundleRequest.Type.AssetBundleCreateRequest:
                    // LoadFromFileAsync takes no hash, so checkHash has no effect for this type.
                    assetBundleRequest = ABCRRequest.GenerateABCRRequest(assetDownloadURL, assetBundleName);
                    break;

                case AssetBundleRequest.Type.UnityWebRequest:
                    if (checkHash)
                    {
                        assetBundleRequest = UWRRequest.GenerateUWRRequest(assetDownloadURL, assetBundleName, _AssetBundleManifest.GetAssetBundleHash(assetBundleName));
                    }
                    else
                    {
                        assetBundleRequest = UWRRequest.GenerateUWRRequest(assetDownloadURL, assetBundleName);
                    }
                    break;

                default:
                    assetBundleRequest = null;
                    break;
            }

            // DisposeAssetBundleRequest removes it again.
            _ActiveRequests.Add(assetBundleRequest);
            return true;
        }

        /// <summary>
        /// Removes the request from the active list before releasing it, which lets one waiting
        /// GenerateAssetBundleRequest caller succeed on its next frame.
        /// </summary>
        private void DisposeAssetBundleRequest(AssetBundleRequest assetBundleRequest)
        {
            _ActiveRequests.Remove(assetBundleRequest);
            assetBundleRequest.Dispose();
        }

        /// <summary>
        /// Example with LogMode Warning: an error prints, a warning prints and a verbose message is
        /// dropped; with LogMode Error only errors print. Every line carries the [AssetManager]
        /// prefix.
        /// </summary>
        private void LogMessage(Log logLevel, string logMessage)
        {
            if (logLevel == Log.Error)
            {
                Debug.LogError("[AssetManager] " + logMessage);
            }
            else if ((logLevel == Log.Warning) && (LogMode <= Log.Warning))
            {
                Debug.LogWarning("[AssetManager] " + logMessage);
            }
            else if (LogMode == Log.Verbose)
            {
                Debug.Log("[AssetManager] " + logMessage);
            }
        }

        #endregion

        #region Helper Classes
        /// <summary>
        /// Inactive means no loop is running and Active means the loop is running. PauseRequested
        /// means a preload has asked the loop to stop before its next bundle. Paused means the loop
        /// is waiting, or that a preload is holding the downloader while no loop runs.
        /// </summary>
        private enum BackgroundDownloadState
        {
            Inactive,
            PauseRequested,
            Paused,
            Active
        }

        // The AssetManager operates in four modes:
        // - Simulation => will emulate as if asset was downloaded and load from the .../AssetBundles directory
        // - Server => will download the assetbundle appropriate to the game version if it hasn't already been cached
        // - Local => will load assets from the .../AssetBundles directory
        // - Streamed => will load assets from the streaming assets folder
        public enum Mode
        {
            Simulation,
            Server,
            Local,
            Streamed
        }

        /// <summary>
        /// Order matters: LogMessage compares LogMode with &lt;=, so Verbose lets everything
        /// through and Error lets only errors through.
        /// </summary>
        public enum Log
        {
            Verbose,
            Warning,
            Error
        }

        /// <summary>
        /// Order matters: LoadAssetBundle only ever raises a bundle's scope, from None through
        /// Dependent and Scene to Manual.
        /// </summary>
        public enum Scope
        {
            None,
            Dependent,
            Scene,
            Manual
        }

        // Loaded assetBundle contains the references count which can be used to unload dependent assets.
        [System.Serializable]
        public class LoadedAssetBundle
        {
            /// <summary>
            /// Starts with one reference for its creator and Scope None; the AssetBundle is set
            /// later by SetAssetBundle.
            /// </summary>
            public LoadedAssetBundle(string name)
            {
                Name = name;
                AssetBundle = null;
                ReferenceCount = 1;
                Scope = Scope.None;
            }

            public string Name { get; private set; }
            public AssetBundle AssetBundle { get; private set; }
            public int ReferenceCount { get; private set; }
            public Scope Scope { get; private set; }
            public string SceneName { get; private set; }

            /// <summary>
            /// Because DownloadAssets is true, this reports whether SetAssetBundle has stored a
            /// bundle.
            /// </summary>
            public bool IsLoaded
            {
                get
                {
                    if (Singleton<AssetManager>.Instance.DownloadAssets)
                    {
                        return AssetBundle != null;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            /// <summary>
            /// Has no upper bound; each call must be paired with a RemoveReference before the
            /// bundle can unload.
            /// </summary>
            public void AddReference()
            {
                ReferenceCount++;
            }
            
            /// <summary>
            /// Does nothing unless the AssetManager singleton is initialized. At zero the bundle
            /// unloads through the manager, and a further call at zero only logs a warning, so the
            /// count never goes negative.
            /// </summary>
            public void RemoveReference()
            {
                if(Singleton<AssetManager>.Initialized)
                {
                    if (ReferenceCount > 0)
                    {
                        --ReferenceCount;

                        if (ReferenceCount == 0)
                        {
                            Singleton<AssetManager>.Instance.UnloadAssetBundleInternal(this);
                        }
                    }
                    else
                    {
                        Singleton<AssetManager>.Instance.LogMessage(Log.Warning, "Attempted to remove a reference to LoadedAssetBundle [" + Name + "] but no references were found.");
                    }
                }
            }
            
            /// <summary>
            /// Stores the bundle only while none is stored; once one is set, later calls are
            /// ignored.
            /// </summary>
            public void SetAssetBundle(AssetBundle assetBundle)
            {
                if (AssetBundle == null)
                {
                    Singleton<AssetManager>.Instance.LogMessage(Log.Verbose, "AssetBundle loaded [" + Name + "].");
                    AssetBundle = assetBundle;
                }
            }

            /// <summary>
            /// An entry that is not loaded yields an empty array rather than null.
            /// </summary>
            public T[] LoadAllAssets<T>() where T : UnityEngine.Object
            {
                if (IsLoaded)
                {
                    return AssetBundle.LoadAllAssets<T>();
                }
                else
                {
                    return new T[0];
                }
            }

            /// <summary>
            /// Yield this from a coroutine to wait for LoadAssetBundleInternal; since that load
            /// retries without limit, the wait lasts until it succeeds.
            /// </summary>
            public IEnumerator WaitForCompletion()
            {
                while (!IsLoaded)
                {
                    yield return null;
                }
            }
            
            /// <summary>
            /// Without a name, this returns the bundle's only asset, and null when the bundle holds
            /// zero or several assets; it also returns null while the entry is not loaded.
            /// </summary>
            public T LoadAsset<T>(string assetName = null) where T : UnityEngine.Object
            {
                if (IsLoaded)
                {
                    if (string.IsNullOrEmpty(assetName))
                    {
                        string[] assetNames = AssetBundle.GetAllAssetNames();
                        if (assetNames.Length == 1)
                        {
                            return AssetBundle.LoadAsset<T>(assetNames[0]);
                        }
                        else
                        {
                            return null;
                        }
                    }

                    return AssetBundle.LoadAsset<T>(assetName);
                }

                return null;
            }
            
            /// <summary>
            /// Switching to Scene stamps the current scene name from SceneLoader. Other scopes keep
            /// any earlier SceneName, which UnloadSceneAssetBundles ignores because it checks Scope
            /// first.
            /// </summary>
            public void SetScope(Scope newScope)
            {
                if (Scope == newScope) { return; }

                Scope = newScope;
                switch (Scope)
                {
                    case Scope.Scene:
                        SceneName = Singleton<SceneManagement.SceneLoader>.Instance.CurrentScene.SceneName;
                        break;
                }
            }
        }
        
        public delegate void AssetManagerDelegate();
        /// <summary>
        /// Receives the done and total counts from PreloadAssetsInternal.
        /// </summary>
        public delegate void AssetManagerLoadingDelegate(int currentProgress, int totalProgress);
        public delegate void AssetManagerNetworkCheckDelegate(AssetManagerDelegate onNetworkCheck);

        /// <summary>
        /// Wraps the WWW class. The plain form fetches the URL directly; the hashed form uses
        /// LoadFromCacheOrDownload, so the bundle is stored under URL and hash in Unity's cache.
        /// </summary>
        private class WWWRequest : AssetBundleRequest
        {
            public override Type RequestType { get { return Type.WWW; } }
            public override AssetBundle AssetBundle { get { return _Request.assetBundle; } }
            /// <summary>
            /// Any non-empty WWW error string counts as a failure.
            /// </summary>
            public override bool IsError { get { return !string.IsNullOrEmpty(_Request.error); } }
            public override string ErrorMessage { get { return _Request.error; } }
            
            private WWW _Request;

            private WWWRequest() { }

            public static WWWRequest GenerateRequest(string assetDownloadURL, string assetBundleName)
            {
                WWWRequest request = new WWWRequest();
                request._Request = new WWW(assetDownloadURL + assetBundleName);

                return request;
            }

            public static WWWRequest GenerateRequest(string assetDownloadURL, string assetBundleName, Hash128 hash)
            {
                WWWRequest request = new WWWRequest();
                request._Request = WWW.LoadFromCacheOrDownload(assetDownloadURL + assetBundleName, hash);

                return request;
            }

            /// <summary>
            /// Yielding the WWW object lets the calling coroutine resume when the transfer is done.
            /// </summary>
            public override IEnumerator Send()
            {
                yield return _Request;
            }

            public override void Dispose()
            {
                _Request.Dispose();
            }
        }

        /// <summary>
        /// Loads a bundle file from a local path with AssetBundle.LoadFromFileAsync, with no
        /// network access and no cache.
        /// </summary>
        private class ABCRRequest : AssetBundleRequest
        {
            public override Type RequestType { get { return Type.AssetBundleCreateRequest; } }
            public override AssetBundle AssetBundle { get { return _Request.assetBundle; } }
            /// <summary>
            /// LoadFromFileAsync reports no error string, so a failed load is told by its null
            /// AssetBundle.
            /// </summary>
            public override bool IsError { get { return _Request.assetBundle == null; } }
            /// <summary>
            /// Fixed text, since the load operation gives no error detail.
            /// </summary>
            public override string ErrorMessage { get { return "[AssetBundleCreateRequest]"; } }
            
            private AssetBundleCreateRequest _Request;

            private ABCRRequest() { }

            public static ABCRRequest GenerateABCRRequest(string assetDownloadURL, string assetBundleName)
            {
                ABCRRequest request = new ABCRRequest();
                request._Request = AssetBundle.LoadFromFileAsync(assetDownloadURL + assetBundleName);

                return request;
            }

            public override IEnumerator Send()
            {
                yield return _Request;
            }

            /// <summary>
            /// Nothing to release; the loaded bundle goes to the LoadedAssetBundle that receives
            /// it.
            /// </summary>
            public override void Dispose()
            {

            }
        }

        /// <summary>
        /// Wraps UnityWebRequest.GetAssetBundle. The hashed form passes CRC 0, meaning no CRC
        /// check, and lets Unity serve or store the bundle under URL and hash.
        /// </summary>
        private class UWRRequest : AssetBundleRequest
        {
            public override Type RequestType { get { return Type.UnityWebRequest; } }
            /// <summary>
            /// DownloadHandlerAssetBundle.GetContent pulls the bundle out of the finished request.
            /// </summary>
            public override AssetBundle AssetBundle { get { return UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(_Request); } }
            public override bool IsError { get { return _Request.isNetworkError; } }
            public override string ErrorMessage { get { return _Request.error; } }
            
            private UnityEngine.Networking.UnityWebRequest _Request;

            private UWRRequest() { }

            public static UWRRequest GenerateUWRRequest(string assetDownloadURL, string assetBundleName)
            {
                UWRRequest request = new UWRRequest();
                request._Request = UnityEngine.Networking.UnityWebRequest.GetAssetBundle(assetDownloadURL + assetBundleName);

                return request;
            }

            public static UWRRequest GenerateUWRRequest(string assetDownloadURL, string assetBundleName, Hash128 hash)
            {
                UWRRequest request = new UWRRequest();
                request._Request = UnityEngine.Networking.UnityWebRequest.GetAssetBundle(assetDownloadURL + assetBundleName, hash, 0);

                return request;
            }

            /// <summary>
            /// Send starts the request, and yielding its operation resumes the coroutine when the
            /// request completes.
            /// </summary>
            public override IEnumerator Send()
            {
                yield return _Request.Send();
            }

            public override void Dispose()
            {
                _Request.Dispose();
            }
        }

        /// <summary>
        /// Common face of the three request kinds: GenerateAssetBundleRequest creates them, and
        /// callers Send, read IsError or AssetBundle, then dispose them through
        /// DisposeAssetBundleRequest.
        /// </summary>
        private abstract class AssetBundleRequest
        {
            public enum Type
            {
                None,
                WWW,
                AssetBundleCreateRequest,
                UnityWebRequest
            }

            public abstract Type RequestType { get; }
            public abstract AssetBundle AssetBundle { get; }
            public abstract bool IsError { get; }
            public abstract string ErrorMessage { get; }
            
            public abstract IEnumerator Send();
            public abstract void Dispose();
        }

        /// <summary>
        /// One entry of the JSON assets array: a table name and the versioned assets under it,
        /// which RemapLiveOpsName searches in order.
        /// </summary>
        public class LiveOpsTable
        {
            public LiveOpsTable(string name)
            {
                Name = name;
                Assets = new List<LiveOpsAsset>();
            }

            public string Name { get; private set; }
            public List<LiveOpsAsset> Assets { get; private set; }
        }

        /// <summary>
        /// An id and the version string that RemapLiveOpsName inserts after "table/id/".
        /// </summary>
        public class LiveOpsAsset
        {
            public LiveOpsAsset(string id, string version)
            {
                ID = id;
                Version = version;
            }

            public string ID { get; private set; }
            public string Version { get; private set; }
        }

        #endregion
    }
}
