/*
 * Builds a popup by cloning WindowManager's template, putting it in the Top layer and adding this
 * component. Init finds the children named title, message, btn_ok, btn_cancel and btn_close, and
 * the button type decides which of them are visible. Callers attach callbacks after creation
 * through SetButtonMessage. OK runs okCallback, while cancel and close both run cancelCallback.
 * Every click destroys the box before running its callback.
 */
using UnityEngine;
using UnityEngine.UI;

// 消息框: commonui/MessageBox 模板的实例, 放在最顶层
public class MessageBox : MonoBehaviour
{
    public enum ButtonType
    {
        MB_OK,          //确定 + 关闭
        MB_OKONLY,      //只有确定
        MB_OKCANCEL,    //确定 + 取消
        MB_CLOSEONLY,   //只有关闭
    }

    public enum ButtonID
    {
        IDOK,
        IDCANCEL,
    }

    private Dialog.ClickCallback okCallback;
    private Dialog.ClickCallback cancelCallback;
    private Text messageText;
    private Text okText;
    public bool modal = true;

    public string message
    {
        get { return messageText.text; }
        set { messageText.text = value; }
    }

    public string text_ok
    {
        get { return okText.text; }
        set { okText.text = value; }
    }

    public static MessageBox ShowMessageBox(string title, int errcode, ButtonType type)
    {
        // Looks up the text for the error code in Config.ErrorMessage; modal keeps its default of
        // true.
        return ShowMessageBox(title, Config.ErrorMessage.GetString(errcode), type);
    }

    public static MessageBox ShowMessageBox(string title, string text, ButtonType type = ButtonType.MB_OKCANCEL, bool modal = true)
    {
        GameObject go = Instantiate(WindowManager.MessageBoxTemplate);
        go.name = "MessageBox";
        WindowManager.AddOtherWindow(go, WindowManager.WindowLayer.Top);
        MessageBox box = go.AddComponent<MessageBox>();
        box.Init(title, text, type, modal);
        return box;
    }

    private void Init(string title, string text, ButtonType type, bool modal)
    {
        this.modal = modal;
        transform.Find("title").GetComponent<Text>().text = title;
        messageText = transform.Find("message").GetComponent<Text>();
        messageText.text = text;
        Button ok = transform.Find("btn_ok").GetComponent<Button>();
        Button cancel = transform.Find("btn_cancel").GetComponent<Button>();
        Button close = transform.Find("btn_close").GetComponent<Button>();
        okText = ok.GetComponentInChildren<Text>();
        // Example: MB_OK shows OK and close, MB_OKONLY shows only OK, MB_OKCANCEL shows OK and
        // cancel, and MB_CLOSEONLY shows only close.
        ok.gameObject.SetActive(type != ButtonType.MB_CLOSEONLY);
        cancel.gameObject.SetActive(type == ButtonType.MB_OKCANCEL);
        close.gameObject.SetActive(type == ButtonType.MB_OK || type == ButtonType.MB_CLOSEONLY);
        ok.onClick.AddListener(OnClickOK);
        cancel.onClick.AddListener(OnClickCancel);
        // Close and cancel share one handler, so both end up in cancelCallback.
        close.onClick.AddListener(OnClickCancel);
    }

    /// <summary>
    /// Any id other than IDOK sets the cancel callback. A second call for the same id replaces the
    /// earlier callback.
    /// </summary>
    public void SetButtonMessage(ButtonID id, Dialog.ClickCallback callback)
    {
        if (id == ButtonID.IDOK)
            okCallback = callback;
        else
            cancelCallback = callback;
    }

    public void SetButtonMessage(ButtonID id, GameObject receiver, string method)
    {
        // The receiver and method name are captured now, but SendMessage runs only at click time.
        SetButtonMessage(id, () => receiver.SendMessage(method));
    }

    public void OnClickOK()
    {
        // Unity's Destroy takes effect at the end of the frame, so the callback still runs and
        // this object is still valid while it runs.
        Destroy(gameObject);
        if (okCallback != null)
            okCallback();
    }

    public void OnClickCancel()
    {
        Destroy(gameObject);
        if (cancelCallback != null)
            cancelCallback();
    }
}
