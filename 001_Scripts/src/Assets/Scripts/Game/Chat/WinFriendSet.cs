/*
 * Shows a settings panel for one friend, held in the public friend field, which the opener must
 * set before Start runs. Awake registers network handlers for the pin-to-top, do-not-disturb and
 * delete-friend responses, and OnDestroy removes them by message ID. Each slider click sends a
 * request built from the friend's current flag. The matching response handler flips that flag
 * locally only when errcode is zero. Clearing chat and deleting the friend share the clear_warning
 * confirmation panel, whose submit and back buttons are rewired each time it opens.
 */
using Net;
using PBMessage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinFriendSet : MonoBehaviour
{
    /// <summary>
    /// Assigned in the creating window's callback, as in WinPop.OnClickFriendSet, before Start
    /// reads it; onTop and noDisturbing are treated as 0 or non-zero flags.
    /// </summary>
    public Model.Friend friend;
    private WidgetDictionary widgetDir;
    /// <summary>
    /// Handle of the running close-delay coroutine, kept so that a repeated close click restarts
    /// the delayed Destroy instead of stacking a second one.
    /// </summary>
    private Coroutine coroutineDelayHide;


    // Use this for initialization
    void Awake()
    {
        widgetDir = transform.GetComponent<WidgetDictionary>();
        register();
    }

    private void register()
    {
        // Handlers are keyed by message ID, so every matching response goes to this instance until
        // OnDestroy removes these entries.
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SETTOP_RESPONSE, new NetClient.PacketHandler(OnSetTopSucess));
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_NOTINTERRUPT_RESPONSE, new NetClient.PacketHandler(OnNoDisturbingSucess));
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_DELFRIEND_RESPONSE, new NetClient.PacketHandler(OnDeleteFriendSuccess));
    }
    private void OnDestroy()
    {
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SETTOP_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_NOTINTERRUPT_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_DELFRIEND_RESPONSE);
    }

    // Use this for initialization
    void Start()
    {
        widgetDir.GetComponent<Text>("id").text = friend.rolename;
        // The head sprite loads asynchronously from the headicon bundle by the icon number as
        // text, so the Image is set only when the callback runs, after Start has returned.
        StartCoroutine(BundleLoader.LoadAssetAsync("headicon", friend.head_icon.ToString(), (obj) => { widgetDir.GetComponent<Image>("head").sprite = obj as Sprite; }, typeof(Sprite)));

        widgetDir.GetComponent<Button>("fsw_close").onClick.AddListener(OnClickClose);
        SliderButton cot = widgetDir.GetComponent<SliderButton>("cot_slideButton");
        // Each slider starts from the friend's flag; OnChange only sends a request, and the flag
        // itself changes in the response handler.
        cot.changeState(friend.onTop);
        cot.OnChange.AddListener(() => { OnClickChatOnTop(); });
        SliderButton nd = widgetDir.GetComponent<SliderButton>("nd_slideButton");
        nd.changeState(friend.noDisturbing);
        nd.OnChange.AddListener(() => { OnClickNoDisturbing(); });
        widgetDir.GetComponent<Button>("clear_button").onClick.AddListener(OnClickClearMessage);
        widgetDir.GetComponent<Button>("fsw_delete_friend").onClick.AddListener(OnClickDeleteFriend);
    }

    private void OnClickClose()
    {
        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }
        // The fades below last 0.2 s, the same as the wait in CloseDelay, so the object is
        // destroyed as the fade ends.
        coroutineDelayHide = StartCoroutine(CloseDelay());
        LeanTween.alpha(transform.GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1, 0, 0));
        LeanTween.alpha(transform.Find("mask").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(0.003921569f, 0, 0));
    }
    private IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(gameObject);
    }

    private void OnClickChatOnTop()
    {
        // The request asks for the opposite of the current flag: onTop 0 sends setstate 1, and any
        // other value sends setstate 0. Settype 0 here and settype 1 in OnClickNoDisturbing tell
        // the two settings apart in the shared request type.
        if (friend.onTop == 0)
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_SETTOP_REQUEST,
                                                            new PB_UpdateFriendSetting_Request { userid = friend.roleid, setstate = 1, settype = 0 }));
        }
        else
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_SETTOP_REQUEST,
                                                            new PB_UpdateFriendSetting_Request { userid = friend.roleid, setstate = 0, settype = 0 }));
        }

    }
    private void OnSetTopSucess(NetPacket pkt)
    {
        // On success the local flag is toggled to mirror the setstate derived in OnClickChatOnTop:
        // onTop 0 sent setstate 1 and becomes 1 here. Listeners are then told to refresh.
        if (pkt.errcode == 0)
        {
            if (friend.onTop == 0)
            {
                friend.onTop = 1;
            }
            else
            {
                friend.onTop = 0;
            }
            Messenger.Broadcast("EVENT_CHAT_FLUSH_LEFT");
        }
    }

    private void OnClickNoDisturbing()
    {
        if (friend.noDisturbing == 0)
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_NOTINTERRUPT_REQUEST,
                                                            new PB_UpdateFriendSetting_Request { userid = friend.roleid, setstate = 1, settype = 1 }));
        }
        else
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_NOTINTERRUPT_REQUEST,
                                                            new PB_UpdateFriendSetting_Request { userid = friend.roleid, setstate = 0, settype = 1 }));
        }
    }
    private void OnNoDisturbingSucess(NetPacket pkt)
    {
        // Same toggle as OnSetTopSucess, but with no broadcast afterwards.
        if (pkt.errcode == 0)
        {
            if (friend.noDisturbing == 0)
            {
                friend.noDisturbing = 1;
            }
            else
            {
                friend.noDisturbing = 0;
            }
        }
    }


    private void OnClickClearMessage()
    {
        // clear_warning is shared with OnClickDeleteFriend, so RemoveAllListeners runs before
        // AddListener to leave only this action on submit and back.
        Transform clearC = transform.Find("clear_warning");
        clearC.Find("title").GetComponent<Text>().text = "你确定要清空与 <color=#fdbe44>" + friend.rolename + "</color> \n的聊天记录吗？";
        Button sure = clearC.Find("submit").GetComponent<Button>();
        sure.onClick.RemoveAllListeners();
        sure.onClick.AddListener(OnSureClear);
        Button cancel = clearC.Find("back").GetComponent<Button>();
        cancel.onClick.RemoveAllListeners();
        cancel.onClick.AddListener(OnNotClear);

        clearC.gameObject.SetActive(true);
    }
    private void OnSureClear()
    {
        // Clearing is local only: no packet is sent, the stored messages for this roleid are
        // cleared, and listeners receive the roleid.
        Model.User.Current.CurrentRole.chatmsg.ClearMessage(friend.roleid);
        Messenger.Broadcast<long>("EVENT_CHAT_FLUSH_CLEAR", friend.roleid);
        transform.Find("clear_warning").gameObject.SetActive(false);
    }
    private void OnNotClear()
    {
        transform.Find("clear_warning").gameObject.SetActive(false);
    }

    private void OnClickDeleteFriend()
    {
        Transform clearC = transform.Find("clear_warning");
        clearC.Find("title").GetComponent<Text>().text = "确实要解除与 <color=#fdbe44>" + friend.rolename + "</color> \n的好友关系吗？";
        Button sure = clearC.Find("submit").GetComponent<Button>();
        sure.onClick.RemoveAllListeners();
        sure.onClick.AddListener(OnSureDelete);
        Button cancel = clearC.Find("back").GetComponent<Button>();
        cancel.onClick.RemoveAllListeners();
        cancel.onClick.AddListener(OnNotClear);

        clearC.gameObject.SetActive(true);
    }
    /// <summary>
    /// Only sends the request; the confirmation panel stays open until OnDeleteFriendSuccess hides
    /// it.
    /// </summary>
    private void OnSureDelete()
    {
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_DELFRIEND_REQUEST,
                                                            new PB_Friend_Request { roleid = friend.roleid }));
    }
    private void OnDeleteFriendSuccess(NetPacket pkt)
    {
        if (pkt.errcode == 0)
        {
            // The removed id comes from the response's userdata, not from the friend field, and
            // the indexer lookup expects that id to be in friends.
            PB_Response response = pkt.DecodePB<PB_Response>();
            long userid = response.userdata;
            // The Friend object is kept before removal so that its list entry transform, tran, can
            // be destroyed afterwards.
            Model.Friend f = Model.User.Current.CurrentRole.friends[userid];
            Model.User.Current.CurrentRole.friends.Remove(userid);
            // Both the message-map entry and the stored messages for the id are dropped.
            Model.User.Current.CurrentRole.chatmsg.MsgMap.Remove(userid);
            Model.User.Current.CurrentRole.chatmsg.ClearMessage(userid);
            Destroy(f.tran.gameObject);
            transform.Find("clear_warning").gameObject.SetActive(false);
            // Unity's Destroy is deferred to the end of the frame, so transform and
            // transform.parent are still usable in the lines below.
            Destroy(gameObject);

            // If the parent has a child named popwindow, it is destroyed along with this panel.
            Transform po = transform.parent.Find("popwindow");
            if (po != null)
            {
                Destroy(po.gameObject);
            }

            // Listeners receive friend.roleid, while the dictionary removals above used the
            // response's userdata.
            Messenger.Broadcast<long>("EVENT_CHAT_FLUSH_DELETE", friend.roleid);
        }
    }

}
