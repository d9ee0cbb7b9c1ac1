/*
 * Shows the current player's own profile in a window with three tabbed pages (account, grade,
 * record), a guard and gift side panel, and a send-gift bag. Awake installs network response
 * handlers and messenger listeners. Start then looks up every widget, wires its callbacks and
 * fills the panels from Model.User.Current.CurrentRole and the Config tables. Network replies
 * write into that model and redraw the affected panels. Fields such as idchecknow (grade
 * browsing), giftid and giftnum (the gift being sent) and isLookOther (a pending look-up of
 * another player) carry state between the callbacks. OnDestroy removes the handlers and
 * re-registers those of the window that opened this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PBMessage;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Xml;
using Net;
using System;
using Gfunc;
using ShareSDK.Bridge;

/// <summary>
/// Derives from Window; every handler it installs on Main.gameClient.Handlers is keyed only by
/// message ID, so it shares that table with other windows that use the same IDs.
/// </summary>
public class WinPlayerInfo : Window
{
	#region 段位
	/// <summary>
	///当前段位 
	/// </summary>
	private int flagOfGradeNow = 1;
	/// <summary>
	///当前预览段位 
	/// </summary>
	private int flagOfGradetips = 1;
	/// <summary>
	/// 最高段位
	/// </summary>
	private int flagOfGradeMax = 8;
	/// <summary>
	/// 最低段位
	/// </summary>
	private int flagOfGradeMin = 1;

	private int smallGradeMax;

	/// <summary>
	/// Class of the player's current level entry in Config.PlayerLevel, set in OnLoadAccount.
	/// </summary>
	private int smallGradeNow;

	/// <summary>
	/// Copy of smallGradeNow taken in OnLoadAccount.
	/// </summary>
	private int smallGradetips;
	/// <summary>
	/// The player's level minus the star count of that level's config entry, computed in
	/// OnLoadAccount.
	/// </summary>
	private long idtips;

	/// <summary>
	/// Index into Config.PlayerLevel.listjump of the grade shown on the grade page. getJumpStart
	/// sets it to the player's own entry, and the two arrow buttons move it by one.
	/// </summary>
	private int idchecknow;
	#endregion

	/// <summary>
	/// Today's best results, filled once by LoadBattleData. It holds three groups of five: 0-4 from
	/// selfday, 5-9 from singleday, 10-14 from groupday. Each group is ordered maxscoreall,
	/// maxscorerectl, maxscorekill, maxscoreclickcomb, maxnumclick, which is the order the record
	/// table's "zero", "true" and "team" rows are filled in.
	/// </summary>
	long[] datatoday = new long[5 * 3];
	/// <summary>
	/// All-time results, in the same 3×5 layout as datatoday (selfhistory, singlehistory,
	/// grouphistory).
	/// </summary>
	long[] datahistory = new long[5 * 3];
	/// <summary>
	/// This week's results, in the same 3×5 layout (selfweek, singleweek, groupweek).
	/// </summary>
	long[] datathisweek = new long[5 * 3];

	#region UI
	/// <summary>
	/// 账号信息页面
	/// </summary>
	private Transform  _pageAccount;
	/// <summary>
	/// 段位信息页面
	/// </summary>
	private Transform  _pageGrade;
	/// <summary>
	/// 战绩信息页面
	/// </summary>
	private Transform  _pageRecord;
	/// <summary>
	/// The three left-hand tab buttons. Each one has "yes" and "no" children, and the tab handlers
	/// swap them to mark which tab is selected.
	/// </summary>
	private Button Account;
	private Button Grade;
	private Button Record;
	#endregion
	#region 账号界面
	/// <summary>
	/// 更换头像
	/// </summary>
	private Button  _button_buddha_change;
	/// <summary>
	/// 更改昵称
	/// </summary>
	private Button  _button_name_change;
	/// <summary>
	/// 退出登录
	/// </summary>
	private Button  user_center;
	/// <summary>
	/// 金币限制
	/// </summary>
	private Slider  gl;
	#endregion

	#region 段位界面
	/// <summary>
	/// 段位按钮向右向左切换
	/// </summary>
	private Button _button_grade_change;
	private Button _button_grade_changeback;
	/// <summary>
	/// 段位等级
	/// </summary>
	private Text _text_grade;
	private Transform _img_grade_stars;
	/// <summary>
	/// Its sprite is assigned from an asynchronous bundle load in ChangeGradeInfor, so it can
	/// briefly show the previous grade's icon.
	/// </summary>
	private UnityEngine.UI.Image _obj_grade_icon;
	/// <summary>
	/// 段位根据当前段位信息提示
	/// </summary>
	private Transform _text_grade_tips;
	/// <summary>
	/// 金币奖励数量
	/// </summary>
	private Text _text_grade_gold_num;
	#endregion

	#region 战绩界面
	/// <summary>
	/// Record-page toggles. Each handler recolours the three labels and refills _table_data from
	/// one of the data arrays.
	/// </summary>
	private Transform _toggleRec_history;
	private Transform _toggleRec_today;
	private Transform _toggleRec_thisweek;
	/// <summary>
	/// Parent of the "zero", "true" and "team" rows, whose Text children receive the numbers.
	/// </summary>
	private Transform _table_data;
	#endregion

	#region 昵称界面
	/// <summary>
	/// 更改昵称界面
	/// </summary>
	private Transform _button_cn_close;
	/// <summary>
	/// Nickname input. OnByteLimit trims whatever is typed into it.
	/// </summary>
	private InputField _inputF_cn_inputname;
	private Transform _button_cn_change;
	#endregion

	/// <summary>
	/// Change-head panel. It is shown by OnClickAccButtonBuddhaChange and hidden by its close
	/// button after a 0.2 s fade.
	/// </summary>
	private Transform _change_head;
	private UnityEngine.UI.Button _button_custom;

	/// <summary>
	/// Icon id picked in the change-head panel. It is seeded with the current useicon when the
	/// panel opens, so closing without a pick sends no request.
	/// </summary>
	private long headchoose;

	#region 防守界面
	/// <summary>
	/// Fetched in Awake, so it already exists when Start resolves widget names through it.
	/// </summary>
	private WidgetDictionary widgeDir = null;

	private Transform role_list;//role列表

	private Text meili;
	#endregion

	#region 赠送礼物界面

	private GameObject defence_info;//防守信息
	private GameObject person_info;//礼物信息
	private GameObject recent_present;//防守最新赠送界面
	private GameObject guard_rank;//周防守排行界面

	private GameObject send_gift;//赠送礼物界面
	private GameObject gift_number;//礼物数量界面
	private GameObject number_panel;//数字选择窗口
	private GameObject gift_list;//背包中礼物列表
	/// <summary>
	/// Object id of the gift selected in the bag; 0 means none. SelectGift sets it. SendGiftRespon,
	/// ExitBag and both tab handlers reset it.
	/// </summary>
	private long giftid;


	/// <summary>
	/// Maps a gift object id to its cloned row in gift_list, filled by LoadBag; the first row for
	/// an id wins. It is searched both ways: by value to find an id from a row (SelectGift,
	/// GiftSwBag) and by key to find a row from an id (ReceiveItemChange).
	/// </summary>
	private Dictionary<long, Transform> giftdic = new Dictionary<long, Transform>();

	/// <summary>
	/// How many of the selected gift to send. It starts at 1, is set from the number panel by
	/// SelectNumber and is reset to 1 by ExitBag.
	/// </summary>
	private long giftnum = 1;

	/// <summary>
	/// Window this one was opened from. OnDestroy calls register on it so its handlers return after
	/// destroy() removed them by ID.
	/// </summary>
	public Transform OpenTrans;//由哪个窗口打开。

	/// <summary>
	/// Set when OpenOtherPlayerInfo sends a look-up and cleared by OnAllDataChange. It tells that
	/// handler whether the reply is another player's profile or a refresh of the player's own guard
	/// data.
	/// </summary>
	bool isLookOther = false;
	#endregion

	private UnityEngine.UI.Text goldNum;
	private UnityEngine.UI.Text diamondNum;

	/// <summary>
	/// Bundle name used for gift and currency icons, and for the gift effect window created in
	/// SendGiftRespon.
	/// </summary>
	public const string guard = "guard";

	/// <summary>
	/// One handle shared by all three delayed-close coroutines. Starting any close stops whichever
	/// close is still pending, so the hide step of the earlier panel does not run.
	/// </summary>
	private Coroutine coroutineDelayHide;
	#region 构造
	/// <summary>
	/// Messenger listener that holds the gold, jewel and item-change callbacks. destroy() clears
	/// all of them at once.
	/// </summary>
	Messenger.Listener listener = new Messenger.Listener();

	/// <summary>
	/// Ids compared against ShopItem.cost_id to pick the currency. TYPE_RENAME_CARD is looked up as
	/// an item in the player's package.
	/// </summary>
	private enum CostType
	{
		typeGold = 10000001,
		typeJewel = 10000006,
		TYPE_RENAME_CARD = 16000003 //改名卡代码
	}

	/// <summary>
	/// The widget dictionary must be read before Start uses it. Registering here means the
	/// responses are handled as soon as the window exists.
	/// </summary>
	private void Awake()
	{
		widgeDir = this.gameObject.GetComponent<WidgetDictionary>();

		register();
	}
	/// <summary>
	/// Public because OnDestroy of a WinPlayerInfo calls it on the window that opened it, to
	/// restore that window's handlers.
	/// </summary>
	public void register()
	{
		// Four response handlers. OnChangeSuccess is not among them; it is added only while a
		// change-icon request is pending.
		Main.gameClient.Handlers.Add(PBMessageID.MSG_SET_NAME_RESPONSE, OnNameChanged);
		Main.gameClient.Handlers.Add(PBMessageID.MSG_AWARDPLAYER_RESPONSE, SendGiftRespon);
		Main.gameClient.Handlers.Add(PBMessageID.MSG_SHOPBUY_RESPONSE, BuyGiftRespon);
		Main.gameClient.Handlers.Add(PBMessageID.MSG_ROLEDATA_RESPONSE, OnAllDataChange);

		listener.AddListener<PB_Package_Change_Notify>("MainRoleGoldChange", RecvChangeGoldNotify);
		listener.AddListener<PB_Package_Change_Notify>("MainRoleJewelChange", RecvChangeJewelNotify);
		//物品数量改变
		listener.AddListener<long, long, long>("MainRoleItemChange",
			(long id, long num, long dlt) =>
			{
				ReceiveItemChange(id, num, dlt);
			});
	}
    /// <summary>
    /// Removes the handlers by message ID, which clears whatever handler is currently registered
    /// for that ID. OnAllDataChange calls it before opening WinOtherPlayer so that window can
    /// install its own.
    /// </summary>
    public void destroy()
    {
		Main.gameClient.Handlers.Remove(PBMessageID.MSG_SET_NAME_RESPONSE);
		Main.gameClient.Handlers.Remove(PBMessageID.MSG_AWARDPLAYER_RESPONSE);
		Main.gameClient.Handlers.Remove(PBMessageID.MSG_SHOPBUY_RESPONSE);
		Main.gameClient.Handlers.Remove(PBMessageID.MSG_ROLEDATA_RESPONSE);
		listener.RemoveAllListener();
	}
    /// <summary>
    /// Unregisters, resets the role's recordvalue to 0, then hands the shared message IDs back to
    /// the opener, whichever of the two window types it is.
    /// </summary>
    void OnDestroy()
	{
		destroy();
        Model.User.Current.CurrentRole.recordvalue = 0;
		if(OpenTrans != null)
        {
			if(OpenTrans.GetComponent<WinOtherPlayer>() != null)
            {
				OpenTrans.GetComponent<WinOtherPlayer>().register();
	        }
            if (OpenTrans.GetComponent<WinPlayerInfo>() != null)
            {
				OpenTrans.GetComponent<WinPlayerInfo>().register();
			}
		}
	}



    /// <summary>
    /// Start resolves widgets by hierarchy path or through widgeDir, wires every callback, then
    /// fills the guard panels, account page, battle snapshot and head-icon list. The grade page is
    /// filled only when its tab is opened.
    /// </summary>
    private void Start()
	{
		goldNum = transform.Find("Top/money/number").GetComponent<Text>();
		goldNum.text = "" + Model.PlayerInfo.Instance.gold;
		diamondNum = transform.Find("Top/diamond/number").GetComponent<Text>();
		diamondNum.text = "" + Model.PlayerInfo.Instance.jewel;
		//左边
		Account = widgeDir.GetComponent<Button>("account");
		Grade = transform.Find("Left/ToggleGroup/grade").GetComponent<Button>();
		Record = widgeDir.GetComponent<Button>("record");

		Account.onClick.AddListener(OnClickPageAcc);
		Grade.onClick.AddListener(OnClickPageGrade);
		Record.onClick.AddListener(OnClickPageRecord);
		transform.Find("Left/Close").GetComponent<Button>().onClick.AddListener(OnClickClose);

		//账户
		_pageAccount =widgeDir.GetComponent<Transform>("Account");
		_pageGrade = widgeDir.GetComponent<Transform>("Grade");
		_pageRecord = widgeDir.GetComponent<Transform>("Record");
		_button_buddha_change = widgeDir.GetComponent<Button>("head");
		_button_name_change = widgeDir.GetComponent<Button>("change_name");
		gl = widgeDir.GetComponent<Slider>("progress_bar");
		user_center = widgeDir.GetComponent<UnityEngine.UI.Button>("user_center");

		_change_head= widgeDir.GetComponent<Transform>("ChangeHead");

		_button_custom = widgeDir.GetComponent<Button>("custom");

		role_list = widgeDir.GetComponent<Transform>("role_list");
		meili = widgeDir.GetComponent<Text>("num_text_Meili");
		defence_info = widgeDir.GetGameObject("defence_info");
		person_info = widgeDir.GetGameObject("person_info");
		guard_rank = widgeDir.GetGameObject("guard_rank");
		recent_present = widgeDir.GetGameObject("recent_present");
		send_gift = widgeDir.GetGameObject("send_gifts");
		gift_number = widgeDir.GetGameObject("giftcount");
		number_panel = widgeDir.GetGameObject("number_panel");
		gift_list = widgeDir.GetGameObject("gift_list");

		GameObject defence_help = widgeDir.GetGameObject("defence_help");
		defence_help.AddComponent<LongPressEvent>();

		// Logs an analytics event before showing the send-gift panel.
		widgeDir.GetComponent<Button>("gift_button").onClick.AddListener(() =>
		{
			ApiRequest.SendEvent("ClickSendGift", "点击送礼", null);
			SwitchOnClick(send_gift, true);
		});
		// Tapping the send-gift background runs ExitBag, which resets selection, count and panel
		// state.
		send_gift.transform.Find("bg").GetComponent<Button>().onClick.AddListener(ExitBag);
		// arrow_up shows the defence panel and hides the personal panel; arrow_down does the
		// reverse.
		widgeDir.GetComponent<Button>("arrow_up").onClick.AddListener(() =>
		{
			ArrowOnClick(false, true);
		});
		widgeDir.GetComponent<Button>("arrow_down").onClick.AddListener(() =>
		{
			ArrowOnClick(true, false);
		});
		widgeDir.GetComponent<Button>("gift_more").onClick.AddListener(() =>
		{
			SwitchOnClick(recent_present, true);
		});
		recent_present.transform.Find("window/mw_close").GetComponent<Button>().onClick.AddListener(() =>
		{
			SwitchOnClick(recent_present, false);
		});
		widgeDir.GetComponent<Button>("defence_arrow").onClick.AddListener(() =>
		{
			SwitchOnClick(guard_rank, true);
		});
		guard_rank.transform.Find("window/mw_bg/mw_top/mw_close").GetComponent<Button>().onClick.AddListener(() =>
		{
			ApiRequest.SendEvent("ClickGuard", "点击守护", null);
			SwitchOnClick(guard_rank, false);
		});
		gift_number.GetComponent<Button>().onClick.AddListener(GiftNumber);
		widgeDir.GetComponent<Transform>("gift&bag").Find("gift").GetComponent<Toggle>().onValueChanged.AddListener(BagSwGift);
		widgeDir.GetComponent<Transform>("gift&bag").Find("bag").GetComponent<Toggle>().onValueChanged.AddListener(GiftSwBag);
		widgeDir.GetComponent<Button>("send").onClick.AddListener(SendGifts);
		// Child 0 of the number panel is skipped. Each remaining child's own Text becomes the
		// count passed to SelectNumber, which parses it as a long. tran is declared inside the
		// loop, so each lambda captures its own child.
		for (int i = 1; i < number_panel.transform.childCount; i++)
		{
			Transform tran = number_panel.transform.GetChild(i);
			tran.GetComponent<Button>().onClick.AddListener(() =>
			{
				SelectNumber(tran.GetComponent<Text>().text);
			});
		}

		//金币钻石界面设置
		Button bgoldadd = transform.Find("Top/money/add").GetComponent<Button>();
		// Existing listeners are removed first, so after this point the top gold button has just
		// the one added here.
		bgoldadd.onClick.RemoveAllListeners();
		bgoldadd.onClick.AddListener(WinRecharge.OnClickChangeGold);

		Button bjewladd = transform.Find("Top/diamond/add").GetComponent<Button>();
		bjewladd.onClick.RemoveAllListeners();
		bjewladd.onClick.AddListener(OnClickRecharge);

		Button bconfiggold = send_gift.transform.Find("gold/add").GetComponent<Button>();
		bconfiggold.onClick.RemoveAllListeners();
		bconfiggold.onClick.AddListener(WinRecharge.OnClickChangeGold);

		Button bconfigjwl = send_gift.transform.Find("zuanshi/add").GetComponent<Button>();
		bconfigjwl.onClick.RemoveAllListeners();
		bconfigjwl.onClick.AddListener(OnClickRecharge);

		// Builds the guard, rank, recent-gift and bag lists before the account page is loaded.
		LoadGuardData();

		_button_custom.onClick.AddListener(OnClickCustomHead);
		// Closes the change-head panel with a 0.2 s fade, then hides it through CloseCHDelay. If a
		// different icon was picked, it sends MSG_SET_USEICON_REQUEST and registers
		// OnChangeSuccess for the reply; that handler removes itself.
		_change_head.Find("background/top/close").GetComponent<Button>().onClick.AddListener(() =>
		{
			Transform tran = transform.Find("ChangeHead");
			if (coroutineDelayHide != null)
			{
				StopCoroutine(coroutineDelayHide);
			}
			coroutineDelayHide = StartCoroutine(CloseCHDelay());
			LeanTween.alpha(tran.GetComponent<RectTransform>(), 0, 0.2f);
			// The setFrom x component is the starting alpha of the tween: 0.5529412 for the grey
			// overlay and 1/255 for the layout.
			LeanTween.alpha(tran.Find("gray_around").GetComponent<RectTransform>(), 0.0f, 0.2f).setFrom(new Vector3(0.5529412f, 0, 0));
			LeanTween.alpha(tran.Find("background/right/layout").GetComponent<RectTransform>(), 0.0f, 0.2f).setFrom(new Vector3(1 / 255.0f, 0, 0));
			if (headchoose != Model.User.Current.CurrentRole.baseinfo.useicon)
			{
				//发送修改请求
				long data = headchoose;
				Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SET_USEICON_REQUEST,
					new PB_Request()
					{
						userdata = data
					}));
				Main.gameClient.Handlers.Add(PBMessageID.MSG_SET_USEICON_RESPONSE, OnChangeSuccess);
			}
		});

		// This window shows the player's own header ("top") and hides the variant for viewing
		// another player ("top_other").
		_pageAccount.Find("person_info/top").gameObject.SetActive(true);
		_pageAccount.Find("person_info/top_other").gameObject.SetActive(false);
		_button_buddha_change.onClick.AddListener(OnClickAccButtonBuddhaChange);
		_button_name_change.onClick.AddListener(OnClickAccButtonNameChange);
		gl.onValueChanged.AddListener(OnGoldLimitChanged);
		user_center.onClick.AddListener(OnClickUserCenter);


		_button_grade_change = widgeDir.GetComponent<Button>("changeright");
		_button_grade_changeback = widgeDir.GetComponent<Button>("changeleft");
		_text_grade = widgeDir.GetComponent<Text>("grade");
		_img_grade_stars = widgeDir.GetComponent<Transform>("stars");
		_obj_grade_icon = widgeDir.GetComponent<Image>("icon");
		_text_grade_tips =widgeDir.GetComponent<Transform>("tips_bg");
		_text_grade_gold_num = widgeDir.GetComponent<Text>("num");

		_button_grade_change.GetComponent<Button>().onClick.AddListener(OnClickGradeButtonChange);
		_button_grade_changeback.GetComponent<Button>().onClick.AddListener(OnClickGradeButtonChangeBack);

		_toggleRec_history = transform.Find("Mid/Record/pages/history");
		_toggleRec_today = transform.Find("Mid/Record/pages/today");
		_toggleRec_thisweek = transform.Find("Mid/Record/pages/thisweek");
		_table_data = transform.Find("Mid/Record/table/tableData_text");
		_toggleRec_history.GetComponent<Toggle>().onValueChanged.AddListener(OnClickRecToggleHistory);
		_toggleRec_today.GetComponent<Toggle>().onValueChanged.AddListener(OnClickRecToggleToday);
		_toggleRec_thisweek.GetComponent<Toggle>().onValueChanged.AddListener(OnClickRecToggleThisweek);

		_button_cn_close = transform.Find("ChangeName/cn_bg/cn_close");
		_button_cn_change = transform.Find("ChangeName/cn_bg/cn_change");
		_inputF_cn_inputname = transform.Find("ChangeName/cn_bg").GetComponentInChildren<InputField>(true);
		// Every edit passes through OnByteLimit, which writes the trimmed string back into the
		// field.
		_inputF_cn_inputname.onValueChanged.AddListener(OnByteLimit);
		_button_cn_close.GetComponent<Button>().onClick.AddListener(OnClickCNClose);
		_button_cn_change.GetComponent<Button>().onClick.AddListener(OnClickCNChange);
		
		// Starts grade browsing at the listjump entry that contains the player's current level.
		idchecknow = getJumpStart(Model.User.Current.CurrentRole.baseinfo.lv);

		OnLoadAccount();
		LoadBattleData();

		LoadChangeHead();

		// The gift effect window is created only when the role has at least one guard record.
		if (Model.User.Current.CurrentRole.guardrecordlist.Count != 0)
		{
			PlayGiftEffect();
		}
	}
	#endregion

	#region 金币返回后改变
	/// <summary>
	/// The notification payload is ignored; the label is reread from Model.PlayerInfo.
	/// </summary>
	void RecvChangeGoldNotify(PB_Package_Change_Notify notify)
	{
		goldNum.text = "" + Model.PlayerInfo.Instance.gold;
	}
	void RecvChangeJewelNotify(PB_Package_Change_Notify notify)
	{
		diamondNum.text = "" + Model.PlayerInfo.Instance.jewel;
	}
	#endregion

	/// <summary>
	/// Drops the last character until the text fits in 14 bytes of GB2312. Chinese characters take
	/// two bytes there and ASCII takes one. For example, eight Chinese characters (16 bytes) are
	/// cut to seven (14 bytes), while "abc" is left unchanged.
	/// </summary>
	private void OnByteLimit(string str)
	{
		byte[] LengthByte = Encoding.GetEncoding("gb2312").GetBytes(str); ;
		
        while (LengthByte.Length > 14 )
        {
			str = str.Substring(0, str.Length -1);
			LengthByte = Encoding.GetEncoding("gb2312").GetBytes(str);
        }
        _inputF_cn_inputname.text = str;
	}

	/// <summary>
	/// With listjump in ascending order, returns the index of the last entry that is ≤ id. For
	/// listjump [1, 5, 10] and id 7, the check at i = 2 finds 10 &gt; 7 and returns 1. An id at or
	/// above the last entry returns Count-1. An id below listjump[0] returns -1.
	/// </summary>
	private int getJumpStart(long id)
	{
		for (int i = 0; i < Config.PlayerLevel.listjump.Count; i++)
		{
			if (Config.PlayerLevel.listjump[i] > id)
			{
				return i - 1;
			}
		}
		return Config.PlayerLevel.listjump.Count - 1;
	}
	/// <summary>
	/// 根据段位改变描述字体颜色
	/// </summary>
	/// <param name="grade"></param>
	/// <returns></returns>
	private Color changeGradeTipsColor(int grade)
	{
		// Ranks 1 to 8 each map to a fixed colour. Any other value, including 0 or 9, gets the
		// same colour as rank 8.
		switch (grade) {
			case 1:
				return new Color(1f, 0.7333333f, 0.3137255f);
			case 2:
				return new Color(0.7450981f, 0.8901961f, 1f);
			case 3:
				return new Color(1f, 0.8862745f, 0.003921569f);
			case 4:
				return new Color(0.11372549f, 0.99215686f, 0.67058825f);
			case 5:
				return new Color(0.9137255f, 0.2f, 1f);
			case 6:
				return new Color(0.13725491f, 0.8666667f, 1f);
			case 7:
				return new Color(0.99607843f, 0.654902f, 0f);
			case 8:
				return new Color(0.99607843f, 0.2627451f, 0.11764706f);
			default:
				return new Color(0.99607843f, 0.2627451f, 0.11764706f);
		}
	}

	/// <summary>
	/// Refills the account page from the role's current level (lv) and best level (lvhistory),
	/// looking up rank, class and text in Config.PlayerLevel. The same method also refreshes the
	/// currency labels, name, id, likes, the daily gold bar and the skin counter.
	/// </summary>
	public void OnLoadAccount()
	{
		flagOfGradeNow = (int)Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lv).rank;
		smallGradeNow = (int)Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lv).classes;
		
		int historyStage = (int)Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lvhistory).rank; //历史最高变色

		// Seeds the preview values with the player's own rank and class. OnLoadGrade reads
		// flagOfGradetips to decide which grade arrows to show.
		flagOfGradetips = flagOfGradeNow;
		smallGradetips = smallGradeNow;
		idtips = Model.User.Current.CurrentRole.baseinfo.lv - Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lv).star;
		//BasicUI的的头像设置
		transform.Find("Mid/Account/person_info/top/head_bg/head/head_icon").GetComponent<Image>().sprite = Model.User.Current.CurrentRole.headicon;
		// Ranks start at 1, so rank r uses iconlist[r-1]; rank 1 is element 0.
		transform.Find("Mid/Account/person_info/bottom_bg/grade_now/icon_bg/grade_icon").GetComponent<Image>().sprite = Model.IconList.iconlist[flagOfGradeNow-1];
		widgeDir.GetComponent<Text>("now_grade").GetComponent<Text>().text = Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lv).describe; ;
		widgeDir.GetComponent<Text>("now_grade").GetComponent<Text>().color = changeGradeTipsColor(flagOfGradeNow);
		transform.Find("Mid/Account/person_info/bottom_bg/grade_best/icon_bg/grade_icon").GetComponent<Image>().sprite = Model.IconList.iconlist[historyStage - 1];
		widgeDir.GetComponent<Text>("best_grade").GetComponent<Text>().text = Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lvhistory).describe;
		widgeDir.GetComponent<Text>("best_grade").GetComponent<Text>().color = changeGradeTipsColor(historyStage);

		transform.Find("Top/money/number").GetComponent<Text>().text = "" + Model.PlayerInfo.Instance.gold;
		transform.Find("Top/diamond/number").GetComponent<Text>().text = "" + Model.PlayerInfo.Instance.jewel;

		widgeDir.GetComponent<Text>("name_text").GetComponent<Text>().text = Model.User.Current.CurrentRole.name;
		widgeDir.GetComponent<Text>("id_text").GetComponent<Text>().text ="ID：" + Model.User.Current.CurrentRole.roleid.ToString();
		widgeDir.GetComponent<Text>("num_text_praise").GetComponent<Text>().text = Model.User.Current.CurrentRole.baseinfo.thumbuptime.ToString();
		// The cap of the daily gold bar depends on whether weekcardtime is later than the current
		// Unix time. If it is, the cap comes from Parameter 21; otherwise it comes from Parameter
		// 14. In both cases the bar and its "goldtoday /cap" text show today's gold.
		if(Model.User.Current.CurrentRole.baseinfo.weekcardtime > ChatMessage.DateTimeToUnixTimestamp(System.DateTime.Now))
        {
			gl.maxValue = Config.Parameter.GetItem(21).value1;
			gl.transform.Find("num").GetComponent<Text>().text = Model.User.Current.CurrentRole.baseinfo.goldtoday.ToString() + " /"
			+ gl.maxValue;
			gl.value = (float)Model.User.Current.CurrentRole.baseinfo.goldtoday;
		}
        else
        {
			gl.maxValue = Config.Parameter.GetItem(14).value1;
			gl.transform.Find("num").GetComponent<Text>().text = Model.User.Current.CurrentRole.baseinfo.goldtoday.ToString() + " /"
				+ gl.maxValue;
			gl.value = (float)Model.User.Current.CurrentRole.baseinfo.goldtoday;
		}
		transform.Find("Mid/Account/person_info/bottom_bg/skin_unlock/all").GetComponent<Text>().text = "/ " + Config.RoleItem.getRoleItemCount(); 
		// When every skin is owned, the owned count takes the colour of the "/ total" label.
		if (Model.User.Current.CurrentRole.packageinfo.skins.Count == Config.RoleItem.getRoleItemCount())
		{
			widgeDir.GetComponent<Text>("has").GetComponent<Text>().color = widgeDir.GetComponent<Text>("has").transform.parent.Find("all").GetComponent<Text>().color;

		}
		widgeDir.GetComponent<Text>("has").GetComponent<Text>().text = Model.User.Current.CurrentRole.packageinfo.skins.Count.ToString();
	}
	/// <summary>
	/// Opening the grade tab resets browsing to the player's own entry and redraws it. Arrow
	/// visibility is then set from flagOfGradetips: the left arrow is hidden at the lowest rank and
	/// the right arrow at the highest.
	/// </summary>
	public void OnLoadGrade()
	{
		idchecknow = getJumpStart(Model.User.Current.CurrentRole.baseinfo.lv);
		ChangeGradeInfor();
		//修改至最低等
		if (flagOfGradetips == flagOfGradeMin)
		{
			_button_grade_changeback.gameObject.SetActive(false);
		}
		else
		{
			_button_grade_changeback.gameObject.SetActive(true);
		}
		//修改至最高等
		if (flagOfGradetips == flagOfGradeMax)
		{
			_button_grade_change.gameObject.SetActive(false);
		}
		else
		{
			_button_grade_change.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// 修改字体颜色（战绩界面）
	/// </summary>
	/// <param name="t"></param>
	/// <param name="r"></param>
	/// <param name="g"></param>
	/// <param name="b"></param>
	void textColorChange(Transform t, float r, float g, float b)
	{
		// Replaces only the red, green and blue channels, converting 0-255 values to 0-1 and
		// keeping the text's alpha. For example, 203 becomes about 0.796.
		Text text = t.GetComponent<Toggle>().transform.GetComponentInChildren<Text>();
		Color col = text.color;
		col.r = r / 255.0f;
		col.g = g / 255.0f;
		col.b = b / 255.0f;
		text.color = col;
	}
	/// <summary>
	/// 修改段位界面信息
	/// </summary>
	private void ChangeGradeInfor()
	{
		//修改段位中间标题
		long newID = Config.PlayerLevel.listjump[idchecknow];
		// Draws the grade entry at listjump[idchecknow]. The bundle asset name is the config icon
		// name without its last four characters, so "x.png" becomes "x". The text and colour come
		// from the same entry.
		_text_grade.text = Config.PlayerLevel.Configs[newID].describe;
		//修改段位图标
		StartCoroutine(BundleLoader.LoadAssetAsync("playerlevelicon", Config.PlayerLevel.Configs[newID].icon.Substring(0, Config.PlayerLevel.Configs[newID].icon.Length - 4),
			(UnityEngine.Object obj) => { _obj_grade_icon.GetComponent<Image>().sprite = obj as Sprite; },
			typeof(Sprite)));
		//修改奖励金币数量
		_text_grade_gold_num.text = Config.PlayerLevel.GetItem(newID).num.ToString();
		//修改段位名称颜色
		_text_grade.color = changeGradeTipsColor((int)Config.PlayerLevel.Configs[newID].rank);
		//获取此段位描述修改
		_text_grade_tips.GetComponentsInChildren<Text>()[0].text = Config.PlayerLevel.GetItem(newID).describe2;
		_text_grade_tips.GetComponentsInChildren<Text>()[1].text = Config.PlayerLevel.GetItem(newID).describe3;


		// aa/xx/cc are the player's rank, class and star count; bb/yy are the viewed entry's rank
		// and class. dd is the number of star slots in the viewed grade: the gap to the next
		// listjump entry minus one. For listjump [10, 16], index 0 gives dd = 5, and the last
		// entry gives 0.
		int aa = (int)Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lv).rank;
		int bb = (int)Config.PlayerLevel.GetItem(newID).rank;

		int xx = (int)Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lv).classes;
		int yy = (int)Config.PlayerLevel.GetItem(newID).classes;

		int cc = (int)Config.PlayerLevel.GetItem(Model.User.Current.CurrentRole.baseinfo.lv).star;
		int dd;
		if (idchecknow + 1 >= Config.PlayerLevel.listjump.Count)
        {
			dd = 0;
        }
        else
        {
			dd = (int)Config.PlayerLevel.listjump[idchecknow + 1] - (int)Config.PlayerLevel.listjump[idchecknow] - 1;
		}
		// Rank 8 has no star row. It shows a "×n" counter instead, with the player's stars when
		// the player is in that rank and ×0 otherwise, and the method returns here.
		if (bb == 8)
		{
			Transform tran = _img_grade_stars.parent.Find("lengths");
			_img_grade_stars.gameObject.SetActive(false);
			tran.gameObject.SetActive(true);
			if (aa == bb)
			{
				_text_grade.text = "<color=#AC9BFFFF>当前段位：</color>" + _text_grade.text;
				tran.GetComponentInChildren<Text>().text = "×" + cc;
			}
			else
			{
				tran.GetComponentInChildren<Text>().text = "×0";
			}
			return;
		}

		_img_grade_stars.gameObject.SetActive(true);
		_img_grade_stars.parent.Find("lengths").gameObject.SetActive(false);

		// The viewed grade counts as the player's current one when the ranks match and either the
		// classes match or the player's class is 0. It is then labelled and drawn with cc lit
		// stars followed by dd-cc grey ones. For example, dd = 5 and cc = 2 give 2 lit and 3 grey.
		// If cc exceeds dd, no grey stars are added.
		if (aa == bb && (xx == yy || xx == 0))
		{
			_text_grade.text = "<color=#AC9BFFFF>当前段位：</color>" + _text_grade.text;

			//销毁该节点下的星星
			List<GameObject> del = new List<GameObject>();
			Transform tran = _img_grade_stars.transform;
			// The first two children of the star row are kept and all later ones destroyed; the
			// templates are then found by name. Object.Destroy takes effect at the end of the
			// frame, so childCount does not shrink while this loop runs.
			for (int i = 2; i < tran.childCount; i++)
			{
				del.Add(tran.GetChild(i).gameObject);
			}
			del.ForEach(UnityEngine.Object.Destroy);

			//创建新的
			GameObject starshadow = _img_grade_stars.Find("star_gray").gameObject;
			GameObject stars = _img_grade_stars.Find("star").gameObject;
			for (int i = 0; i < cc; i++)
			{
				GameObject obj = UnityEngine.Object.Instantiate(stars) as GameObject;
				obj.transform.SetParent(_img_grade_stars, false);
				obj.SetActive(true);
			}

			for (int i = 0; i < dd - cc; i++)
			{
				GameObject obj = UnityEngine.Object.Instantiate(starshadow) as GameObject;
				obj.transform.SetParent(_img_grade_stars, false);
				obj.SetActive(true);
			}
		}
		else
		{
			//销毁该节点下的星星
			List<GameObject> del = new List<GameObject>();
			Transform tran = _img_grade_stars.transform;
			for (int i = 2; i < tran.childCount; i++)
			{
				del.Add(tran.GetChild(i).gameObject);
			}
			del.ForEach(UnityEngine.Object.Destroy);


			//如果段位低于该段位，则显示灰色星星
			GameObject go;
			// For any other grade, all dd stars share one look. They are lit when the player is
			// above the viewed grade (higher rank, or the same rank with a smaller class number)
			// and grey otherwise.
			if (aa > bb || (aa == bb && xx < yy))
			{
				go = _img_grade_stars.Find("star").gameObject;
			}
			else
			{
				go = _img_grade_stars.Find("star_gray").gameObject;
			}

			for (int i = 0; i < dd; i++)
			{
				GameObject obj = UnityEngine.Object.Instantiate(go) as GameObject;
				obj.transform.SetParent(_img_grade_stars, false);
				obj.SetActive(true);
			}
		}
	}
	#region 界面公共操作方法
	// 关闭界面
	private void OnClickClose()
	{
		// Any pending panel close is stopped so only CloseDelay remains. The hall window is
		// created at once while this window slides and fades out over the same 0.2 s that
		// CloseDelay waits.
		if (coroutineDelayHide != null)
		{
			StopCoroutine(coroutineDelayHide);
		}
		coroutineDelayHide = StartCoroutine(CloseDelay());
		WindowManager.CreateWindow("ui", "hall", typeof(WinHall));
		LeanTween.move(transform.Find("Left").GetComponent<RectTransform>(), new Vector3(-237.7f, 0, 0), 0.2f).setFrom(new Vector3(0, 0, 0));
		LeanTween.alpha(transform.Find("Left").GetComponent<RectTransform>(), 1f, 0.2f).setFrom(new Vector3(1, 0, 0));
		LeanTween.move(transform.Find("Top").GetComponent<RectTransform>(), new Vector3(0, 114, 0), 0.2f).setFrom(new Vector3(0, 0, 0));
		LeanTween.alpha(transform.Find("Top").GetComponent<RectTransform>(), 1f, 0.2f).setFrom(new Vector3(1, 0, 0));
		LeanTween.alpha(transform.Find("Mid").GetComponent<RectTransform>(), 0.0f, 0.2f).setFrom(new Vector3(1, 0, 0));
		LeanTween.alpha(transform.Find("bg").GetComponent<RectTransform>(), 0.0f, 0.2f).setFrom(new Vector3(1, 0, 0));
	}
	// 延迟关闭
	IEnumerator CloseDelay()
	{
		// Waits as long as the close tweens run, then destroys the window, which triggers
		// OnDestroy and its handler hand-back.
		yield return new WaitForSeconds(0.2f);
		Destroy(this.gameObject);
	}


	#region 界面方法
	/// <summary>
	/// Each tab handler shows one page, hides the other two and swaps the yes/no markers on all
	/// three buttons before refilling its page.
	/// </summary>
	private void OnClickPageAcc()
	{
		_pageAccount.gameObject.SetActive(true);
		_pageGrade.gameObject.SetActive(false);
		_pageRecord.gameObject.SetActive(false);
		Account.transform.Find("yes").gameObject.SetActive(true);
		Account.transform.Find("no").gameObject.SetActive(false);
		Grade.transform.Find("yes").gameObject.SetActive(false);
		Grade.transform.Find("no").gameObject.SetActive(true);
		Record.transform.Find("yes").gameObject.SetActive(false);
		Record.transform.Find("no").gameObject.SetActive(true);
		OnLoadAccount();
	}
	private void OnClickPageGrade()
	{
		ApiRequest.SendEvent("ClickGrade", "打开段位", null);
		_pageAccount.gameObject.SetActive(false);
		_pageGrade.gameObject.SetActive(true);
		_pageRecord.gameObject.SetActive(false);
		Account.transform.Find("yes").gameObject.SetActive(false);
		Account.transform.Find("no").gameObject.SetActive(true);
		Grade.transform.Find("yes").gameObject.SetActive(true);
		Grade.transform.Find("no").gameObject.SetActive(false);
		Record.transform.Find("yes").gameObject.SetActive(false);
		Record.transform.Find("no").gameObject.SetActive(true);
		OnLoadGrade();
	}
	private void OnClickPageRecord()
	{
		ApiRequest.SendEvent("ClickRecord", "打开战绩", null);
		_pageAccount.gameObject.SetActive(false);
		_pageGrade.gameObject.SetActive(false);
		_pageRecord.gameObject.SetActive(true);
		Account.transform.Find("yes").gameObject.SetActive(false);
		Account.transform.Find("no").gameObject.SetActive(true);
		Grade.transform.Find("yes").gameObject.SetActive(false);
		Grade.transform.Find("no").gameObject.SetActive(true);
		Record.transform.Find("yes").gameObject.SetActive(true);
		Record.transform.Find("no").gameObject.SetActive(false);
		// Always opens on today's figures by calling the handler directly; the today toggle's isOn
		// is not changed.
		OnClickRecToggleToday(true);
	}
	//账号界面
	//切换头像界面
	private void OnClickAccButtonBuddhaChange()
	{
		// Copies the current head sprite into the preview. It also resets headchoose to the icon
		// in use, so closing without a change sends nothing.
		UnityEngine.UI.Image headimg = _change_head.Find("background/left/headnow_bg/headnow").GetComponent<UnityEngine.UI.Image>();
		headimg.sprite = transform.Find("Mid/Account/person_info/top/head_bg/head/head_icon").GetComponent<Image>().sprite;
		headchoose = Model.User.Current.CurrentRole.baseinfo.useicon;
		_change_head.gameObject.SetActive(true);
	}
	//切换昵称界面
	private void OnClickAccButtonNameChange()
	{
		// Picks the cost text in priority order. A first rename (ifcn) is free. Otherwise one
		// rename card is used if the player has any, named from ObjectPic with a fixed fallback
		// text. Otherwise the gold price from Parameter 6 is shown, which becomes 0 if that lookup
		// throws. The gold icon is shown only in the gold case.
		string desci = string.Empty;
		Transform icon = _button_cn_change.parent.Find("cn_cost/cn_gold_icon");
		Transform cost = _button_cn_change.parent.Find("cn_cost/cost");
		if (Model.User.Current.CurrentRole.baseinfo.ifcn)
		{
			desci = "首次改名免费哦";
			if(icon)
            {
				icon.gameObject.SetActive(false);
            }
		}
		else if(Model.User.Current.CurrentRole.packageinfo.GetItemCount((long)CostType.TYPE_RENAME_CARD) > 0)
        {
			Config.ObjectPic tmp = Config.ObjectPic.GetItem((long)CostType.TYPE_RENAME_CARD);
			if (tmp != null)
            {
				desci = "本次改名会消耗一张" + tmp.name;
            }
            else
            {
				Debug.Log("配表里面找不到 " + CostType.TYPE_RENAME_CARD);
				desci = "本次改名会消耗一张改名卡";
			}
			if (icon)
			{
				icon.gameObject.SetActive(false);
			}
			if(cost)
            {
				cost.GetComponentInChildren<Text>(true).alignment = TextAnchor.MiddleCenter;
			}
        }
        else
        {
			long _numCost = 0;
			try
			{
				 _numCost = Config.Parameter.GetItem(6).value1;
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
			}
			desci = "本次改名花费：" + _numCost;
			if (icon)
			{
				icon.gameObject.SetActive(true);
			
			}
			if (cost)
			{
				cost.GetComponentInChildren<Text>(true).alignment = TextAnchor.MiddleRight;
			}
		}

		if (cost)
        {
			cost.GetComponentInChildren<Text>(true).text = desci;
		}
		Transform cName = transform.Find("ChangeName");
		if (cName)
		{
			cName.gameObject.SetActive(true);
		}
	}
	//金币兑换进度条
	private void OnGoldLimitChanged(float f)
	{
		// Below the cap it shows "value /cap"; at or above the cap it shows "本日已满". With a cap of
		// 1000, a value of 999 shows "999 /1000" and a value of 1000 shows the full message.
		if(f < gl.maxValue)
        {
			gl.transform.Find("num").GetComponent<Text>().text = f.ToString() + " /" + gl.maxValue;
		}
        else
        {
			gl.transform.Find("num").GetComponent<Text>().text = "本日已满";
		}
	}
	//退出登录
	private void OnClickUserCenter()
	{
		// Only the OK button gets a callback, which dispatches "SwitchAccount"; cancel just closes
		// the box.
		MessageBox messageBox = MessageBox.ShowMessageBox("提示", "确定要退出当前账号吗？", MessageBox.ButtonType.MB_OKCANCEL);
		messageBox.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(() => { OnClickSureLogOut(); }));
	}
	private void OnClickSureLogOut()
    {
		Interface.Dispatch("SwitchAccount");
	}
	//绑定账号
	private void OnClickBindAccount()
	{
		WindowManager.ShowTip("提示", "施工中，此功能暂未开放", 3);
	}
	//切换页面
	//段位
	//点向右向左按钮
	private void OnClickGradeButtonChange()
	{
		// The index is not range-checked here. After the move, visibility is recomputed from the
		// newly viewed entry's rank: the right arrow is hidden at rank 8 or above, and the left
		// arrow at rank 1 or below. The same rules apply in the back handler.
		idchecknow += 1;
		if ((int)Config.PlayerLevel.GetItem(Config.PlayerLevel.listjump[idchecknow]).rank >= 8)
		{
			_button_grade_change.gameObject.SetActive(false);
		}
		else
		{
			_button_grade_change.gameObject.SetActive(true);
		}
		if ((int)Config.PlayerLevel.GetItem(Config.PlayerLevel.listjump[idchecknow]).rank <= 1)
		{
			_button_grade_changeback.gameObject.SetActive(false);
		}
		else
		{
			_button_grade_changeback.gameObject.SetActive(true);
		}
		ChangeGradeInfor();
	}
	private void OnClickGradeButtonChangeBack()
	{
		idchecknow -= 1;
		if ((int)Config.PlayerLevel.GetItem(Config.PlayerLevel.listjump[idchecknow]).rank >= 8)
		{
			_button_grade_change.gameObject.SetActive(false);
		}
		else
		{
			_button_grade_change.gameObject.SetActive(true);
		}
		if ((int)Config.PlayerLevel.GetItem(Config.PlayerLevel.listjump[idchecknow]).rank <= 1)
		{
			_button_grade_changeback.gameObject.SetActive(false);
		}
		else
		{
			_button_grade_changeback.gameObject.SetActive(true);
		}
		ChangeGradeInfor();
	}

	//战绩
	//加载战绩信息
	private void LoadBattleData()
	{
		// Takes a snapshot of the role's battle figures when the window starts. Later changes to
		// battleInfo do not reach the table until the window is reopened.
		datatoday[0] = Model.User.Current.CurrentRole.battleInfo.selfday.maxscoreall;
		datatoday[1] = Model.User.Current.CurrentRole.battleInfo.selfday.maxscorerectl;
		datatoday[2] = Model.User.Current.CurrentRole.battleInfo.selfday.maxscorekill;
		datatoday[3] = Model.User.Current.CurrentRole.battleInfo.selfday.maxscoreclickcomb;
		datatoday[4] = Model.User.Current.CurrentRole.battleInfo.selfday.maxnumclick;
		datatoday[5] = Model.User.Current.CurrentRole.battleInfo.singleday.maxscoreall;
		datatoday[6] = Model.User.Current.CurrentRole.battleInfo.singleday.maxscorerectl;
		datatoday[7] = Model.User.Current.CurrentRole.battleInfo.singleday.maxscorekill;
		datatoday[8] = Model.User.Current.CurrentRole.battleInfo.singleday.maxscoreclickcomb;
		datatoday[9] = Model.User.Current.CurrentRole.battleInfo.singleday.maxnumclick;
		datatoday[10] = Model.User.Current.CurrentRole.battleInfo.groupday.maxscoreall;
		datatoday[11] = Model.User.Current.CurrentRole.battleInfo.groupday.maxscorerectl;
		datatoday[12] = Model.User.Current.CurrentRole.battleInfo.groupday.maxscorekill;
		datatoday[13] = Model.User.Current.CurrentRole.battleInfo.groupday.maxscoreclickcomb;
		datatoday[14] = Model.User.Current.CurrentRole.battleInfo.groupday.maxnumclick;

		datahistory[0] = Model.User.Current.CurrentRole.battleInfo.selfhistory.maxscoreall;
		datahistory[1] = Model.User.Current.CurrentRole.battleInfo.selfhistory.maxscorerectl;
		datahistory[2] = Model.User.Current.CurrentRole.battleInfo.selfhistory.maxscorekill;
		datahistory[3] = Model.User.Current.CurrentRole.battleInfo.selfhistory.maxscoreclickcomb;
		datahistory[4] = Model.User.Current.CurrentRole.battleInfo.selfhistory.maxnumclick;
		datahistory[5] = Model.User.Current.CurrentRole.battleInfo.singlehistory.maxscoreall;
		datahistory[6] = Model.User.Current.CurrentRole.battleInfo.singlehistory.maxscorerectl;
		datahistory[7] = Model.User.Current.CurrentRole.battleInfo.singlehistory.maxscorekill;
		datahistory[8] = Model.User.Current.CurrentRole.battleInfo.singlehistory.maxscoreclickcomb;
		datahistory[9] = Model.User.Current.CurrentRole.battleInfo.singlehistory.maxnumclick;
		datahistory[10] = Model.User.Current.CurrentRole.battleInfo.grouphistory.maxscoreall;
		datahistory[11] = Model.User.Current.CurrentRole.battleInfo.grouphistory.maxscorerectl;
		datahistory[12] = Model.User.Current.CurrentRole.battleInfo.grouphistory.maxscorekill;
		datahistory[13] = Model.User.Current.CurrentRole.battleInfo.grouphistory.maxscoreclickcomb;
		datahistory[14] = Model.User.Current.CurrentRole.battleInfo.grouphistory.maxnumclick;

		datathisweek[0] = Model.User.Current.CurrentRole.battleInfo.selfweek.maxscoreall;
		datathisweek[1] = Model.User.Current.CurrentRole.battleInfo.selfweek.maxscorerectl;
		datathisweek[2] = Model.User.Current.CurrentRole.battleInfo.selfweek.maxscorekill;
		datathisweek[3] = Model.User.Current.CurrentRole.battleInfo.selfweek.maxscoreclickcomb;
		datathisweek[4] = Model.User.Current.CurrentRole.battleInfo.selfweek.maxnumclick;
		datathisweek[5] = Model.User.Current.CurrentRole.battleInfo.singleweek.maxscoreall;
		datathisweek[6] = Model.User.Current.CurrentRole.battleInfo.singleweek.maxscorerectl;
		datathisweek[7] = Model.User.Current.CurrentRole.battleInfo.singleweek.maxscorekill;
		datathisweek[8] = Model.User.Current.CurrentRole.battleInfo.singleweek.maxscoreclickcomb;
		datathisweek[9] = Model.User.Current.CurrentRole.battleInfo.singleweek.maxnumclick;
		datathisweek[10] = Model.User.Current.CurrentRole.battleInfo.groupweek.maxscoreall;
		datathisweek[11] = Model.User.Current.CurrentRole.battleInfo.groupweek.maxscorerectl;
		datathisweek[12] = Model.User.Current.CurrentRole.battleInfo.groupweek.maxscorekill;
		datathisweek[13] = Model.User.Current.CurrentRole.battleInfo.groupweek.maxscoreclickcomb;
		datathisweek[14] = Model.User.Current.CurrentRole.battleInfo.groupweek.maxnumclick;
	}
	//战绩历史记录
	private void OnClickRecToggleHistory(bool ison)
	{
		// ison is not checked, so this handler also runs when its toggle is switched off. The
		// active label is coloured (203,141,41) and the others (248,240,218).
		textColorChange(_toggleRec_history, 203,141,41);
		textColorChange(_toggleRec_today, 248, 240, 218);
		textColorChange(_toggleRec_thisweek, 248, 240, 218);

		// Each row takes the first five Text components found under it, in hierarchy order. Row
		// "zero" gets indexes 0-4, "true" gets 5-9 and "team" gets 10-14.
		Text[] values1 = _table_data.Find("zero").GetComponentsInChildren<Text>();
		for(int i = 0;i < 5;i++)
        {
			values1[i].text = datahistory[i].ToString();
        }
		Text[] values2 = _table_data.Find("true").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values2[i].text = datahistory[i + 5].ToString();
		}
		Text[] values3 = _table_data.Find("team").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values3[i].text = datahistory[i + 10].ToString();
		}
	}
	//今日战绩
	private void OnClickRecToggleToday(bool ison)
	{
		textColorChange(_toggleRec_today, 203,141,41);
		textColorChange(_toggleRec_history, 248, 240, 218);
		textColorChange(_toggleRec_thisweek, 248, 240, 218);
		Text[] values1 = _table_data.Find("zero").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values1[i].text = datatoday[i].ToString();
		}
		Text[] values2 = _table_data.Find("true").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values2[i].text = datatoday[i + 5].ToString();
		}
		Text[] values3 = _table_data.Find("team").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values3[i].text = datatoday[i + 10].ToString();
		}
	}
	//周战绩
	private void OnClickRecToggleThisweek(bool ison)
	{
		textColorChange(_toggleRec_thisweek, 203, 141, 41);
		textColorChange(_toggleRec_history, 248, 240, 218);
		textColorChange(_toggleRec_today, 248, 240, 218);
		Text[] values1 = _table_data.Find("zero").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values1[i].text = datathisweek[i].ToString();
		}
		Text[] values2 = _table_data.Find("true").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values2[i].text = datathisweek[i + 5].ToString();
		}
		Text[] values3 = _table_data.Find("team").GetComponentsInChildren<Text>();
		for (int i = 0; i < 5; i++)
		{
			values3[i].text = datathisweek[i + 10].ToString();
		}
	}
	//关闭昵称修改
	private void OnClickCNClose()
	{
		// Fades the nickname panel out over 0.2 s. The hide itself happens in CloseCNDelay, which
		// shares coroutineDelayHide with the other closes.
		Transform tran = transform.Find("ChangeName");
		if (coroutineDelayHide != null)
		{
			StopCoroutine(coroutineDelayHide);
		}
		coroutineDelayHide = StartCoroutine(CloseCNDelay());
		LeanTween.alpha(tran.GetComponent<RectTransform>(), 0, 0.2f);
		LeanTween.alpha(tran.Find("bg").GetComponent<RectTransform>(), 0.0f, 0.2f).setFrom(new Vector3(0.5529412f, 0, 0));
	}
	/// <summary>
	/// After the fade, hides the panel and restores alpha 1 and the overlay's 0.5529412 almost
	/// instantly, so the next open starts visible.
	/// </summary>
	IEnumerator CloseCNDelay()
	{
		yield return new WaitForSeconds(0.2f);
		transform.Find("ChangeName").gameObject.SetActive(false);
		LeanTween.alpha(transform.Find("ChangeName").GetComponent<RectTransform>(), 1, 0.00001f);
		LeanTween.alpha(transform.Find("ChangeName/bg").GetComponent<RectTransform>(), 0.5529412f, 0.00001f); 
	}

	/// <summary>
	/// Same restore as CloseCNDelay for the change-head panel. Its icon layout is faded back from 0
	/// to 1 over 0.2 s while the panel is hidden.
	/// </summary>
	IEnumerator CloseCHDelay()
	{
		yield return new WaitForSeconds(0.2f);
		transform.Find("ChangeHead").gameObject.SetActive(false);
		LeanTween.alpha(transform.Find("ChangeHead").GetComponent<RectTransform>(), 1, 0.00001f);
		LeanTween.alpha(transform.Find("ChangeHead/gray_around").GetComponent<RectTransform>(), 0.5529412f, 0.00001f);
		LeanTween.alpha(transform.Find("ChangeHead/background/right/layout").GetComponent<RectTransform>(), 1, 0.2f).setFrom(new Vector3(0 / 255.0f, 0, 0));
	}
	//修改昵称
	/// <summary>
	/// 确定修改昵称
	/// </summary>
	void OnClickCNChange()
	{
		// The gold check applies only when the rename is neither free (ifcn) nor covered by a
		// rename card. If Parameter 6 cannot be read, the price is treated as 0.
		long _numCost = 0;
		try
        {
			_numCost = Config.Parameter.GetItem(6).value1;
		}
		catch(Exception ex)
        {
			Debug.LogError(ex.Message);
        }
		long changenameticketcount = Model.User.Current.CurrentRole.packageinfo.GetItemCount((long)CostType.TYPE_RENAME_CARD);
		if(Model.User.Current.CurrentRole.baseinfo.ifcn == false && changenameticketcount <= 0 && Model.PlayerInfo.Instance.gold < _numCost)
        {
			WindowManager.ShowTip("提示", "金币不足！", 2);
			return;
        }
		string str = _inputF_cn_inputname.text;

		// The pattern matches an optional sign followed by zero or more digits. It rejects "123",
		// "-5" and also the empty string, but lets "a1" through.
		if(Regex.IsMatch(str, @"^[+-]?\d*$"))
        {
			WindowManager.ShowTip("提示", "名称不可以是纯数字，请重新输入", 3);
			return;
		}
        else
        {
			if (str != Model.User.Current.CurrentRole.name)
			{
				

				// No local state changes here. The name, gold label and ifcn are updated in
				// OnNameChanged when the server answers.
				Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SET_NAME_REQUEST,
					new PB_SetName_Request()
					{
						name = str
					}));
			}
            else
            {
				WindowManager.ShowTip("提示", "修改的名字和原来相同", 3);
			}
		}
	}
	/// <summary>
	/// 弹出更改头像窗口
	/// </summary>
	private void OnClickCustomHead()
	{
		WindowManager.ShowTip("提示", "施工中，此功能暂未开放", 3);
	}
	/// <summary>
	/// 修改昵称
	/// </summary>
	/// <param name="p"></param>
	void OnNameChanged(NetPacket p)
	{
		// Only errcode 0 and 27 are handled. On success the label next to the change button, the
		// model name and ifcn are updated, the panel closes and the gold label is reread. Any
		// other code leaves the panel open with no message.
		if(p.errcode == 0)
        {
			PB_SetName_Response pre = p.DecodePB<PB_SetName_Response>();

			_button_name_change.transform.parent.GetComponentInChildren<Text>().text = pre.name;
			Model.User.Current.CurrentRole.name = pre.name;
			OnClickCNClose();
			//同时修改金币
			transform.Find("Top/money/number").GetComponent<Text>().text = "" + Model.PlayerInfo.Instance.gold;
			Model.User.Current.CurrentRole.baseinfo.ifcn = false;
		}
        else if(p.errcode == 27)
        {
			WindowManager.ShowTip("提示", "该名称已被占用", 3);
		}
    }
	private void LoadChangeHead()
    {
		// Starts one asynchronous load per configured head icon. Rows are cloned from the template
		// in the order the loads finish, not the config order.
		GameObject template = _change_head.Find("background/right/layout/temp").gameObject;
		foreach(var asset in Config.ObjectPic.headicon)
        {
			StartCoroutine(BundleLoader.LoadAssetAsync("headicon", asset.id.ToString(),
			(UnityEngine.Object obj) =>
			{
				GameObject go = Instantiate(template);
				go.transform.SetParent(template.transform.parent, false);
				// The loaded asset's name is parsed as the icon id, so it must be a plain integer
				// or int.Parse throws inside the callback.
				int id = int.Parse(obj.name);
				if (id == Model.User.Current.CurrentRole.baseinfo.useicon)
				{
					go.transform.Find("choose").gameObject.SetActive(true);
					go.transform.Find("claw").gameObject.SetActive(true);
				}
				go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { OnClickHeadChange(id); });
				go.SetActive(true);
				go.transform.Find("head_icon").GetComponent<UnityEngine.UI.Image>().sprite = obj as Sprite;
			},
			typeof(Sprite)));
		}
		
    }
	private void OnClickHeadChange(int i)
	{
		Transform tran = _change_head.Find("background/right/layout/");
		// Layout children are addressed by id % 14000000. For example, id 14000003 selects child
		// 3. The old pick's marks are cleared, headchoose is updated, its sprite is copied into
		// the preview and the new child is marked.
		var currentHead = tran.GetChild((int)headchoose%14000000);
		currentHead.Find("choose").gameObject.SetActive(false);
		currentHead.Find("claw").gameObject.SetActive(false);
		UnityEngine.UI.Image headimg = _change_head.Find("background/left/headnow_bg/headnow").GetComponent<UnityEngine.UI.Image>();
		headchoose = i;
		headimg.sprite = tran.GetChild((int)headchoose % 14000000).Find("head_icon").GetComponent<UnityEngine.UI.Image>().sprite ;
		currentHead = tran.GetChild(i%14000000);
		currentHead.Find("choose").gameObject.SetActive(true);
		currentHead.Find("claw").gameObject.SetActive(true); 
	}
	private void OnChangeSuccess(NetPacket pkt)
	{
		// On success the model's icon id is updated and the sprite is reloaded into both the model
		// and the account header. On any errcode the handler removes itself, and the next icon
		// request registers it again.
		if (pkt.errcode == 0)
		{
			Model.User.Current.CurrentRole.baseinfo.useicon = headchoose;
			StartCoroutine(BundleLoader.LoadAssetAsync("headicon", headchoose.ToString(),
(UnityEngine.Object obj) =>
{
	Model.User.Current.CurrentRole.headicon = obj as UnityEngine.Sprite;
	transform.Find("Mid/Account/person_info/top/head_bg/head/head_icon").GetComponent<Image>().sprite = obj as UnityEngine.Sprite;
},
typeof(Sprite)));
			
		}
		Main.gameClient.Handlers.Remove(PBMessageID.MSG_SET_USEICON_RESPONSE);
	}
	#endregion
	#endregion


	#region 防守界面
	/// <summary>
	/// Fills the defence summary, the weekly rank list, the recent-gift list and the gift bag, in
	/// that order, from the role's social info.
	/// </summary>
	private void LoadGuardData()
	{
		LoadDefenceInfo();
		DefenceRank();
		RecentGift();
		LoadBag();
	}

	private void LoadDefenceInfo()
	{
		// At most three guards fill the role_list and fans_list slots, and at most four gift
		// records fill the gift slots; any further entries are left out of this panel.
		List<PB_Guard> guard = Model.User.Current.CurrentRole.socialinfo.guardlist;
		List<PB_GuardRecord> recordlist = Model.User.Current.CurrentRole.socialinfo.recordlist;
		for (int i = 0; i < guard.Count; i++)
		{
			if (i >= 3)
				break;
			Transform tran = role_list.GetChild(i);
			tran.gameObject.SetActive(true);
			StartCoroutine(BundleLoader.LoadAssetAsync("headicon", guard[i].icon.ToString(),
				(UnityEngine.Object asset) =>
				{
					Sprite sprite = asset as Sprite;
					tran.Find("head").GetComponent<Image>().sprite = sprite;
				},
				typeof(Sprite)));

			tran.Find("name").GetComponent<Text>().text = guard[i].name;//姓名

			string otherid = guard[i].id.ToString();//别人id
			tran.GetComponent<Button>().onClick.AddListener(() =>
			{
				ArrowOnClick(false, true);
			});
		}
		meili.text = Model.User.Current.CurrentRole.baseinfo.glamour.ToString();

		defence_info.transform.Find("top/defence_point_Text/defence_point").GetComponent<Text>().text = Model.User.Current.CurrentRole.socialinfo.guardvalue.ToString();//防守值
		Text defence_point = defence_info.transform.Find("top/defence_point_Text/defence_point").GetComponent<Text>();
		Transform fans_list = defence_info.transform.Find("mid/fans_list");
		for (int i = 0; i < guard.Count; i++)
		{
			if (i >= 3)
				break;
			Transform tran = fans_list.GetChild(i);
			tran.gameObject.SetActive(true);
			StartCoroutine(BundleLoader.LoadAssetAsync("headicon", guard[i].icon.ToString(),
			(UnityEngine.Object asset) =>
			{
				Sprite sprite = asset as Sprite;
				tran.Find("head").GetComponent<Image>().sprite = sprite;
				
			},
			typeof(Sprite)));

			tran.Find("name").GetComponent<Text>().text = guard[i].name;//姓名
			tran.Find("defence_point").GetComponent<Text>().text = guard[i].guardvalue.ToString();//本周守护值

			string otherid = guard[i].id.ToString();//别人id
			// The fans_list buttons are cleared before a listener is added, because this method
			// runs again from OnAllDataChange.
			tran.GetComponent<Button>().onClick.RemoveAllListeners();
			tran.GetComponent<Button>().onClick.AddListener(() =>
			{
				OpenOtherPlayerInfo(otherid);
			});
		}

		Transform gift_list = defence_info.transform.Find("botton/gift_list");
		for (int i = 0; i < recordlist.Count; i++)
		{
			if (i >= 4)
				break;
			Transform tran = gift_list.GetChild(i);
			tran.gameObject.SetActive(true);
			// Gift icons are loaded from the guard bundle under the ObjectPic icon name with
			// ".png" removed.
			StartCoroutine(BundleLoader.LoadAssetAsync(WinPlayerInfo.guard, Config.ObjectPic.GetItem(recordlist[i].gifttype).objecticon.Replace(".png", string.Empty),
				(UnityEngine.Object asset) =>
				{
					Sprite sprite = asset as Sprite;
					tran.GetComponent<Image>().sprite = sprite;
				},
				typeof(Sprite)));
			tran.Find("number").GetComponent<Text>().text = "X" + recordlist[i].giftnum.ToString();//礼物数量

			string otherid = recordlist[i].guardinfo.id.ToString();//别人id
			tran.GetComponent<Button>().onClick.AddListener(() =>
			{
				SwitchOnClick(recent_present, true);
			});
		}

	}


	/// <summary>
	/// 刷新守护排行界面
	/// </summary>
	private void DefenceRank()
	{
		// Keeps only the first child of the template's parent and deletes the rest. Object.Destroy
		// is deferred, so the loop sees a constant childCount, and the rebuilt rows are added
		// after the old ones, which are still present this frame.
		GameObject temp = widgeDir.GetGameObject("temp_defence");
		for (int i = 1; i < temp.transform.parent.childCount; i++)
		{
			Destroy(temp.transform.parent.GetChild(i).gameObject);
		}
		List<PB_Guard> guard = Model.User.Current.CurrentRole.socialinfo.guardlist;
		for (int i = 0; i < guard.Count; i++)
		{
			GameObject go = Instantiate(temp, temp.transform.parent) as GameObject;
			go.name = "temp_defence" + i;
			go.transform.Find("right/num").GetComponent<Text>().text = guard[i].guardvalue.ToString();//守护值
			StartCoroutine(BundleLoader.LoadAssetAsync("headicon", guard[i].icon.ToString(),
				(UnityEngine.Object asset) =>
				{
					Sprite sprite = asset as Sprite;
					go.transform.Find("left/head/head_icon").GetComponent<Image>().sprite = sprite;
				},
				typeof(Sprite)));
			go.transform.Find("left/name").GetComponent<Text>().text = guard[i].name;//姓名 'guard.name'

			go.transform.Find("left/gender").GetComponent<Image>();

			// The top three rows show a rank badge loaded as "icon_rank1" to "icon_rank3" from
			// "rankicon". Fourth place and below show the position number as text.
			if (i < 3)
			{
				go.transform.Find("left/icon_rank").gameObject.SetActive(true);
				go.transform.Find("left/rank").gameObject.SetActive(false);
				StartCoroutine(BundleLoader.LoadAssetAsync("rankicon", "icon_rank" + (i + 1),
					(UnityEngine.Object asset) =>
					{
						Sprite sprite = asset as Sprite;
						go.transform.Find("left/icon_rank").GetComponent<Image>().sprite = sprite;
					},
					typeof(Sprite)));
			}
			else
			{
				go.transform.Find("left/rank/Text").GetComponent<Text>().text = (i + 1).ToString(); //第四名及以后显示名次
			}
			go.SetActive(true);

			string otherid = guard[i].id.ToString();//别人id
			go.transform.Find("left/head").GetComponent<Button>().onClick.AddListener(() =>
			{
				OpenOtherPlayerInfo(otherid);
			});




		}
	}
	/// <summary>
	/// 动态生成守护最新赠送排名
	/// </summary>
	private void RecentGift()
	{
		// Rebuilt like DefenceRank, in the order of recordlist. OnAllDataChange reverses that list
		// before storing it.
		List<PB_GuardRecord> guardRecord = Model.User.Current.CurrentRole.socialinfo.recordlist;
		GameObject temp = widgeDir.GetGameObject("temp_gifts");
		for (int i = 1; i < temp.transform.parent.childCount; i++)
		{
			Destroy(temp.transform.parent.GetChild(i).gameObject);
		}
		for (int i = 0; i < guardRecord.Count; i++)
		{
			GameObject go = Instantiate(temp, temp.transform.parent) as GameObject;
			go.name = "temp_gifts" + i;
			StartCoroutine(BundleLoader.LoadAssetAsync("headicon", guardRecord[i].guardinfo.icon.ToString(),
				(UnityEngine.Object asset) =>
				{
					Sprite sprite = asset as Sprite;
					go.transform.Find("left/head/head_icon").GetComponent<Image>().sprite = sprite;
				},
				typeof(Sprite)));
			go.transform.Find("left/name").GetComponent<Text>().text = guardRecord[i].guardinfo.name;//姓名'guard.name'

			go.transform.Find("left/gender").GetComponent<Image>();


			StartCoroutine(BundleLoader.LoadAssetAsync(guard, Config.ObjectPic.GetItem(guardRecord[i].gifttype).objecticon.Replace(".png", string.Empty),
				(UnityEngine.Object asset) =>
				{
					Sprite sprite = asset as Sprite;
					go.transform.Find("right/gift").GetComponent<Image>().sprite = sprite;
				},
				typeof(Sprite)));
			go.transform.Find("right/gift/num").GetComponent<Text>().text = "X" + guardRecord[i].giftnum.ToString();//礼物个数 'record.giftnum'

			// The Unix timestamp in largesstime is turned into a "yyyy/MM/dd HH:mm:ss" string by
			// ConvertTimeToDateTime.
			go.transform.Find("right/time").GetComponent<Text>().text = ConvertTimeToDateTime(guardRecord[i].largesstime);//时间戳 'record.largesstime'

			go.SetActive(true);

			string otherid = guardRecord[i].guardinfo.id.ToString();//别人id
			go.transform.Find("left/head").GetComponent<Button>().onClick.AddListener(() =>
			{
				OpenOtherPlayerInfo(otherid);
			});
		}
	}



	private void LoadBag()
	{
		send_gift.transform.Find("gold/number").GetComponent<Text>().text = Model.PlayerInfo.Instance.gold.ToString();
		send_gift.transform.Find("zuanshi/number").GetComponent<Text>().text = Model.PlayerInfo.Instance.jewel.ToString();
		GameObject temp = gift_list.transform.Find("gift").gameObject;

		// Gifts are fetched by id 1 to getGiftItemCount() through GetItemByid(i+1), and each one
		// is cloned from the "gift" template.
		for (int i = 0; i < Config.GiftItem.getGiftItemCount(); i++)
		{
			Config.GiftItem item = Config.GiftItem.GetItemByid(i+1);

			GameObject go = Instantiate(temp, temp.transform.parent) as GameObject;
			go.SetActive(true);
			StartCoroutine(BundleLoader.LoadAssetAsync(guard, Config.ObjectPic.GetItem(item.objectid).objecticon.Replace(".png", string.Empty),
				(UnityEngine.Object obj) => { go.transform.Find("tubiao").GetComponent<Image>().sprite = obj as Sprite; },
				typeof(Sprite)));
			go.transform.Find("name").GetComponent<Text>().text = item.name;
			go.transform.Find("meili").GetComponent<Text>().text = "<color=#ffffff>魅力值<color=#ffd800>+" + item.glamour + "</color></color>";
			go.transform.Find("price_bg/price_text").GetComponent<Text>().text = Config.ShopItem.GetItemToObjId(item.objectid).price.ToString();

			// The currency icon is chosen by the shop item's cost_id: gold or diamond from the
			// guard bundle. For any other cost_id the default icon is left in place.
			if (Config.ShopItem.GetItemToObjId(item.objectid).cost_id == (int)CostType.typeGold)
			{
				StartCoroutine(BundleLoader.LoadAssetAsync(guard, "gold",
				(UnityEngine.Object obj) => { go.transform.Find("price_bg/jinbi").GetComponent<Image>().sprite = obj as Sprite; },
				typeof(Sprite)));
			}
			else if (Config.ShopItem.GetItemToObjId(item.objectid).cost_id == (int)CostType.typeJewel)
            {
				StartCoroutine(BundleLoader.LoadAssetAsync(guard, "diamond",
				(UnityEngine.Object obj) => { go.transform.Find("price_bg/jinbi").GetComponent<Image>().sprite = obj as Sprite; },
				typeof(Sprite)));
			}
            long num = 0;
			// The owned count is 0 when the package has no entry for the gift.
			if (Model.User.Current.CurrentRole.packageinfo.iteminfo.ContainsKey(item.objectid))
            {
				num = Model.User.Current.CurrentRole.packageinfo.iteminfo[item.objectid].objnum;
			}
			go.transform.Find("number").GetComponent<Text>().text = "数量: " + num;

			go.GetComponent<Toggle>().onValueChanged.AddListener((bool value1) =>
			{
				SelectGift(value1, go.transform);
			});

			if (!giftdic.ContainsKey(item.objectid))
			{
				giftdic.Add(item.objectid, go.transform);
			}
		}
		// Switching the gift tab on fires BagSwGift(true) if it was off, which shows every row
		// with prices.
		widgeDir.GetComponent<Transform>("gift&bag").Find("gift").GetComponent<Toggle>().isOn = true;
	}
	private void SendGiftRespon(NetPacket pkt)
	{
		// The selection is cleared before the error code is checked, so it is gone after every
		// reply.
		gift_list.GetComponent<ToggleGroup>().SetAllTogglesOff();
		if (pkt.errcode == 0)
		{
			Debug.Log("打赏玩家成功");
			// Requests the player's own data by roleid, the same request OpenOtherPlayerInfo sends
			// for others but without setting isLookOther.
			Main.gameClient.SendPacket(NetPacket.NewPBPacket(
			PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST,
			new PB_GetOtherPlayerInfo_Request
			{
				data = Model.User.Current.CurrentRole.roleid.ToString(),
				requestType = 1
			}
		));
			WindowManager.ShowTip("dashang", "你已成功打赏该玩家", 2f);
			// Opens the effect window "effect"+giftid from the guard bundle and passes it the
			// count that was sent.
			WindowManager.CreateWindow(guard, "effect" + giftid, typeof(CreatGiftNum), null, WindowManager.WindowLayer.IndependentUI, (UnityEngine.Object obj) =>
			{
				CreatGiftNum _creatGiftNum = obj as CreatGiftNum;
				_creatGiftNum.giftnum = giftnum;
			});
			
		}
		else if (pkt.errcode == 26)
		{

			Debug.Log("打赏失败，errcode:" + pkt.errcode);

			WindowManager.ShowTip("dashang", "打赏失败", 2f);
		}

		// Cleared whatever errcode came back, so a new gift must be chosen before sending again.
		giftid = 0;
	}
	private void BuyGiftRespon(NetPacket pkt)
	{
		if (pkt.errcode == 0)
		{
			Debug.Log("购买礼物成功");
			
			// After a purchase succeeds, this sends the gift with the full giftnum, not just the
			// amount bought, using the giftid still selected.
			Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_AWARDPLAYER_REQUEST,
				new PB_AwardPlayer_Request()
				{
					userid = Model.User.Current.CurrentRole.roleid,
					giftid = giftid,
					giftnum = giftnum
				}
			));
			WindowManager.ShowTip("dashang", "购买成功", 2f);
		}
		else
		{
			Debug.Log("购买失败，errcode:" + pkt.errcode);
			WindowManager.ShowTip("dashang", "购买失败", 2f);
		}
	}

	private void ReceiveItemChange(long id, long num, long dlt)
	{

		// Updates the count on the gift's row. On the bag tab (gift_bag false), a row that reaches
		// 0 is hidden. The gold and jewel labels in the bag and top bar are refreshed on every
		// item change.
		if (giftdic.ContainsKey(id))
		{
			for (int i = 1; i < gift_list.transform.childCount; i++)
			{
				Transform tran = gift_list.transform.GetChild(i);
				if (tran == giftdic[id])
				{
					tran.Find("number").GetComponent<Text>().text = "数量: " + num;
					if (num == 0 && gift_bag == false)
					{
						tran.gameObject.SetActive(false);
					}
				}
			}
		}
		send_gift.transform.Find("gold/number").GetComponent<Text>().text = Model.PlayerInfo.Instance.gold.ToString();
		send_gift.transform.Find("zuanshi/number").GetComponent<Text>().text = Model.PlayerInfo.Instance.jewel.ToString();

		transform.Find("Top/money/number").GetComponent<Text>().text = "" + Model.PlayerInfo.Instance.gold;
		transform.Find("Top/diamond/number").GetComponent<Text>().text = "" + Model.PlayerInfo.Instance.jewel;
	}
	private void OnAllDataChange(NetPacket pkt)
	{
		// When a look-up of another player is pending, the reply is copied into a FriendInfo and
		// WinOtherPlayer is opened on it. Before that, this window's handlers are removed so the
		// new window can register its own. isLookOther is cleared even if errcode is non-zero.
		// Otherwise the reply updates this player's glamour, guards, records and guard value and
		// the guard panels are rebuilt.
		if (isLookOther)
		{
			if (pkt.errcode == 0)
			{
				PB_OtherPlayerInfo retpb = pkt.DecodePB<PB_OtherPlayerInfo>();
				Model.FriendInfo myfriend = new Model.FriendInfo();
				myfriend.roleid = retpb.userid;
				myfriend.rolename = retpb.name;
				myfriend.head_icon = retpb.useicon;
				myfriend.lv = (int)retpb.lv;
				myfriend.lvhistory = (int)retpb.lvhistory;
				myfriend.praise = retpb.thumbuptime;
				myfriend.skin = retpb.skins;
				myfriend.goldlimit = retpb.goldtoday;
				myfriend.battleInfo = retpb.battleinfo;
				myfriend.glamour = retpb.glamour;
				myfriend.guardvalue = retpb.guardvalue;
				myfriend.guardlist = retpb.guardlist;

				// Records are reversed in place before they are stored or shown.
				retpb.recordlist.Reverse();
				myfriend.recordlist = retpb.recordlist;
				destroy();
				WindowManager.CreateWindow("ui", "player_info", typeof(WinOtherPlayer),null, WindowManager.WindowLayer.NormalUI,
					(UnityEngine.Object obj)=>
                    { WinOtherPlayer _df = obj as WinOtherPlayer;
						_df.friend = myfriend;
						_df.OpenTrans = transform;
                    });

				
			}
			
			isLookOther = false;
		}
		else if (pkt.errcode == 0)
		{
			PB_OtherPlayerInfo retpb = pkt.DecodePB<PB_OtherPlayerInfo>();
			Model.User.Current.CurrentRole.baseinfo.glamour = retpb.glamour;
			Model.User.Current.CurrentRole.socialinfo.guardlist = retpb.guardlist;


			retpb.recordlist.Reverse();
			Model.User.Current.CurrentRole.socialinfo.recordlist = retpb.recordlist;
			Model.User.Current.CurrentRole.socialinfo.guardvalue = retpb.guardvalue;

            LoadDefenceInfo();
            RecentGift();
            DefenceRank();
        }
    }

	/// <summary>
	/// Shows or hides the personal panel and the defence panel independently; callers pass opposite
	/// values.
	/// </summary>
	private void ArrowOnClick(bool perinfo, bool definfo)
	{
		person_info.SetActive(perinfo);
		defence_info.SetActive(definfo);
	}
	private void SwitchOnClick(GameObject go, bool isOn)
	{
		go.SetActive(isOn);
	}
	private void GiftNumber()
	{
		// Each toggle of the number panel rotates the arrow by 180°. Every other code path that
		// closes the panel applies a matching rotation, which keeps the arrow's direction in step
		// with whether the panel is open.
		gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
		GameObject tempgo = send_gift.transform.Find("number_panel").gameObject;
		tempgo.SetActive(!tempgo.activeInHierarchy);
	}
	private void SelectNumber(string number)
	{
		gift_number.transform.Find("number").GetComponent<Text>().text = number;
		gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
		// long.Parse throws if the button's text is not an integer.
		giftnum = (long.Parse(number));
		number_panel.SetActive(false);
	}
	private void ExitBag()
	{
		// Resets the bag to its defaults: no selection, number panel closed with its arrow turned
		// back, count 1 and giftid 0.
		if (gift_list.GetComponent<ToggleGroup>().AnyTogglesOn())
		{
			gift_list.GetComponent<ToggleGroup>().SetAllTogglesOff();
		}
		if (number_panel.activeInHierarchy)
		{
			number_panel.SetActive(false);
			gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
		}
		send_gift.SetActive(false);
		gift_number.transform.Find("number").GetComponent<Text>().text = "" + 1;
		giftnum = 1;
		giftid = 0;
	}
	/// <summary>
	/// True while the gift tab (prices) is active and false on the bag tab (owned counts).
	/// ReceiveItemChange hides rows that drop to 0 only when it is false.
	/// </summary>
	bool gift_bag;
	private void BagSwGift(bool value)
	{
		// On the gift tab, rows from index 1 onward are shown with price and without count. When
		// the tab turns off, the number panel closes and the selection is cleared.
		if (value)
		{
			gift_bag = true;
			widgeDir.GetComponent<Transform>("gift&bag").Find("gift").GetComponent<Text>().color = new Color32(172, 154, 253, 255);
			for (int i = 1; i < gift_list.transform.childCount; i++)
			{
				GameObject go = gift_list.transform.GetChild(i).gameObject;
				go.SetActive(true);
				go.transform.Find("price_bg").gameObject.SetActive(true);
				go.transform.Find("number").gameObject.SetActive(false);
			}
			for (int i = 0; i < gift_list.transform.childCount; i++)
			{
				Transform tran = gift_list.transform.GetChild(i);
			}
		}
		else
		{
			if (send_gift.transform.Find("number_panel").gameObject.activeInHierarchy)
			{
				send_gift.transform.Find("number_panel").gameObject.SetActive(false);
				gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
			}
			widgeDir.GetComponent<Transform>("gift&bag").Find("gift").GetComponent<Text>().color = new Color32(78, 56, 128, 255);
			gift_list.GetComponent<ToggleGroup>().SetAllTogglesOff();
			giftid = 0;
		}
	}
	private void GiftSwBag(bool value)
	{
		// On the bag tab, each row is hidden, then matched back to its gift id through giftdic; a
		// row not in giftdic gets 0. The row is shown again, with its count instead of its price,
		// only if the package holds a non-zero amount of that id.
		if (value)
		{
			gift_bag = false;
			giftid = 0;
			widgeDir.GetComponent<Transform>("gift&bag").Find("bag").GetComponent<Text>().color = new Color32(172, 154, 253, 255);
			for (int i = 0; i < gift_list.transform.childCount; i++)
			{
				long key = 0;
				Transform tran = gift_list.transform.GetChild(i);
				tran.gameObject.SetActive(false);
				foreach (KeyValuePair<long, Transform> kvp in giftdic)
                {
					if(kvp.Value == tran)
                    {
						key = kvp.Key;
                    }
                }
				if (Model.User.Current.CurrentRole.packageinfo.iteminfo.ContainsKey(key) && Model.User.Current.CurrentRole.packageinfo.iteminfo[key].objnum != 0)
				{
					tran.gameObject.SetActive (true);
					tran.Find("number").gameObject.SetActive(true);
					tran.Find("price_bg").gameObject.SetActive(false);
				}
            }
		}
		else
		{
			if (send_gift.transform.Find("number_panel").gameObject.activeInHierarchy)
			{
				send_gift.transform.Find("number_panel").gameObject.SetActive(false);
				gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
			}
			widgeDir.GetComponent<Transform>("gift&bag").Find("bag").GetComponent<Text>().color = new Color32(78, 56, 128, 255);
			gift_list.GetComponent<ToggleGroup>().SetAllTogglesOff();
			giftid = 0;
		}
	}
	private void SendGifts()
	{
		// A giftid of 0 means nothing is selected, so the method stops with a prompt.
		if (giftid == 0)
		{
			WindowManager.ShowTip("dashang", "请选择一种礼物", 1.5f); return;
		}
		Config.GiftItem gift = Config.GiftItem.GetItem(giftid);
		Config.ShopItem sitem = Config.ShopItem.GetItemToObjId(giftid);
		CostType type = 0;
		string str = string.Empty;
		if (sitem.cost_id == (long)CostType.typeGold)
		{
			str = "金币";
			type = CostType.typeGold;
		}
        else if (sitem.cost_id == (long)CostType.typeJewel)
        {
			str = "宝石";
			type = CostType.typeJewel;
        }
		// The recipient id sent here is the current role's own roleid.
		long otherid = Model.User.Current.CurrentRole.roleid;
		Model.ItemBase itemBase = new Model.ItemBase();
		itemBase.objnum = 0;
        if (Model.User.Current.CurrentRole.packageinfo.iteminfo.ContainsKey(giftid))
        {
			itemBase = Model.User.Current.CurrentRole.packageinfo.iteminfo[giftid];
		}
		// If the player owns enough, the gift is sent at once. Otherwise only the shortfall is
		// bought. For example, owning 2, sending 5 at price 100 buys 3 for 300, and BuyGiftRespon
		// then sends all 5.
		if (itemBase.objnum >= giftnum)
		{

			Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_AWARDPLAYER_REQUEST,
				new PB_AwardPlayer_Request()
				{
					userid = otherid,
					giftid = giftid,
					giftnum = giftnum
				}
			));
		
		}
        else
        {
			long cost = (giftnum - itemBase.objnum) * sitem.price;
			MessageBox messageBox = MessageBox.ShowMessageBox("提示", "您没有足够的<color=#ffd800>" + gift.name + "</color>，是否花费<color=#ffd800>" + cost +
				"</color>" + str + "购买<color=#ffd800>" + (giftnum - itemBase.objnum) + "</color>个<color=#ffd800>" + gift.name + "</color>", MessageBox.ButtonType.MB_OKCANCEL);
			// The currency check is repeated when OK is pressed. If cost_id matched neither
			// currency, type stays 0 and the confirm button does nothing.
			messageBox.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(() => {
				if (type == CostType.typeGold)
				{
					if (Model.PlayerInfo.Instance.gold >= sitem.price * (giftnum - itemBase.objnum))
					{
						Debug.Log(itemBase.objnum);
						Debug.Log(giftnum);
						Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SHOPBUY_REQUEST,
								new PB_ShopBuy_Request()
								{
									shoptype = (int)sitem.storetype,
									itemid = giftid,
									itemnum = giftnum - itemBase.objnum
								}
							));
					}
                    else
                    {
						MessageBox message = MessageBox.ShowMessageBox("提示", "金币不足，是否前往兑换？", MessageBox.ButtonType.MB_OKCANCEL);
						message.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(() => { WinRecharge.OnClickChangeGold(); }));
					}
				}
                else if(type == CostType.typeJewel)
                {
					if (Model.PlayerInfo.Instance.jewel >= sitem.price * (giftnum - itemBase.objnum))
					{
						Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SHOPBUY_REQUEST,
						new PB_ShopBuy_Request()
						{
							shoptype = (int)sitem.storetype,
							itemid = giftid,
							itemnum = giftnum - itemBase.objnum
						}
					));
					}
                    else
                    {
						MessageBox message = MessageBox.ShowMessageBox("提示", "宝石不足，是否前往充值？", MessageBox.ButtonType.MB_OKCANCEL);
						message.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(() => { OnClickRecharge(); }));
					}
                }

			}));
		}
	}
	private void SelectGift(bool selected, Transform mtran)
	{
		// The selection mark follows the toggle. Deselecting does not clear giftid; only a new
		// selection overwrites it.
		mtran.Find("selected").gameObject.SetActive(selected);

		if (selected)
		{
			foreach (KeyValuePair<long, Transform> kvp in giftdic)
			{
				if (kvp.Value == mtran)
					giftid = kvp.Key;
			}
		}
	}

	string ConvertTimeToDateTime(long timeStamp)
	{
		// Appending seven zeros multiplies the seconds by 10^7, giving .NET ticks of 100 ns. These
		// are added to the epoch in local time. The invariant format "01/02/1970 08:00:00" splits
		// at '/' into "01", "02" and "1970 08:00:00", and is reassembled as "1970/01/02 08:00:00".
		DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		long lTime = long.Parse(timeStamp + "0000000");
		TimeSpan toNow = new TimeSpan(lTime);
		string DateTimestr = dtStart.Add(toNow).ToString(System.Globalization.CultureInfo.InvariantCulture);
		string[] tempstr = DateTimestr.Split('/');
		DateTimestr = tempstr[2].Substring(0, 4) + "/" + tempstr[0] + "/" + tempstr[1] + tempstr[2].Remove(0, 4);
		return DateTimestr;
	}
	private void OnClickRecharge()
    {
		// Opens the recharge window and initialises it with InitInfo(false) once it has loaded.
		WindowManager.CreateWindow("ui", "recharge", typeof(WinRecharge), null, WindowManager.WindowLayer.NormalUI,
			(UnityEngine.Object ob) =>
              {
				  WinRecharge iw = ob as WinRecharge;
				  iw.InitInfo(false);
              });
    }
	void OpenOtherPlayerInfo(string roleid)
    {
        // A second tap is ignored while a look-up is pending; OnAllDataChange clears the flag when
        // the reply arrives.
        if (!isLookOther)
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(
                PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST,
                new PB_GetOtherPlayerInfo_Request
                {
                    data = roleid,
                    requestType = 1
                }
            ));
            isLookOther = true;
        }
    }

	private void PlayGiftEffect()
	{
		// The effect window is created only if none is already under IndependentUI, so reopening
		// this window does not stack effects.
		if(WindowManager.Container.Find("IndependentUI/gift_effect") == null)
        {
			WindowManager.CreateWindow("ui", "gift_effect", typeof(PlayerGiftEffect), null, WindowManager.WindowLayer.IndependentUI);
        }
	}
    #endregion
}
