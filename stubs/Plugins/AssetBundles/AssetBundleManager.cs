// Stand-in for Unity's AssetBundleManager sample (as customised by the game): bundles are the engine stand-in's bundle folders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public LoadedAssetBundle(AssetBundle assetBundle) { m_AssetBundle = assetBundle; }
    }

    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;
        public bool MoveNext() => !IsDone();
        public void Reset() { }
        public abstract bool IsDone();
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        readonly AssetBundleRequest request;
        public AssetBundleLoadAssetOperationFull(AssetBundle bundle, string assetName, Type type) { request = bundle.LoadAssetAsync(assetName, type); }
        public override bool IsDone() => request.isDone;
        public override T GetAsset<T>() => request.isDone ? request.asset as T : null;
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        readonly AsyncOperation request;
        public AssetBundleLoadLevelOperation(string levelName, bool isAdditive)
        {
            request = isAdditive ? Application.LoadLevelAdditiveAsync(levelName) : Application.LoadLevelAsync(levelName);
        }
        public override bool IsDone() => request == null || request.isDone;
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        public override bool IsDone() => AssetBundleManager.m_AssetBundleManifest != null;
    }

    public class AssetBundleAssetGetCoroutine
    {
        public Coroutine Coroutine;
        public UnityEngine.Object Asset;

        public IEnumerator InternalRoutine(AssetBundleLoadOperation operation)
        {
            if (operation == null) yield break;
            yield return operation;
            if (operation is AssetBundleLoadAssetOperation assetOperation) Asset = assetOperation.GetAsset<UnityEngine.Object>();
        }
    }

    public static class AssetBundleManager
    {
        public static AssetBundleManifest m_AssetBundleManifest = null;
        static string sourceDirectory = "";
        static readonly Dictionary<string, LoadedAssetBundle> loaded = new Dictionary<string, LoadedAssetBundle>();

        public static void SetSourceAssetBundleDirectory(string relativePath) => sourceDirectory = (relativePath ?? "").Trim('/', '\\');

        /// <summary>
        /// Unlike the sample, which downloads the manifest bundle, this sets an empty manifest at
        /// once, so the returned operation is already done.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            foreach (var b in loaded.Values) b.m_AssetBundle.Unload(false);
            loaded.Clear();
            m_AssetBundleManifest = new AssetBundleManifest();
            return new AssetBundleLoadManifestOperation();
        }

        // an updated bundle downloaded into persistentDataPath wins over the shipped one in StreamingAssets
        static string BundlePath(string name)
        {
            string Find(string dir) => Directory.Exists(dir)
                ? Directory.GetFileSystemEntries(dir).FirstOrDefault(p => string.Equals(Path.GetFileName(p), name, StringComparison.OrdinalIgnoreCase))
                : null;
            return Find(Application.persistentDataPath)
                ?? Find(Path.Combine(Application.streamingAssetsPath, sourceDirectory))
                ?? Path.Combine(Application.streamingAssetsPath, sourceDirectory, name);
        }

        /// <summary>
        /// Loads synchronously from a local file with no dependencies and no reference count,
        /// unlike the sample, which downloads the bundle and its dependencies.
        /// </summary>
        static LoadedAssetBundle LoadAssetBundle(string name)
        {
            string key = name.ToLowerInvariant();
            if (!loaded.TryGetValue(key, out var b) || b.m_AssetBundle == null)
                loaded[key] = b = new LoadedAssetBundle(AssetBundle.LoadFromFile(BundlePath(name)));
            return b;
        }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            // The error is always null here, while the sample reports download errors through it.
            error = null;
            loaded.TryGetValue((assetBundleName ?? "").ToLowerInvariant(), out var b);
            return b;
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            var b = LoadAssetBundle(assetBundleName);
            return new AssetBundleLoadAssetOperationFull(b.m_AssetBundle, assetName, type ?? typeof(UnityEngine.Object));
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            LoadAssetBundle(assetBundleName);
            return new AssetBundleLoadLevelOperation(levelName, isAdditive);
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            string key = (assetBundleName ?? "").ToLowerInvariant();
            // Unloads at once, unlike the sample, which decrements a reference count and unloads
            // only when it reaches zero.
            if (loaded.TryGetValue(key, out var b)) { b.m_AssetBundle.Unload(false); loaded.Remove(key); }
        }

        public static void UnloadAllBundles()
        {
            foreach (var b in loaded.Values) b.m_AssetBundle.Unload(false);
            loaded.Clear();
        }
    }
}
