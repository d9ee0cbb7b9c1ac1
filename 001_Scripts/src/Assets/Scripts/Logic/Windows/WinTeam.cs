/*
 * Runs a team lobby window with four member slots, a friend list with invite buttons, a gold
 * counter and controls to start or cancel matchmaking, all driven by server packets. InitData
 * starts _InitData, which loads the skill sprites, builds a persistent root for the slot model
 * platforms, registers packet handlers, wires the buttons, caches each slot's UI, asks for the
 * friend list and draws the team. Team packets redraw the slots through ShowTeamRole, which also
 * rebuilds PlayerStandPosition, the roleid-to-slot map that ChangeSkillImage needs. Friend rows
 * live under friendGroup and are tracked in friendList by userid. OnDestroy stops the timer,
 * restores the camera and removes the handlers.
 */
using PBMessage;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinTeam : Window
{
    /// <summary>
    /// Sprite group name passed to ChangeSprite for rank badge icons in both the member slots and
    /// the friend rows.
    /// </summary>
    public const string playerlevelicon = "playerlevelicon";

    private Text goldtext = null;

    private Button friendMenuBtn = null;
    private Button nearFriendMenuBtn = null;
    private Button nearTimeFriendMenuBtn = null;

    /// <summary>
    /// These three arrays are indexed by slot 0 to 3 and are filled in _InitData from
    /// bottom/member1 to bottom/member4.
    /// </summary>
    private Button[] skillbtns = null;
    private Image[] skillImages = null;
    private Image[] skillImages_bg = null;
    private Camera UICamera = null;
    private Transform raw_Camera = null;

    private Transform friendGroup = null;
    private Transform friendItemClone = null;
    /// <summary>
    /// Set by ShowTeamRole from the role in slot 0; SendBeginMatchInfo refuses to send unless it is
    /// true.
    /// </summary>
    private bool IsTeamLeader = false;
    public const string TeamFriendChangeNotify = "TeamFriendChangeNotify";

    /// <summary>
    /// Cached UI references for one member slot, so ShowTeamRole and ShowShowTeamRoleInfo do not
    /// search the hierarchy on each update.
    /// </summary>
    class MatchRoleInfo
    {
        public Transform tran = null;
        public Transform grade_tran = null;
        public Transform name_tran = null;
        public Transform add_tran = null;
        /// <summary>
        /// Taken out of the slot's UI and parented under team_role_obj in _InitData; the character
        /// model is created under it.
        /// </summary>
        public Transform RolePlatform = null;
        /// <summary>
        /// Local position handed to CreateModel for the character placed on this slot's platform.
        /// </summary>
        public Vector3 RolePlatformPos;
        public Text name = null;
        public Image grade_icon = null;
        public Text grade_tag = null;
        public Transform grade_star_list = null;
        public Text star_num_text = null;
        public Transform grade_star_clone = null;
    }

    /// <summary>
    /// Holds four entries after _InitData; the list index is the slot index and lines up with
    /// skillImages and skillbtns.
    /// </summary>
    private List<MatchRoleInfo> MatchRoleInfoList = new List<MatchRoleInfo>();

    private Button[] bts = new Button[4];
    private Text goldText;
    private GameObject team_role_obj = null;

    /// <summary>
    /// Values are matched against the changetype field of PB_FriendStateNotify; NONE is only used
    /// locally, to ask ShowFriendItemInfo to refresh every part of a row.
    /// </summary>
    enum FRIENDCHANGESTATE
    {
        CHANGF_TYPE_LOGOFF = 0,    //登出
        CHANGF_TYPE_LOGIN = 1, //登入
        CHANGF_TYPE_ONLINE = 2,    //状态
        CHANGF_TYPE_LV = 3,    //等级
        CHANGF_TYPE_ICON = 4,  //图标
        CHANGF_TYPE_NAME = 5,  //名字
        NONE = 6,
    }
    //get type
    public enum FRIEND_LIST_TYPE
    {
        GET_TYPE_ONLINE = 0, //在线
        GET_TYPE_ALL = 1,    //所有
        GET_TYPE_INVITE = 2,   //邀请
    }

    /// <summary>
    /// Matched against FriendInfo.state; only ONGAME and ONMATCH hide a friend's invite button.
    /// </summary>
    enum FRIEND_ONLINE_STATE
    {
        LOGIN_STATE_OFFLINE = 1,   //离线
        LOGIN_STATE_ONLINE = 2,    //上线
        LOGIN_STATE_ONGAME = 3,    //游戏中
        LOGIN_STATE_ONMATCH = 4,   //匹配中
    }

    /// <summary>
    /// The matching dialog; every begin, join or stop response closes it and sets it to null before
    /// acting, so at most one is open.
    /// </summary>
    MessageBox msgbox;
    /// <summary>
    /// Realtime stamp from RevBeginMatch; MatchTeamTime subtracts it to get the elapsed matching
    /// time.
    /// </summary>
    float StartTime;
    Coroutine Coroutine_MatchTeamTime;

    /// <summary>
    /// Cache of skill sprites keyed by asset name, such as "icon_skill2", shared by LoadSkillSprite
    /// and ChangeSkillImage.
    /// </summary>
    Dictionary<string, Sprite> SkillImage = new Dictionary<string, Sprite>();
    /// <summary>
    /// Friends currently shown, keyed by userid; each FriendInfo keeps its row transform so a row
    /// can be updated or destroyed by id.
    /// </summary>
    Dictionary<long, FriendInfo> friendList = new Dictionary<long, FriendInfo>();

    /// <summary>
    /// Owns the string-keyed event subscriptions so UnRegisterReturnEvent can drop them all with
    /// one call.
    /// </summary>
    Messenger.Listener listener = new Messenger.Listener();

    /// <summary>
    /// Maps roleid to slot index 0 to 3; cleared and refilled on every ShowTeamRole, and read by
    /// ChangeSkillImage to pick the skill icon.
    /// </summary>
    Dictionary<long, long> PlayerStandPosition = new Dictionary<long, long>();

    void Awake()
    {
    }

    void Start()
    {
        // The timer coroutine runs for the window's whole life and only writes text while a
        // matching dialog exists.
        Coroutine_MatchTeamTime = StartCoroutine(MatchTeamTime());
        // Shows the chat red dot at once if the current role already has unread messages;
        // OnDisplayChatRedButton keeps it in sync later.
        if (Model.User.Current.CurrentRole.hasMessage())
            transform.Find("bottom/chat/redbar").gameObject.SetActive(true);
    }

    /// <summary>
    /// Entry point after the window is created; the setup runs as a coroutine because it has to
    /// wait for sprite loading first.
    /// </summary>
    public void InitData(PB_MatchTeamInfo rr)
    {
        StartCoroutine(_InitData(rr));
    }

    public IEnumerator _InitData(PB_MatchTeamInfo rr)
    {
        // Waiting here fills SkillImage with the three skill icons, so the ChangeSkillImage calls
        // made by ShowTeamRole below can usually use the cache.
        yield return StartCoroutine(LoadSkillSprite());
        // The root is made once and marked DontDestroyOnLoad so the platforms survive scene
        // changes; OnDestroy removes it.
        if (!team_role_obj)
        {
            team_role_obj = new GameObject();
            DontDestroyOnLoad(team_role_obj);
            team_role_obj.name = "team_role_obj";
            team_role_obj.transform.parent = null;
            team_role_obj.transform.localPosition = Vector3.zero;
            team_role_obj.transform.localEulerAngles = Vector3.zero;
            team_role_obj.transform.localScale = Vector3.one;
        }
        // Handlers are registered here rather than in Start, so no server reply is handled before
        // the slot and friend references below exist.
        RegisterReturnEvent();
        UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        // The UI camera stays orthographic while this window lives; OnDestroy switches it back.
        UICamera.orthographic = true;

        WinNetDelay.CreateWIFI(Main.Instance.serverInfo.IP, transform.Find("top"), new Vector3(1200, -46, 0));

        Button close = transform.Find("top/close").GetComponent<Button>();
        // Clearing listeners before each AddListener leaves exactly one handler per button if
        // setup runs more than once.
        close.onClick.RemoveAllListeners();
        close.onClick.AddListener(OnClickClose);

        Button moneyBtn = transform.Find("top/money").GetComponent<Button>();
        moneyBtn.onClick.RemoveAllListeners();
        moneyBtn.onClick.AddListener(OnClickChangeGold);
        goldText = moneyBtn.transform.Find("number").GetComponent<Text>();

        goldText.text = "" + Model.PlayerInfo.Instance.gold;

        friendMenuBtn = transform.Find("right/friendmenu/friend").GetComponent<Button>();
        friendMenuBtn.onClick.RemoveAllListeners();
        friendMenuBtn.onClick.AddListener(() => setMenuButton(true, false, false));

        nearFriendMenuBtn = transform.Find("right/friendmenu/near").GetComponent<Button>();
        nearFriendMenuBtn.onClick.RemoveAllListeners();
        nearFriendMenuBtn.onClick.AddListener(() => setMenuButton(false, true, false));

        nearTimeFriendMenuBtn = transform.Find("right/friendmenu/neartime").GetComponent<Button>();
        nearTimeFriendMenuBtn.onClick.RemoveAllListeners();
        nearTimeFriendMenuBtn.onClick.AddListener(() => setMenuButton(false, false, true));

        Button match_auto = transform.Find("right/match_auto").GetComponent<Button>();
        match_auto.onClick.RemoveAllListeners();
        match_auto.onClick.AddListener(() => SendBeginMatchInfo());


        friendGroup = transform.Find("right/friendscroll/group");
        friendItemClone = friendGroup.Find("temp");

        Button chatBut = transform.Find("bottom/chat").GetComponent<Button>();
        chatBut.onClick.RemoveAllListeners();
        chatBut.onClick.AddListener(OnClickChat);

        skillbtns = new Button[4];
        skillImages = new Image[4];
        skillImages_bg = new Image[4];
        // i runs 1 to 4 to match the member1 to member4 names and stores at i - 1; each skill
        // background stays hidden until ShowTeamRole finds a role for that slot.
        for (int i = 1; i <= 4; ++i)
        {
            Image image_bg = transform.Find(string.Format("bottom/member{0}/skill", i)).GetComponent<Image>();
            Image image = image_bg.transform.Find("skill").GetComponent<Image>();
            Button skillbtn = image.GetComponent<Button>();
            image_bg.gameObject.SetActive(false);
            skillbtns[i - 1] = skillbtn;
            skillImages[i - 1] = image;
            skillImages_bg[i - 1] = image_bg;
        }
        MatchRoleInfoList.Clear();
        for(int i = 1; i < 5; ++i)
        {
            MatchRoleInfo info = new MatchRoleInfo();
            info.tran = transform.Find("bottom/member" + i);
            info.add_tran = info.tran.Find("add");
            info.RolePlatform = info.tran.Find("role/Camera");
            // Moves the platform out of the UI hierarchy into team_role_obj and spaces the
            // platforms 10000 units apart on x, for example slot 2 at x = -20000.
            info.RolePlatform.parent = team_role_obj.transform;
            info.RolePlatform.localScale = Vector3.one * 0.01469966f;
            info.RolePlatform.localPosition = new Vector3(-10000 * i, 0, 0);
            info.grade_tran = info.tran.Find("grade");
            info.name_tran = info.tran.Find("name");
            // All four branches assign the same offset, so every slot uses (0, -110, -40).
            if (i == 1)
            {
                info.RolePlatformPos = new Vector3(0, -110, -40);
            }
            else if (i == 2)
            {
                info.RolePlatformPos = new Vector3(0, -110, -40);
            }
            else if (i == 3)
            {
                info.RolePlatformPos = new Vector3(0, -110, -40);
            }
            else if (i == 4)
            {
                info.RolePlatformPos = new Vector3(0, -110, -40);
            }
            info.name = info.tran.Find("name/Text").GetComponent<Text>();
            info.grade_icon = info.tran.Find("grade/icon").GetComponent<Image>();
            info.grade_tag = info.tran.Find("grade/tag").GetComponent<Text>();
            info.grade_star_list = info.tran.Find("grade/stars");
            info.star_num_text = info.tran.Find("grade/star_num").GetComponent<Text>();
            info.grade_star_clone = info.tran.Find("grade/stars/star_temp");
            MatchRoleInfoList.Add(info);
        }
        // The friend tab starts selected; setMenuButton only toggles the highlight and does not
        // change which list is shown.
        setMenuButton(true, false, false);
        // The friend list is requested before the team is drawn; the reply arrives later through
        // RevGetFriendList.
        SendGetFriendList();
       ShowTeamRole(rr);
    }

    /// <summary>
    /// Static so it can be used as a button callback without an instance; it only opens the gold
    /// recharge window.
    /// </summary>
    public static void OnClickChangeGold()
    {
        WindowManager.CreateWindow("ui", "rechargeinfo_jb", typeof(WinRechargeInfoJB), null);
    }

    void OnClickSkill()
    {
        ApiRequest.SendEvent("ClickSkill", "点击换技能", null);
        WindowManager.CreateWindow("ui", "Skill", typeof(WinSkill), null);
    }

    void OnClickChat()
    {
        // Opens chat only when no WinChat exists under the window container, so repeated clicks do
        // not stack chat windows.
        if (WindowManager.Container.GetComponentInChildren<WinChat>() == null) WindowManager.CreateWindow("ui", "chat", typeof(WinChat), null);
    }

    /// <summary>
    /// Resets all four slots and then fills the first rr.roles.Count of them. With two roles, slots
    /// 0 and 1 get a model, name, rank and skill icon, and slots 2 and 3 show only their add
    /// marker. A null rr leaves the slots unchanged.
    /// </summary>
    private void ShowTeamRole(PB_MatchTeamInfo rr)
    {
        if (rr == null) return;
        PlayerStandPosition.Clear();
        for (int i = 0; i < MatchRoleInfoList.Count; ++i)
        {
            // Old models and skill listeners are removed from every slot first, so a member who
            // left does not stay visible or clickable.
            delModelAll(MatchRoleInfoList[i].RolePlatform);
            skillImages_bg[i].gameObject.SetActive(false);
            skillbtns[i].onClick.RemoveAllListeners();
            if (i < rr.roles.Count)
            {
                skillImages_bg[i].gameObject.SetActive(true);
                // Dictionary.Add throws if the same roleid appears twice in rr.roles.
                PlayerStandPosition.Add(rr.roles[i].roleid, i);
                // Only the local player's own slot gets a skill button that opens the skill
                // window.
                if (rr.roles[i].roleid == Main.MyUserId)
                {
                    skillbtns[i].onClick.AddListener(OnClickSkill);
                }
                // This has to come after the PlayerStandPosition.Add above, because
                // ChangeSkillImage looks up the slot by roleid.
                ChangeSkillImage(rr.roles[i].roleid, rr.roles[i].skillid);
                // Leadership goes to whoever is in slot 0: if that roleid is the current role,
                // this client is leader.
                if (i == 0)
                {
                    if (rr.roles[i].roleid == Model.User.Current.CurrentRole.roleid)
                    {
                        IsTeamLeader = true;
                    }
                    else
                    {
                        IsTeamLeader = false;
                    }
                }

                // The skin id converted to a string is used as the model asset name; the model is
                // rotated 180 degrees on y and scaled by 70.
                CreateModel("ridecharacter", "" + (rr.roles[i].useskin), MatchRoleInfoList[i].RolePlatform, MatchRoleInfoList[i].RolePlatformPos,
                    new Vector3(0, 180, 0), Vector3.one * 70,
                    false, "Player", null, CREATE_MODEL_TYPE.CREATE_MODEL_ONE);

                ShowShowTeamRoleInfo(rr.roles[i], MatchRoleInfoList[i], true);
            }
            else
            {
                ShowShowTeamRoleInfo(null, MatchRoleInfoList[i], false);
            }
        }
    }
    /// <summary>
    /// Toggles a slot between the filled view (grade and name) and the empty view (add marker),
    /// then fills in the name and rank. rr is only read when isShow is true, so a null rr is
    /// allowed for empty slots.
    /// </summary>
    void ShowShowTeamRoleInfo(PB_PlayerInfo_2 rr, MatchRoleInfo matchRoleInfo, bool isShow)
    {
        matchRoleInfo.grade_tran.gameObject.SetActive(isShow);
        matchRoleInfo.name_tran.gameObject.SetActive(isShow);
        matchRoleInfo.add_tran.gameObject.SetActive(!isShow);

        if (!isShow) return;

        matchRoleInfo.name.text = "" + rr.name;
        // 等级
        Config.RankItem item = Config.RankItem.GetItem((int)rr.lv);

        ChangeSprite(playerlevelicon, item.icon.Replace(".png", ""), matchRoleInfo.grade_icon);
        matchRoleInfo.grade_tag.text = "" + item.describe;
        // The first child of the star list is the star_temp template, so childCount - 1 is the
        // number of stars shown now.
        int old_startcount = matchRoleInfo.grade_star_list.childCount - 1;
        int startcount = item.star;
        // Above five stars the template is shown alone with a count, such as "x7", and all copies
        // are destroyed; otherwise the template is hidden and the copies are trimmed or added to
        // match. For example, two shown and four needed clones two more.
        if (startcount > 5)
        {
            matchRoleInfo.star_num_text.gameObject.SetActive(true);
            matchRoleInfo.grade_star_clone.gameObject.SetActive(true);
            matchRoleInfo.star_num_text.text = "x" + startcount;
            while (matchRoleInfo.grade_star_list.childCount > 1)
            {
                // DestroyImmediate is needed because the loop condition reads childCount, and a
                // deferred Destroy would leave it unchanged and loop forever.
                UnityEngine.Object.DestroyImmediate(matchRoleInfo.grade_star_list.GetChild(1).gameObject);
            }
        }
        else
        {
            matchRoleInfo.star_num_text.gameObject.SetActive(false);
            matchRoleInfo.grade_star_clone.gameObject.SetActive(false);
            if (old_startcount > startcount)
            {
                while ((matchRoleInfo.grade_star_list.childCount - 1) > startcount)
                {
                    UnityEngine.Object.DestroyImmediate(matchRoleInfo.grade_star_list.GetChild(1).gameObject);
                }
            }
            else if (old_startcount < startcount)
            {
                int addCount = startcount - old_startcount;
                for (int i = 0; i < addCount; ++i)
                {
                    Clone(matchRoleInfo.grade_star_clone, false);
                }
            }
        }
    }

    /// <summary>
    /// Sends a join request with jointype 2 if this client is team leader; the reply goes to
    /// OnJoinResponse.
    /// </summary>
    void SendMatchAuto()
    {
        if (!IsTeamLeader)
        {
            WindowManager.ShowTip("提示", "只有对长才能自动匹配", 2);
            return;
        }
        PB_MatchJoin_Request rr = new PB_MatchJoin_Request();
        rr.jointype = 2;
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessageID.MSG_MATCHJOIN_REQUEST, rr));
    }

    /// <summary>
    /// Team and match replies are keyed by message id in gameClient.Handlers; friend packets and
    /// local events go through listener by string name. Each id registered here has a matching
    /// removal in UnRegisterReturnEvent.
    /// </summary>
    private void RegisterReturnEvent()
    {
        Main.gameClient.Handlers.Add(PBMessageID.MSG_MATCHJOIN_RESPONSE, OnJoinResponse);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_BEGINMATCH_RESPONSE, RevBeginMatch);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_STOPMATCH_RESPONSE, RevStopMatch); 
        listener.AddListener<Net.NetPacket>(PBMessageID.MSG_GETFRIENDLIST_RESPONSE.ToString(), RevGetFriendList);
        listener.AddListener<Net.NetPacket>(PBMessageID.MSG_FRIENDCHANGESTATE_NOTIFY.ToString(), RevFriendChangeNotify);
        listener.AddListener<Net.NetPacket>(PBMessageID.MSG_ADDFRIEND_RESPONSE.ToString(), RevAddFriendNotify);
        listener.AddListener<Net.NetPacket>(PBMessageID.MSG_DELFRIEND_RESPONSE.ToString(), RevDelFriendNotify);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_JOINTEAM_Notify, RevJoinMatchTeamInfoNotify);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_LEFTTEAM_RESPONSE, RevLeaveMatchTeamInfo);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_LEFTTEAM_Nitify, RevLeaveMatchTeamInfoNotify);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_INVITE_RESPONSE, RevInviteFriendInfo);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_CHANGESKILL_NOTIFY, RevChangeSkill);

        listener.AddListener<PB_Package_Change_Notify>("MainRoleGoldChange", RecvChangeNotify);
        listener.AddListener("EVENT_CHATREDBUTTON", OnDisplayChatRedButton);
    }

    private void UnRegisterReturnEvent()
    {
        // Returns early when there is no client, which also skips clearing listener.
        if (Main.gameClient == null)
            return;
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_MATCHJOIN_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_BEGINMATCH_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_STOPMATCH_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_JOINTEAM_Notify);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_LEFTTEAM_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_LEFTTEAM_Nitify);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_INVITE_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_CHANGESKILL_NOTIFY);
        listener.RemoveAllListener();
    }

    void RecvChangeNotify(PB_Package_Change_Notify notify)
    {
        // Reads the gold total from PlayerInfo rather than from the notify payload, so it shows
        // whatever the model holds when the event fires.
        goldText.text = "" + Model.PlayerInfo.Instance.gold;
    }

    void SendGetFriendList()
    {
        PB_Request rr = new PB_Request();
        rr.userdata = 0;
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessageID.MSG_GETFRIENDLIST_REQUEST, rr));
    }

    void RevGetFriendList(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        PB_OnlineFriendsList_Response rr = pkt.DecodePB<PB_OnlineFriendsList_Response>();
        if (rr != null)
        {
            // Only list type 0 (online friends) is drawn; replies for other list types sent with
            // the same message id are ignored.
            if (rr.friendlisttype != 0)
            {
                return;
            }
            ShowGetFriendList(rr);
        }
    }

    /// <summary>
    /// Adds a row for each new friend not in state 1 (offline) and refreshes the row of a friend
    /// already listed; offline entries are skipped.
    /// </summary>
    void RevAddFriendNotify(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        PB_Friend_Notify rr = pkt.DecodePB<PB_Friend_Notify>();
        for (int i = 0; i < rr.roleinfos.Count; ++i)
        {
            PB_FriendInfo info = rr.roleinfos[i];
            if (info.state != 1)
            {
                if (!friendList.ContainsKey(info.userid))
                {
                    Transform item = Clone(friendItemClone, false);
                    AddFriendItem(info, item);
                }
                else
                {
                    FriendInfo data = friendList[info.userid];
                    ShowFriendItemInfo(data, FRIENDCHANGESTATE.NONE);
                }

            }
        }
    }

    /// <summary>
    /// The response's userdata holds the removed friend's userid; that friend's row is destroyed
    /// and the entry dropped, and an unknown id does nothing.
    /// </summary>
    void RevDelFriendNotify(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        PB_Response rr = pkt.DecodePB<PB_Response>();
        if (friendList.ContainsKey(rr.userdata))
        {
            FriendInfo info = friendList[rr.userdata];
            if (info != null && info.tran)
            {
                DestroyImmediate(info.tran.gameObject);
            }
            friendList.Remove(rr.userdata);
        }
    }

    void RevFriendChangeNotify(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        PB_FriendStateNotify rr = pkt.DecodePB<PB_FriendStateNotify>();
        FriendChangeAfter(rr);
    }

    void RevJoinMatchTeamInfoNotify(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        PB_MatchTeamInfo rr = pkt.DecodePB<PB_MatchTeamInfo>();
        ShowTeamRole(rr);
    }

    void SendLeaveMatchTeamInfo()
    {
        PB_Request rr = new PB_Request();
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessageID.MSG_LEFTTEAM_REQUEST, rr));
    }

    /// <summary>
    /// The window is closed and the hall opened before the error code is checked, so an error reply
    /// still returns to the hall and then shows the tip.
    /// </summary>
    void RevLeaveMatchTeamInfo(Net.NetPacket pkt)
    {
        Destroy(gameObject);
        WindowManager.CreateWindow("ui", "hall", typeof(WinHall), null);
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
    }

    void RevLeaveMatchTeamInfoNotify(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        PB_MatchTeamInfo rr = pkt.DecodePB<PB_MatchTeamInfo>();
        ShowTeamRole(rr);
    }

    void SendInviteFriendInfo(long userid)
    {
        PB_Request rr = new PB_Request();
        rr.userdata = userid;
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessageID.MSG_INVITE_REQUEST, rr));
    }

    void RevInviteFriendInfo(Net.NetPacket pkt)
    {
        // On failure the friend list is requested again, so the rows show the friends' current
        // state after the tip.
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 2f);
            SendGetFriendList();
            return;
        }
        WindowManager.ShowTip("提示", "邀请好友成功", 2);
    }

    void RevInviteFriendInfoNotify(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        PB_MatchTeamInvite_Notify rr = pkt.DecodePB<PB_MatchTeamInvite_Notify>();
    }

    /// <summary>
    /// Only the leader can start matching; the server's reply goes to RevBeginMatch.
    /// </summary>
    void SendBeginMatchInfo()
    {
        if (!IsTeamLeader)
        {
            WindowManager.ShowTip("提示", "只有队长才能自动匹配", 2);
            return;
        }
        PB_Request rr = new PB_Request();
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessageID.MSG_BEGINMATCH_REQUEST, rr));
    }

    void RevChangeSkill(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip("Error", "出错了,errcode=" + pkt.errcode, 5f);
            return;
        }
        PB_ChangeSkill_Notify recvInfo = pkt.DecodePB<PB_ChangeSkill_Notify>();
        // The local player's own skill is also written into the role model, so later screens see
        // the change.
        if (recvInfo.userid == Main.MyUserId)
        {
            Model.User.Current.CurrentRole.baseinfo.skillid = recvInfo.skillid;
        }
        ChangeSkillImage(recvInfo.userid, recvInfo.skillid);
    }

    /// <summary>
    /// A match has been found: the dialog is closed, the group battle is created from the room
    /// info, and the skill and chat windows and this window are destroyed. Destroying this window
    /// runs OnDestroy, which removes the handlers.
    /// </summary>
    private void OnJoinResponse(Net.NetPacket pkt)
    {
        if (msgbox)
        {
            msgbox.OnClickCancel();
            msgbox = null;
        }

        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }

        PB_MatchJoin_Response rr = pkt.DecodePB<PB_MatchJoin_Response>();
        Battle.GameBattle.CreatGame(Battle.BattleType.Group, rr.roominfo);

        WinSkill winSkill = WindowManager.Container.GetComponentInChildren<WinSkill>();
        if (winSkill)
        {
            Destroy(winSkill.gameObject);
        }
        WinChat winChat = WindowManager.Container.GetComponentInChildren<WinChat>();
        if (winChat)
        {
            Destroy(winChat.gameObject);
        }
        Destroy(this.gameObject);
    }

    void SendStopMatch()
    {
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessageID.MSG_STOPMATCH_REQUEST, new PB_Request()));
    }

    void RevBeginMatch(Net.NetPacket pkt)
    {
        // The timer restarts before the error check, so it resets on a failed reply too.
        StartTime = Time.realtimeSinceStartup;
        if (msgbox)
        {
            msgbox.OnClickCancel();
            msgbox = null;
        }

        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }

        
        // The single button is relabelled to cancel matching and sends a stop request;
        // MatchTeamTime then rewrites the message every second with the elapsed time.
        msgbox = MessageBox.ShowMessageBox("提示", match_msg, MessageBox.ButtonType.MB_OKONLY);
        msgbox.text_ok = "取消匹配";
        msgbox.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(() =>
        {
            SendStopMatch();
        }));
    }

    bool IsRunMatchTeamTime = true;

    /// <summary>
    /// Ticks about once per second using scaled game time, while the elapsed value comes from
    /// realtimeSinceStartup. The loop ends after OnDestroy clears IsRunMatchTeamTime.
    /// </summary>
    IEnumerator MatchTeamTime()
    {
        while (IsRunMatchTeamTime)
        {
            float EndTime = Time.realtimeSinceStartup - StartTime;
            string strtime = FormatTime(EndTime);
            if (msgbox)
            {
                msgbox.message = match_msg + strtime;
            }
            yield return new WaitForSeconds(1f);
        }
        yield return null;
    }

    string match_msg = "正在匹配中.....\n\n";

    /// <summary>
    /// Rounds to whole seconds and formats as HH:MM:SS; for example, 3725.4 becomes 3725 and gives
    /// 01:02:05. TimeSpan.Hours wraps at 24, so 90000 seconds shows 01:00:00.
    /// </summary>
    string FormatTime(float second)
    {
        TimeSpan _t = new TimeSpan(0, 0, Convert.ToInt32(second));
        string returnValue = string.Format("{0:D2}:{1:D2}:{2:D2}", _t.Hours, _t.Minutes, _t.Seconds);
        return returnValue;
    }

    void RevStopMatch(Net.NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5f);
            return;
        }
        // The dialog is closed only when the server accepts the stop; after an error it stays open
        // and matching goes on.
        if (msgbox)
        {
            msgbox.OnClickCancel();
            msgbox = null;
        }
    }

    static UnityEngine.Events.UnityAction bih;

    void OnClickClose()
    {
        SendLeaveMatchTeamInfo();
    }

    /// <summary>
    /// Only the "yes" highlight child of each tab is switched on or off.
    /// </summary>
    public void setMenuButton(bool isfriend, bool isnear, bool isneartime)
    {
        friendMenuBtn.transform.Find("yes").gameObject.SetActive(isfriend);
        nearFriendMenuBtn.transform.Find("yes").gameObject.SetActive(isnear);
        nearTimeFriendMenuBtn.transform.Find("yes").gameObject.SetActive(isneartime);
    }


    /// <summary>
    /// Rebuilds the friend rows from the reply. Friends already shown are first moved to the front,
    /// in the order friendList.Values lists them. For example, old [A, B] and reply [C, B, A]
    /// become [B, C, A] and then [A, B, C]. Rows are then trimmed or cloned to match the count, and
    /// bound to the entries by index.
    /// </summary>
    void ShowGetFriendList(PB_OnlineFriendsList_Response rr)
    {
        if (friendList.Count > 0)
        {
            List<FriendInfo> oldFriends = new List<FriendInfo>(friendList.Values);
            for(int i = oldFriends.Count - 1; i >= 0; --i)
            {
                for(int j = 0; j < rr.onlineList.Count; ++j)
                {
                    PB_FriendInfo info2 = rr.onlineList[j];
                    if(info2.userid == oldFriends[i].userid)
                    {
                        rr.onlineList.RemoveAt(j);
                        rr.onlineList.Insert(0, info2);
                        break;
                    }
                }
            }
        }

        friendList.Clear();
        // The first two children of friendGroup are not friend rows, one of them the "temp"
        // template, so rows start at child index 2.
        int old_childCount = friendGroup.childCount - 2;
        int new_childCount = rr.onlineList.Count;
        if (old_childCount > new_childCount)
        {
            while ((friendGroup.childCount - 2) > new_childCount)
            {
                // DestroyImmediate keeps childCount current for the loop test; removing child 2
                // each time drops rows from the front until the count fits.
                UnityEngine.Object.DestroyImmediate(friendGroup.GetChild(2).gameObject);
            }
        }
        else if (old_childCount < new_childCount)
        {
            int addCount = (new_childCount - old_childCount);
            for (int i = 0; i < addCount; ++i)
            {
                Transform item = Clone(friendItemClone, false);
            }
        }
        // friendList was cleared above, so every entry is added again; a userid listed twice is
        // skipped by AddFriendItem and its row keeps old content.
        for (int i = 0; i < rr.onlineList.Count; ++i)
        {
            PB_FriendInfo info = rr.onlineList[i];
            Transform tran = friendGroup.GetChild(i + 2);
            AddFriendItem(info, tran);
        }
    }

    /// <summary>
    /// Binds a PB entry to a row, renames the row to the userid, draws it fully and records it; a
    /// missing row or a userid already listed does nothing.
    /// </summary>
    void AddFriendItem(PB_FriendInfo info, Transform tran)
    {
        if (!tran)
        {
            return;
        }
        if (!friendList.ContainsKey(info.userid))
        {
            FriendInfo data = new FriendInfo();
            data.formPB(info, tran);
            tran.name = "" + data.userid;
            ShowFriendItemInfo(data, FRIENDCHANGESTATE.NONE);
            friendList.Add(data.userid, data);
        }
    }

    /// <summary>
    /// Copies only the field named by TYPE into the stored friend, then redraws just that part of
    /// the row; unknown userids are ignored.
    /// </summary>
    void ChangeFriendItem(PB_FriendInfo info, FRIENDCHANGESTATE TYPE)
    {
        if (friendList.ContainsKey(info.userid))
        {
            FriendInfo data = friendList[info.userid];
            if (data != null)
            {
                if (TYPE == FRIENDCHANGESTATE.CHANGF_TYPE_ICON)
                {
                    data.useicon = info.useicon;
                }
                else if (TYPE == FRIENDCHANGESTATE.CHANGF_TYPE_LV)
                {
                    data.lv = info.lv;
                }
                else if (TYPE == FRIENDCHANGESTATE.CHANGF_TYPE_NAME)
                {
                    data.name = info.name;
                }
                else if (TYPE == FRIENDCHANGESTATE.CHANGF_TYPE_ONLINE)
                {
                    data.state = info.state;
                }
                ShowFriendItemInfo(data, TYPE);
            }
        }
    }

    void ShowFriendItemInfo(FriendInfo friendInfo, FRIENDCHANGESTATE TYPE)
    {
        Transform tran = friendInfo.tran;
        // NONE redraws the icon, the name and the level; a specific change type redraws only its
        // own part. The state and invite section below runs in every case.
        if (TYPE == FRIENDCHANGESTATE.NONE || TYPE == FRIENDCHANGESTATE.CHANGF_TYPE_ICON)
        {
            Config.ObjectPic _Item = Config.ObjectPic.GetItem((int)friendInfo.useicon);
            ChangeSprite("headicon", "" + _Item.objecticon.Replace(".png", ""), tran.Find("pic_bg/pic").GetComponent<Image>());
        }
        if (TYPE == FRIENDCHANGESTATE.NONE || TYPE == FRIENDCHANGESTATE.CHANGF_TYPE_NAME)
        {
            string name = "";
            // A non-empty remark is shown in place of the friend's own name.
            if (friendInfo.remark != null && !friendInfo.remark.Equals(""))
            {
                name = friendInfo.remark;
            }
            else
            {
                name = friendInfo.name;
            }
            tran.Find("name").GetComponent<Text>().text = name;
        }
        if (TYPE == FRIENDCHANGESTATE.NONE || TYPE == FRIENDCHANGESTATE.CHANGF_TYPE_LV)
        {

            Config.RankItem _Item = Config.RankItem.GetItem((int)friendInfo.lv);
            // Friend rows use the rank icon with a "_1" suffix, unlike the member slots, which use
            // the plain icon name.
            ChangeSprite(playerlevelicon, _Item.icon.Replace(".png", "") + "_1", tran.Find("grade/grade_icon").GetComponent<Image>());
            tran.Find("grade/grade_tag").GetComponent<Text>().text = _Item.describe;


            Transform star_list = tran.Find("grade/grade_stars");
            Text star_num_text = tran.Find("grade/grade_star_num").GetComponent<Text>();
            // Same star rule as the member slots: star_temp is the first child, more than five
            // stars shows one star with a count, and otherwise copies are trimmed or cloned to
            // match.
            int old_startcount = star_list.childCount - 1;
            int startcount = _Item.star;
            Transform star_temp = star_list.Find("star_temp");
            if (startcount > 5)
            {
                star_num_text.gameObject.SetActive(true);
                star_temp.gameObject.SetActive(true);
                star_num_text.text = "x" + startcount;
                while (star_list.childCount > 1)
                {
                    UnityEngine.Object.DestroyImmediate(star_list.GetChild(1).gameObject);
                }
            }
            else
            {
                star_num_text.gameObject.SetActive(false);
                star_temp.gameObject.SetActive(false);
                if (old_startcount > startcount)
                {
                	while ((star_list.childCount - 1) > startcount)
	                {
    	                UnityEngine.Object.DestroyImmediate(star_list.GetChild(1).gameObject);
        	        }
                }
                else if (old_startcount < startcount)
                {
                    int addCount = (startcount - old_startcount);
                    for (int i = 0; i < addCount; ++i)
                    {
                        Clone(star_list.Find("star_temp"), false);
                    }
                }
            }
        }
        Button invite = tran.Find("invite").GetComponent<Button>();
        Text state_text = tran.Find("gameing").GetComponent<Text>();
        // Friends in game or in a match get a status label in place of the invite button; any
        // other state shows the invite button.
        if (friendInfo.state == (long)FRIEND_ONLINE_STATE.LOGIN_STATE_ONGAME || friendInfo.state == (long)FRIEND_ONLINE_STATE.LOGIN_STATE_ONMATCH)
        {
            invite.gameObject.SetActive(false);
            state_text.gameObject.SetActive(true);
            if(friendInfo.state == (long)FRIEND_ONLINE_STATE.LOGIN_STATE_ONGAME)
            {
                state_text.text = "游戏中";
            }
            else
            {
                state_text.text = "匹配中";
            }

        }
        else
        {
            state_text.gameObject.SetActive(false);
            invite.gameObject.SetActive(true);
            // The listener is replaced on each redraw, and the lambda captures this FriendInfo, so
            // an invite always uses the current userid.
            invite.onClick.RemoveAllListeners();
            invite.onClick.AddListener(() => OnClickInviteFriend(friendInfo));
        }
    }

    void FriendChangeAfter(PB_FriendStateNotify rr)
    {
        if (rr == null)
        {
            return;
        }
        // Logoff removes the row and the entry, login adds a row only for a friend not yet listed,
        // and online, name, level or icon changes go to ChangeFriendItem. A login for a friend
        // already listed matches no branch and changes nothing.
        if (rr.changetype == (long)FRIENDCHANGESTATE.CHANGF_TYPE_LOGOFF)
        {
            if (friendList.ContainsKey(rr.friendinfo.userid))
            {
                FriendInfo info = friendList[rr.friendinfo.userid];
                if (info != null && info.tran)
                {
                    DestroyImmediate(info.tran.gameObject);
                }
                friendList.Remove(rr.friendinfo.userid);
            }
        }
        else if (rr.changetype == (long)FRIENDCHANGESTATE.CHANGF_TYPE_LOGIN && !friendList.ContainsKey(rr.friendinfo.userid))
        {
            Transform item = Clone(friendItemClone, false);
            AddFriendItem(rr.friendinfo, item);
        }
        else if (rr.changetype == (long)FRIENDCHANGESTATE.CHANGF_TYPE_ONLINE || rr.changetype == (long)FRIENDCHANGESTATE.CHANGF_TYPE_NAME || rr.changetype == (long)FRIENDCHANGESTATE.CHANGF_TYPE_LV || rr.changetype == (long)FRIENDCHANGESTATE.CHANGF_TYPE_ICON)
        {
            ChangeFriendItem(rr.friendinfo, (FRIENDCHANGESTATE)rr.changetype);
        }
    }

    void OnClickInviteFriend(FriendInfo friendInfo)
    {
        SendInviteFriendInfo(friendInfo.userid);
    }

    /// <summary>
    /// Destroys the platform root, stops the timer, puts the UI camera back to perspective and
    /// removes every handler registered in _InitData.
    /// </summary>
    private void OnDestroy()
    {
        if (team_role_obj)
        {
            Destroy(team_role_obj.gameObject);
        }
        IsRunMatchTeamTime = false;
        if (Coroutine_MatchTeamTime != null)
        {
            StopCoroutine(Coroutine_MatchTeamTime);
        }
        UICamera.orthographic = false;
        UnRegisterReturnEvent();
    }
    /// <summary>
    /// Runs on the EVENT_CHATREDBUTTON event and shows the red dot only while the current role has
    /// unread messages.
    /// </summary>
    private void OnDisplayChatRedButton()
    {
        if (!Model.User.Current.CurrentRole.hasMessage())
            transform.Find("bottom/chat/redbar").gameObject.SetActive(false);
        else
            transform.Find("bottom/chat/redbar").gameObject.SetActive(true);
    }

    /// <summary>
    /// Loads the three skill icons from the "battleui" bundle as sprites and caches them by asset
    /// name; _InitData waits for this to finish.
    /// </summary>
    IEnumerator LoadSkillSprite()
    {
        string[] assetsName1 = new string[] {
            "icon_skill1",
            "icon_skill2",
            "icon_skill3",
        };

        yield return StartCoroutine(BundleLoader.LoadAssetsAsync("battleui", assetsName1, delegate (Dictionary<string, UnityEngine.Object> assets)
        {
            foreach (KeyValuePair<string, UnityEngine.Object> item in assets)
            {
                Sprite sprite = item.Value as Sprite;
                SkillImage.Add(item.Key, sprite);
            }
        }, typeof(Sprite)));
    }

    /// <summary>
    /// Sets a slot's skill icon, treating skillid 0 as skill 1. For example, skillid 2 looks for
    /// "icon_skill2" in the cache and, if it is missing, loads it from the bundle and sets it in
    /// the callback. roleid must already be in PlayerStandPosition, or the lookup throws.
    /// </summary>
    void ChangeSkillImage(long roleid,long skillid)
    {
        if(skillid == 0)
        {
            skillid = 1;
        }
        string skillSprname = string.Format("icon_skill{0}", skillid);
        if(SkillImage.ContainsKey(skillSprname))
        {
            skillImages[PlayerStandPosition[roleid]].sprite = SkillImage[skillSprname];
        }
        else
        {
            string[] assetsName1 = new string[] {
            skillSprname,
              };
            StartCoroutine(BundleLoader.LoadAssetsAsync("battleui", assetsName1, delegate (Dictionary<string, UnityEngine.Object> assets)
            {
                foreach (KeyValuePair<string, UnityEngine.Object> item in assets)
                {
                    Sprite sprite = item.Value as Sprite;
                    SkillImage.Add(item.Key, sprite);
                    // The slot is looked up again when the load finishes, so it follows any
                    // ShowTeamRole that ran while the sprite was loading.
                    skillImages[PlayerStandPosition[roleid]].sprite = SkillImage[skillSprname];
                }
            }, typeof(Sprite)));
        }
    }
}
