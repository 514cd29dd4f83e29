/*
 * Checks AssetManager against the bundles shipped in StreamingAssets. The tests cover the manifest
 * and data bundles loaded at start, reference counting, name matching that ignores case, a bundle
 * that was never shipped, and a queue that loads one bundle per frame. Loaded is the helper that
 * takes a manual-scope hold on a bundle and waits up to one simulated second for it to load.
 */
using JalraTra.Core.AssetManagement;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>AssetManager in its streamed mode: the manifest and the bundles shipped in StreamingAssets.</summary>
    public class BundleTests : LaunchWorld
    {
        static AssetManager.LoadedAssetBundle Loaded(string name)
        {
            AssetManager.LoadedAssetBundle bundle = AssetManager.Instance.LoadAssetBundle(name, AssetManager.Scope.Manual);
            Assert.True(Engine.RunUntil(() => bundle.IsLoaded, 1f));
            return bundle;
        }

        [Fact]
        public void TheStartReadsTheManifestThenLoadsTheManifestAndDataBundles()
        {
            AssetManager.LoadedAssetBundle data = AssetManager.Instance.FindLoadedAssetBundle("data/all");
            Assert.True(Engine.RunUntil(() => data.IsLoaded, 1f));
            Assert.True(AssetManager.Instance.ManifestDownloaded);
            Assert.True(AssetManager.Instance.FindLoadedAssetBundle("Manifest").IsLoaded);
            Assert.StartsWith("[", data.LoadAsset<TextAsset>("localization").text);
            Assert.Empty(Engine.Errors);
            Assert.DoesNotContain(Engine.Logs, l => l.Contains("Error"));
        }

        [Fact]
        public void ABundleHeldTwiceStaysUntilBothLetGo_ThenLoadsAfresh()
        {
            AssetManager manager = AssetManager.Instance;
            AssetManager.LoadedAssetBundle data = Loaded("Data/All");
            Assert.Same(manager.FindLoadedAssetBundle("data/all"), data);
            // There are two holds: the one taken at start and the one Loaded just added under a
            // differently cased name.
            Assert.Equal(2, data.ReferenceCount);

            // The first release only drops the count to one, so the same object is still found.
            // The second release removes it.
            manager.UnloadLoadedAssetBundle("data/all");
            Assert.Same(data, manager.FindLoadedAssetBundle("data/all"));
            manager.UnloadLoadedAssetBundle("data/all");
            Assert.Null(manager.FindLoadedAssetBundle("data/all"));

            AssetManager.LoadedAssetBundle again = Loaded("data/all");
            // A later load builds a new LoadedAssetBundle rather than reviving the released one.
            Assert.NotSame(data, again);
            Assert.NotNull(again.LoadAsset<TextAsset>("localization"));
        }

        [Fact]
        public void ABundleNotShippedNeverLoadsAndGivesNoAssets()
        {
            AssetManager.LoadedAssetBundle missing = AssetManager.Instance.LoadAssetBundle("data/none", AssetManager.Scope.Manual);
            Engine.Seconds(1f);
            Assert.False(missing.IsLoaded);
            Assert.Null(missing.LoadAsset<TextAsset>("localization"));
            Assert.Empty(missing.LoadAllAssets<TextAsset>());
        }

        [Fact]
        public void BundlesAskedForAtOnceLoadOneAtATime()
        {
            AssetManager manager = AssetManager.Instance;
            Assert.True(Engine.RunUntil(() => manager.FindLoadedAssetBundle("manifest") != null && manager.FindLoadedAssetBundle("manifest").IsLoaded, 1f));
            // Both bundles are dropped outright so the two requests below start from nothing.
            // data/all, asked for first, loads on the first frame and the manifest only on the
            // next.
            manager.ForceUnloadAssetBundle("data/all");
            manager.ForceUnloadAssetBundle("manifest");

            AssetManager.LoadedAssetBundle data = manager.LoadAssetBundle("data/all", AssetManager.Scope.Manual);
            AssetManager.LoadedAssetBundle list = manager.LoadAssetBundle("manifest", AssetManager.Scope.Manual);
            Engine.Frame();
            Assert.True(data.IsLoaded && !list.IsLoaded);
            Engine.Frame();
            Assert.True(list.IsLoaded);
        }

        [Fact]
        public void ABundleThatFailsToLoadIsReportedAndNotKeptAsLoaded()
        {
            AssetManager.Instance.LoadAssetBundle("data/none", AssetManager.Scope.Manual);
            Engine.Seconds(1f);
            Assert.Contains(Engine.Logs, l => l.Contains("Error") && l.Contains("data/none"));
            // Releasing a bundle that never loaded must not throw, or xUnit fails the test.
            AssetManager.Instance.UnloadLoadedAssetBundle("data/none");
        }
    }
}
