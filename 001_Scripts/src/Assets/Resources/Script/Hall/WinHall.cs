/*
 * Drives the lobby window. It wires each lobby button to a window or a match request, and it shows
 * the player's name, level badge, stars, gold and jewels, keeping the currencies current through
 * Messenger listeners. Match requests go out over Main.gameClient and are answered in handlers
 * that Awake registers and OnDestroy removes. A join answer starts the battle and destroys the
 * lobby, and a create-team answer opens the team window. Start also places the skin and music
 * buttons over objects in the 3D scene once those exist, and it adds a latency widget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏大厅
/// </summary>
class WinHall : MWindow
{
    /// <summary>
    /// Static, so the EnterHall event is sent once per process even when the lobby is rebuilt.
    /// </summary>
    static bool firsttohall = true;

    public GameObject model_role;
    public GameObject model_house;

    public bool isPing = false;

    /// <summary>
    /// Owns every Messenger subscription of this window, so RemoveAllListener can drop them
    /// together.
    /// </summary>
    Messenger.Listener listener = new Messenger.Listener();

    public Text goldText;
    public Text diamondText;

    /// <summary>
    /// 网络类型
    /// </summary>
    public string[] networker = new string[]
    {
        "不可用",
        "3G/4G",
        "WIFI",
    };

    /// <summary>
    /// Holds the handle of the last placement coroutine started in StartReadTransform.
    /// </summary>
    Coroutine coroutineDelayHide = null;

    void Awake()
    {
        if(firsttohall)
        {
            ApiRequest.SendEvent("EnterHall", "进入大厅", null, 1);
            firsttohall = false;
        }

        this.WidgetDic = gameObject.GetComponent<WidgetDictionary>();

        // Handlers are registered in Awake so packets arriving before Start are still handled.
        RegisterReturnEvent();

        PersonalIcon();

        // Marks loading as complete once the lobby exists.
        UILoading.value = 1f;

        transform.Find("Top/personal information/txt_nickname").GetComponent<Text>().text = Model.User.Current.CurrentRole.name;
    }

    void Start()
    {
        // Runs first so both decoration buttons are hidden before the rest of the setup.
        StartReadTransform();

        transform.Find("Center/btn_local").GetComponent<Button>().onClick.AddListener(OnClickZeroFlow);
        transform.Find("Center/btn_friends").GetComponent<Button>().onClick.AddListener(OnClickFriendsOpenRoom);
        transform.Find("Center/btn_single").GetComponent<Button>().onClick.AddListener(OnClickSingleMode);
        transform.Find("Center/btn_group").GetComponent<Button>().onClick.AddListener(OnClickTeamRankRace);

        transform.Find("right/task").GetComponent<Button>().onClick.AddListener(OnClickTask);
        transform.Find("right/set").GetComponent<Button>().onClick.AddListener(OnClickSet);

        Button shareButton = transform.Find("right/share").GetComponent<Button>();
        shareButton.onClick.AddListener(OnClickShare);
        // The share button keeps its listener but is hidden when Main.Use_Share() is false.
        if(!Main.Use_Share())
        {
            shareButton.gameObject.SetActive(false);
        }
        transform.Find("right/help").GetComponent<Button>().onClick.AddListener(OnClickHelp);

        transform.Find("Bottom/background/Social").GetComponent<Button>().onClick.AddListener(OnClickSocial);
        transform.Find("Bottom/background/Music").GetComponent<Button>().onClick.AddListener(OnClickMusic);
        transform.Find("Bottom/background/Skin").GetComponent<Button>().onClick.AddListener(OnClickSkin);
        transform.Find("Bottom/background/bag").GetComponent<Button>().onClick.AddListener(OnClickBag);
        transform.Find("Bottom/background/meili/close").GetComponent<Button>().onClick.AddListener(CloseGiftTip);
        transform.Find("Bottom/background/meili").GetComponent<Button>().onClick.AddListener(OpenGiftTip);

        transform.Find("Top/personal information/frame").GetComponent<Button>().onClick.AddListener(OnClickPlayerInfo);

        Button gold_btn = transform.Find("Top/money and ping/money").GetComponent<Button>();
        // Listeners are cleared before adding, so the gold button only ever runs
        // WinRecharge.OnClickChangeGold.
        gold_btn.onClick.RemoveAllListeners();
        gold_btn.onClick.AddListener(WinRecharge.OnClickChangeGold);
        goldText = gold_btn.transform.Find("number/Text").GetComponent<Text>();
        goldText.text = "" + Model.PlayerInfo.Instance.gold;
        Button diamond_btn = transform.Find("Top/money and ping/diamond").GetComponent<Button>();
        diamond_btn.onClick.RemoveAllListeners();
        diamond_btn.onClick.AddListener(OnClickRecharge);
        diamondText = diamond_btn.transform.Find("num").GetComponent<Text>();
        diamondText.text = "" + Model.PlayerInfo.Instance.jewel;

        transform.Find("Rank").GetComponent<Button>().onClick.AddListener(OnClickRank);

        transform.Find("World").GetComponent<Button>().onClick.AddListener(OnClickBroadcast);

        // Pings the current game server's host and places the indicator under the money and ping
        // group.
        WinNetDelay.CreateWIFI(Main.Instance.serverInfo.IP, transform.Find("Top/money and ping"), new Vector3(-184.4f, -46f, 0), "wifi", true);

		if (Model.User.Current.CurrentRole.hasMessage())
		{
			transform.Find("Bottom/background/Social/redbar").gameObject.SetActive(true);
		}

        // Only one world-tips window is kept under the NormalUI layer.
        if(WindowManager.Container.Find("" + WindowManager.WindowLayer.NormalUI).GetComponentInChildren<WinWorldTips>() == null)
            WindowManager.CreateWindow("ui", "worldtips", typeof(WinWorldTips), null, WindowManager.WindowLayer.NormalUI);

        // Shows any pending gift value on entry, in addition to the EVENT_REWARDED_GIFT listener.
        GiftTip();
    }

    void RegisterReturnEvent()
    {
        // Answer to the join request sent by OnClickSingleMode.
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_MATCHJOIN_RESPONSE, OnJoinResponse);
        listener.AddListener<PBMessage.PB_Package_Change_Notify>("MainRoleGoldChange", RecvChangeNotify);
        listener.AddListener<PBMessage.PB_Package_Change_Notify>("MainRoleJewelChange", RecvChangeJewelNotify);
		listener.AddListener("EVENT_CHATREDBUTTON", OnDisplayChatRedButton);
        listener.AddListener("EVENT_REWARDED_GIFT", GiftTip);
        // Answer to the create-team request sent by SendCreatMatchTeamInfo.
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_CREATETEAM_RESPONSE, RevCreatMatchTeamInfo);
    }

    /// <summary>
    /// Undoes RegisterReturnEvent: drops all Messenger listeners and removes both packet handlers,
    /// skipping the handlers when Main.gameClient is null.
    /// </summary>
    public void UnRegisterReturnEvent()
    {
        listener.RemoveAllListener();
        if (Main.gameClient != null)
        {
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_MATCHJOIN_RESPONSE);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_CREATETEAM_RESPONSE);
        }
    }

    /// <summary>
    /// 点击自嗨
    /// </summary>
    void OnClickZeroFlow()
    {
        ApiRequest.SendEvent("ClickZeroFlow", "点击自嗨", null, 1);

        // Starts a local battle directly, without a server request.
        Battle.GameBattle.CreatGame(Battle.BattleType.Local);

        CloseBroadcost();
    }

    /// <summary>
    /// 自定义房间
    /// </summary>
    void OnClickFriendsOpenRoom()
    {
        MessageBox.ShowMessageBox("提示", "功能暂未开放", MessageBox.ButtonType.MB_CLOSEONLY, false);
    }

    /// <summary>
    /// 点击多人赛
    /// </summary>
    void OnClickSingleMode()
    {
        ApiRequest.SendEvent("ClickSingleMode", "点击多人赛", null, 1);

        PBMessage.PB_MatchJoin_Request joinroom = new PBMessage.PB_MatchJoin_Request();
        // jointype 1 is the value this button sends; the room arrives later in OnJoinResponse.
        joinroom.jointype = 1;
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_MATCHJOIN_REQUEST, joinroom));

        // The world tips are removed as the player heads into a match.
        CloseBroadcost();
    }

    /// <summary>
    /// 点击团队赛
    /// </summary>
    void OnClickTeamRankRace()
    {
        ApiRequest.SendEvent("ClickTeamRankRace", "点击团队赛", null, 1);

        // Sends Group as the team type; the result is handled in RevCreatMatchTeamInfo.
        SendCreatMatchTeamInfo(Battle.BattleType.Group);
        CloseBroadcost();
    }

    /// <summary>
    /// 点击任务
    /// </summary>
    void OnClickTask()
    {
        ApiRequest.SendEvent("ClickTask", "点击任务", null, 0.01f);

        MessageBox.ShowMessageBox("提示", "功能暂未开放", MessageBox.ButtonType.MB_CLOSEONLY, false);
    }

    /// <summary>
    /// 点击设置
    /// </summary>
    void OnClickSet()
    {
        ApiRequest.SendEvent("ClickSet", "点击设置", null, 0.01f);

        // Opened only if no WinSet exists anywhere under the window container.
        if (WindowManager.Container.GetComponentInChildren<WinSet>() == null)
            WindowManager.CreateWindow("ui", "set", typeof(WinSet), null, WindowManager.WindowLayer.NormalUI);
    }

    /// <summary>
    /// 点击分享
    /// </summary>
    void OnClickShare()
    {
        ApiRequest.SendEvent("ClickShare", "点击分享", null, 0.01f);

        if (WindowManager.Container.GetComponentInChildren<WinShare>() == null)
            WindowManager.CreateWindow("ui", "share", typeof(WinShare), null, WindowManager.WindowLayer.NormalUI);
    }

    /// <summary>
    /// 点击帮助
    /// </summary>
    void OnClickHelp()
    {
        ApiRequest.SendEvent("ClickHelp", "点击帮助", null, 0.01f);
		// The help button starts a Guide battle instead of opening a window.
		Battle.GameBattle.CreatGame(Battle.BattleType.Guide);
    }

    /// <summary>
    /// 社交
    /// </summary>
    void OnClickSocial()
    {
        ApiRequest.SendEvent("ClickSocial", "点击社交", null, 0.01f);
        if (WindowManager.Container.GetComponentInChildren<WinChat>() == null)
            WindowManager.CreateWindow("ui", "chat", typeof(WinChat), null, WindowManager.WindowLayer.NormalUI);
    }

    /// <summary>
    /// 背包
    /// </summary>
    void OnClickBag()
    {
        ApiRequest.SendEvent("ClickBag", "点击背包", null, 0.01f);
        WindowManager.CreateWindow("ui", "bag", typeof(WinBag), transform, WindowManager.WindowLayer.NormalUI);
    }

    /// <summary>
    /// 充值
    /// </summary>
    void OnClickRecharge()
    {
        ApiRequest.SendEvent("ClickRecharge", "点击充值", null, 0.01f);
        // The callback runs after the window is created and calls InitInfo(true) on it.
        WindowManager.CreateWindow("ui", "recharge", typeof(WinRecharge), transform, WindowManager.WindowLayer.NormalUI, delegate (UnityEngine.Object ob) {
            WinRecharge win = ob as WinRecharge;
            win.InitInfo(true);
        });
    }

    /// <summary>
    /// 更换音乐
    /// </summary>
    void OnClickMusic()
    {
        ApiRequest.SendEvent("ClickMusic", "点击音乐", null, 0.01f);

        if (WindowManager.Container.GetComponentInChildren<WinMusic>() == null)
            WindowManager.CreateWindow("ui", "music", typeof(WinMusic), transform, WindowManager.WindowLayer.NormalUI);
    }

    /// <summary>
    /// 皮肤商店
    /// </summary>
    void OnClickSkin()
    {
        ApiRequest.SendEvent("ClickSkin", "点击皮肤", null, 0.01f);

        if (WindowManager.Container.GetComponentInChildren<WinStore>() == null)
            WindowManager.CreateWindow("ui", "store", typeof(WinStore), transform, WindowManager.WindowLayer.NormalUI);
    }

    void OnClickPlayerInfo()
    {
        ApiRequest.SendEvent("ClickPlayerInfo", "点击个人信息", null, 0.01f);

        if (WindowManager.Container.GetComponentInChildren<WinPlayerInfo>() == null)
            WindowManager.CreateWindow("ui", "player_info", typeof(WinPlayerInfo), transform, WindowManager.WindowLayer.NormalUI);
    }
    void OnClickRank()
    {
        ApiRequest.SendEvent("ClickRank", "点击排行榜", null, 0.01f);

        if (WindowManager.Container.GetComponentInChildren<WinRank>() == null)
            WindowManager.CreateWindow("ui", "rank", typeof(WinRank), transform, WindowManager.WindowLayer.NormalUI);
    }

    /// <summary>
    /// 喇叭
    /// </summary>
    void OnClickBroadcast()
    {
        ApiRequest.SendEvent("ClickBroadcast", "点击喇叭", null, 0.01f);

        if (WindowManager.Container.Find("" + WindowManager.WindowLayer.NormalUI).GetComponentInChildren<WinWorldMsg>() == null)
            WindowManager.CreateWindow("ui", "worldmsg", typeof(WinWorldMsg), null, WindowManager.WindowLayer.NormalUI);
    }

    void OnDestroy()
    {
        UnRegisterReturnEvent();
    }

    void OnBattleCreate(Net.NetPacket pkt)
    {
    }

    /// <summary>
    /// 发送创建匹配信息
    /// </summary>
    /// <param name="type">创建的匹配类型</param>
    void SendCreatMatchTeamInfo(Battle.BattleType type)
    {
        // The battle type travels as the integer userdata of a plain PB_Request.
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_CREATETEAM_REQUEST, new PBMessage.PB_Request { userdata = (int)type }));
    }

    /// <summary>
    /// 组队返回
    /// </summary>
    /// <param name="pkt"></param>
    void RevCreatMatchTeamInfo(Net.NetPacket pkt)
    {
        // A non-zero errcode shows a tip for that code and opens nothing.
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5);
            return;
        }

        // Decoded before the async window creation, so the callback uses the already decoded team
        // info.
        PBMessage.PB_MatchTeamInfo pbmsg = pkt.DecodePB<PBMessage.PB_MatchTeamInfo>();

        WindowManager.CreateWindow("ui", "team", typeof(WinTeam), transform, WindowManager.WindowLayer.NormalUI, delegate (UnityEngine.Object obj)
        {
            WinTeam win = obj as WinTeam;
            if (win)
            {
                win.InitData(pbmsg);
            }
        });
    }

    void OnJoinResponse(Net.NetPacket pkt)
    {
        if(pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 5);
            return;
        }
        PBMessage.PB_MatchJoin_Response joinrsp = pkt.DecodePB<PBMessage.PB_MatchJoin_Response>();
        // The room's battletype is cast through int to Battle.BattleType, and the room info is
        // passed on to the battle.
        Battle.GameBattle.CreatGame((Battle.BattleType)(int)joinrsp.roominfo.battletype, joinrsp.roominfo);
        // Destroying the lobby triggers OnDestroy, which unregisters its handlers and listeners.
        Destroy(gameObject);
    }

    //网络状态文本
    public string getNetWorkTxt()
    {
        // Same reachability mapping as WinNetDelay.getNetWorkTxt, falling back to networker[0].
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                return networker[0];
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return networker[1];
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return networker[2];
        }

        return networker[0];
    }

    /// <summary>
    /// Ignores the notify payload and re-reads the gold total from Model.PlayerInfo.
    /// </summary>
    private void RecvChangeNotify(PBMessage.PB_Package_Change_Notify notify)
    {
        goldText.text = "" + Model.PlayerInfo.Instance.gold;
    }

    /// <summary>
    /// Like RecvChangeNotify, but for the jewel total.
    /// </summary>
    private void RecvChangeJewelNotify(PBMessage.PB_Package_Change_Notify notify)
    {
        diamondText.text = "" + Model.PlayerInfo.Instance.jewel;
    }

    private void PersonalIcon()
    {
		// The level record for this lv supplies the filled-star count, the badge text and the
		// rank.
		long level = Model.User.Current.CurrentRole.baseinfo.lv;
		int level_star = (int)(Config.PlayerLevel.GetItem (level).star);


		long level_length = 0;
		// Finds the first listjump entry above the level id and takes the gap to the previous
		// entry minus one as the star-slot count: with listjump 0, 5, 10 and id 7, the count is 10
		// − 5 − 1 = 4.
		for (int i = 0; i < Config.PlayerLevel.listjump.Count; i++) 
		{
			if (Config.PlayerLevel.listjump [i] > Config.PlayerLevel.GetItem (level).id) 
			{
				level_length = Config.PlayerLevel.listjump [i] - Config.PlayerLevel.listjump [i - 1] - 1;
				break;
			}
		}

        Config.RankItem item = Config.RankItem.GetItem(Model.User.Current.CurrentRole.baseinfo.lv);
        // Loads the badge sprite from the playerlevelicon bundle, replacing ".png" in the
        // configured icon name with "_1".
        this.StartCoroutine(BundleLoader.LoadAssetAsync("playerlevelicon", item.icon.Replace(".png","_1"), (UnityEngine.Object asset) =>
        {
            Sprite icon = asset as Sprite;
            
            transform.Find("Top/personal information/grade/level").GetComponent<Image>().sprite = icon;
        }, typeof(Sprite)));


        transform.Find("Top/personal information/frame/pic").GetComponent<Image> ().sprite = Model.User.Current.CurrentRole.headicon;

		GameObject level_change_text = transform.Find ("Top/personal information/grade/name").gameObject;
		level_change_text.GetComponent<Text> ().text = Config.PlayerLevel.GetItem (level).describe;
		// Resizes the rank-name text to its preferred width so the text fits.
		level_change_text.GetComponent<RectTransform> ().sizeDelta = new Vector2 (level_change_text.GetComponent<Text> ().preferredWidth, level_change_text.GetComponent<RectTransform> ().sizeDelta.y);
		// At the MAX rank a single star shows the count as "×N"; otherwise one slot per star is
		// shown.
		if (Config.PlayerLevel.GetItem (level).rank == (long)Config.Rank.MAX) 
		{
			transform.Find ("Top/personal information/grade/star/star1").gameObject.SetActive (true);
			transform.Find ("Top/personal information/grade/star/star1/star").gameObject.SetActive (true);
			GameObject level_star_Text = transform.Find ("Top/personal information/grade/star/star1/Text").gameObject;
			level_star_Text.SetActive (true);
			level_star_Text.GetComponent<Text> ().text = "×" + Config.PlayerLevel.GetItem (level).star;

		} else 
		{
			// Activates level_length star slots and fills the first level_star of them: with 4
			// slots and 2 stars, two of four are filled.
			for (int i = 0; i < level_length; i++) 
			{
				GameObject star = transform.Find ("Top/personal information/grade/star").GetChild(i).gameObject;
				star.SetActive (true);
				if (i < level_star) 
				{
					star.transform.Find ("star").gameObject.SetActive (true);
				}
			}
		}
    }

    /// <summary>
    /// Shows the Social red dot only while the role has messages.
    /// </summary>
    void OnDisplayChatRedButton()
    {
		if (!Model.User.Current.CurrentRole.hasMessage ()) 
		{
			transform.Find ("Bottom/background/Social/redbar").gameObject.SetActive (false);
		} 
		else 
		{
			transform.Find ("Bottom/background/Social/redbar").gameObject.SetActive (true);
		}
    }

    void CloseBroadcost()
    {
        // Found by name across the scene; nothing happens if no world-tips object is present.
        if (GameObject.Find("worldtips") != null)
        {
            Destroy(GameObject.Find("worldtips").gameObject);
        }    
    }
    /// <summary>
    /// 切换装饰皮肤
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadSkinTransform()
    {
        // Polls every frame until the 3D scene object exists, because it may load after the lobby.
        GameObject skin = GameObject.Find("XJ/banzi/Effect_pifu/DH/wy/mianpian");
        while (skin == null)
        {
            yield return 0;
            skin = GameObject.Find("XJ/banzi/Effect_pifu/DH/wy/mianpian");
        }
        Transform worldskin = skin.transform;
        Vector3 chPos = worldskin.position;
        Vector2 pos;
        // Projects the object through the scene camera to screen space, then into the
        // WindowManager canvas, so the button sits over it.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("WindowManager").transform as RectTransform,
           GameObject.Find("XJ/Main Camera").GetComponent<Camera>().WorldToScreenPoint(chPos), GameObject.Find("WindowManager").GetComponent<Canvas>().worldCamera, out pos);
        RectTransform tran = transform.Find("Bottom/background/Skin").transform as RectTransform;
        tran.anchoredPosition = pos;
        // Shown only once it has been placed.
        transform.Find("Bottom/background/Skin").gameObject.SetActive(true);
    }


    /// <summary>
    /// 切换装饰音乐
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadMusicTransform()
    {
        // Same placement as LoadSkinTransform, for the music button and stage object.
        GameObject music = GameObject.Find("XJ/Effect_wutai/DH/wy");

        while (music == null)
        {
            yield return 0;
            music = GameObject.Find("XJ/Effect_wutai/DH/wy");
        }
        Transform worldmusic = music.transform;
        Vector3 chPos = worldmusic.position;

        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("WindowManager").transform as RectTransform,
            GameObject.Find("XJ/Main Camera").GetComponent<Camera>().WorldToScreenPoint(chPos), GameObject.Find("WindowManager").GetComponent<Canvas>().worldCamera, out pos);
        RectTransform tran = transform.Find("Bottom/background/Music").transform as RectTransform;
        tran.anchoredPosition = pos;
        transform.Find("Bottom/background/Music").gameObject.SetActive(true);
    }

    void StartReadTransform()
    {
        //隐藏装饰
        transform.Find("Bottom/background/Skin").gameObject.SetActive(false);
        transform.Find("Bottom/background/Music").gameObject.SetActive(false);
        coroutineDelayHide = (StartCoroutine(LoadSkinTransform()));
        coroutineDelayHide = (StartCoroutine(LoadMusicTransform()));
    }

    void GiftTip()
    {
        Transform tran = transform.Find("Bottom/background/meili");
        // The panel is opened only for a non-zero value when it is hidden; the number text is
        // updated either way.
        if (Model.User.Current.CurrentRole.recordvalue != 0 && !transform.Find("Bottom/background/meili").gameObject.activeInHierarchy)
        {
            tran.gameObject.SetActive(true);
        }
        tran.Find("meilizhi/num").GetComponent<Text>().text =" + " + Model.User.Current.CurrentRole.recordvalue.ToString();
        
    }

    void CloseGiftTip()
    {
        transform.Find("Bottom/background/meili").gameObject.SetActive(false);
        // Zeroing recordvalue keeps GiftTip from reopening the panel until a new value arrives.
        Model.User.Current.CurrentRole.recordvalue = 0;
    }

    void OpenGiftTip()
    {
        // Clicking the gift panel clears it and then opens the player info window.
        CloseGiftTip();
        OnClickPlayerInfo();
    }
}
