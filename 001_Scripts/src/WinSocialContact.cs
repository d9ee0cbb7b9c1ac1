/*
 * Runs a social contacts window with a find-friend panel and three server-fed lists: followed
 * players, fans and the blacklist. Start wires the left menu buttons and registers five packet
 * handlers on the shared game client, and OnDestroy removes them again. Picking a list highlights
 * its button and sends a list request. RecvSociaInfo then relabels the row template, throws away
 * the old rows and builds one row per returned role, keeping each user ID with its row in
 * SociaInfoList. A row button opens a confirm dialog that sends an action request, and each action
 * response removes that user's row.
 */
using PBMessage;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinSocialContact : Window
{
    Button findfriend;                      // 查找好友按钮
    Button focus;                           // 关注按钮
    Button fans;                            // 粉丝按钮
    Button blacklist;                       // 黑名单按钮
    Button newfans;                         // 新增粉丝按钮
    GameObject FindFriend_info;             // 查找好友数据
    GameObject InfoData;                    // 其他数据
    /// <summary>
    /// Template row under the grid. Its "more"/"more1" labels are set for the list type before any
    /// rows are cloned from it.
    /// </summary>
    Transform infoclone;
    /// <summary>
    /// One entry per row now on screen. It pairs a user ID with its row so that action responses
    /// can find and destroy that row.
    /// </summary>
    List<SociaInfo> SociaInfoList = new List<SociaInfo>();

    /// <summary>
    /// The values 0–2 are sent as the request's userdata and compared with the response's
    /// socialtype.
    /// </summary>
    public enum SOCIAL_LIST
    {
        SOCIAL_ATTENTION,   // 关注
        SOCIAL_FANS,        // 粉丝
        SOCIAL_BLACK,       // 黑名单
    }

    private class SociaInfo
    {
        public long userid;
        public Transform tran;
    }

    /// <summary>
    /// This window sends only the first four values, cast to int into the request's action field.
    /// </summary>
    public enum SOCIAL_ACTION
    {
        SOCIAL_DO_TOATTENTION = 0,  // 关注
        SOCIAL_DO_UNATTENTION = 1,  // 取消关注
        SOCIAL_DO_TOBLACK = 2,      // 拉进黑名单
        SOCIAL_DO_UNBLACK = 3,      // 从黑名单移除
        SOCIAL_NEW_FAN = 4,         // 添加粉丝
        SOCIAL_DEL_FAN = 5,         // 移除粉丝
    }
    void Start()
    {
        // Handlers are added here and removed in OnDestroy, so responses reach this window only
        // while it exists.
        RegisterReturnEvent();

        transform.Find("Top/title/Close").GetComponent<Button>().onClick.AddListener(OnClickClose);
        findfriend = transform.Find("Left/social/findfriend").GetComponent<Button>();
        findfriend.onClick.AddListener(OnFindFriend);
        focus = transform.Find("Left/social/focus").GetComponent<Button>();
        focus.onClick.AddListener(OnFocus);
        fans = transform.Find("Left/social/fans").GetComponent<Button>();
        fans.onClick.AddListener(OnFans);
        blacklist = transform.Find("Left/social/blacklist").GetComponent<Button>();
        blacklist.onClick.AddListener(OnBlackList);
        newfans = transform.Find("Left/social/newfans").GetComponent<Button>();
        newfans.onClick.AddListener(OnNewFans);

        // This panel and the ScrollRect list are never shown together: setMenuButton shows one and
        // hides the other.
        FindFriend_info = transform.Find("Mid/FindFriend").gameObject;
        InfoData = transform.Find("Mid/ScrollRect").gameObject;
        infoclone = transform.Find("Mid/ScrollRect/Grid/temp");

        // 默认查找好友
        setMenuButton(true, false, false, false, false);
    }

    private void RegisterReturnEvent()
    {
        // Each response message ID maps to one handler. These five IDs must match the ones removed
        // in UnRegisterReturnEvent.
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SOCIAL_GETSOCIAL_RESPONSE, new Net.NetClient.PacketHandler(RecvSociaInfo));
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SOCIAL_ATTENTION_RESPONSE, new Net.NetClient.PacketHandler(RecvFollow));
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SOCIAL_UNATTENTION_RESPONSE, new Net.NetClient.PacketHandler(RecvUnFollow));
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SOCIAL_TOBLACK_RESPONSE, new Net.NetClient.PacketHandler(RecvPullBlack));
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SOCIAL_UNBLACK_RESPONSE, new Net.NetClient.PacketHandler(RecvUnPullBlack));
    }
    private void UnRegisterReturnEvent()
    {
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SOCIAL_GETSOCIAL_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SOCIAL_ATTENTION_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SOCIAL_UNATTENTION_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SOCIAL_TOBLACK_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SOCIAL_UNBLACK_RESPONSE);
    }

    /// <summary>
    /// 查找好友按钮
    /// </summary>
    public void OnFindFriend()
    {
        // Find friend and new fans only switch the highlight and send no request.
        setMenuButton(true, false, false, false, false);
    }
    /// <summary>
    /// 关注按钮
    /// </summary>
    public void OnFocus()
    {
        setMenuButton(false, true, false, false, false);
        // The highlight changes at once. The rows are replaced only when the response arrives in
        // RecvSociaInfo.
        sendSocialContactData((int)SOCIAL_LIST.SOCIAL_ATTENTION);
    }
    /// <summary>
    /// 粉丝按钮
    /// </summary>
    public void OnFans()
    {
        setMenuButton(false, false, true, false, false);
        sendSocialContactData((int)SOCIAL_LIST.SOCIAL_FANS);
    }
    public void OnBlackList()
    {
        setMenuButton(false, false, false, true, false);
        sendSocialContactData((int)SOCIAL_LIST.SOCIAL_BLACK);
    }

    /// <summary>
    /// 新增粉丝
    /// </summary>
    public void OnNewFans()
    {
        setMenuButton(false, false, false, false, true);
    }
    /// <summary>
    /// 控制菜单按钮高亮状态
    /// </summary>
    public void setMenuButton(bool FindFriend, bool Focus, bool Fans, bool BlackList, bool NewFans)
    {
        // Each menu button has a "yes" child that acts as its highlight. Every call site here
        // passes exactly one true flag.
        findfriend.transform.Find("yes").gameObject.SetActive(FindFriend);
        focus.transform.Find("yes").gameObject.SetActive(Focus);
        fans.transform.Find("yes").gameObject.SetActive(Fans);
        blacklist.transform.Find("yes").gameObject.SetActive(BlackList);
        newfans.transform.Find("yes").gameObject.SetActive(NewFans);

        FindFriend_info.SetActive(FindFriend);
        // Every tab except find friend shows the scroll list. New fans sends no request, so it
        // shows whatever rows are already there.
        InfoData.SetActive(!FindFriend);
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    void OnClickClose()
    {
        // Destroying the GameObject runs OnDestroy, which unregisters the packet handlers.
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// 解析信息 填充表
    /// </summary>
    /// <param name="packet"></param>
    private void RecvSociaInfo(Net.NetPacket packet)
    {
        // On a nonzero error code a tip for that code is shown and the current rows are left as
        // they are.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5);
            return;
        }
        var rr = packet.DecodePB<PB_SocialRole_Reponse>();
        // The labels are set on the template before cloning, so every row inherits them. Attention
        // shows only "more1" as cancel-follow; fans shows "more" as follow and "more1" as block;
        // any other type shows only "more1" as unblock.
        if (rr.socialtype == (long)SOCIAL_LIST.SOCIAL_ATTENTION)
        {
            infoclone.Find("more1/Text").GetComponent<Text>().text = "取消关注"; 
            infoclone.Find("more").gameObject.SetActive(false);
        }
        else if (rr.socialtype == (long)SOCIAL_LIST.SOCIAL_FANS)
        {
            infoclone.Find("more/Text").GetComponent<Text>().text = "关注"; 
            infoclone.Find("more1/Text").GetComponent<Text>().text = "拉黑";
            infoclone.Find("more").gameObject.SetActive(true);
        }
        else
        {
            infoclone.Find("more1/Text").GetComponent<Text>().text = "取消拉黑"; 
            infoclone.Find("more").gameObject.SetActive(false);
        }
        // The old rows are destroyed and the list cleared, so switching tabs does not pile up
        // rows. If roles is empty, the list stays empty.
        SociaInfoList.ForEach(x => Destroy(x.tran.gameObject));
        SociaInfoList.Clear();
        for (int i = 0; i < rr.roles.Count; i++)
        {
            var temp = rr;
            // Each iteration gets its own copy of the index. A lambda capturing i would see the
            // single shared loop variable, which ends at rr.roles.Count.
            int index = i;
            var tran = Clone(infoclone, false);
            // Each row is named by its position in the response, for example "0", "1".
            tran.name = "" + i;                 

            // An onlinestate of 1 shows "离线", 2 shows "在线", and any other value shows "游戏中".
            tran.Find("online").GetComponent<Text>().text = rr.roles[i].onlinestate == 1 ? "离线" : (rr.roles[i].onlinestate == 2 ? "在线" : "游戏中");
            var data = new SociaInfo();
            data.userid = rr.roles[i].userid;
            data.tran = tran;
            SociaInfoList.Add(data);

            // Each listener keeps its own row, its role and the list type from this response.
            tran.Find("more").GetComponent<Button>().onClick.AddListener(delegate () { OnClickInfo1(tran, temp.roles[index], (SOCIAL_LIST)temp.socialtype); });
            tran.Find("more1").GetComponent<Button>().onClick.AddListener(delegate () { OnClickInfo2(tran, temp.roles[index], (SOCIAL_LIST)temp.socialtype); });
        }
    }


    /// <summary>
    /// Only fans rows show the "more" button, so only the fans case sets a message. Pressing OK
    /// sends a follow request for the role's user ID.
    /// </summary>
    public void OnClickInfo1(Transform tran,PB_SocialRoleBaseInfo Info, SOCIAL_LIST type)
    {
        string messageText = string.Empty;
        if (type == SOCIAL_LIST.SOCIAL_FANS)
        {
            messageText = "你要关注该玩家吗？";
        }
        

        var dialog = MessageBox.ShowMessageBox("提示", messageText, MessageBox.ButtonType.MB_OKCANCEL, false);
        dialog.SetButtonMessage(MessageBox.ButtonID.IDOK, delegate () {
            if (type == SOCIAL_LIST.SOCIAL_FANS)
                sendInfo((int)PBMessageID.MSG_SOCIAL_ATTENTION_REQUEST, SOCIAL_ACTION.SOCIAL_DO_TOATTENTION, Info.userid);
        });
    }
    /// <summary>
    /// The list type selects both the dialog text and the request: attention leads to unfollow,
    /// fans to block, and any other type to unblock.
    /// </summary>
    public void OnClickInfo2(Transform tran, PB_SocialRoleBaseInfo Info, SOCIAL_LIST type)
    {
        string messageText = string.Empty;
        if (type == SOCIAL_LIST.SOCIAL_ATTENTION)
        {
            messageText = "你要取消关注该玩家吗？";
        }
        else if (type == SOCIAL_LIST.SOCIAL_FANS)
        {
            messageText = "你要拉黑该玩家吗？";
        }
        else
        {
            messageText = "你要取消拉黑该玩家吗？";
        }


        var dialog = MessageBox.ShowMessageBox("提示", messageText, MessageBox.ButtonType.MB_OKCANCEL, false);
        dialog.SetButtonMessage(MessageBox.ButtonID.IDOK, delegate () {
            if (type == SOCIAL_LIST.SOCIAL_ATTENTION)
                sendInfo((int)PBMessageID.MSG_SOCIAL_UNATTENTION_REQUEST, SOCIAL_ACTION.SOCIAL_DO_UNATTENTION, Info.userid);
            else if (type == SOCIAL_LIST.SOCIAL_FANS)
                sendInfo((int)PBMessageID.MSG_SOCIAL_TOBLACK_REQUEST, SOCIAL_ACTION.SOCIAL_DO_TOBLACK, Info.userid);
            else
                sendInfo((int)PBMessageID.MSG_SOCIAL_UNBLACK_REQUEST, SOCIAL_ACTION.SOCIAL_DO_UNBLACK, Info.userid);
        });
    }

    /// <summary>
    /// Destroys and removes the first row whose user ID matches, then stops. Returns false when
    /// nothing matches; the callers ignore the result.
    /// </summary>
    private bool DestroyInfoItem(long userid)
    {
        for (int i = 0; i < SociaInfoList.Count; i++)
        {
            if (userid == SociaInfoList[i].userid)
            {
                Destroy(SociaInfoList[i].tran.gameObject);
                SociaInfoList.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 发送社交操作请求
    /// </summary>
    /// <param name="id"></param>
    /// <param name="m_action"></param>
    /// <param name="m_targetrole"></param>
    private void sendInfo(int id, SOCIAL_ACTION m_action, long m_targetrole)
    {
        // All four actions use this same request body. The id argument alone picks which server
        // operation is requested.
        var packet = new PB_SocialAction_Request()
        {
            action = (int)m_action,
            targetrole = m_targetrole
        };
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(id, packet));
    }

    /// <summary>
    /// 关注回复
    /// </summary>
    /// <param name="packet"></param>
    private void RecvFollow(Net.NetPacket packet)
    {
        // On success the target's row is removed from the list on screen. For example, following a
        // fan removes that fan's row from the fans view.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5);
            return;
        }

        var rr = packet.DecodePB<PB_SocialAction_Response>();
        if (packet.errcode == 0)
        {
            DestroyInfoItem(rr.targetrole);
            WindowManager.ShowTip("Error", "关注该玩家成功", 5);
        }
        else
        {
            WindowManager.ShowTip("Error", "关注该玩家失败", 5);
        }
    }

    /// <summary>
    /// 取消关注返回
    /// </summary>
    /// <param name="packet"></param>
    private void RecvUnFollow(Net.NetPacket packet)
    {
        // A successful unfollow removes that player's row from the followed list.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5);
            return;
        }

        var rr = packet.DecodePB<PB_SocialAction_Response>();
        if (packet.errcode == 0)
        {
            DestroyInfoItem(rr.targetrole);
            WindowManager.ShowTip("Error", "取消关注该玩家成功", 5);
        }
        else
        {
            WindowManager.ShowTip("Error", "取消关注该玩家失败", 5);
        }
    }

    /// <summary>
    /// 拉黑返回
    /// </summary>
    /// <param name="packet"></param>
    private void RecvPullBlack(Net.NetPacket packet)
    {
        // A successful block removes the player's row from the fans list, where the block button
        // is shown.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5);
            return;
        }

        var rr = packet.DecodePB<PB_SocialAction_Response>();
        if (packet.errcode == 0)
        {
            DestroyInfoItem(rr.targetrole);
            WindowManager.ShowTip("Error", "拉黑该玩家成功", 5);
        }
        else
        {
            WindowManager.ShowTip("Error", "拉黑该玩家失败", 5);
        }
    }

    void RecvUnPullBlack(Net.NetPacket packet)
    {
        // A successful unblock removes the player's row from the blacklist.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5);
            return;
        }

        var rr = packet.DecodePB<PB_SocialAction_Response>();
        if (packet.errcode == 0)
        {
            DestroyInfoItem(rr.targetrole);
            WindowManager.ShowTip("Error", "取消拉黑该玩家成功", 5);
        }
        else
        {
            WindowManager.ShowTip("Error", "取消拉黑该玩家失败", 5);
        }
    }

    void OnDestroy()
    {
        // Without this step the shared client would keep handlers that point into a destroyed
        // window.
        UnRegisterReturnEvent();
    }

    private void sendSocialContactData(int type)
    {
        // The list type goes in the userdata field of a generic request. The reply is handled by
        // RecvSociaInfo.
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessageID.MSG_SOCIAL_GETSOCIAL_REQUEST, new PB_Request() { userdata = type }));
    }
}
