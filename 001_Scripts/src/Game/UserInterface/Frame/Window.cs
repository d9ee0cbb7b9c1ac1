/*
 * Extends MWindow with helpers shared by the game windows. Clone copies a hidden template into the
 * template's parent for list rows. ChangeSprite and CreateModel load bundle assets through
 * coroutines started on this window and apply the result in a callback. Because loading finishes
 * later, each callback first checks that its target still exists. If the window is destroyed
 * first, its coroutines stop and the callback never runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// 窗口基类: MWindow 加上列表克隆, 换图和模型展示
public class Window : MWindow
{
    public enum CREATE_MODEL_TYPE
    {
        CREATE_MODEL_ONE,   //父节点下只保留一个模型
    }

    //克隆模板, 放在模板的父节点下
    public Transform Clone(Transform tran, bool worldPositionStays = true)
    {
        // The copy keeps the template's active state until SetActive below, which is why hidden
        // templates still produce visible rows.
        Transform obj = Instantiate(tran.gameObject).transform;
        obj.SetParent(tran.parent, worldPositionStays);
        // Copies the template's local scale, because reparenting with worldPositionStays true can
        // change the clone's local scale.
        obj.localScale = tran.localScale;
        obj.gameObject.SetActive(true);
        return obj;
    }

    //从资源包加载图片
    public void ChangeSprite(string bundle, string sprite, Image image)
    {
        StartCoroutine(BundleLoader.LoadAssetAsync(bundle, sprite, (UnityEngine.Object obj) =>
        {
            // The image may have been destroyed while loading; a non-sprite asset becomes a null
            // sprite through the as cast.
            if (image != null)
                image.sprite = obj as Sprite;
        }, typeof(Sprite)));
    }

    //从资源包加载模型放到 parent 下
    public void CreateModel(string bundle, string model, Transform parent, Vector3 pos, Vector3 rot, Vector3 scale, bool shadow, string layer,
        Action<GameObject> callback = null, CREATE_MODEL_TYPE type = CREATE_MODEL_TYPE.CREATE_MODEL_ONE)
    {
        StartCoroutine(BundleLoader.LoadAssetAsync(bundle, model, (UnityEngine.Object obj) =>
        {
            if (parent == null || obj == null)
                return;
            // CREATE_MODEL_ONE clears every existing child of parent first, so only the newest
            // model stays under it.
            if (type == CREATE_MODEL_TYPE.CREATE_MODEL_ONE)
                delModelAll(parent);
            // The new model is added after the old children were queued for Destroy, so the
            // end-of-frame removal does not touch it.
            GameObject go = Instantiate(obj as GameObject);
            go.name = model;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = pos;
            go.transform.localEulerAngles = rot;
            go.transform.localScale = scale;
            if (callback != null)
                callback(go);
        }, typeof(GameObject)));
    }

    public void delModelAll(Transform parent)
    {
        if (parent == null)
            return;
        for (int i = parent.childCount - 1; i >= 0; i--)
            Destroy(parent.GetChild(i).gameObject);
    }
}
