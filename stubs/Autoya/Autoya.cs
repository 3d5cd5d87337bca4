// Stand-in for Autoya (AutoyaFramework): authenticated at once; asset bundles are the folders under Assets/AssetBundleMaterials.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using AutoyaFramework.AssetBundles;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AutoyaFramework
{
    public class AutoyaStatus { }

    public enum ListDownloadResult { AlreadyInMemory, ListDownloaded }

    // Runs actions at the end of the frame after the current one (loads and ads arrive a frame later).
    internal static class NextFrame
    {
        private static readonly List<Action> pending = new List<Action>();

        static NextFrame()
        {
            StubPlayer.OnReset += () =>
            {
                foreach (var h in pending) StubPlayer.OnUpdate -= h;
                pending.Clear();
            };
        }

        internal static void Run(Action action) => EachFrame(() => { action(); return true; });

        // Calls step at the end of each later frame until it returns true.
        internal static void EachFrame(Func<bool> step)
        {
            int frame = Time.frameCount;
            Action handler = null;
            handler = () =>
            {
                if (Time.frameCount <= frame) return;
                if (!step()) return;
                StubPlayer.OnUpdate -= handler;
                pending.Remove(handler);
            };
            pending.Add(handler);
            StubPlayer.OnUpdate += handler;
        }
    }

    public static class Autoya
    {
        private const string Root = "Assets/AssetBundleMaterials";
        private static AssetBundleList[] lists;
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The bundle server cannot be reached: list downloads and bundle downloads fail.
        public static bool StubOffline;

        static Autoya()
        {
            StubPlayer.OnReset += () => { lists = null; loaded.Clear(); StubOffline = false; };
        }

        private static string FullPath(string assetPath) => Path.Combine(StubPlayer.AssetsRoot, assetPath);
        private static string CachePath => Path.Combine(StubPlayer.DataPath, "AutoyaPreloaded.json");

        /// <summary>
        /// Always true in this stub, whereas Autoya itself reports whether the client has finished
        /// authenticating.
        /// </summary>
        public static bool Auth_IsAuthenticated() => true;

        public static bool AssetBundle_IsAssetBundleFeatureReady() => lists != null;

        public static AssetBundleList[] AssetBundle_AssetBundleLists() => lists;

        public static void AssetBundle_DiscardAssetBundleList(Action onDiscarded, Action<int, string> onFailed)
        {
            lists = null;
            onDiscarded();
        }

        // One list per folder directly under AssetBundleMaterials; one bundle per folder (it or one
        // below it) that holds files, named by its path from AssetBundleMaterials in lower case.
        public static void AssetBundle_DownloadAssetBundleListsIfNeed(Action<ListDownloadResult> onSucceeded, Action<int, string, AutoyaStatus> onFailed, double timeoutSec = 0)
        {
            // timeoutSec is ignored in this stub, while Autoya uses it as the time limit for
            // downloading the lists.
            if (lists != null) { onSucceeded(ListDownloadResult.AlreadyInMemory); return; }
            NextFrame.Run(() =>
            {
                var root = FullPath(Root);
                if (StubOffline) { onFailed(0, "no network", new AutoyaStatus()); return; }
                if (!Directory.Exists(root)) { onFailed(404, "no folder " + root, new AutoyaStatus()); return; }
                lists = Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal).Select(top => new AssetBundleList
                {
                    assetBundles = new[] { top }.Concat(Directory.GetDirectories(top, "*", SearchOption.AllDirectories))
                        .OrderBy(d => d, StringComparer.Ordinal)
                        .Select(d => new { d, files = Directory.GetFiles(d).Select(f => new FileInfo(f)).ToArray() })
                        .Where(x => x.files.Length > 0)
                        .Select(x => new AssetBundleInfo
                        {
                            bundleName = Path.GetRelativePath(root, x.d).Replace('\\', '/').ToLowerInvariant(),
                            size = x.files.Sum(f => f.Length),
                            version = x.files.Sum(f => f.Length) + ":" + x.files.Max(f => f.LastWriteTimeUtc.Ticks),
                        }).ToArray(),
                }).ToArray();
                onSucceeded(ListDownloadResult.ListDownloaded);
            });
        }

        private static AssetBundleInfo Info(string bundleName) =>
            lists?.SelectMany(l => l.assetBundles).FirstOrDefault(b => b.bundleName == bundleName);

        public static long AssetBundle_GetAssetBundlesWeight(string[] bundleNames) =>
            bundleNames.Select(Info).Where(b => b != null).Sum(b => b.size);

        // Bundles whose version is not in the preload cache are handed to onBeforePreloading; after
        // proceed, up to maxParallelCount of them are fetched each frame and recorded in the cache.
        // Offline, the next bundle fails through onBundlePreloadFailed and the preload stops.
        public static void AssetBundle_PreloadByList(
            PreloadList list,
            Action<string[], Action, Action> onBeforePreloading,
            Action<double> onProgress,
            Action onDone,
            Action<int, string, AutoyaStatus> onError,
            Action<string, AssetBundleLoadError, string, AutoyaStatus> onBundlePreloadFailed,
            int maxParallelCount = 1,
            double timeoutSec = 0)
        {
            if (lists == null) { onError(0, "the asset bundle lists are not ready", new AutoyaStatus()); return; }
            var cache = File.Exists(CachePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(CachePath))
                : new Dictionary<string, string>();
            var toLoad = new List<AssetBundleInfo>();
            foreach (var name in list.bundleNames.Distinct())
            {
                var info = Info(name);
                if (info == null) onBundlePreloadFailed(name, AssetBundleLoadError.NotContained, "not in the asset bundle lists", new AutoyaStatus());
                else if (!cache.TryGetValue(name, out var v) || v != info.version) toLoad.Add(info);
            }
            Action proceed = () =>
            {
                int done = 0;
                NextFrame.EachFrame(() =>
                {
                    if (StubOffline && done < toLoad.Count)
                    {
                        onBundlePreloadFailed(toLoad[done].bundleName, AssetBundleLoadError.DownloadFailed, "no network", new AutoyaStatus());
                        return true;
                    }
                    foreach (var info in toLoad.Skip(done).Take(Math.Max(1, maxParallelCount)))
                    {
                        cache[info.bundleName] = info.version;
                        done++;
                    }
                    onProgress(toLoad.Count == 0 ? 1.0 : (double)done / toLoad.Count);
                    if (done < toLoad.Count) return false;
                    Directory.CreateDirectory(StubPlayer.DataPath);
                    File.WriteAllText(CachePath, JsonSerializer.Serialize(cache));
                    onDone();
                    return true;
                });
            };
            // The cancel action handed to onBeforePreloading does nothing in this stub, whereas in
            // Autoya it ends the preload without fetching the bundles.
            onBeforePreloading(toLoad.Select(b => b.bundleName).ToArray(), proceed, () => { });
        }

        // Reads the file at assetName (a path from the folder holding Assets/) at the end of the next frame.
        public static void AssetBundle_LoadAsset<T>(string assetName, Action<string, T> onLoaded, Action<string, AssetBundleLoadError, string, AutoyaStatus> onFailed) where T : Object
        {
            NextFrame.Run(() =>
            {
                var path = FullPath(assetName);
                if (!File.Exists(path)) { onFailed(assetName, AssetBundleLoadError.NotContained, "no asset at " + assetName, new AutoyaStatus()); return; }
                var key = typeof(T).Name + ":" + assetName;
                if (!loaded.TryGetValue(key, out var asset) || asset == null) loaded[key] = asset = Load(path, typeof(T));
                onLoaded(assetName, (T)asset);
            });
        }

        // Text and PNG files as Resources reads them; any other asset type (SpriteMesh, TMP_FontAsset) is an
        // object named after the file.
        private static Object Load(string path, Type type)
        {
            var asset = Resources.LoadAsset(path, type) ?? (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileNameWithoutExtension(path);
            return asset;
        }
    }
}

namespace AutoyaFramework.AssetBundles
{
    public enum AssetBundleLoadError { NotContained, DownloadFailed }

    public class AssetBundleList
    {
        public AssetBundleInfo[] assetBundles;
    }

    public class AssetBundleInfo
    {
        public string bundleName;
        internal long size;
        internal string version;
    }

    public class PreloadList
    {
        internal readonly string[] bundleNames;

        /// <summary>
        /// preloadListName is dropped in this stub, while Autoya's PreloadList keeps it as the
        /// list's name.
        /// </summary>
        public PreloadList(string preloadListName, string[] assetNames) { bundleNames = assetNames; }
    }
}
