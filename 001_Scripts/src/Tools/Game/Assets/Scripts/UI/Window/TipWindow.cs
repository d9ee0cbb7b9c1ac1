/*
 * A tooltip window that shows a log message on a background. Awake turns on the pop-up effect,
 * picks the tooltip depth type and switches the mask off before PopWindow calls InitWindow. It
 * then clears the text and hides the background until MessageLog fills them.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipWindow : MWindow {
    public static TipWindow newWindow;
    public static TipWindow netWindow;
    [HideInInspector]
    public float time = 10f;              //飘字显示时间
    private bool isAutoDestroy = true;
    public string destroyStr = string.Empty;  //销毁窗口类型
    public float delay;
    public bool isDelay;
    public Text m_log;
    public string log;
    public Image m_bg;

    /// <summary>
    /// Runs during Instantiate, before OnEnable and InitWindow, so the mask is never created and
    /// this window is not counted in maskRefCount.
    /// </summary>
    private void Awake() {
        enablePopupEffect = true;
        this.depthType = PopWindow.depthTypeToolTip;
        this.isEnableMask = false;
        this._isHideMajor = false;
        Init();
    }

    void Init() {

        isDelay = true;
        delay = 2f;
        this.time = 10;
        this.m_log.text = string.Empty;
        this.m_bg.gameObject.SetActive(false);
    }

    void Update() {

    }

    /// <summary>
    /// Clears the static newWindow after the base has removed the window.
    /// </summary>
    public override void DeleteWindow() {
        base.DeleteWindow();
        newWindow = null;
    }

    #region 网络相关公用的提示
    /// <summary>
    /// Hides the window rather than destroying it, so netWindow can be shown again.
    /// </summary>
    static public void HiddenNetPromptMessage() {
        if (netWindow != null) {
            netWindow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores time as given; nothing here counts it down.
    /// </summary>
    public void MessageLog(string log, int time = 2) {
        this.time = time;
        this.m_log.text = log;
        m_bg.gameObject.SetActive(true);
    }
    #endregion
}
