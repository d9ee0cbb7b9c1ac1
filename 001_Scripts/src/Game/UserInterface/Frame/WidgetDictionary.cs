using System.Collections.Generic;
using UnityEngine;

// 按名字查找窗口下的控件
public class WidgetDictionary : MonoBehaviour
{
    /// <summary>
    /// Caches descendants by name. A name repeated in the hierarchy maps only to the first object
    /// found.
    /// </summary>
    private Dictionary<string, GameObject> widgets;

    private void Build()
    {
        widgets = new Dictionary<string, GameObject>();
        // Passing true includes inactive children, and the duplicate check keeps the first object
        // found for a repeated name.
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (t != transform && !widgets.ContainsKey(t.name))
                widgets[t.name] = t.gameObject;
        }
    }

    public GameObject GetGameObject(string name)
    {
        GameObject go;
        // Rebuilds when there is no cache yet, or when the cached object was destroyed (Unity's
        // null check reports true for destroyed objects).
        if (widgets == null || (widgets.TryGetValue(name, out go) && go == null))
            Build();
        // A miss also triggers a rebuild so children added later are found; a name still missing
        // after that returns null.
        if (!widgets.TryGetValue(name, out go))
        {
            Build();
            widgets.TryGetValue(name, out go);
        }
        return go;
    }

    public T GetComponent<T>(string name) where T : Component
    {
        GameObject go = GetGameObject(name);
        if (go == null)
        {
            Debug.LogErrorFormat("WidgetDictionary: {0} not found in {1}", name, this.name);
            return null;
        }
        return go.GetComponent<T>();
    }
}
