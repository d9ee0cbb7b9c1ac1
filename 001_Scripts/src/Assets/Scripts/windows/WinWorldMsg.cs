/*
 * Runs the world-chat panel: a history list of broadcast messages, a composer for sending one, and
 * a live feed of new ones. Start caches the UI parts, fills the list from the role's stored
 * broadcast messages, shows the horn count, calls register to hook four server messages and two
 * messenger events, then slides the panel in. Sending spends a horn from broadcastnum or offers to
 * buy one, and new messages arrive through FlashWorldMessage and are appended below the old ones.
 * destory unhooks everything and runs from OnDestroy and just before the player-info window opens.
 */
using Model;
using Net;
using PBMessage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinWorldMsg : MonoBehaviour
{
    long lastmsgtime;

    Text broadcastnum;

    Button send;
    Transform msglist;

    Button hide;

    Transform mask;

    Transform Fabroadcast;
    Button closebc;
    InputField input;
    Text wordnum;
    Button submit;

    /// <summary>
    /// Row templates; every message row, from history or live, is cloned from temp1.
    /// </summary>
    GameObject temp1;
    GameObject temp2;
    GameObject temp3;

    /// <summary>
    /// Owns the messenger subscriptions so destory can drop them all with one RemoveAllListener
    /// call.
    /// </summary>
    Messenger.Listener listener = new Messenger.Listener();

    /// <summary>
    /// Shop item id that OnClickBuyBroadcast sends to buy one horn.
    /// </summary>
    public const long BroadcastId = 10000007;

    void OpenVideo()
    {
        // Cancelling first stops an unfinished slide in the other direction from fighting this
        // one; only tweens on mask are cancelled, not the bg fade.
        LeanTween.cancel(mask.gameObject);

        LeanTween.move(mask.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.3f);
        LeanTween.alpha(transform.Find("bg").GetComponent<RectTransform>(), 0.5529412f, 0.3f);
    }

    private void CloseVideo()
    {
        LeanTween.cancel(mask.gameObject);

        // Moves the panel back to x = -625 over 0.3 s, the same time CloseDelay waits before
        // destroying the window.
        LeanTween.move(mask.GetComponent<RectTransform>(), new Vector3(-625, 0, 0), 0.3f);
        LeanTween.alpha(transform.Find("bg").GetComponent<RectTransform>(), 0, 0.3f);
    }

    void Start()
    {
        mask = transform.Find("mask");

        broadcastnum = transform.Find("mask/msghis/trumphas/num").GetComponent<Text>();

        send = transform.Find("mask/msghis/send").GetComponent<Button>();
        msglist = transform.Find("mask/msghis/msgmask/msglist");

        hide = transform.Find("mask/hide").GetComponent<Button>();

        Fabroadcast = transform.Find("Fabroadcast");
        closebc = Fabroadcast.Find("top/close").GetComponent<Button>();

        input = Fabroadcast.Find("input&publish/InputField").GetComponent<InputField>();
        wordnum = Fabroadcast.Find("input&publish/numtips").GetComponent<Text>();
        submit = Fabroadcast.Find("input&publish/submit").GetComponent<Button>();

        temp1 = msglist.Find("temp").gameObject;
        temp2 = msglist.Find("tempself").gameObject;
        temp3 = msglist.Find("temptime").gameObject;

        send.onClick.AddListener(OnClickSend);
        closebc.onClick.AddListener(OnCloseBc);
        input.onValueChanged.AddListener(OnInputValueChaged);

        submit.onClick.AddListener(OnClickSubmit);

        hide.onClick.AddListener(OnClickHide);

        LoadMsg();
        if (User.Current.CurrentRole.worldmsg.broadcastmsg.Count != 0)
        {
            MsgStruct last = User.Current.CurrentRole.worldmsg.broadcastmsg[User.Current.CurrentRole.worldmsg.broadcastmsg.Count - 1];
        }

        // ReceiveItemChange rewrites this label from the same count whenever a MainRoleItemChange
        // event fires.
        broadcastnum.text = "×" + User.Current.CurrentRole.broadcastnum;

        register();

        OpenVideo();
    }

    public void register()
    {
        //接收世界信息监听
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SEND_WORLDCHAT_RESPONSE, SendWorldMsgSucess);

        Main.gameClient.Handlers.Add(PBMessageID.MSG_ROLEDATA_RESPONSE, OnSeachResponse);

        Main.gameClient.Handlers.Add(PBMessageID.MSG_SHOPBUY_RESPONSE, BuyBack);

        Main.gameClient.Handlers.Add(PBMessageID.MSG_SEAL_HORN_NOTIFY, HornNotify);
        
        listener.AddListener<MsgStruct>("EVENT_WORLD_MESSAGE_GET", FlashWorldMessage);

        // ReceiveItemChange ignores the three values and rereads the stored horn count.
        listener.AddListener<long, long, long>("MainRoleItemChange", (long id, long num, long dlt) => { ReceiveItemChange(id, num, dlt); });
    }

    public void destory()
    {
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SEND_WORLDCHAT_RESPONSE);

        Main.gameClient.Handlers.Remove(PBMessageID.MSG_ROLEDATA_RESPONSE);

        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SHOPBUY_RESPONSE);

        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SEAL_HORN_NOTIFY);

        listener.RemoveAllListener();
    }

    private void OnDestroy()
    {
        destory();
    }

    void ReceiveItemChange(long id, long num, long dlt)
    {
        // Unity's bool test on an Object is false once the Text has been destroyed, so a late
        // event leaves the dead label alone.
        if (broadcastnum)
        {
            broadcastnum.text = "×" + User.Current.CurrentRole.broadcastnum;
        }
    }

    void LoadMsg()
    {
        LoadMsgList(User.Current.CurrentRole.worldmsg.broadcastmsg);
    }

    void OnClickSend()
    {
        Fabroadcast.gameObject.SetActive(true);
    }

    void OnCloseBc()
    {
        Fabroadcast.gameObject.SetActive(false);
    }

    void OnInputValueChaged(string s)
    {
        // 58 is the same limit OnClickSubmit enforces; with 10 characters typed the label shows
        // 48, and it goes negative past the limit.
        wordnum.text = "你还可以输入" + (58 - input.text.Length) + "字";
    }

    void OnClickSubmit()
    {
        string s = input.text;

        if (s == string.Empty)
        {
            WindowManager.ShowTip("提示", "不可以发送空消息", 2f);
            return;
        }

        if (s.Length > 58)
        {
            WindowManager.ShowTip("提示", "超出字数限制", 2f);
            return;
        }

        // With no horns left nothing is sent: the player can buy one, priced from shop item 21, or
        // give up. After a purchase they must press submit again, because BuyBack only reports
        // failures.
        if (User.Current.CurrentRole.broadcastnum == 0)
        {
            MessageBox mb = MessageBox.ShowMessageBox("提示", "喇叭不足，是否消耗<color=#ffd800>" + Config.ShopItem.GetItem(21).price + "宝石</color>购买", MessageBox.ButtonType.MB_OKCANCEL);

            mb.SetButtonMessage(MessageBox.ButtonID.IDOK, () => 
            {
                OnClickBuyBroadcast(); 
            });
            mb.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, () => 
            {
                OnClickGiveUpBroadcast();
            });
        }
        else
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SEND_WORLDCHAT_REQUEST, new PB_FriendMessage_Request()
            {
                userid = User.Current.CurrentRole.user_id,
                message = s
            }));
        }

    }
    
    void OnClickBuyBroadcast()
    {
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SHOPBUY_REQUEST, new PB_ShopBuy_Request()
        {
            shoptype = (long)SHOP_TYPE.SHOP_TYPE_SEAL,
            itemid = BroadcastId,
            itemnum = 1
        }));
    }

    void OnClickGiveUpBroadcast()
    {
        Fabroadcast.gameObject.SetActive(false);
    }

    void BuyBack(NetPacket p)
    {
        // Any nonzero errcode is reported as insufficient balance.
        if (p.errcode != 0)
        {
            WindowManager.ShowTip("提示", "余额不足，购买失败", 3f);
        }
    }

    void OnClickHide()
    {
        CloseVideo();

        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }
        // Destruction waits 0.3 s so the slide-out started by CloseVideo can finish; a repeated
        // click restarts the wait.
        coroutineDelayHide = StartCoroutine(CloseDelay());
    }

    Coroutine coroutineDelayHide;

    IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(0.3f);

        Destroy(gameObject);
    }
    
    void LoadMsgList(List<MsgStruct> msg)
    {
        float height = 0;
        //加载对方信息
        foreach (var item in msg)
        {
            GameObject temp = temp1;
            GameObject obj = GameObject.Instantiate(temp);

            obj.transform.Find("infobg/info/name").GetComponent<Text>().text = item.name;

            // Compares calendar dates only: two or more dates back shows 一天前, the previous date
            // shows 昨天, and today shows HH:mm. A message sent at 23:50 and read at 00:10 differs
            // by one date and shows 昨天.
            if ((System.DateTime.Now.Date - ChatMessage.ConvertStringToDateTime(item.time + "").Date).Days > 1)
                obj.transform.Find("infobg/temptime").GetComponent<Text>().text = "一天前";
            else if ((System.DateTime.Now.Date - ChatMessage.ConvertStringToDateTime(item.time + "").Date).Days == 1)
                obj.transform.Find("infobg/temptime").GetComponent<Text>().text = "昨天";
            else obj.transform.Find("infobg/temptime").GetComponent<Text>().text = ChatMessage.ConvertStringToDateTime(item.time + "").ToString("HH:mm");

            // Resizes the name box to the text's preferred width while keeping its height.
            obj.transform.Find("infobg/info/name").GetComponent<RectTransform>().sizeDelta = new Vector2(obj.transform.Find("infobg/info/name").GetComponent<Text>().preferredWidth, obj.transform.Find("infobg/info/name").GetComponent<RectTransform>().sizeDelta.y);

            // The icon index is the head value modulo 1400000 minus one, so head 1400003 selects
            // iconhead[2].
            obj.transform.Find("infobg/head/icon").GetComponent<Image>().sprite = IconList.iconhead[(item.head % 1400000) - 1];

            //加载显示段位和等级
            Transform levelinfo = obj.transform.Find("infobg/info/grade");
            // Icon, tag and star count all come from the level row for item.lv; rank starts at 1,
            // hence the minus one.
            levelinfo.Find("icon").GetComponent<Image>().sprite = IconList.iconsmall[Config.PlayerLevel.GetItem(item.lv).rank - 1];
            levelinfo.Find("tag").GetComponent<Text>().text = Config.PlayerLevel.GetItem(item.lv).describe;
            levelinfo.Find("stars/Text").GetComponent<Text>().text = "×" + Config.PlayerLevel.GetItem(item.lv).star;

            obj.transform.Find("msgbg/msg").GetComponent<Text>().text = item.msg;

            // Each row counts as 154.18 high plus 20 spacing, and a final 20 is added after the
            // loop: 3 messages give 3 × 174.18 + 20 = 542.54, and an empty list gives 20.
            float h = 154.18f;
            height += (h+20);

            obj.transform.SetParent(msglist, false);
            obj.SetActive(true);
        }

        //计算高度子节点一个高度一个距离的margin
        height += 20;

        // Sets the content height so the scroll area covers every row.
        msglist.GetComponent<RectTransform>().sizeDelta = new Vector2(msglist.GetComponent<RectTransform>().sizeDelta.x, height);

        Vector3 pos = msglist.GetComponent<RectTransform>().transform.position;
        msglist.GetComponent<RectTransform>().transform.position = new Vector3(pos.x, pos.y, pos.z);
    }

    void OnClickSeachInfo(long roleid)
    {
        //如果已经有就没有必要创建了
        if (transform.parent.Find("player_info") == null)
        {
            // The request is sent only when no player_info window exists beside this one, so
            // repeated clicks don't open duplicates.
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST, new PB_GetOtherPlayerInfo_Request()
            {
                data = roleid.ToString(),
                requestType = (long)SeachType.seachtype__ID
            }));
        }
    }

    void OnSeachResponse(NetPacket pkt)
    {
        if (pkt.errcode == 0)
        {
            PB_OtherPlayerInfo info = pkt.DecodePB<PB_OtherPlayerInfo>();

            // Only Player_Info replies are acted on; other response types and nonzero errcodes are
            // ignored.
            if (info.responseType == (long)SeachBackType.Player_Info)
            {
                Model.FriendInfo friend = new Model.FriendInfo();
                friend.roleid = info.userid;
                friend.rolename = info.name;
                friend.head_icon = info.useicon;
                friend.lv = (int)info.lv;
                friend.lvhistory = (int)info.lvhistory;
                friend.praise = info.thumbuptime;
                friend.skin = info.skins;
                friend.goldlimit = info.goldtoday;
                friend.battleInfo = info.battleinfo;
                friend.glamour = info.glamour;
                friend.guardvalue = info.guardvalue;
                friend.guardlist = info.guardlist;

                info.recordlist.Reverse(); // 是从最前面的位置开始插入的，这里反过来再次翻转一次
                friend.recordlist = info.recordlist;

                // Unhooks this panel's handlers and listeners before the player-info window opens,
                // so from then on it gets no chat replies, purchase results, horn notices or
                // item-change updates.
                destory();

                // 加载查看界面
                WindowManager.CreateWindow("ui", "player_info", typeof(WinOtherPlayer), null, WindowManager.WindowLayer.NormalUI,
                    (UnityEngine.Object obj) => 
                    {
                        var winOtherPlayer = obj as WinOtherPlayer;
                        winOtherPlayer.friend = friend;
                        // OpenTrans gives WinOtherPlayer a reference to this panel.
                        winOtherPlayer.OpenTrans = transform;
                    });
            }
        }
    }

    void SendWorldMsgSucess(NetPacket p)
    {
        if (p.errcode == 0)
        {
            // Only a successful send clears the input and hides the composer; on failure the text
            // stays so it can be sent again. The list is not changed here.
            input.text = string.Empty;
            Fabroadcast.gameObject.SetActive(false);
        }
        else WindowManager.ShowTip((int)p.errcode, 2f);
    }

    void FlashWorldMessage(MsgStruct ms)
    {
        GameObject temp = temp1;
        GameObject obj = GameObject.Instantiate(temp);

        obj.transform.Find("infobg/info/name").GetComponent<Text>().text = ms.name;

        if ((System.DateTime.Now.Date - ChatMessage.ConvertStringToDateTime(ms.time + "").Date).Days > 1)
            obj.transform.Find("infobg/temptime").GetComponent<Text>().text = "一天前";
        else if ((System.DateTime.Now.Date - ChatMessage.ConvertStringToDateTime(ms.time + "").Date).Days == 1)
            obj.transform.Find("infobg/temptime").GetComponent<Text>().text = "昨天";
        else obj.transform.Find("infobg/temptime").GetComponent<Text>().text = ChatMessage.ConvertStringToDateTime(ms.time + "").ToString("HH:mm");

        obj.transform.Find("infobg/info/name").GetComponent<RectTransform>().sizeDelta = new Vector2(obj.transform.Find("infobg/info/name").GetComponent<Text>().preferredWidth, obj.transform.Find("infobg/info/name").GetComponent<RectTransform>().sizeDelta.y);

        obj.transform.Find("infobg/head/icon").GetComponent<Image>().sprite = IconList.iconhead[(ms.head % 1400000) - 1];

        //加载显示段位和等级
        Transform levelinfo = obj.transform.Find("infobg/info/grade");
        levelinfo.Find("icon").GetComponent<Image>().sprite = IconList.iconsmall[Config.PlayerLevel.GetItem(ms.lv).rank - 1];
        levelinfo.Find("tag").GetComponent<Text>().text = Config.PlayerLevel.GetItem(ms.lv).describe;
        levelinfo.Find("stars/Text").GetComponent<Text>().text = "×" + Config.PlayerLevel.GetItem(ms.lv).star;

        obj.transform.Find("msgbg/msg").GetComponent<Text>().text = ms.msg;

        float h = 154.18f;
        // Unlike LoadMsgList, the live row gets an explicit 544 × 154.18 size, and the content
        // grows by one 174.18 step from its current height instead of being recomputed.
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(544, h);
        float height = msglist.GetComponent<RectTransform>().sizeDelta.y;
        height += (h + 20);
        msglist.GetComponent<RectTransform>().sizeDelta = new Vector2(msglist.GetComponent<RectTransform>().sizeDelta.x, height);

        Vector3 pos = msglist.GetComponent<RectTransform>().transform.position;
        msglist.GetComponent<RectTransform>().transform.position = new Vector3(pos.x, pos.y, pos.z);

        //不删除老数据加在末尾
        obj.transform.SetParent(msglist, false);
        obj.SetActive(true);
    }

    void HornNotify(NetPacket pkt)
    {
        if (pkt.errcode == 0)
        {
            PB_Seal_Role_Notify seal = pkt.DecodePB<PB_Seal_Role_Notify>();
            // The Unix epoch shifted into the local time zone, so the ban end prints in local
            // time.
            System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

            // Appending seven zeros multiplies seconds by 10,000,000, the number of 100 ns ticks
            // in a second; sealtime 3600 becomes 36,000,000,000 ticks, one hour after the epoch.
            long players = long.Parse(seal.sealtime + "0000000");
            System.TimeSpan ts = new System.TimeSpan(players);

            WindowManager.ShowTip("提示", "您因为发布违规信息而被系统禁言至" + startTime.Add(ts) + "，如有疑问请联系客服", 3f);
        }
    }

}
