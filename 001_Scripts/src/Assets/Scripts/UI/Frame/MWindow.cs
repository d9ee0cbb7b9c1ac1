/*
 * Manages pop-up UI windows. MWindow is the base component that each window prefab carries.
 * PopWindow is a static registry that loads, caches, layers and removes windows by resource path.
 * NetConnectWindow shows or hides a reconnect window through a separate window manager.
 * PopWindow.CreateWindow either reactivates the window already registered under a path, or loads
 * the prefab, sets its windowName and then calls InitWindow, which builds a dimming mask from the
 * static WindowMask template and wires the close handlers. Closing runs from OnCloseBtn to
 * DeleteWindow to PopWindow.DeleteWindow, which unregisters the path, steps back the depth counter
 * for the window's depth type and destroys the object; the shared counters return to their start
 * values once the registry is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MWindow : MonoBehaviour {
    [System.NonSerialized]
    public string windowName;
    [System.NonSerialized]
    public bool isMove = false;
    /// <summary>
    /// Shared by every window. MoveUpdate multiplies it by Time.deltaTime to get the Lerp fraction,
    /// so at 60 frames per second each step closes about 10 × 0.0167 ≈ 17% of the remaining
    /// distance.
    /// </summary>
    public static int moveSpped = 10;
    [System.NonSerialized]
    public bool isShow = false;
    [System.NonSerialized]
    public bool enablePopupEffect = false;
    [System.NonSerialized]
    public bool enablePopupSound = false;
    /// <summary>
    /// Counts enabled windows whose mask is enabled. OnEnable raises it and OnDisable lowers it,
    /// and it is shared across all windows.
    /// </summary>
    public static int maskRefCount = 0;
    /// <summary>
    /// Decides whether the mask created in InitWindow starts active. It has no effect when
    /// isEnableMask is false, because then no mask is made.
    /// </summary>
    [System.NonSerialized]
    public bool isMask = true;
    /// <summary>
    /// PopWindow.DeleteWindow reads this to pick which static depth counter to step back, so it
    /// should match the type the window's depth was taken from.
    /// </summary>
    public int depthType = PopWindow.depthTypeLow;

    private bool _isEnableMask = true;

    public bool _isHideMajor = true;

    private Image windowMask;

    /// <summary>
    /// InitWindow clones this template for each window's mask, so it must be assigned before any
    /// window with isEnableMask true is initialised.
    /// </summary>
    public static Image WindowMask;

    protected WidgetDictionary WidgetDic;
    private int _disDepth = 0;
    private int _initDepth;
    private bool _isEasyClose;

    /// <summary>
    /// Write-only. It toggles the existing mask object and does nothing before InitWindow has
    /// created one.
    /// </summary>
    public bool isWindowMask {
        set {
            if (windowMask != null && windowMask.gameObject != null) {
                windowMask.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Set this before InitWindow (for example in Awake) to stop the mask from being created.
    /// Setting it later only shows or hides the mask that already exists.
    /// </summary>
    public bool isEnableMask {
        get {
            return _isEnableMask;
        }

        set {
            _isEnableMask = value;
            isWindowMask = value;
        }
    }

    public bool isEasyClose {

        get {
            return _isEasyClose;
        }
        set {
            _isEasyClose = value;
        }
    }
    /// <summary>
    /// Expects windowName and the enable flags to be set already; PopWindow.InstantiateMWindow
    /// assigns windowName just before calling this. Overrides should call the base so the mask and
    /// close button get wired.
    /// </summary>
    public virtual void InitWindow() {
        if (isEnableMask) {
            //创建蒙板
            windowMask = PopWindow.CreateSmallObject(WindowMask.gameObject, this.gameObject.transform).GetComponent<Image>();
            // Sized four units larger than the screen so it still covers the edges; for example,
            // 1920×1080 gives 1924×1084.
            windowMask.rectTransform.sizeDelta = new Vector2(Screen.width + 4, Screen.height + 4);
            windowMask.gameObject.SetActive(isMask);
            Color c = windowMask.color;
            // Alpha starts at zero and FadeInMask raises it, so the mask fades in rather than
            // appearing at once.
            c.a = 0;
            windowMask.color = c;
            //点击窗口外关闭窗口
            if (isEasyClose) {
                // Only wired when isEasyClose is already true at this point. Setting it after
                // InitWindow does not add the handler.
                EventTriggerListener.Get(windowMask.gameObject).onClick = OnCloseBtn;
            }
            StartCoroutine(FadeInMask(0.15f));
        }

        _transform = this.transform;

        if (CloseBtn != null) {
            EventTriggerListener.Get(CloseBtn).onClick = OnCloseBtn;
        }

        // Moves the close button to the fixed closeBtnPos, which is shared by all windows.
        if (_needReposCloseBtn && CloseBtn != null) {
            CloseBtn.transform.localPosition = closeBtnPos;
        }
    }

    public GameObject GetMaskObj() {
        if (windowMask) {
            return windowMask.gameObject;
        }
        return null;
    }

    /// <summary>
    /// 点击窗口关闭按钮
    /// </summary>
    /// <param name="go"></param>
    public virtual void OnCloseBtn(GameObject go) {
        DeleteWindow();
    }

    private static Vector3 closeBtnPos = new Vector3(-484f, 226f, 0);
    public GameObject CloseBtn;

    public bool _needReposCloseBtn;

    Transform _transform;

    /// <summary>
    /// Skips one frame, then waits 0.25 s with the pop-up effect on or 0.1 s otherwise, then raises
    /// alpha linearly to 0.5 over duration. With duration 0.15 and elapsed 0.075, alpha is Lerp(0,
    /// 0.5, 0.5) = 0.25.
    /// </summary>
    IEnumerator FadeInMask(float duration) {
        yield return 0;
        yield return new WaitForSeconds(enablePopupEffect ? 0.25f : 0.1f);
        float elapsed = 0f;

        while (elapsed < duration) {
            elapsed += Time.deltaTime;

            Color color = windowMask.color;
            // Mathf.Min caps the fraction at 1, because the last deltaTime can push elapsed past
            // duration.
            color.a = Mathf.Lerp(0f, 0.5f, Mathf.Min(1f, elapsed / duration));
            windowMask.color = color;

            yield return 0;
        }
    }

    Vector3 _pointTarget;
    /// <summary>
    /// 窗口移动
    /// </summary>
    /// <param name="targetPoint"></param>
    public void SetMoveWindow(Vector3 targetPoint) {
        isMove = true;
        // Keeps the current z so that only x and y move.
        targetPoint.z = this.transform.localPosition.z;
        _pointTarget = targetPoint;
    }

    /// <summary>
    /// Must be called once per frame from outside while isMove is true, since this class defines no
    /// Update of its own.
    /// </summary>
    public void MoveUpdate() {
        if (isMove) {
            var distance = Vector3.Distance(this.transform.localPosition, _pointTarget);
            // The stop check runs before the step, so one more Lerp happens on the frame isMove is
            // cleared. The window ends within about one unit of the target rather than exactly on
            // it.
            if (distance < 1f) {
                isMove = false;
            }
            this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, _pointTarget, moveSpped * Time.deltaTime);
            if (windowMask != null) {
                // The mask is a child of the window. Moving it toward the negated target offsets
                // the window's own movement, which keeps the mask near the parent's origin and
                // still covering the screen.
                windowMask.transform.localPosition = Vector3.Lerp(windowMask.transform.localPosition, Vector3.zero - _pointTarget, moveSpped * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Loads a prefab from Resources and instantiates it under parent at zero position and unit
    /// scale. The cast fails if the loaded asset is not a GameObject.
    /// </summary>
    public GameObject CreateSmallObject(string path, Transform parent) {
        Object obj = Resources.Load(path);

        return CreateSmallObject((GameObject)obj, parent);
    }

    public GameObject CreateSmallObject(GameObject smallObj, Transform parent) {
        GameObject go = GameObject.Instantiate(smallObj);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.localScale = new Vector3(1, 1, 1);
        // Strips the "(Clone)" suffix that Unity adds, so the object keeps its prefab name.
        go.name = go.name.Replace("(Clone)", string.Empty);

        return go;
    }

    public virtual void SetActive(bool value) {
        if (gameObject != null) {
            gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// PopWindow.DeleteWindow destroys registered windows itself; the direct Destroy here handles a
    /// named window that is not in the registry. When windowName is null, neither branch runs.
    /// </summary>
    public virtual void DeleteWindow() {
        if (windowName != null && !PopWindow.DeleteWindow(windowName)) {
            Destroy(gameObject);
        }
    }

    public virtual void DestroyGameObject() {
        Destroy(gameObject);
    }

    protected virtual void OnEnable() {
        if (_isEnableMask) {
            maskRefCount++;
        }
    }

    protected virtual void OnDisable() {
        // Clamped at zero so the count never goes negative.
        if (_isEnableMask && --maskRefCount < 0) {
            maskRefCount = 0;
        }
    }

    /// <summary>
    /// Reparents obj and resets its local position, rotation and scale. The name is left unchanged
    /// when objname is null.
    /// </summary>
    protected virtual void ReSetGameObject(GameObject obj, Transform parent, string objname) {
        obj.transform.parent = parent;
        if (objname != null) {
            obj.name = objname;
        }
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;
    }
}

/// <summary>
/// Shows a WinReconnect window with a reconnect count and removes it when the connected event
/// arrives. A static flag handles a Hide that comes before creation finishes.
/// </summary>
public class NetConnectWindow : MWindow {
    private static string path = "NetConnectWindow";

    public Text text;
    private Messenger.Listener listener = new Messenger.Listener();

    private void Start() {
        // Subscribed in Start and removed in OnDestroy, so this event triggers Hide only while
        // this component exists.
        listener.AddListener("EVENT_GAME_CONNECTED", OnConnected);
    }

    void OnConnected() {
        Hide();
    }

    void OnDestroy() {
        listener.RemoveAllListener();
    }

    /// <summary>
    /// When true, Show returns at once and nothing is created.
    /// </summary>
    public static bool DoNotShow = false;
    private static bool showing = false;

    public static void Show(int connectcount) {
        if (DoNotShow) {
            return;
        }
        showing = true;

		WinReconnect win = WindowManager.Container.GetComponentInChildren<WinReconnect>();
        if (win == null) {
            // The callback hides the window again if Hide ran before creation completed, because
            // showing is false by then.
            WindowManager.CreateWindow("ui", "WinReConnect", typeof(WinReconnect), null, WindowManager.WindowLayer.NormalUI, (o) => { if (!showing) Hide(); });
			// Looked up again after creation. If the window is not yet under the container, win
			// stays null and the count is skipped.
			win = WindowManager.Container.GetComponentInChildren<WinReconnect>();
        }
        if (win != null) win.setReconnectCount(connectcount);
    }

    /// <summary>
    /// Clears showing first so that a pending creation callback also hides. Only the first
    /// WinReconnect found is destroyed.
    /// </summary>
    public static void Hide() {
        showing = false;
		WinReconnect win = WindowManager.Container.GetComponentInChildren<WinReconnect>();
        if (win != null) {
            Object.Destroy(win.gameObject);
        }
    }
}

/// <summary>
/// Static registry of windows keyed by resource path, together with the depth counters used to
/// layer them.
/// </summary>
public class PopWindow : MonoBehaviour {
    static private Dictionary<string, MWindow> _mWindows = new Dictionary<string, MWindow>();
    static private Dictionary<string, int> _window_depth_dict = new Dictionary<string, int>();
    /// <summary>
    /// Multiplier applied to every depth counter. With _depth at 20, the next low window gets 21 ×
    /// 1000 = 21000.
    /// </summary>
    static private int _disWindowDepth = 1000; //每个窗口之间的层级距离
    static private int _depth = 20;
    /// <summary>
    /// Start values that ResetWindowDepth restores.
    /// </summary>
    static private int _initDepth = 20;
    static private int _highDepth = 601;
    static private int _initHighDepth = 601;
    static private int _toolTipDepth = 2000;
    static private int _initToolTipDepth = 2000;
    static private int _currencyDepth = 998;
    static private int _messageDepth = 999;
    static private int _guideDepth = 1500;  //引导层级
    static private int _errorBoxDepth = 1600;  //错误框层级
    static private int _noticeDepth = 1700;  //公告层级

    public const int depthTypeLow = 1;
    public const int depthTypeHigh = 2;
    public const int depthTypeToolTip = 3;
    public const int depthTypeGuide = 4;

    static public GameObject CreateWindow(string path, bool isAddPath = true, bool isSameLayer = false) {
        // Only paths stored with isAddPath reach the registry, so windows created with isAddPath
        // false are loaded fresh every time.
        if (isAddPath && IsCheckMwindow(path)) {
            MWindow a_mWindow = FindMWindow(path);

            if (a_mWindow != null && ((MonoBehaviour)a_mWindow).gameObject != null) {
                GameObject go = a_mWindow.gameObject;
                ShowMWindow(path);
                Messenger.Broadcast<string>("EVENT_WINDOW_STATES_CHANGED", path);
                return ((MonoBehaviour)a_mWindow).gameObject;
            }
        }
        return InstantiateMWindow(path, isAddPath, isSameLayer);
    }

    /// <summary>
    /// Each read increments the counter, so reading it twice reserves two levels. The first read
    /// after a reset returns 21000, and DeleteWindow steps the counter back by one for each low
    /// window removed.
    /// </summary>
    static public int depth {
        get {
            _depth++;

            return _depth * _disWindowDepth;
        }
    }

    static public int highDepth {
        get {
            _highDepth++;

            return _highDepth * _disWindowDepth;
        }
    }

    static public int toolTipDepth {
        get {
            _toolTipDepth++;

            return _toolTipDepth * _disWindowDepth;
        }
    }

    /// <summary>
    /// These fixed levels do not change when read, so every window using one of them gets the same
    /// value.
    /// </summary>
    static public int currencyDepth {
        get {
            return _currencyDepth * _disWindowDepth;
        }
    }

    static public int messageDepth {
        get {
            return _messageDepth * _disWindowDepth;
        }
    }

    static public int guideDepth {
        get {
            return _guideDepth * _disWindowDepth;
        }
    }

    static public int errorBoxDepth {
        get {
            return _errorBoxDepth * _disWindowDepth;
        }
    }

    static public int noticeDepth {
        get {
            return _noticeDepth * _disWindowDepth;
        }
    }

    /// <summary>
    /// Guide windows get the fixed guide level, which is not counted, so DeleteWindow steps nothing
    /// back for them. Unknown types fall back to the low counter.
    /// </summary>
    static public int GetDepth(int depthType) {
        switch (depthType) {
            case depthTypeLow:
            return depth;

            case depthTypeHigh:
            return highDepth;

            case depthTypeToolTip:
            return toolTipDepth;

            case depthTypeGuide:
            return guideDepth;

            default:
            return depth;
        }
    }

    /// <summary>
    /// windowName is set before InitWindow, and the window is registered only after InitWindow and
    /// ShowDialog. A prefab without an MWindow is still shown but is not named or registered here.
    /// Timings are logged only when the whole call takes more than 50 ms.
    /// </summary>
    static private GameObject InstantiateMWindow(string path, bool isAddPath, bool isSameLayer) {
        var overallStopwatch = System.Diagnostics.Stopwatch.StartNew();
        var resourceLoadStopwatch = System.Diagnostics.Stopwatch.StartNew();
        Object obj = Resources.Load(path);
        resourceLoadStopwatch.Stop();

        var instantiateStopwatch = System.Diagnostics.Stopwatch.StartNew();
        GameObject go = (GameObject)GameObject.Instantiate(obj);
        instantiateStopwatch.Stop();
        go.name = go.name.Replace("(Clone)", string.Empty);
        MWindow a_mWindow = go.GetComponent<MWindow>();
        WindowManager.AddWindow(a_mWindow);
        if (a_mWindow != null) {
            a_mWindow.windowName = path;
            a_mWindow.InitWindow();

            Dialog.ShowDialog(go, a_mWindow.enablePopupEffect);

            if (a_mWindow.enablePopupSound) {
                WindowManager.soundPopup.Play();
            }

            if (isAddPath) {
                AddMWindows(path, a_mWindow);
            }
        }
        else {
            Dialog.ShowDialog(go, false);

            JALVAVEL.Logger.LogErrorFormat("{0}没有继承MWindow", path);
        }

        Messenger.Broadcast<string>("EVENT_WINDOW_STATES_CHANGED", path);

        overallStopwatch.Stop();
        if (overallStopwatch.ElapsedMilliseconds > 50) {
            JALVAVEL.Logger.LogWarningFormat("MWindow.InstantiateMWindow({0}): Total: {1:F3} ms, Resources.Load: {2:F3} ms, Instantiate: {3:F3} ms",
                path, overallStopwatch.ElapsedMilliseconds, resourceLoadStopwatch.ElapsedMilliseconds, instantiateStopwatch.ElapsedMilliseconds);
        }
        return go;
    }

    /// <summary>
    /// Returns whether path was registered. The entry is removed before the object is destroyed,
    /// and the counter for the window's depth type steps back by one. ResetWindowDepth runs even
    /// for an unknown path and restores the start values once nothing is registered.
    /// </summary>
    static public bool DeleteWindow(string path) {
        bool Result = IsCheckMwindow(path);
        if (Result) {
            MWindow CloseWindow = FindMWindow(path);
            _mWindows.Remove(path);

            if (CloseWindow != null && ((MonoBehaviour)CloseWindow).gameObject != null) {
                if (CloseWindow.depthType == depthTypeLow) {
                    _depth--;
                }
                else if (CloseWindow.depthType == depthTypeToolTip) {
                    _toolTipDepth--;
                }
                else if (CloseWindow.depthType == depthTypeHigh) {
                    _highDepth--;
                }
                Object.Destroy(CloseWindow.gameObject);
            }
            Messenger.Broadcast<string>("EVENT_WINDOW_STATES_CHANGED", path);
        }

        ResetWindowDepth();
        return Result;
    }


    /// <summary>
    /// Windows are collected first because each DeleteWindow call can remove its entry from
    /// _mWindows, which would break a foreach over its keys. Clear then drops any entries whose
    /// value was null.
    /// </summary>
    static public void DeleteAllWindow() {
        List<MWindow> list = new List<MWindow>();

        foreach (string key in _mWindows.Keys) {
            if (IsCheckMwindow(key)) {
                MWindow mWindow = FindMWindow(key);

                if (mWindow != null) {
                    list.Add(mWindow);
                }
            }
        }
        for (int i = 0; i < list.Count; ++i) {
            list[i].DeleteWindow();
        }
        _mWindows.Clear();
        ResetWindowDepth();
    }

    /// <summary>
    /// Counts registered windows whose object is active in the hierarchy. Hidden windows stay
    /// registered but are not counted.
    /// </summary>
    static public int GetVisibleWindowCount() {
        int count = 0;
        foreach (var pair in _mWindows) {
            var win = pair.Value;
            if (win != null && win.gameObject.activeInHierarchy) {
                ++count;
            }
        }

        return count;
    }

    static private void AddMWindows(string path, MWindow mWindow) {
        _mWindows[path] = mWindow;
    }

    /// <summary>
    /// The counters reset only when the registry is empty; while any window remains, they keep
    /// their current values.
    /// </summary>
    static private void ResetWindowDepth() {
        if (_mWindows.Count <= 0) {
            _depth = _initDepth;
            _highDepth = _initHighDepth;
            _toolTipDepth = _initToolTipDepth;
        }
    }

    static private bool IsCheckMwindow(string key) {
        return _mWindows.ContainsKey(key);
    }

    static public MWindow FindMWindow(string key) {
        if (IsCheckMwindow(key)) {
            return _mWindows[key];
        }
        return null;
    }

    //隐藏
    static public bool HiddenMWindow(string key) {
        if (IsCheckMwindow(key)) {
            MWindow win = FindMWindow(key);
            win.SetActive(false);
            Messenger.Broadcast<string>("EVENT_WINDOW_STATES_CHANGED", key);
        }
        return IsCheckMwindow(key);
    }
    //显示
    static public bool ShowMWindow(string key) {
        // Returns false for an unregistered key or a null entry. For a registered key with a null
        // entry, the state-changed event is still broadcast.
        bool isShow = IsCheckMwindow(key);
        if (isShow) {
            MWindow win = FindMWindow(key);
            if (win == null) {
                isShow = false;
            }
            else {
                win.SetActive(true);
            }

            Messenger.Broadcast<string>("EVENT_WINDOW_STATES_CHANGED", key);
        }
        return isShow;
    }

    static public GameObject CreateSmallObject(string path, Transform parent) {
        Object obj = Resources.Load(path);

        return CreateSmallObject((GameObject)obj, parent);
    }

    static public GameObject CreateSmallObject(GameObject smallObj, Transform parent) {
        GameObject go = (GameObject)GameObject.Instantiate(smallObj);

        return AtachSmallObject(go, parent);
    }

    /// <summary>
    /// Reparents an existing object and resets its position and scale; rotation is left as it is.
    /// </summary>
    static public GameObject AtachSmallObject(GameObject gameObj, Transform parent) {
        gameObj.transform.parent = parent;
        gameObj.transform.localPosition = new Vector3(0, 0, 0);
        gameObj.transform.localScale = new Vector3(1, 1, 1);
        gameObj.name = gameObj.name.Replace("(Clone)", string.Empty);

        return gameObj;
    }

    /// <summary>
    /// Returns a copy of the loaded texture, or null when nothing is found at path.
    /// </summary>
    static public Texture CreateTextureObject(string path) {
        Object obj = Resources.Load(path);
        if (obj != null) {
            return (Texture)GameObject.Instantiate(obj);
        }
        return null;
    }

    /// <summary>
    /// DestroyImmediate removes each child at once, so index 0 always holds the next remaining
    /// child. The loop runs once for each child counted at the start.
    /// </summary>
    static public void DestroyChild(GameObject obj) {
        if (obj == null) {
            return;
        }
        int children = obj.transform.childCount;

        while (children > 0) {
            DestroyImmediate(obj.transform.GetChild(0).gameObject);
            children--;
        }
    }

    /// <summary>
    /// In a UI hierarchy the parent's last child is drawn on top, so this checks whether the window
    /// is that last child.
    /// </summary>
    static public bool IsTopWindow(MWindow win) {
        return win.transform.parent.GetChild(win.transform.parent.childCount - 1) == win.transform;
    }
}
