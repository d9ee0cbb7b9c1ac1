/*
 * Loads a JSON text asset from a bundle on BundleLoader's coroutine runner and parses it with
 * LitJson as an array of T. A missing or non-text asset logs an error and passes an empty array
 * instead of null. The callback receives object and must cast it to T[].
 */
using System;
using LitJson;
using UnityEngine;

namespace Shared
{
    public static class JsonLoader
    {
        //从资源包读取 json 数组, 回调得到 T[]
        public static void FromJsonToArrayAsync<T>(string bundle, string name, Action<object> callback)
        {
            BundleLoader.Instance.StartCoroutine(BundleLoader.LoadAssetAsync(bundle, name, (UnityEngine.Object obj) =>
            {
                TextAsset text = obj as TextAsset;
                if (text == null)
                {
                    Debug.LogErrorFormat("JsonLoader: {0}/{1} not found", bundle, name);
                    callback(new T[0]);
                    return;
                }
                callback(JsonMapper.ToObject<T[]>(text.text));
            }, typeof(TextAsset)));
        }
    }
}
