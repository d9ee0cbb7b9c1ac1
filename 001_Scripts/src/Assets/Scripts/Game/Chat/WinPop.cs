/*
 * Shows a profile popup for the player whose roleid the opener sets before Start. Start looks the
 * player up in friends and then tempfriends; if neither has the player, it asks the server for
 * basic data, and the MSG_ROLEDATA_RESPONSE reply arrives in OnSeachResponse. There, responseType
 * 0 fills this popup and responseType 1 opens a detailed WinOtherPlayer window. The popup can send
 * a message, open friend settings, add a friend (removing a blacklist entry first if needed), edit
 * a remark, and blacklist or report. Handlers for the remark, role-data and blacklist responses
 * are registered in Awake and removed in OnDestroy.
 */
using Net;
using PBMessage;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinPop : MonoBehaviour
{
    private WidgetDictionary widgetDir;
    /// <summary>
    /// Null until the player is found locally or filled in by a responseType 0 reply;
    /// OnClickSendMessage returns early while it is null.
    /// </summary>
    private Model.Friend friend;
    /// <summary>
    /// Set by the creating window's callback before Start runs; 0 until then.
    /// </summary>
    public long roleid = 0;
    /// <summary>
    /// Holds the remark last sent by OnFinishChangeRemake; it is applied to friend only when the
    /// server accepts it.
    /// </summary>
    string strnow;
    // Use this for initialization
    void Awake()
    {
        widgetDir = transform.GetComponent<WidgetDictionary>();
        register();
    }

    private void register()
    {
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_UPDATE_FRIENDREMARK_RESPONSE, new NetClient.PacketHandler(OnFriendRemarkSuccess));
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_ROLEDATA_RESPONSE, new NetClient.PacketHandler(OnSeachResponse));
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_ADDBLACKLIST_RESPONSE, new NetClient.PacketHandler(OnBlackListResponse));
    }
    private void OnDestroy()
    {
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_UPDATE_FRIENDREMARK_RESPONSE);
        // This entry is removed only if it still equals this instance's handler, because delegates
        // to the same method on the same object compare equal. OnSeachResponse may already have
        // removed it before opening WinOtherPlayer.
        if (Main.gameClient.Handlers.ContainsKey(PBMessage.PBMessageID.MSG_ROLEDATA_RESPONSE)
            && Main.gameClient.Handlers[PBMessage.PBMessageID.MSG_ROLEDATA_RESPONSE] == new NetClient.PacketHandler(OnSeachResponse))
        {
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_ROLEDATA_RESPONSE);
        }
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_ADDBLACKLIST_RESPONSE);
    }
    void Start()
    {
        widgetDir.GetComponent<Button>("close").onClick.AddListener(OnClickClose);
        friend = null;
        // Lookup order is friends, then tempfriends, then a server request with requestType 0,
        // whose reply is handled by OnSeachResponse.
        if (Model.User.Current.CurrentRole.friends.ContainsKey(roleid))
        {
            friend = Model.User.Current.CurrentRole.friends[roleid];
        }
        else if (Model.User.Current.CurrentRole.tempfriends.ContainsKey(roleid))
        {
            friend = Model.User.Current.CurrentRole.tempfriends[roleid];
        }
        else
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST,
                                                             new PB_GetOtherPlayerInfo_Request { data = roleid.ToString(), requestType = 0 }));
        }
        if (friend != null)
        {
            // this.friend already equals friend here; the block fills in the name, ID, remark and
            // head icon.
            this.friend = friend;
            widgetDir.GetComponent<Text>("pw_name").text = this.friend.rolename;
            widgetDir.GetComponent<Text>("pw_id").text = "ID:" + this.friend.roleid.ToString();
            // An empty remark shows the 暂无备注 placeholder, which OnClickReMark maps back to an
            // empty string.
            if (this.friend.remark == string.Empty)
            {
                transform.Find("pop_window/pw_remark").GetComponent<Text>().text = "暂无备注";
            }
            else
            {
                transform.Find("pop_window/pw_remark").GetComponent<Text>().text = this.friend.remark;
            }
            StartCoroutine(BundleLoader.LoadAssetAsync("headicon", this.friend.head_icon.ToString(), (obj) => { widgetDir.GetComponent<Image>("pw_head").sprite = obj as Sprite; }, typeof(Sprite)));
            // A friend shows friend_set and a temporary contact shows add_friend; when the data
            // comes from the server, neither branch runs and both buttons keep their prefab state.
            if (Model.User.Current.CurrentRole.friends.ContainsKey(this.friend.roleid))
            {
                widgetDir.GetComponent<Button>("friend_set").gameObject.SetActive(true);
                widgetDir.GetComponent<Button>("add_friend").gameObject.SetActive(false);
            }
            else if (Model.User.Current.CurrentRole.tempfriends.ContainsKey(this.friend.roleid))
            {
                widgetDir.GetComponent<Button>("friend_set").gameObject.SetActive(false);
                widgetDir.GetComponent<Button>("add_friend").gameObject.SetActive(true);
            }
        }

        widgetDir.GetComponent<Button>("player_message").onClick.AddListener(OnClickPlayerMessage);
        widgetDir.GetComponent<Button>("send_message").onClick.AddListener(OnClickSendMessage);
        widgetDir.GetComponent<Button>("friend_set").onClick.AddListener(OnClickFriendSet);
        widgetDir.GetComponent<Button>("add_friend").onClick.AddListener(OnClickAddFriend);
        widgetDir.GetComponent<Button>("pw_remark").onClick.AddListener(OnClickReMark);
        widgetDir.GetComponent<Button>("report").onClick.AddListener(OnClickReport);

    }

    private void OnClickClose()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// 查看玩家信息
    /// </summary>
    private void OnClickPlayerMessage()
    {
        // The detailed request, requestType 1, is sent only when the parent has no child named
        // player_info.
        if (this.transform.parent.Find("player_info") == null)
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST,
                                                             new PB_GetOtherPlayerInfo_Request { data = roleid.ToString(), requestType = 1 }));
        }

    }
    private void OnSeachResponse(NetPacket pkt)
    {
        if (pkt.errcode == 0)
        {
            PB_OtherPlayerInfo response = pkt.DecodePB<PB_OtherPlayerInfo>();
            // The two responseType values match the two requestType values this class sends: 1
            // from OnClickPlayerMessage and 0 from Start.
            if (response.responseType == 1)
            {
                Model.FriendInfo friend = new Model.FriendInfo();
                friend.roleid = response.userid;
                friend.rolename = response.name;
                friend.head_icon = response.useicon;
                friend.lv = (int)response.lv;
                friend.lvhistory = (int)response.lvhistory;
                friend.praise = response.thumbuptime;
                friend.skin = response.skins;
                friend.goldlimit = response.goldtoday;
                friend.battleInfo = response.battleinfo;
                friend.glamour = response.glamour;
                friend.guardvalue = response.guardvalue;
                friend.guardlist = response.guardlist;
                // recordlist is reversed in place before it is stored, so WinOtherPlayer receives
                // it in the opposite of the received order.
                response.recordlist.Reverse();
                friend.recordlist = response.recordlist;
                // The handler is unregistered before the detail window opens, which is why
                // OnDestroy checks for it before removing it again.
                Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_ROLEDATA_RESPONSE);
                WindowManager.CreateWindow("ui", "player_info", typeof(WinOtherPlayer), transform, WindowManager.WindowLayer.NormalUI, (obj) =>
                {
                    WinOtherPlayer item = obj as WinOtherPlayer;
                    item.friend = friend;
                });
                return;
            }
            if (response.responseType == 0)
            {
                // A new Friend is built from the reply; it joins tempfriends only if
                // OnClickSendMessage adds it later.
                this.friend = new Model.Friend();
                this.friend.roleid = roleid;
                this.friend.rolename = response.name;
                this.friend.head_icon = response.useicon;
                this.friend.level = (int)response.lv;
                this.friend.remark = string.Empty;
                this.friend.state = response.state;
                widgetDir.GetComponent<Text>("pw_name").text = this.friend.rolename;
                widgetDir.GetComponent<Text>("pw_id").text = "ID:" + this.friend.roleid.ToString();
                // remark was just set to empty, so the placeholder branch is the one taken.
                if (this.friend.remark == string.Empty)
                {
                    transform.Find("pop_window/pw_remark").GetComponent<Text>().text = "暂无备注";
                }
                else
                {
                    transform.Find("pop_window/pw_remark").GetComponent<Text>().text = this.friend.remark;
                }
                StartCoroutine(BundleLoader.LoadAssetAsync("headicon", this.friend.head_icon.ToString(), (obj) => { widgetDir.GetComponent<Image>("pw_head").sprite = obj as Sprite; }, typeof(Sprite)));
            }

        }
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    private void OnClickSendMessage()
    {
        if (friend == null)
        {
            return;
        }
        // A player found in neither friends nor tempfriends is added to tempfriends, so a later
        // popup for the same roleid finds the player locally in Start.
        if (!Model.User.Current.CurrentRole.friends.ContainsKey(roleid)
            && !Model.User.Current.CurrentRole.tempfriends.ContainsKey(roleid))
        {
            Model.User.Current.CurrentRole.tempfriends.Add(roleid, friend);
        }
        Messenger.Broadcast<long>("EVENT_CHAT_FLUSH_MSG", friend.roleid);
        OnClickClose();
    }
    /// <summary>
    /// 好友设置
    /// </summary>
    private void OnClickFriendSet()
    {
        WindowManager.CreateWindow("ui", "friendsetwindow", typeof(WinFriendSet), transform, WindowManager.WindowLayer.NormalUI, (obj) =>
        {
            WinFriendSet item = obj as WinFriendSet;
            // Friend is a reference type, so the settings window's flag toggles show up on this
            // same Friend object.
            item.friend = friend;
        });
    }
    /// <summary>
    /// 添加好友
    /// </summary>
    private void OnClickAddFriend()
    {
        // An existing friend only gets a tip. A blacklisted player gets an OK/Cancel box whose OK
        // removes the blacklist entry and sends the add request. Anyone else gets the request sent
        // directly.
        if (Model.User.Current.CurrentRole.friends.ContainsKey(friend.roleid))
        {
            WindowManager.ShowTip("提示", "对方已经是你的好友了", 3f);
        }
        else
        {
            if (Model.User.Current.CurrentRole.isinblacklist(roleid))
            {
                MessageBox mb = MessageBox.ShowMessageBox("提示", "该玩家在你的黑名单中，是否移除后重新添加", MessageBox.ButtonType.MB_OKCANCEL, false);
                mb.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
                {
                    OnClickRemoveBL(roleid);
                });
            }
            else
            {
                Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_ADDFRIEND_REQUEST,
                                                    new PB_Friend_Request { roleid = roleid }));
            }
        }
    }

    private void OnClickRemoveBL(long roleid)
    {
        // The loop breaks right after Remove, so the list is never enumerated after it changes,
        // and only the first matching entry is removed.
        foreach (PB_OtherPlayerInfo pb in Model.User.Current.CurrentRole.blacklist)
        {
            if (pb.userid == roleid)
            {
                Model.User.Current.CurrentRole.blacklist.Remove(pb);
                break;
            }
        }
        // The add request is sent whether or not a blacklist entry was found; this method changes
        // the blacklist only locally.
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_ADDFRIEND_REQUEST,
                                                    new PB_Friend_Request { roleid = roleid }));
    }
    /// <summary>
    /// 更改备注
    /// </summary>
    private void OnClickReMark()
    {
        Transform editor = transform.Find("pop_window/pw_change_remark");
        Transform label = transform.Find("pop_window/pw_remark");
        // The label's current text seeds the editor, and the placeholder string maps to empty.
        string str = label.GetComponent<Text>().text;
        if (str == "暂无备注")
        {
            str = string.Empty;
        }
        editor.Find("Placeholder").GetComponent<Text>().text = str;
        editor.GetComponent<InputField>().text = str;
        label.gameObject.SetActive(false);
        editor.gameObject.SetActive(true);
        editor.GetComponent<InputField>().ActivateInputField();
        // Listeners are cleared first so that repeated edits don't stack extra
        // OnFinishChangeRemake calls on one end-edit.
        editor.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
        editor.GetComponent<InputField>().onEndEdit.AddListener((value) => { OnFinishChangeRemake(); });
    }
    private void OnFinishChangeRemake()
    {
        Transform editor = transform.Find("pop_window/pw_change_remark");
        string newremark = editor.GetComponent<InputField>().text;
        // The remark is cut to 6 UTF-16 characters; for example, an 8-character entry shows a tip
        // and sends only its first 6 characters.
        if (newremark.Length > 6)
        {
            WindowManager.ShowTip("提示", "备注名最大长度为6个字", 3f);
            newremark = newremark.Substring(0, 6);
        }
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_UPDATE_FRIENDREMARK_REQUEST,
                                                        new PB_UpdateFriendRemark_Request { userid = roleid, remark = newremark }));
        // Saved for OnFriendRemarkSuccess, which applies it only on errcode 0.
        strnow = newremark;
    }
    private void OnFriendRemarkSuccess(NetPacket pkt)
    {
        if (pkt.errcode == 0)
        {
            Transform editor = transform.Find("pop_window/pw_change_remark");
            editor.GetComponent<InputField>().text = string.Empty;
            Transform label = transform.Find("pop_window/pw_remark");
            // friend.tran is the contact list entry, whose contact_id text shows the remark, or
            // the role name when the remark is empty.
            friend.remark = strnow;
            if (strnow == string.Empty)
            {
                label.GetComponent<Text>().text = "暂无备注";
                friend.tran.Find("contact_id").GetComponent<Text>().text = friend.rolename;
            }
            else
            {
                label.GetComponent<Text>().text = strnow;
                friend.tran.Find("contact_id").GetComponent<Text>().text = strnow;
            }
            editor.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
            Messenger.Broadcast<long>("EVENT_CHAT_FLUSH_RIGHT", friend.roleid);
        }
        else
        {
            WindowManager.ShowTip("提示", "无法对该玩家添加备注，因为他不是你的好友", 3f);
            transform.Find("pop_window/pw_remark").GetComponent<Text>().text = "暂无备注";
            transform.Find("pop_window/pw_remark").gameObject.SetActive(true);
            transform.Find("pop_window/pw_change_remark").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 举报
    /// </summary>
    private void OnClickReport()
    {
        // Scans the blacklist by userid; a player already on it only gets a tip.
        bool isin = false;
        foreach (PB_OtherPlayerInfo pb in Model.User.Current.CurrentRole.blacklist)
        {
            if (pb.userid == friend.roleid)
            {
                isin = true;
                break;
            }
        }
        if (!isin)
        {
            MessageBox mb = MessageBox.ShowMessageBox("提示", "是否确认将他加入黑名单", MessageBox.ButtonType.MB_OKCANCEL, false);
            // OK sends the blacklist request, and Cancel opens the report window for the same
            // friend.
            mb.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
            {
                OnClickSureBlackList();
            });
            mb.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, () =>
            {
                WindowManager.CreateWindow("ui", "report", typeof(WinReport), null, WindowManager.WindowLayer.NormalUI, (obj) => { (obj as WinReport).friend = friend; });
            });
        }
        else
        {
            WindowManager.ShowTip("提示", "该玩家已经是黑名单成员了", 3f);
        }
    }
    private void OnClickSureBlackList()
    {
        // The reply is handled by OnBlackListResponse.
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_ADDBLACKLIST_REQUEST,
                                                       new PB_Friend_Request { roleid = friend.roleid }));
    }
    private void OnBlackListResponse(NetPacket pkt)
    {
        if (pkt.errcode == 0)
        {
            ApiRequest.SendEvent("AddBlackList", "拉黑玩家", null, 1);
            WindowManager.ShowTip("提示", "拉黑成功", 3f);

            // On success, the player is appended to the local blacklist as a PB_OtherPlayerInfo
            // that carries only the icon, id, name and level.
            PB_OtherPlayerInfo blackPlayer = new PB_OtherPlayerInfo();
            blackPlayer.useicon = friend.head_icon;
            blackPlayer.userid = friend.roleid;
            blackPlayer.name = friend.rolename;
            blackPlayer.lv = friend.level;
            Model.User.Current.CurrentRole.blacklist.Add(blackPlayer);

            // The two checks run independently, so the player is removed from friends and from
            // tempfriends alike, each time with the message-map entry, stored messages and list
            // entry.
            if (Model.User.Current.CurrentRole.friends.ContainsKey(friend.roleid))
            {
                Model.Friend removeF = Model.User.Current.CurrentRole.friends[friend.roleid];
                Model.User.Current.CurrentRole.friends.Remove(friend.roleid);
                Model.User.Current.CurrentRole.chatmsg.MsgMap.Remove(friend.roleid);
                Model.User.Current.CurrentRole.chatmsg.ClearMessage(friend.roleid);
                Destroy(removeF.tran.gameObject);
            }
            if (Model.User.Current.CurrentRole.tempfriends.ContainsKey(friend.roleid))
            {
                Model.Friend removeF = Model.User.Current.CurrentRole.tempfriends[friend.roleid];
                Model.User.Current.CurrentRole.tempfriends.Remove(friend.roleid);
                Model.User.Current.CurrentRole.chatmsg.MsgMap.Remove(friend.roleid);
                Model.User.Current.CurrentRole.chatmsg.ClearMessage(friend.roleid);
                Destroy(removeF.tran.gameObject);
            }
            Destroy(gameObject);
        }
    }
}
