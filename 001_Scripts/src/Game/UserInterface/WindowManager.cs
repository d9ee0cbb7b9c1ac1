/*
 * Keeps one persistent object whose transform is the root for all UI windows, loads the shared tip
 * and message box templates once the asset bundle manifest exists, and creates, parents and
 * destroys windows. CreateWindow loads a prefab asynchronously through BundleLoader on Main's
 * coroutine runner, instantiates it, names it after the asset, adds the requested component and
 * parents it under a layer node. It can then destroy a previous window, run the caller's callback
 * and record the newest NormalUI window. All state is static, so Awake must run before any static
 * call, and the ShowTip overloads need TipTemplate, which is set only when LoadTemplates completes
 * and Inited turns true.
 */
using AssetBundles;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Messenger;

public class WindowManager : MonoBehaviour
{
    /// <summary>
    /// Layers map to parent nodes in AddOtherWindow: NormalUI and IndependentUI to child nodes of
    /// the same name, while Top and All both fall through to the container itself; All is meant for
    /// CloseWindow, where it searches every layer.
    /// </summary>
    public enum WindowLayer
    {
        NormalUI,        //普通UI的时候使用

        IndependentUI,   //独立opencallback有返回值的
        Top,             //我们最顶层的页面，例如系统提示等等，好友聊天也在这一层
        All              //所有窗口
    }
    /// <summary>
    /// Receives the component that CreateWindow added, not the GameObject, so callers cast it to
    /// their window class.
    /// </summary>
    public delegate void winopencallback(UnityEngine.Object win);
    private static List<MWindow> winList = new List<MWindow>();
    private static Dictionary<MWindow, bool> winActiveStatus = new Dictionary<MWindow, bool>();

    /// <summary>
    /// Turns true only inside the LoadTemplates completion callback and false again in OnDestroy;
    /// the templates keep their values after that.
    /// </summary>
    public static bool Inited = false;
    public static Transform Container;      //这是一个占满屏幕的透明控件 所有窗口都是这个的子节点
                                       //开启窗口的时候传个容器 就是在哪个节点下打开窗口
    public static AudioSource soundPopup;    //窗口弹出音效
    public static GameObject MessageBoxTemplate = null;     //MessageBox的模版
    public static GameObject TipTemplate = null;        //Tip报错的模版
    public static WindowManager Instance = null;
    public GameObject mask;                //遮罩
    public Camera camera;               //UI相机
    /// <summary>
    /// Assigned by CreateWindow whenever the added type is UILoading, which lets CreateLoadingWin
    /// reuse that object instead of loading a second one.
    /// </summary>
    private static GameObject LoadingWin = null;     //开启窗口的时候初始化

    /// <summary>
    /// Keyed by the name argument of the string ShowTip; a later tip with the same key replaces the
    /// entry, so CloseTip(name) reaches only the most recent one.
    /// </summary>
    private static Dictionary<string, GameObject> Tips = new Dictionary<string, GameObject>();

    /// <summary>
    /// Serves both as the child name passed to Find and as the path prefix in CloseWindow, so the
    /// container must have a child with exactly this name.
    /// </summary>
    public const string NormalUI = "NormalUI";          //普通UI的时候使用
    /// <summary>
    /// Set only by CreateWindow for NormalUI windows and never cleared here; after that window is
    /// destroyed, Unity's overloaded bool test makes it read as false.
    /// </summary>
    public static Transform CurNormalUIWindow = null;   //当前窗口

    private static BundleLoader.LoadAllCompleteCallback bcr;

    /// <summary>
    /// DontDestroyOnLoad keeps the container and every window under it across scene loads; Find
    /// throws here if the "mask" child or the "UICamera" object is missing.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;
        Container = gameObject.transform;

        mask = Container.Find("mask").gameObject;
        mask.SetActive(false);

        camera = GameObject.Find("UICamera").GetComponent<Camera>();
    }

    /// <summary>
    /// Polls once per frame because the template bundle cannot be loaded until the manifest exists.
    /// </summary>
    IEnumerator Start()
    {
        while (AssetBundleManager.m_AssetBundleManifest == null)
        {
            yield return 0;
        }

        LoadTemplates();
    }

    /// <summary>
    /// Inited is set only after both templates are assigned; an asset that is not a GameObject
    /// yields null through the as cast.
    /// </summary>
    public void LoadTemplates()
    {
        StartCoroutine(BundleLoader.LoadAssetsAsync("commonui", new string[] { "MessageBox", "NetConnectWindow", "Tip" },
                    new BundleLoader.LoadAllCompleteCallback((Dictionary<string, UnityEngine.Object> assets) =>
                    {
                        MessageBoxTemplate = assets["MessageBox"] as GameObject;
                        TipTemplate = assets["Tip"] as GameObject;

                        Inited = true;
                    }), null));
    }

    void OnDestroy()
    {
        Debug.LogError("WindowManager OnDestroy!");
        Inited = false;
    }

    /// <summary>
    /// 添加窗口  
    /// </summary>
    /// <param name="window"></param>
    public static void AddOtherWindow(GameObject window, WindowLayer winlayer)
    {
        Transform tra;
        switch (winlayer)
        {
            case WindowLayer.NormalUI:
                tra = Container.Find(NormalUI);
                break;
            case WindowLayer.IndependentUI:
                tra = Container.Find("IndependentUI");
                break;
            default:
                tra = Container;
                break;
        }
        window.transform.SetParent(tra, false);
    }

    /// <summary>
    /// Always parents straight under the container, the same place Top windows go.
    /// </summary>
    public static void AddWindow(MWindow window)
    {
        window.transform.SetParent(Container, false);
    }

    /// <summary>
    /// Searches direct children (Top) first, then NormalUI, then IndependentUI, and destroys only
    /// the first match, so with All a Top window sharing a name with a NormalUI window is the one
    /// closed. Destroy takes effect at the end of the frame.
    /// </summary>
    public static void CloseWindow(string name, WindowLayer winlayer = WindowLayer.All)
    {
        if (winlayer == WindowLayer.All || winlayer == WindowLayer.Top)
        {
            Transform tra = Container.Find(name);
            if (tra != null)
            {
                GameObject.Destroy(tra.gameObject);
                return;
            }
        }

        //这两个放最后
        if (winlayer == WindowLayer.All || winlayer == WindowLayer.NormalUI)
        {
            Transform tra = Container.Find(NormalUI + "/" + name);
            if (tra != null)
            {
                GameObject.Destroy(tra.gameObject);
                return;
            }
        }

        if (winlayer == WindowLayer.All || winlayer == WindowLayer.IndependentUI)
        {
            Transform tra = Container.Find("IndependentUI" + "/" + name);
            if (tra != null)
            {
                GameObject.Destroy(tra.gameObject);
                return;
            }
        }
    }
    //清除当前NormalUI下所有窗口
    public static void CloseAllNormalUIWindow(string exclude = "")
    {
        Transform tra = Container.Find(NormalUI);
        // Looping by index is fine here because Destroy is deferred: childCount and the indices
        // stay unchanged for the whole loop.
        for (int i = 0; i < tra.childCount; i++)
        {
            if (tra.GetChild(i).name == exclude)
                continue;
            GameObject.Destroy(tra.GetChild(i).gameObject);
        }
    }
    //返回NormalUI的节点
    public static Transform ReturnNormalUIWindowParent()
    {
        return Container.Find(NormalUI);

    }

    /// <summary>
    /// True only while the last NormalUI window still exists and is still parented to the NormalUI
    /// node.
    /// </summary>
    public static bool IsNormalUILayer()
    {
        if (CurNormalUIWindow && CurNormalUIWindow.parent.name.Equals(NormalUI))
            return true;
        return false;
    }
    /// <summary>
    /// 创建加载窗口只能有一个
    /// </summary>
    public static void CreateLoadingWin(WindowManager.winopencallback callback = null)
    {
        if (LoadingWin != null)
        {
            LoadingWin.SetActive(true);
            LoadingWin.GetComponent<UILoading>().Show();
            if (callback != null)
                callback(LoadingWin.GetComponent<UILoading>());
            return;
        }
        WindowManager.CreateWindow("ui", "loading", typeof(UILoading), null, WindowManager.WindowLayer.Top, callback);
    }

    /// <summary>
    /// Returns as soon as loading starts; everything in the callback happens on a later frame.
    /// Order matters: the window is parented before windowclose is destroyed and before the
    /// callback runs, and CurNormalUIWindow is updated after the callback, so inside the callback
    /// it still points to the previous window.
    /// </summary>
    public static Coroutine CreateWindow(string bundle, string asset, Type type, Transform windowclose = null,
        WindowLayer winlayer = WindowLayer.NormalUI, winopencallback callback = null)
    {
        JALVAVEL.Logger.LogFormat("CreateWindow {0}/{1}", bundle, asset);
        return Main.Instance.StartCoroutine(BundleLoader.LoadAssetAsync(bundle, asset, new BundleLoader.LoadCompleteCallback((UnityEngine.Object obj) =>
        {
            JALVAVEL.Logger.LogFormat("CreateWindow.LoadAssetAsync {0}/{1} ok", bundle, asset);
            GameObject newObj = GameObject.Instantiate(obj as GameObject);
            newObj.name = asset;
            JALVAVEL.Logger.LogFormat("Instantiate ok,{0}", newObj);
            Component comp = newObj.AddComponent(type);
            if (type == typeof(UILoading))
            {
                LoadingWin = newObj;
            }
            JALVAVEL.Logger.LogFormat("AddComponent {0} ok", type);
            AddOtherWindow(newObj.gameObject, winlayer);
            if (windowclose != null)
            {
                JALVAVEL.Logger.LogFormat("CreateWindow, Destroy {0}", windowclose.gameObject);
                GameObject.Destroy(windowclose.gameObject);
            }
            if (callback != null)
                callback(comp);

            if (winlayer == WindowLayer.NormalUI)
            {
                CurNormalUIWindow = newObj.transform;
            }
            // Runs after every window creation, whatever the layer.
            Model.TeamFriendInviteListener.Instance.SetInviteFriendVisible();
        }), null));
    }

    /// <summary>
    /// Equiptype 11 takes its name from the music config, 13 from the role config, and any other
    /// value from ObjectPic. Each tip waits 0.5 s, then is destroyed 0.5 s later: the first appears
    /// at t=0 and goes at t=1.0, the second appears at t=0.5, so two tips overlap. These tips are
    /// not stored in Tips, so CloseTip does not reach them.
    /// </summary>
    public static IEnumerator ShowTip(List<Config.RewradCodeItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            string tipname = string.Empty;
            if (list[i].equiptype == 11)
            {
                tipname = Config.MusicItem.GetItem(list[i].objectid).name;
            }
            else if (list[i].equiptype == 13)
            {
                tipname = Config.RoleItem.GetItem(list[i].objectid).name;
            }
            else
            {
                tipname = Config.ObjectPic.GetItem(list[i].objectid).name;
            }

            GameObject newObj = GameObject.Instantiate(WindowManager.TipTemplate);
            newObj.name = tipname;
            AddOtherWindow(newObj, WindowLayer.Top);
            newObj.AddComponent<CodeRewaradTip>();
            Text label_tip = newObj.GetComponentInChildren<Text>();
            label_tip.text = tipname + " + " + list[i].number;
            yield return new WaitForSeconds(0.5f);
            GameObject.Destroy(newObj, 0.5f);
        }
    }

    /// <summary>
    /// A null name destroys every stored tip and empties the dictionary; an unknown name does
    /// nothing.
    /// </summary>
    public static void CloseTip(string name = null)
    {
        if (name == null)
        {
            foreach (var pair in Tips)
            {
                Destroy(pair.Value);
            }
            Tips.Clear();
            return;
        }
        GameObject tip;
        if (Tips.TryGetValue(name, out tip))
        {
            GameObject.Destroy(tip);
            Tips.Remove(name);
        }
    }


    /// <summary>
    /// 弹出报错窗口  1018 报错码 id
    /// </summary>
    public static SetWindowTyle ShowTip(int errorcolde, float delaydestroy = 0)
    {
        string showTitle = string.Empty;
        if (errorcolde == 0)
        {
            showTitle = "提示";
        }
        else
        {
            showTitle = "错误";
        }
        return ShowTip(showTitle, Config.ErrorMessage.GetString(errorcolde), delaydestroy);
    }

    /// <summary>
    /// 弹出报错窗口  
    /// </summary>
    public static SetWindowTyle ShowTip(string name, string tip, float delaydestroy = 0)
    {
        GameObject newObj = GameObject.Instantiate(WindowManager.TipTemplate);
        newObj.name = "tipPanel";
        AddOtherWindow(newObj, WindowLayer.Top);
        if (delaydestroy > 0)
            GameObject.Destroy(newObj, delaydestroy);
        Text label_tip = newObj.GetComponentInChildren<Text>();
        label_tip.text = tip;
        Tips[name] = newObj;

        SetWindowTyle winmode = newObj.GetComponent<SetWindowTyle>();
        if (!winmode)
        {
            winmode = newObj.gameObject.AddComponent<SetWindowTyle>();
        }

        Image frontimage = newObj.transform.Find("bg").GetComponent<Image>();
        winmode.InitData(frontimage, label_tip, newObj, delaydestroy);
        return winmode;
    }
}
