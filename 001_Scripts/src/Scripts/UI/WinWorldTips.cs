/*
 * Shows the latest world broadcast as a scrolling one-line bar. Start wires the buttons, hides the
 * bar when there are no broadcasts, and otherwise shows the newest one. It also subscribes
 * FlashWorldMessage to incoming world messages. ShowMoveNotice scrolls text that overflows its box
 * and loops until OnDestroy clears its flag. The hide button alternately collapses and expands the
 * bar by swapping its own click listener. Clicking the text opens the world message window.
 */
using System.Collections;
using System.Collections.Generic;
using Config;
using Protocol;
using JALVAVEL;
using UnityEngine;
using UnityEngine.UI;

public class WinWorldTips : MonoBehaviour
{
    private Transform hidebc;
    private Button hide;
    private Button broadcast;

    private Text submit_problem_notice;
    private RectTransform submit_problem_notice_rect;
    private bool IsShowMoveNotice = true;

    Messenger.Listener listener = new Messenger.Listener();

    private long lastmsgtime = 0;

    private Coroutine ShowMoveNoticeCoroutine;
    void Start()
    {
        transform.SetAsLastSibling();
        hidebc = transform.Find("hidebc");
        hide = transform.Find("world").GetComponent<Button>();
        hide.onClick.AddListener(OnHideBC);
        submit_problem_notice = hidebc.Find("broadcast/Text").GetComponent<Text>();
        submit_problem_notice_rect = hidebc.Find("broadcast/Text").GetComponent<RectTransform>();
        broadcast= hidebc.Find("broadcast").GetComponent<Button>();
        broadcast.onClick.AddListener(OnCallMsgList);
        // With no broadcasts the bar hides itself; the event listener below is still registered,
        // so a later message can show it again.
        if (Model.User.Current.CurrentRole.worldmsg.broadcastmsg.Count == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            MsgStruct m = Model.User.Current.CurrentRole.worldmsg.broadcastmsg[Model.User.Current.CurrentRole.worldmsg.broadcastmsg.Count - 1];
            SetNoticeText(m.name,m.msg);
            lastmsgtime = m.time;
        }
        listener.AddListener<MsgStruct>(EventName.EVENT_WORLD_MESSAGE_GET, FlashWorldMessage);

        // Unity cannot start a coroutine on an inactive object, and deactivation stops running
        // ones, which is why FlashWorldMessage restarts it after reactivating.
        if (gameObject.activeSelf == true)
        {
            ShowMoveNoticeCoroutine = this.StartCoroutine(ShowMoveNotice());
        }
    }

    private void SetNoticeText(string name, string msg)
    {
        if (submit_problem_notice)
        {
            submit_problem_notice.text = string.Format("<color=yellow>[{0}]</color>：{1}",name,msg);
        }
    }

    private IEnumerator ShowMoveNotice()
    {
        while (IsShowMoveNotice)
        {
            // Text wider than its box scrolls left one unit per frame; e.g. width 1000 in an 800
            // box moves x from 0 to -1000, then jumps to 800 and pauses 2 seconds. The step is per
            // frame, so scroll speed follows the frame rate.
            if (submit_problem_notice.preferredWidth > submit_problem_notice_rect.sizeDelta.x)
            {
                var v3 = submit_problem_notice_rect.anchoredPosition3D;
                if (submit_problem_notice.preferredWidth + v3.x > 0)
                {
                    v3.x--;
                    submit_problem_notice_rect.anchoredPosition3D = v3;
                    yield return 0;
                }
                else
                {
                    v3.x = submit_problem_notice_rect.sizeDelta.x;
                    submit_problem_notice_rect.anchoredPosition3D = v3;
                    yield return new WaitForSeconds(2f);
                }
            }
            else
            {
                // Text that fits is pinned at x 0.
                var v3 = submit_problem_notice_rect.anchoredPosition3D;
                if (v3.x != 0)
                {
                    v3.x = 0;
                    submit_problem_notice_rect.anchoredPosition3D = v3;
                }
                yield return null;
            }
        }

        yield return null;
    }

    void OnDestroy()
    {
        IsShowMoveNotice = false;
        if(ShowMoveNoticeCoroutine != null)
            this.StopCoroutine(ShowMoveNoticeCoroutine);
        listener.RemoveAllListener();
    }

    void OnHideBC()
    {
        // Cancelling first keeps a quick second click from racing the running tween; the listener
        // is swapped so the next click expands the bar again.
        LeanTween.cancel(hidebc.gameObject);
        LeanTween.size(hidebc.GetComponent<RectTransform>(), new Vector2(0, 32), 0.2f);
        hide.onClick.RemoveAllListeners();
        hide.onClick.AddListener(OnShowBC);
    }

    void OnShowBC()
    {
        LeanTween.cancel(hidebc.gameObject);
        // Restores the 817.8 width and hands the button back to OnHideBC.
        LeanTween.size(hidebc.GetComponent<RectTransform>(), new Vector2(817.8f, 32), 0.2f);
        hide.onClick.RemoveAllListeners();
        hide.onClick.AddListener(OnHideBC);
    }

    void OnCallMsgList()
    {
        // The enum name is turned into a string to find the NormalUI layer; a world message window
        // is created only when none already exists there.
        if (WindowManager.Container.Find(string.Empty + WindowManager.WindowLayer.NormalUI).GetComponentInChildren<WinWorldMsg>() == null)
            WindowManager.CreateWindow("ui", "worldmsg", typeof(WinWorldMsg));
    }

    private void FlashWorldMessage(MsgStruct ms)
    {
        // When an object named "team" exists, moving this to the last sibling draws it above its
        // siblings.
        if (GameObject.Find("team") != null)
        {
            transform.SetAsLastSibling();
        }

        SetNoticeText(ms.name, ms.msg);
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
            ShowMoveNoticeCoroutine = this.StartCoroutine(ShowMoveNotice());
        }
        // Resetting to zero starts each new message from the left edge rather than mid-scroll.
        submit_problem_notice_rect.anchoredPosition3D = Vector3.zero;
        lastmsgtime = ms.time;
    }
}
