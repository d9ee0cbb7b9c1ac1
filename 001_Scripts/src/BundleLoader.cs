/*
 * Starts the game from asset bundles and offers loading helpers. Awake stores the single Instance
 * and sets up logging. Start initialises AssetBundleManager, loads the Main prefab, instantiates
 * it and attaches the Main component. The static coroutines load assets or scenes by starting
 * AssetBundleManager operations on Instance and waiting for them, then passing the results to a
 * callback. They only log an error and stop if Instance is not set yet. LoadAssetSync works only
 * on a bundle that one of the async loaders has already loaded.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;
using JALVAVEL;
using Logger = JALVAVEL.Logger;

public class BundleLoader : MonoBehaviour
{
    public delegate void LoadCompleteCallback(UnityEngine.Object obj);
    public delegate void LoadSceneCompleteCallback();
    public delegate void LoadAllCompleteCallback(Dictionary<string, UnityEngine.Object> assets);

    private static LoadCompleteCallback completeCallback;

    public static BundleLoader Instance;

    // Use this for initialization
    void Awake()
    {
        // Screen.sleepTimeout is in seconds, so the screen may dim after six idle minutes.
        Screen.sleepTimeout = 360;
        Logger.Init();
        // Logging is set up and then switched off, so the Logger calls in this class produce no
        // output unless it is re-enabled elsewhere.
        Logger.enabled = false;
        Logger.Log("BundleLoader.Awake");
        Instance = this;
    }

    void Start()
    {
        Logger.Log("BundleLoader.Start");
        Initialize();
    }

    void Initialize()
    {
        Logger.Log("BundleLoader.Initialize");
        AssetBundles.AssetBundleManager.SetSourceAssetBundleDirectory("/");
        AssetBundleManager.Initialize();
        Logger.Log("BundleLoader.Initialize,loading Main...");
        // The new Main object carries the rest of the game's startup.
        StartCoroutine(LoadAssetAsync("main", "Main", delegate (UnityEngine.Object obj)
        {
            GameObject instance = UnityEngine.Object.Instantiate<GameObject>(obj as GameObject);
            instance.AddComponent<Main>();
        }));
    }

    /// <summary>
    /// Loads the assets one after another, not in parallel, and calls the callback once with a
    /// name-to-asset map. A repeated name keeps only its last result, and a null type means any
    /// UnityEngine.Object.
    /// </summary>
    public static IEnumerator LoadAssetsAsync(string assetBundleName, string[] assetNames, LoadAllCompleteCallback callback = null, System.Type type = null)
    {
        if (Instance == null)
        {
            Logger.LogError("Please init BundleLoader first");
            yield break;
        }
        float startTime = Time.realtimeSinceStartup;
        Dictionary<string, UnityEngine.Object> loadedassets = new Dictionary<string, UnityEngine.Object>();
        if (type == null)
        {
            type = typeof(UnityEngine.Object);
        }
        for (int i = 0; i < assetNames.Length; i++)
        {
            AssetBundleAssetGetCoroutine bundlect = new AssetBundleAssetGetCoroutine();
            // The inner routine runs on Instance, so loading continues even if the caller is not a
            // MonoBehaviour; yielding the Coroutine waits for it to finish.
            bundlect.Coroutine = Instance.StartCoroutine(bundlect.InternalRoutine(AssetBundleManager.LoadAssetAsync(assetBundleName, assetNames[i], type)));
            yield return bundlect.Coroutine;
            UnityEngine.Object prefab = bundlect.Asset;
            float elapsedTime = Time.realtimeSinceStartup - startTime;
            loadedassets[assetNames[i]] = prefab;
        }
        {
            if (callback != null)
            {
                callback(loadedassets);
            }
        }
    }

    /// <summary>
    /// Needs no yield, but returns null with an error when the bundle has not been loaded by an
    /// async call first.
    /// </summary>
    public static T LoadAssetSync<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        string assetBundleNameout;
        LoadedAssetBundle loadedbundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out assetBundleNameout);
        if (loadedbundle == null)
        {
            Logger.LogError("LoadAssetSync:请先用LoadAssetAsync加载后再使用此函数");
            return null;
        }
        T obj = loadedbundle.m_AssetBundle.LoadAsset<T>(assetName);
        return obj;
    }

    public static IEnumerator LoadAssetAsync(string assetBundleName, string assetName, LoadCompleteCallback callback, System.Type type = null)
    {
        if (Instance == null)
        {
            Logger.LogError("Please init BundleLoader first");
            yield break;
        }
        float startTime = Time.realtimeSinceStartup;
        if (type == null)
        {
            type = typeof(UnityEngine.Object);
        }
        AssetBundleAssetGetCoroutine bundlect = new AssetBundleAssetGetCoroutine();
        bundlect.Coroutine = Instance.StartCoroutine(bundlect.InternalRoutine(AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, type)));
        yield return bundlect.Coroutine;
        UnityEngine.Object prefab = bundlect.Asset;
        float elapsedTime = Time.realtimeSinceStartup - startTime;

        // The callback receives whatever the bundle returned, which may be null if the asset was
        // not found.
        callback(prefab);
    }

    public static IEnumerator LoadSceneAsync(string assetBundleName, string levelName, bool isAdditive = false, LoadSceneCompleteCallback callback = null)
    {
        if (Instance == null)
        {
            Logger.LogError("Please init BundleLoader first");
            yield break;
        }
        float startTime = Time.realtimeSinceStartup;
        AssetBundleAssetGetCoroutine bundlect = new AssetBundleAssetGetCoroutine();
        // isAdditive is passed to LoadLevelAsync to choose whether the scene is added to the open
        // scenes or replaces them.
        bundlect.Coroutine = Instance.StartCoroutine(bundlect.InternalRoutine(AssetBundleManager.LoadLevelAsync(assetBundleName, levelName, isAdditive)));
        yield return bundlect.Coroutine;
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Logger.LogFormat("level {0} load successfully in {1} seconds", levelName, elapsedTime);
        if (callback != null) {
            callback();
        }
    }
}
