/*
 * Lets the player report another player and optionally blacklist them. Start fills the reason
 * toggles from a template, shows the target's name and hooks the report-response handler, which
 * OnDestroy unhooks. OnClickSubmitReport packs the checked toggles into a bit mask and sends the
 * request. OnReportPesponse handles the server reply and, when addBlackList was set, updates the
 * local blacklist and friend lists before closing this window and the sibling popwindow.
 */
using Model;
using Net;
using PBMessage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinReport : MonoBehaviour {

    public Friend friend; // 被举报玩家
    /// <summary>
    /// Captured at submit time so OnReportPesponse, which runs when the reply arrives, knows
    /// whether blacklisting was requested.
    /// </summary>
    private bool addBlackList; // 是否把被举报人加入黑名单

    /// <summary>
    /// Holds the running close delay so a second close click restarts it rather than starting
    /// another one alongside it.
    /// </summary>
    Coroutine coroutineDelayHide;

    // Use this for initialization
    void Start () {

        //初始化理由
        string[] reasons = new string[]
        {
            "理由1",
            "理由2",
            "理由3",
            "理由4"
        };

        GameObject tempToggle = transform.Find("rw_bg/rw_mid/rw_toggle_reason/temp_toggle").gameObject;
        foreach (var item in reasons)
        {
            GameObject newReason = Instantiate(tempToggle); //实例化

            newReason.GetComponentInChildren<Text>(true).text = item;
            // worldPositionStays false keeps the clone's local layout under the template's parent,
            // and each clone is explicitly activated.
            newReason.transform.SetParent(tempToggle.transform.parent, false);
            newReason.SetActive(true);
        }

        Transform winObj = transform.Find("rw_bg");

        Text name = winObj.Find("rw_mid/rw_player_name").GetComponent<Text>();
        name.text = friend.rolename;

        Button close = winObj.Find("rw_top/rw_close").GetComponent<Button>();
        close.onClick.AddListener(OnClickClose);
        Button giveUp = winObj.Find("rw_bottom/rw_button_giveup").GetComponent<Button>();
        giveUp.onClick.AddListener(OnClickClose);
        Button submit = winObj.Find("rw_bottom/rw_button_submit").GetComponent<Button>();
        submit.onClick.AddListener(OnClickSubmitReport);

        // Registered under the message id; OnDestroy removes that id, so the handler lives exactly
        // as long as this window.
        Main.gameClient.Handlers.Add(PBMessageID.MSG_REPORT_RESPONSE, OnReportPesponse);
    }

    private void OnDestroy()
    {
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_REPORT_RESPONSE);
    }

    // 提交举报
    void OnClickSubmitReport()
    {
        List<string> reasons = new List<string>(); // 举报理由

        // 读取理由
        Transform reasonsBg = transform.Find("rw_bg/rw_mid/rw_toggle_reason");
        // Without includeInactive, GetComponentsInChildren skips inactive objects and returns the
        // rest in hierarchy order, and that order decides each toggle's bit.
        var toggles = reasonsBg.GetComponentsInChildren<Toggle>();

        int num = 1;
        int type = 0; // 举报类型
        foreach (var itemToggle in toggles)
        {
            if (itemToggle.isOn)
            {
                type += num;

                reasons.Add(itemToggle.GetComponentInChildren<Text>().text);
            }

            // The bit value doubles per toggle: the first is 1, the second 2, the third 4, so
            // checking the first and third gives type 5.
            num <<= 1;
        }

        // 读取自己输入的举报理由
        InputField inputReason = reasonsBg.parent.Find("rw_input_reason").GetComponent<InputField>();
        string reason = inputReason.text;

        // 是否将该玩家加入黑名单
        addBlackList = transform.Find("rw_bg/rw_bottom/drag_to_blacklist").GetComponent<Toggle>().isOn;

        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_REPORT_REQUEST, new PB_ReportUser_Request()
        {
            userid = friend.roleid,
            reason = reason,
            type = type, // 理由类型
            addblacklist = addBlackList
        }));
    }

    void OnReportPesponse(NetPacket pkt)
    {
        // Only success is handled; any other errcode leaves the window open with no message.
        if (pkt.errcode == (uint)StructDefine.ErrorCode.SUCCESS)
        {
            WindowManager.ShowTip("提示", "举报成功", 3f);

            //将被举报人加入黑名单
            if (addBlackList)
            {
                bool quit = false;
                // If the id is already blacklisted the whole step is skipped, and the friend lists
                // are left as they are.
                foreach (var item in User.Current.CurrentRole.blacklist)
                {
                    if (item.userid == friend.roleid)
                    {
                        quit = true;
                        break;
                    }
                }

                if (!quit)
                {
                    PB_OtherPlayerInfo otherPlayer = new PB_OtherPlayerInfo();
                    otherPlayer.useicon = friend.head_icon;
                    otherPlayer.userid = friend.roleid;
                    otherPlayer.name = friend.rolename;
                    otherPlayer.lv = friend.level;
                    User.Current.CurrentRole.blacklist.Add(otherPlayer);

                    //如果是好友就从好友列表移除
                    if (User.Current.CurrentRole.friends.ContainsKey(friend.roleid))
                    {
                        var friendOld = User.Current.CurrentRole.friends[friend.roleid];

                        User.Current.CurrentRole.friends.Remove(friend.roleid);
                        User.Current.CurrentRole.chatmsg.MsgMap.Remove(friend.roleid);
                        User.Current.CurrentRole.chatmsg.ClearMessage(friend.roleid); // 删除本地聊天记录

                        // tran is the entry's row object, destroyed so the friend list UI matches
                        // the removed data.
                        Destroy(friendOld.tran.gameObject);
                    }

                    // 尝试从临时好友里面删除
                    if (User.Current.CurrentRole.tempfriends.ContainsKey(friend.roleid))
                    {
                        var friendOld = User.Current.CurrentRole.tempfriends[friend.roleid];

                        User.Current.CurrentRole.tempfriends.Remove(friend.roleid);
                        User.Current.CurrentRole.chatmsg.MsgMap.Remove(friend.roleid);
                        User.Current.CurrentRole.chatmsg.ClearMessage(friend.roleid); // 删除本地聊天记录

                        Destroy(friendOld.tran.gameObject);
                    }
                }
            }

            // 关闭举报界面和黑灰界面
            Destroy(transform.parent.Find("popwindow").gameObject);
            Destroy(gameObject);

            return;
        }
    }

    // 关闭
    void OnClickClose()
    {
        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }
        coroutineDelayHide = StartCoroutine(CloseDelay());

        // All three fades last 0.2 s, matching the wait in CloseDelay so the object is destroyed
        // as they finish.
        LeanTween.alpha(transform.GetComponent<RectTransform>(), 0.0f, 0.2f);

        // setFrom gives the start value in its x component, so these two fades begin at an alpha
        // of 1/255 rather than the current one.
        LeanTween.alpha(transform.Find("mask").GetComponent<RectTransform>(), 0, 0.2f)
            .setFrom(new Vector3(1 / 255.0f, 0.0f, 0.0f));
        LeanTween.alpha(transform.Find("rw_bg/rw_mid/rw_toggle_reason").GetComponent<RectTransform>(), 0, 0.2f)
            .setFrom(new Vector3(1/255.0f, 0.0f, 0.0f));
    }

    IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(0.2f);

        Destroy(gameObject);
    }
}
