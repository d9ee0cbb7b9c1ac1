/*
 * Shows another player's profile in its own window, with three pages (account, rank preview and
 * battle records) and a guard and gift area where the local player can buy and send gifts to that
 * player. The caller must set friend, and optionally OpenTrans, before Start runs. Awake registers
 * the network handlers and the item-change listener, and Start wires the widgets and draws
 * everything from friend. A gift goes out as an award request straight away when the bag holds
 * enough of it. Otherwise a shop-buy request goes first, and its success handler sends the award.
 * A successful award re-requests this player's data, and the role-data handler redraws the guard
 * panels from it. Clicking a guard's head requests that player's data and opens a new instance of
 * this window on top, unregistering this one until the new window is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using PBMessage;
using Model;
using Net;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 查看其他玩家信息，作为一个独立窗体使用
/// </summary>
public class WinOtherPlayer : Window
{
    /// <summary>
    /// 玩家信息
    /// </summary>
    public Model.FriendInfo friend;

    /// <summary>
    /// 控制某阶的小段位显示，1~10
    /// </summary>
    private int smallGradeNow = 0;
    /// <summary>
    /// config里PlayerLevel的指针
    /// </summary>
    private int idchecknow;

    /// <summary>
    /// Name-keyed widget lookup taken from this GameObject in Awake; Start resolves most widgets
    /// through it, so it must exist before Start runs.
    /// </summary>
    private WidgetDictionary widgeDir;
    /// <summary>
    /// Holds the item-change subscription made in register; destroy removes every listener it holds
    /// in one call.
    /// </summary>
    private Messenger.Listener listener = new Messenger.Listener();

    #region 各个部分的一级枢纽和二级枢纽

    /// <summary>
    /// 账号处
    /// </summary>
    private Transform _pageAccount;
    /// <summary>
    /// 段位处
    /// </summary>
    private Transform _pageGrade;
    /// <summary>
    /// 战绩处
    /// </summary>
    private Transform _pageRecord;

    //  一级枢纽

    private Button Account;
    private Button Grade;
    private Button Record;

    //  账户

    private Image otherHead;
    /// <summary>
    /// Account-page widgets are resolved by path under _pageAccount in Start; if the prefab
    /// hierarchy is renamed, the Find calls that build them return null.
    /// </summary>
    private Transform otherLv;
    private Transform otherLvHis;
    private Text otherName;
    private Text otherId;
    private Text otherThumb;
    private Text otherSkin;
    private Button copyId;
    /// <summary>
    /// Slider showing friend.goldlimit against a configured maximum; its change handler rewrites
    /// the label under it, so the label only changes when the value actually changes.
    /// </summary>
    private Slider gl;
    /// <summary>
    /// Both preview arrows are hidden by OnLoadGrade, so the previewed jump index stays on the
    /// player's own entry.
    /// </summary>
    private Button _button_grade_change;
    private Button _button_grade_changeback;
    private Text _text_grade;
    /// <summary>
    /// Star container whose children 0 and 1 are kept by ChangeGradeInfor while every later child
    /// is destroyed and rebuilt; the "star" and "star_gray" templates it clones by name must
    /// therefore stay in those first two slots.
    /// </summary>
    private Transform _img_grade_stars;
    private Image _obj_grade_icon;
    /// <summary>
    /// Its first and second Text descendants receive describe2 and describe3 of the previewed
    /// level.
    /// </summary>
    private Transform _text_grade_tips;
    private Text _text_grade_gold_num;
    private Transform _toggleRec_history;
    private Transform _toggleRec_today;
    private Transform _toggleRec_thisweek;
    /// <summary>
    /// Its Text descendants, in hierarchy order, map one to one onto the 15 slots of the record
    /// arrays, so it needs at least 15 of them.
    /// </summary>
    private Transform _table_data;

    //  战绩
    /// <summary>
    /// 今日战绩
    /// </summary>
    private long[] datatoday = new long[15];
    /// <summary>
    /// 历史战绩
    /// </summary>
    private long[] datahistory = new long[15];
    /// <summary>
    /// 本周战绩
    /// </summary>
    private long[] datathisweek = new long[15];


    #endregion

    /// <summary>
    /// Rank (tier) of friend.lv, set by OnLoadAccount; it is 1-based, so it indexes icon lists as
    /// rank minus one and picks the label colour.
    /// </summary>
    private int flagOfGradeNow = 1;

    /// <summary>
    /// Runs before Start, so the handlers and the item listener are live before any request this
    /// window sends.
    /// </summary>
    private void Awake()
    {
        widgeDir = gameObject.GetComponent<WidgetDictionary>();
        // Handlers added here are removed by destroy, which OnDestroy and OnAllDataChange call;
        // OnDestroy of a child window calls this again on its opener.
        register();
    }

    /// <summary>
    /// 注册回调
    /// </summary>
    public void register()
    {
        //  打赏玩家
        Main.gameClient.Handlers.Add(PBMessageID.MSG_AWARDPLAYER_RESPONSE, SendGiftRespon);

        //  购买礼物
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SHOPBUY_RESPONSE, BuyGiftRespon);

        //  查看玩家信息
        Main.gameClient.Handlers.Add(PBMessageID.MSG_ROLEDATA_RESPONSE, OnAllDataChange);

        //  消息
        listener.AddListener<long, long, long>("MainRoleItemChange", (id, num, dlt) =>
        {
            ReceiveItemChange(id, num, dlt);
        });

    }

    /// <summary>
    /// 解除回调
    /// </summary>
    public void destroy()
    {
        // Removal is keyed by message id alone, so whatever handler is registered for each id at
        // that moment is dropped.
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_AWARDPLAYER_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SHOPBUY_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_ROLEDATA_RESPONSE);
        listener.RemoveAllListener();
    }

    /// <summary>
    /// Fires on the DestroyImmediate in CloseDelay, and on any other destruction of this
    /// GameObject.
    /// </summary>
    void OnDestroy()
    {
        // Unregisters before the opener re-registers below, so the three ids are free again when
        // the opener adds its handlers.
        destroy();

        // OpenTrans is the window that opened this one. A WinOtherPlayer opener called destroy
        // before creating this window (see OnAllDataChange), so it gets its handlers back here;
        // the two other window types get the same register call when present on that transform.
        if (OpenTrans != null)
        {
            if (OpenTrans.GetComponent<WinOtherPlayer>() != null)
            {
                OpenTrans.GetComponent<WinOtherPlayer>().register();
            }
            if (OpenTrans.GetComponent<WinPlayerInfo>() != null)
            {
                OpenTrans.GetComponent<WinPlayerInfo>().register();
            }
            if (OpenTrans.GetComponent<WinWorldMsg>() != null)
            {
                OpenTrans.GetComponent<WinWorldMsg>().register();
            }
        }
    }

    /// <summary>
    /// Everything here reads friend, so friend must be non-null by now; the guard widgets resolved
    /// in the middle are used by LoadGuardData at the end, which is why that call comes last.
    /// </summary>
    void Start()
    {
        Account = widgeDir.GetComponent<Button>("account");
        Grade = transform.Find("Left/ToggleGroup/grade").GetComponent<Button>();
        Record = widgeDir.GetComponent<Button>("record");
        Account.onClick.AddListener(OnClickPageAcc);
        Grade.onClick.AddListener(OnClickPageGrade);
        Record.onClick.AddListener(OnClickPageRecord);
        transform.Find("Left/Close").GetComponent<Button>().onClick.AddListener(OnClickClose);

        _pageAccount = widgeDir.GetComponent<Transform>("Account");
        _pageGrade = widgeDir.GetComponent<Transform>("Grade");
        _pageRecord = widgeDir.GetComponent<Transform>("Record");

        otherHead = _pageAccount.Find("person_info/top_other/head_bg/head/head_icon").GetComponent<Image>();
        otherLv = _pageAccount.Find("person_info/bottom_bg/grade_now");
        otherLvHis = _pageAccount.Find("person_info/bottom_bg/grade_now");
        otherName = _pageAccount.Find("person_info/top_other/name&id/name_text").GetComponent<Text>();
        otherId = _pageAccount.Find("person_info/top_other/name&id/id_text").GetComponent<Text>();
        otherThumb = _pageAccount.Find("person_info/top_other/praise/num_text_praise").GetComponent<Text>();
        otherSkin = _pageAccount.Find("person_info/bottom_bg/skin_unlock/has").GetComponent<Text>();
        copyId = _pageAccount.Find("person_info/top_other/name&id/copy").GetComponent<Button>();
        copyId.onClick.AddListener(OnClickCopyId);
        gl = widgeDir.GetComponent<Slider>("progress_bar");
        // The listener is attached before OnLoadAccount assigns gl.value, so that assignment
        // writes the label; if goldlimit equals the slider's current value, Unity fires no change
        // event and the label keeps its prefab text.
        gl.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<float>(OnGoldLimitChanged));
        // Of the two account headers in the layout, only top_other is shown here, and the money
        // bar is hidden.
        _pageAccount.Find("person_info/top").gameObject.SetActive(false);
        _pageAccount.Find("person_info/top_other").gameObject.SetActive(true);
        transform.Find("Top/money").gameObject.SetActive(false);

        _button_grade_change = widgeDir.GetComponent<Button>("changeright");
        _button_grade_changeback = widgeDir.GetComponent<Button>("changeleft");
        _text_grade = widgeDir.GetComponent<Text>("grade");
        _img_grade_stars = widgeDir.GetComponent<Transform>("stars");
        _obj_grade_icon = widgeDir.GetComponent<Image>("icon");
        _text_grade_tips = widgeDir.GetComponent<Transform>("tips_bg");
        _text_grade_gold_num = widgeDir.GetComponent<Text>("num");

        _toggleRec_history = transform.Find("Mid/Record/pages/history");
        _toggleRec_today = transform.Find("Mid/Record/pages/today");
        _toggleRec_thisweek = transform.Find("Mid/Record/pages/thisweek");
        _table_data = transform.Find("Mid/Record/table/tableData_text");
        _toggleRec_history.GetComponent<Toggle>().onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(OnClickRecToggleHistory));
        _toggleRec_today.GetComponent<Toggle>().onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(OnClickRecToggleToday));
        _toggleRec_thisweek.GetComponent<Toggle>().onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(OnClickRecToggleThisweek));

        // Starts the rank preview at the listjump entry that holds friend.lv; OnLoadGrade resets
        // it the same way each time the rank page opens.
        idchecknow = getJumpStart(friend.lv);
        OnLoadAccount();
        // Fills the three record arrays now; the table itself is written only when a record tab
        // handler runs.
        LoadBattleData();

        //  守护排行榜属性
        role_list = widgeDir.GetComponent<Transform>("role_list");
        defence_info = widgeDir.GetGameObject("defence_info");
        person_info = widgeDir.GetGameObject("person_info");
        meili = person_info.transform.Find("top_other/usercp/num_text_Meili").GetComponent<Text>();
        guard_rank = widgeDir.GetGameObject("guard_rank");
        recent_present = widgeDir.GetGameObject("recent_present");
        send_gift = widgeDir.GetGameObject("send_gifts");
        gift_number = widgeDir.GetGameObject("giftcount");
        number_panel = widgeDir.GetGameObject("number_panel");
        gift_list = widgeDir.GetGameObject("gift_list");
        // Adds LongPressEvent to the defence_help object at runtime.
        widgeDir.GetGameObject("defence_help").AddComponent<LongPressEvent>();
        //  打赏界面
        widgeDir.GetComponent<Button>("gift_button").onClick.AddListener(() =>
        {
            SwitchOnClick(send_gift, true);
        });
        // Tapping the panel background runs ExitBag, which also clears the selected gift and
        // resets the quantity to 1.
        send_gift.transform.Find("bg").GetComponent<Button>().onClick.AddListener(ExitBag);
        // The up and down arrows swap which of person_info and defence_info is visible; exactly
        // one of the two is left active.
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
            SwitchOnClick(guard_rank, false);
        });
        gift_number.GetComponent<Button>().onClick.AddListener(GiftNumber);
        widgeDir.GetComponent<Transform>("gift&bag").Find("gift").GetComponent<Toggle>().onValueChanged.AddListener(BagSwGift);
        widgeDir.GetComponent<Transform>("gift&bag").Find("bag").GetComponent<Toggle>().onValueChanged.AddListener(GiftSwBag);
        widgeDir.GetComponent<Button>("send").onClick.AddListener(SendGifts);

        transform.Find("Top/diamond").gameObject.SetActive(false);

        // Child 0 of number_panel is skipped; every other child is a button whose own Text is the
        // quantity it picks, and SelectNumber parses that text. tran is declared inside the loop,
        // so each lambda captures its own child and not the last one.
        for (int a = 1; a < number_panel.transform.childCount; a++)
        {
            Transform tran = number_panel.transform.GetChild(a);
            tran.GetComponent<Button>().onClick.AddListener(() => {
                SelectNumber(tran.GetComponent<Text>().text);
            });
        }

        // RemoveAllListeners drops whatever the prefab attached before the new handler is added;
        // the gold "add" buttons go to the exchange handler and the diamond ones to
        // OnClickRecharge.
        Button bbutton = transform.Find("Top/money/add").GetComponent<Button>();
        bbutton.onClick.RemoveAllListeners();
        bbutton.onClick.AddListener(WinRecharge.OnClickChangeGold);

        Button dbutton = transform.Find("Top/diamond/add").GetComponent<Button>();
        dbutton.onClick.RemoveAllListeners();
        dbutton.onClick.AddListener(OnClickRecharge);
        
        Button cbutton = send_gift.transform.Find("gold/add").GetComponent<Button>();
        cbutton.onClick.RemoveAllListeners();
        cbutton.onClick.AddListener(WinRecharge.OnClickChangeGold);

        Button ebutton = send_gift.transform.Find("zuanshi/add").GetComponent<Button>();
        ebutton.onClick.RemoveAllListeners();
        ebutton.onClick.AddListener(OnClickRecharge);

        // Must run after the guard widgets above are resolved, since every loader it calls uses
        // them.
        LoadGuardData();
    }

    /// <summary>
    /// 得到该玩家当前等级对应在ConfigPlayerLevel.json里的小段位
    /// </summary>
    /// <param name="id">玩家段位</param>
    /// <returns></returns>
    private int getJumpStart(long id)
    {
        // Returns the index of the last listjump entry not greater than id, assuming listjump is
        // ascending. Example: with listjump [1, 6, 11] and id 7, i reaches 2 (11 > 7) and returns
        // 1; id 15 finds no larger entry and returns 2; an id below the first entry returns -1.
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
    /// 段位对应的文字颜色
    /// </summary>
    /// <param name="grade"></param>
    /// <returns></returns>
    private Color changeGradeTipsColor(int grade)
    {
        // Ranks 1 to 8 each have their own colour, and any other value falls back to the same
        // colour as rank 8.
        switch (grade)
        {
            case 1:
                return new Color(1f, 187f / 255f, 80f / 255f);
            case 2:
                return new Color(190f / 255f, 227f / 255f, 1f);
            case 3:
                return new Color(1f, 226f / 255f, 1f / 255f);
            case 4:
                return new Color(29f / 255f, 253f / 255f, 171f / 255f);
            case 5:
                return new Color(233f / 255f, 51f / 255f, 1f);
            case 6:
                return new Color(35f / 255f, 221f / 255f, 1f);
            case 7:
                return new Color(254f / 255f, 167f / 255f, 0f);
            case 8:
                return new Color(254f / 255f, 67f / 255f, 30f / 255f);
            default:
                return new Color(254f / 255f, 67f / 255f, 30f / 255f);
        }
    }

    /// <summary>
    /// 刷新个人信息，显示头像、昵称、当前最高段位、crystal等
    /// </summary>
    public void OnLoadAccount()
    {
        // All three lookups go through Config.PlayerLevel.GetItem by level id; rank selects the
        // tier and classes the sub-grade inside it.
        flagOfGradeNow = (int)Config.PlayerLevel.GetItem(friend.lv).rank;
        smallGradeNow = (int)Config.PlayerLevel.GetItem(friend.lv).classes;
        int flagOfGradeHis = (int)Config.PlayerLevel.GetItem(friend.lvhistory).rank;

        //  头像
        transform.Find("Mid/Account/person_info/top_other/head_bg/head/head_icon").GetComponent<Image>().sprite = IconList.iconhead[friend.head_icon % 1400000 - 1];

        //  等级
        transform.Find("Mid/Account/person_info/bottom_bg/grade_now/icon_bg/grade_icon").GetComponent<Image>().sprite = IconList.iconlist[flagOfGradeNow - 1];
        widgeDir.GetComponent<Text>("now_grade").GetComponent<Text>().text = Config.PlayerLevel.GetItem(friend.lv).describe;
        widgeDir.GetComponent<Text>("now_grade").GetComponent<Text>().color = changeGradeTipsColor(flagOfGradeNow);

        transform.Find("Mid/Account/person_info/bottom_bg/grade_best/icon_bg/grade_icon").GetComponent<Image>().sprite = IconList.iconlist[flagOfGradeHis - 1];
        widgeDir.GetComponent<Text>("best_grade").GetComponent<Text>().text = Config.PlayerLevel.GetItem(friend.lvhistory).describe;
        widgeDir.GetComponent<Text>("best_grade").GetComponent<Text>().color = changeGradeTipsColor(flagOfGradeHis);

        //  名字
        otherName.text = friend.rolename;
        //  Id
        otherId.text = "ID：" + friend.roleid.ToString();
        //  被赞数
        otherThumb.text = friend.praise.ToString();
        //  保护金币
        gl.maxValue = Config.Parameter.GetItem(14).value1;
        gl.value = friend.goldlimit;

        //  解锁皮肤
        transform.Find("Mid/Account/person_info/bottom_bg/skin_unlock/all").GetComponent<Text>().text = "/ " + Config.RoleItem.getRoleItemCount();
        // When every skin is unlocked, the owned count takes the colour of the "/ total" text next
        // to it.
        if (friend.skin == Config.RoleItem.getRoleItemCount())
        {
            widgeDir.GetComponent<Text>("has").GetComponent<Text>().color = widgeDir.GetComponent<Text>("has").transform.parent.Find("all").GetComponent<Text>().color;
        }
        widgeDir.GetComponent<Text>("has").GetComponent<Text>().text = friend.skin.ToString();
    }

    /// <summary>
    /// 刷新段位信息，显示配置的段位等级图标以及偏差
    /// </summary>
    public void OnLoadGrade()
    {
        // Resets the preview to the player's own jump entry and redraws it; the arrows are hidden,
        // so no other entry can be browsed.
        idchecknow = getJumpStart(friend.lv);

        ChangeGradeInfor();
        _button_grade_changeback.gameObject.SetActive(false);
        _button_grade_change.gameObject.SetActive(false);

    }
    /// <summary>
    /// Inputs are 0 to 255 channel values, scaled to Unity's 0 to 1 range; alpha is kept from the
    /// current colour.
    /// </summary>
    private void textColorChange(Transform t, float r, float g, float b)
    {
        Text a = t.GetComponent<Toggle>().transform.GetComponentInChildren<Text>();
        Color c = a.color;
        c.r = r / 255f;
        c.g = g / 255f;
        c.b = b / 255f;
        a.color = c;
    }

    /// <summary>
    /// 改变显示的段位信息
    /// </summary>
    private void ChangeGradeInfor()
    {
        // b is the level id at the start of the previewed jump; Configs[b] and GetItem(b) are both
        // read with that id.
        long b = Config.PlayerLevel.listjump[idchecknow];

        _text_grade.text = Config.PlayerLevel.Configs[b].describe;

        //  等级的图标
        StartCoroutine(BundleLoader.LoadAssetAsync("playerlevelicon", Config.PlayerLevel.Configs[b].icon.Substring(0, Config.PlayerLevel.Configs[b].icon.Length - 4),
            delegate (UnityEngine.Object obj)
            {
                _obj_grade_icon.GetComponent<Image>().sprite = obj as Sprite;
            }, typeof(Sprite)));

        _text_grade_gold_num.text = Config.PlayerLevel.GetItem(b).num.ToString();

        _text_grade.color = changeGradeTipsColor((int)Config.PlayerLevel.Configs[b].rank);

        _text_grade_tips.GetComponentsInChildren<Text>()[0].text = Config.PlayerLevel.GetItem(b).describe2;
        _text_grade_tips.GetComponentsInChildren<Text>()[1].text = Config.PlayerLevel.GetItem(b).describe3;

        // grade/smallGrade/star describe the player's real level, and Agrade/ASmallgrade describe
        // the previewed one; comparing them decides lit or gray stars.
        int grade = (int)Config.PlayerLevel.GetItem(friend.lv).rank;
        int Agrade = (int)Config.PlayerLevel.GetItem(b).rank;
        int smallGrade = (int)Config.PlayerLevel.GetItem(friend.lv).classes;
        int ASmallgrade = (int)Config.PlayerLevel.GetItem(b).classes;
        int star = (int)Config.PlayerLevel.GetItem(friend.lv).star;

        // counts is the number of levels in this jump minus one. Example: listjump [1, 6, 11] at
        // index 0 gives 6 - 1 - 1 = 4 star slots; the last entry has no successor and gets 0.
        int counts;
        if (idchecknow + 1 >= Config.PlayerLevel.listjump.Count)
        {
            counts = 0;
        }
        else
        {
            counts = (int)Config.PlayerLevel.listjump[idchecknow + 1] - (int)Config.PlayerLevel.listjump[idchecknow] - 1;
        }

        // Rank 8 shows a "×n" count label in place of the star row; n is the player's star value
        // only when the player is also in rank 8, otherwise "×0".
        if (Agrade == 8)
        {
            Transform t = _img_grade_stars.parent.Find("lengths");
            _img_grade_stars.gameObject.SetActive(false);
            t.gameObject.SetActive(true);
            if (grade == Agrade)//当玩家等级处于荣耀王者阶段时
            {
                _text_grade.text = "<color=#AC9BFFFF>当前段位：</color>" + _text_grade.text;
                t.GetComponentInChildren<Text>().text = "×" + (int)star;
            }
            else
            {
                t.GetComponentInChildren<Text>().text = "×0";
            }
        }
        else
        {
            _img_grade_stars.gameObject.SetActive(true);
            _img_grade_stars.parent.Find("lengths").gameObject.SetActive(false);
            // This branch draws the player's own position: the same rank and sub-grade, or a
            // player sub-grade of 0. It prefixes the label, then shows star lit stars followed by
            // counts - star gray ones. Example: counts 4 and star 2 give two lit and two gray; if
            // star exceeds counts the gray loop does not run.
            if (grade == Agrade && (smallGrade == ASmallgrade || smallGrade == 0))
            {
                _text_grade.text = "<color=#AC9BFFFF>当前段位：</color>" + _text_grade.text;
                List<GameObject> destory = new List<GameObject>();
                Transform a = _img_grade_stars.transform;
                // Children are gathered before any Destroy call and the loop starts at 2, so the
                // two templates survive every redraw.
                for (int i = 2; i < a.childCount; i++)
                {
                    destory.Add(a.GetChild(i).gameObject);
                }
                destory.ForEach(GameObject.Destroy);
                GameObject starDG = _img_grade_stars.Find("star_gray").gameObject;
                GameObject starNow = _img_grade_stars.Find("star").gameObject;
                for (int i = 0; i < star; i++)
                {
                    GameObject go = GameObject.Instantiate(starNow);
                    go.transform.SetParent(_img_grade_stars, false);
                    go.SetActive(true);
                }
                for (int i = 0; i < counts - star; i++)
                {
                    GameObject go = GameObject.Instantiate(starDG);
                    go.transform.SetParent(_img_grade_stars, false);
                    go.SetActive(true);
                }
            }
            else
            {
                List<GameObject> destory = new List<GameObject>();
                Transform a = _img_grade_stars.transform;
                for (int i = 2; i < a.childCount; i++)
                {
                    destory.Add(a.GetChild(i).gameObject);
                }
                destory.ForEach(GameObject.Destroy);
                GameObject now;
                // For a level other than the player's, all counts stars are lit when the player is
                // above it, and all are gray otherwise.
                if (
                        grade > Agrade
                        ||
                        (grade == Agrade && smallGrade < ASmallgrade)
                    )//等级>预览等级 或者 等级 = 预览等级 且 小段位小于预览小段位
                {
                    now = _img_grade_stars.Find("star").gameObject;
                }
                else
                {
                    now = _img_grade_stars.Find("star_gray").gameObject;
                }
                for (int i = 0; i < counts; i++)
                {
                    GameObject go = GameObject.Instantiate(now);
                    go.transform.SetParent(_img_grade_stars, false);
                    go.SetActive(true);
                }
            }
        }
    }

    //  页面切换1
    #region page And button Switch

    /// <summary>
    /// 关闭界面
    /// </summary>
    private void OnClickClose()
    {
        // Any earlier pending close is stopped first, so repeated clicks leave one CloseDelay
        // running.
        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }
        coroutineDelayHide = StartCoroutine(CloseDelay());
        // Left and Top slide out while Mid and bg fade, all over 0.2 s, which matches the wait in
        // CloseDelay before the object is removed.
        LeanTween.move(transform.Find("Left").GetComponent<RectTransform>(), new Vector3(-237.7f, 0f, 0f), 0.2f).setFrom(new Vector3(0, 0, 0));
        LeanTween.alpha(transform.Find("Left").GetComponent<RectTransform>(), 1, 0.2f).setFrom(new Vector3(1, 0, 0));
        LeanTween.move(transform.Find("Top").GetComponent<RectTransform>(), new Vector3(0f, 114f, 0f), 0.2f).setFrom(new Vector3(0, 0, 0));
        LeanTween.alpha(transform.Find("Top").GetComponent<RectTransform>(), 1, 0.2f).setFrom(new Vector3(1, 0, 0));
        LeanTween.alpha(transform.Find("Mid").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1, 0, 0));
        LeanTween.alpha(transform.Find("bg").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1, 0, 0));
    }
    Coroutine coroutineDelayHide = null;

    /// <summary>
    /// 关闭窗口延时执行
    /// </summary>
    /// <returns></returns>
    IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(0.2f);
        // Destroying the window runs OnDestroy, which unregisters this window and re-registers its
        // opener.
        GameObject.DestroyImmediate(gameObject);
    }

    /// <summary>
    /// 复制Id
    /// </summary>
    void OnClickCopyId()
    {
        // An IMGUI TextEditor is filled with the id, selected and copied, which puts the text on
        // the system clipboard; a tip confirms it.
        TextEditor te = new TextEditor();
        te.text = friend.roleid.ToString();
        te.OnFocus();
        te.SelectAll();
        te.Copy();
        WindowManager.ShowTip("提示", "已成功复制到剪切板~", 3f);
    }

    /// <summary>
    /// 点击账户界面
    /// </summary>
    void OnClickPageAcc()
    {
        // Each page switch shows one page, sets the yes/no markers of the three tab buttons to
        // match, and reloads that page's content.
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

    /// <summary>
    /// 点击段位界面
    /// </summary>
    void OnClickPageGrade()
    {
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

    /// <summary>
    /// 点击战绩界面
    /// </summary>
    void OnClickPageRecord()
    {
        _pageAccount.gameObject.SetActive(false);
        _pageGrade.gameObject.SetActive(false);
        _pageRecord.gameObject.SetActive(true);

        Account.transform.Find("yes").gameObject.SetActive(false);
        Account.transform.Find("no").gameObject.SetActive(true);

        Grade.transform.Find("yes").gameObject.SetActive(false);
        Grade.transform.Find("no").gameObject.SetActive(true);

        Record.transform.Find("yes").gameObject.SetActive(true);
        Record.transform.Find("no").gameObject.SetActive(false);

        // Calls the today handler directly, so the table always opens on today's data and today's
        // label colour, without changing any Toggle state.
        OnClickRecToggleToday(true);
    }


    /// <summary>
    /// 与人物数据无关的OnValueBarChanged，只改变分数为多少的显示
    /// </summary>
    /// <param name="f"></param>
    private void OnGoldLimitChanged(float f)
    {
        // Below the maximum the label reads "value /max", for example "120 /500" for f 120 and max
        // 500; at or above the maximum it shows the full-for-today text.
        if (f < gl.maxValue)
        {

            gl.transform.Find("num").GetComponent<Text>().text = f.ToString() + " /" + gl.maxValue;
        }
        else
        {
            gl.transform.Find("num").GetComponent<Text>().text = "本日已满";
        }
    }

    #endregion

    /// <summary>
    /// 刷新战绩页面
    /// </summary>
    #region 刷新战绩页面

    /// <summary>
    /// 内存填数据
    /// </summary>
    private void LoadBattleData()
    {
        // Each array has three blocks of five: 0 to 4 from the self stats, 5 to 9 from single, 10
        // to 14 from group. Inside each block the order is maxscoreall, maxscorerectl,
        // maxscorekill, maxscoreclickcomb, maxnumclick, so datahistory[7] is
        // singlehistory.maxscorekill.
        datatoday[0] = friend.battleInfo.selfday.maxscoreall;
        datatoday[1] = friend.battleInfo.selfday.maxscorerectl;
        datatoday[2] = friend.battleInfo.selfday.maxscorekill;
        datatoday[3] = friend.battleInfo.selfday.maxscoreclickcomb;
        datatoday[4] = friend.battleInfo.selfday.maxnumclick;
        datatoday[5] = friend.battleInfo.singleday.maxscoreall;
        datatoday[6] = friend.battleInfo.singleday.maxscorerectl;
        datatoday[7] = friend.battleInfo.singleday.maxscorekill;
        datatoday[8] = friend.battleInfo.singleday.maxscoreclickcomb;
        datatoday[9] = friend.battleInfo.singleday.maxnumclick;
        datatoday[10] = friend.battleInfo.groupday.maxscoreall;
        datatoday[11] = friend.battleInfo.groupday.maxscorerectl;
        datatoday[12] = friend.battleInfo.groupday.maxscorekill;
        datatoday[13] = friend.battleInfo.groupday.maxscoreclickcomb;
        datatoday[14] = friend.battleInfo.groupday.maxnumclick;
        datahistory[0] = friend.battleInfo.selfhistory.maxscoreall;
        datahistory[1] = friend.battleInfo.selfhistory.maxscorerectl;
        datahistory[2] = friend.battleInfo.selfhistory.maxscorekill;
        datahistory[3] = friend.battleInfo.selfhistory.maxscoreclickcomb;
        datahistory[4] = friend.battleInfo.selfhistory.maxnumclick;
        datahistory[5] = friend.battleInfo.singlehistory.maxscoreall;
        datahistory[6] = friend.battleInfo.singlehistory.maxscorerectl;
        datahistory[7] = friend.battleInfo.singlehistory.maxscorekill;
        datahistory[8] = friend.battleInfo.singlehistory.maxscoreclickcomb;
        datahistory[9] = friend.battleInfo.singlehistory.maxnumclick;
        datahistory[10] = friend.battleInfo.grouphistory.maxscoreall;
        datahistory[11] = friend.battleInfo.grouphistory.maxscorerectl;
        datahistory[12] = friend.battleInfo.grouphistory.maxscorekill;
        datahistory[13] = friend.battleInfo.grouphistory.maxscoreclickcomb;
        datahistory[14] = friend.battleInfo.grouphistory.maxnumclick;
        datathisweek[0] = friend.battleInfo.selfweek.maxscoreall;
        datathisweek[1] = friend.battleInfo.selfweek.maxscorerectl;
        datathisweek[2] = friend.battleInfo.selfweek.maxscorekill;
        datathisweek[3] = friend.battleInfo.selfweek.maxscoreclickcomb;
        datathisweek[4] = friend.battleInfo.selfweek.maxnumclick;
        datathisweek[5] = friend.battleInfo.singleweek.maxscoreall;
        datathisweek[6] = friend.battleInfo.singleweek.maxscorerectl;
        datathisweek[7] = friend.battleInfo.singleweek.maxscorekill;
        datathisweek[8] = friend.battleInfo.singleweek.maxscoreclickcomb;
        datathisweek[9] = friend.battleInfo.singleweek.maxnumclick;
        datathisweek[10] = friend.battleInfo.groupweek.maxscoreall;
        datathisweek[11] = friend.battleInfo.groupweek.maxscorerectl;
        datathisweek[12] = friend.battleInfo.groupweek.maxscorekill;
        datathisweek[13] = friend.battleInfo.groupweek.maxscoreclickcomb;
        datathisweek[14] = friend.battleInfo.groupweek.maxnumclick;
    }

    /// <summary>
    /// 历史记录
    /// </summary>
    /// <param name="ison"></param>
    private void OnClickRecToggleHistory(bool ison)
    {
        // Highlights this tab's label and resets the other two, then writes all 15 history values
        // into the table in slot order.
        textColorChange(_toggleRec_history, 203f, 141f, 41f);
        textColorChange(_toggleRec_today, 248f, 240f, 218f);
        textColorChange(_toggleRec_thisweek, 248f, 240f, 218f);
        Text[] texts = _table_data.GetComponentsInChildren<Text>();
        for (int j = 0; j < 15; j++)
        {
            texts[j].text = datahistory[j].ToString();
        }
    }

    /// <summary>
    /// 今日记录
    /// </summary>
    /// <param name="ison"></param>
    private void OnClickRecToggleToday(bool ison)
    {
        // Same layout as the history handler, but fed from datatoday.
        textColorChange(_toggleRec_today, 203f, 141f, 41f);
        textColorChange(_toggleRec_history, 248f, 240f, 218f);
        textColorChange(_toggleRec_thisweek, 248f, 240f, 218f);
        Text[] texts = _table_data.GetComponentsInChildren<Text>();
        for (int j = 0; j < 15; j++)
        {
            texts[j].text = datatoday[j].ToString();
        }
    }

    /// <summary>
    /// 本周记录
    /// </summary>
    /// <param name="ison"></param>
    private void OnClickRecToggleThisweek(bool ison)
    {
        // Same layout as the history handler, but fed from datathisweek.
        textColorChange(_toggleRec_thisweek, 203f, 141f, 41f);
        textColorChange(_toggleRec_history, 248f, 240f, 218f);
        textColorChange(_toggleRec_today, 248f, 240f, 218f);
        Text[] texts = _table_data.GetComponentsInChildren<Text>();
        for (int j = 0; j < 15; j++)
        {
            texts[j].text = datathisweek[j].ToString();
        }
    }
    #endregion
    #region  守护排行榜属性

    /// <summary>
    /// Object id of the selected gift, where 0 means nothing is selected; SendGifts refuses to send
    /// while it is 0, and both response handlers read it.
    /// </summary>
    private long giftid;
    /// <summary>
    /// Quantity to send; it starts at 1, SelectNumber changes it and ExitBag resets it to 1.
    /// </summary>
    private long giftnum = 1;
    /// <summary>
    /// Transform of the window that opened this one, set in the creation callback; OnDestroy
    /// re-registers handlers on it.
    /// </summary>
    public Transform OpenTrans;
    /// <summary>
    /// Set while a lookup of another player is pending; it routes the next role-data response to
    /// opening a new window instead of refreshing this one.
    /// </summary>
    private bool isLookOther = false;
    /// <summary>
    /// Bundle name used for gift and object icons and for the gift effect window.
    /// </summary>
    public const string guard = "guard";
    private Transform role_list;
    private Text meili;

    private GameObject defence_info;
    private GameObject person_info;
    private GameObject recent_present;
    private GameObject guard_rank;
    private GameObject send_gift;
    private GameObject gift_number;
    private GameObject number_panel;
    private GameObject gift_list;
    /// <summary>
    /// Maps each gift's object id to its list item; it is filled in LoadBag, and SelectGift and
    /// GiftSwBag search it in reverse to get an id from a transform.
    /// </summary>
    private Dictionary<long, Transform> giftdic = new Dictionary<long, Transform>();
    /// <summary>
    /// True while the "gift" tab is on; ReceiveItemChange hides items that reach zero only while it
    /// is false.
    /// </summary>
    private bool gift_bag = false;

    #endregion


    /// <summary>
    /// 刷新守护排行榜页面
    /// </summary>
    #region 刷新段位页面

    /// <summary>
    /// 刷新守护排行榜界面
    /// </summary>
    private void LoadGuardData()
    {
        // Draws the guard summary, the full guard ranking, the recent-gift list and the gift bag,
        // in that order; all of them read friend.
        LoadDefenceInfo();
        DefenceRank();
        RecentGift();
        LoadBag();
    }

    /// <summary>
    /// 加载守护页面
    /// </summary>
    private void LoadDefenceInfo()
    {
        List<PB_Guard> list_guard = friend.guardlist;
        // Up to three guards fill the first slots of role_list; clicking one switches to
        // defence_info. Slots beyond the guard count are left as they are.
        for (int a = 0; a < list_guard.Count; a++)
        {
            //  默认显示三个用户的信息
            if (a >= 3)
            {
                break;
            }
            Transform head = role_list.GetChild(a);
            head.gameObject.SetActive(true);
            StartCoroutine(BundleLoader.LoadAssetAsync("headicon", list_guard[a].icon.ToString(), delegate (UnityEngine.Object asset)
            {
                Sprite sprite = asset as Sprite;
                head.Find("head").GetComponent<Image>().sprite = sprite;
            }, typeof(Sprite)));
            head.Find("name").GetComponent<Text>().text = list_guard[a].name;
            head.GetComponent<Button>().onClick.AddListener(delegate
            {
                ArrowOnClick(false, true);
            });
        }

        // Glamour and guard value are written even when guardlist and recordlist are empty.
        meili.text = friend.glamour.ToString();
        defence_info.transform.Find("top/defence_point_Text/defence_point").GetComponent<Text>().text = friend.guardvalue.ToString();
        List<PB_GuardRecord> record = friend.recordlist;

        //  粉丝用户展示，显示3个
        Transform fans = defence_info.transform.Find("mid/fans_list");
        // The same first three guards fill the fans row with their guard values. Listeners are
        // cleared before adding, and otherid is copied into a local so each delegate opens its own
        // player.
        for (int a = 0; a < list_guard.Count; a++)
        {
            if (a >= 3)
            {
                break;
            }
            Transform head = fans.GetChild(a);
            head.gameObject.SetActive(true);
            StartCoroutine(BundleLoader.LoadAssetAsync("headicon", list_guard[a].icon.ToString(), delegate (UnityEngine.Object asset)
            {
                Sprite sprite = asset as Sprite;
                head.Find("head").GetComponent<Image>().sprite = sprite;
            }, typeof(Sprite)));
            head.Find("name").GetComponent<Text>().text = list_guard[a].name;
            head.Find("defence_point").GetComponent<Text>().text = list_guard[a].guardvalue.ToString();
            string otherid = list_guard[a].id.ToString();
            head.GetComponent<Button>().onClick.RemoveAllListeners();
            head.GetComponent<Button>().onClick.AddListener(delegate
            {
                OpenOtherPlayerInfo(otherid);
            });
        }

        //  最近打赏,显示4个
        Transform Largess = defence_info.transform.Find("botton/gift_list");
        // Up to four recent records show their gift icon and "X" count; the icon name is the
        // ObjectPic icon with ".png" removed.
        for (int a = 0; a < record.Count; a++)
        {
            if (a >= 4)
            {
                break;
            }
            Transform head = Largess.GetChild(a);
            head.gameObject.SetActive(true);
            StartCoroutine(BundleLoader.LoadAssetAsync(guard, Config.ObjectPic.GetItem(record[a].gifttype).objecticon.Replace(".png", string.Empty),
                     delegate (UnityEngine.Object asset)
                     {
                         Sprite sprite = asset as Sprite;
                         head.GetComponent<Image>().sprite = sprite;
                     }, typeof(Sprite)));
            head.Find("number").GetComponent<Text>().text = "X" + record[a].giftnum.ToString();
            head.GetComponent<Button>().onClick.AddListener(delegate
            {
                SwitchOnClick(recent_present, true);
            });
        }
    }

    /// <summary>
    /// 守护排行榜页面
    /// </summary>
    private void DefenceRank()
    {
        // The template is expected at child 0 of its parent; every later sibling is removed before
        // one copy per guard is appended.
        GameObject defence = widgeDir.GetGameObject("temp_defence");
        for (int i = 1; i < defence.transform.parent.childCount; i++)
        {
            GameObject.Destroy(defence.transform.parent.GetChild(i).gameObject);
        }

        List<PB_Guard> guard = friend.guardlist;
        for (int i = 0; i < guard.Count; i++)
        {
            GameObject go = GameObject.Instantiate(defence, defence.transform.parent);
            go.name = "temp_defence" + i;
            go.transform.Find("right/num").GetComponent<Text>().text = guard[i].guardvalue.ToString();
            StartCoroutine(BundleLoader.LoadAssetAsync("headicon", guard[i].icon.ToString(),
                      delegate (UnityEngine.Object asset)
                      {
                          Sprite sprite = asset as Sprite;
                          go.transform.Find("left/head/head_icon").GetComponent<Image>().sprite = sprite;
                      }, typeof(Sprite)));
            go.transform.Find("left/name").GetComponent<Text>().text = guard[i].name;
            // The top three rows show the rank icons "icon_rank1" to "icon_rank3", and later rows
            // show their position as text, so row i = 4 reads "5".
            if (i < 3)
            {
                go.transform.Find("left/icon_rank").gameObject.SetActive(true);
                go.transform.Find("left/rank").gameObject.SetActive(false);
                StartCoroutine(BundleLoader.LoadAssetAsync("rankicon", "icon_rank" + (i + 1), delegate (UnityEngine.Object asset)
                {
                    Sprite sprite = asset as Sprite;
                    go.transform.Find("left/icon_rank").GetComponent<Image>().sprite = sprite;
                }, typeof(Sprite)));
            }
            else
            {
                go.transform.Find("left/rank/Text").GetComponent<Text>().text = (i + 1).ToString();
            }
            go.SetActive(true);
            string otherid = guard[i].id.ToString();
            // Clicking a row's head looks up that guard, using the id captured per row.
            go.transform.Find("left/head").GetComponent<Button>().onClick.AddListener(delegate
            {
                OpenOtherPlayerInfo(otherid);
            });
        }
    }

    /// <summary>
    /// 加载最近打赏记录
    /// </summary>
    private void RecentGift()
    {
        // Uses the same template-at-child-0 rebuild as DefenceRank, one row per record in
        // recordlist order; OnAllDataChange reverses that list before storing it.
        List<PB_GuardRecord> record = friend.recordlist;

        GameObject gif = widgeDir.GetGameObject("temp_gifts");
        for (int a = 1; a < gif.transform.parent.childCount; a++)
        {
            GameObject.Destroy(gif.transform.parent.GetChild(a).gameObject);
        }

        for (int a = 0; a < record.Count; a++)
        {
            GameObject go = GameObject.Instantiate(gif, gif.transform.parent);
            go.name = "temp_gifts" + a;
            StartCoroutine(BundleLoader.LoadAssetAsync("headicon", record[a].guardinfo.icon.ToString(),
                      delegate (UnityEngine.Object asset)
                      {
                          Sprite sprite = asset as Sprite;
                          go.transform.Find("left/head/head_icon").GetComponent<Image>().sprite = sprite;
                      }, typeof(Sprite)));
            go.transform.Find("left/name").GetComponent<Text>().text = record[a].guardinfo.name;
            StartCoroutine(BundleLoader.LoadAssetAsync(guard, Config.ObjectPic.GetItem(record[a].gifttype).objecticon.Replace(".png", string.Empty),
                     delegate (UnityEngine.Object asset)
                     {
                         Sprite sprite = asset as Sprite;
                         go.transform.Find("right/gift").GetComponent<Image>().sprite = sprite;
                     }, typeof(Sprite)));
            go.transform.Find("right/gift/num").GetComponent<Text>().text = "X" + record[a].giftnum.ToString();
            // The record's Unix time in seconds is turned into a local "year/month/day time"
            // string.
            go.transform.Find("right/time").GetComponent<Text>().text = ConvertTimeToDateTime(record[a].largesstime);
            go.SetActive(true);
            string otherid = record[a].guardinfo.id.ToString();
            go.transform.Find("left/head").GetComponent<Button>().onClick.AddListener(delegate
            {
                OpenOtherPlayerInfo(otherid);
            });
        }
    }
    /// <summary>
    /// 加载背包礼物
    /// </summary>
    private void LoadBag()
    {
        // The gold and gem labels show the local player's balances, not the viewed player's.
        send_gift.transform.Find("gold/number").GetComponent<Text>().text = PlayerInfo.Instance.gold.ToString();
        send_gift.transform.Find("zuanshi/number").GetComponent<Text>().text = PlayerInfo.Instance.jewel.ToString();
        GameObject gift = gift_list.transform.Find("gift").gameObject;
        // Gift config ids are taken as 1 to count. Each item gets its icon, a currency icon (gold
        // when cost_id matches CostType.typeGold, diamond otherwise), its price, and the count
        // held in the local bag, which is 0 when absent.
        for (int i = 0; i < Config.GiftItem.getGiftItemCount(); i++)
        {
            Config.GiftItem gitem = Config.GiftItem.GetItemByid(i + 1);
            GameObject go = GameObject.Instantiate(gift, gift.transform.parent);
            go.SetActive(true);
            StartCoroutine(BundleLoader.LoadAssetAsync(guard, Config.ObjectPic.GetItem(gitem.objectid).objecticon.Replace(".png", string.Empty),
                      delegate (UnityEngine.Object obj)
                      {
                          go.transform.Find("tubiao").GetComponent<Image>().sprite = obj as Sprite;
                      }, typeof(Sprite)));
            if (Config.ShopItem.GetItemToObjId(gitem.objectid).cost_id == 10000001)
            {
                StartCoroutine(BundleLoader.LoadAssetAsync(guard, "gold",
                          delegate (UnityEngine.Object obj)
                          {
                              go.transform.Find("price_bg/jinbi").GetComponent<Image>().sprite = obj as Sprite;
                          }, typeof(Sprite)));
            }
            else
            {
                StartCoroutine(BundleLoader.LoadAssetAsync(guard, "diamond",
                          delegate (UnityEngine.Object obj)
                          {
                              go.transform.Find("price_bg/jinbi").GetComponent<Image>().sprite = obj as Sprite;
                          }, typeof(Sprite)));
            }
            go.transform.Find("name").GetComponent<Text>().text = gitem.name;
            go.transform.Find("meili").GetComponent<Text>().text = "<color=#ffffff>魅力值<color=#ffd800>" + "+" + gitem.glamour + "</color></color>";
            go.transform.Find("price_bg/price_text").GetComponent<Text>().text = Config.ShopItem.GetItemToObjId(gitem.objectid).price.ToString();
            long gnum = 0;
            if (User.Current.CurrentRole.packageinfo.iteminfo.ContainsKey(gitem.objectid))
            {
                gnum = User.Current.CurrentRole.packageinfo.iteminfo[gitem.objectid].objnum;
            }
            go.transform.Find("number").GetComponent<Text>().text = "数量: " + gnum;
            // The toggle handler passes the item's transform, so SelectGift can find its object id
            // through giftdic.
            go.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value1)
            {
                SelectGift(value1, go.transform);
            });
            // Only the first item per object id is kept, so a duplicate id leaves later items out
            // of the lookups.
            if (!giftdic.ContainsKey(gitem.objectid))
            {
                giftdic.Add(gitem.objectid, go.transform);
            }
        }
        // Turning the gift tab on runs BagSwGift(true), which shows every item with its price; if
        // the toggle is already on, no change event fires.
        widgeDir.GetComponent<Transform>("gift&bag").Find("gift").GetComponent<Toggle>().isOn = true;
    }


    /// <summary>
    /// 打赏玩家后返回
    /// </summary>
    /// <param name="pkt"></param>
    private void SendGiftRespon(NetPacket pkt)
    {
        // Selection toggles are cleared on any response, before the error code is checked.
        gift_list.GetComponent<ToggleGroup>().SetAllTogglesOff();
        if (pkt.errcode == (uint)(errorcode.SUCCESS))
        {
            Debug.Log("打赏玩家成功");
            // On success this player's data is requested again; isLookOther is false here, so
            // OnAllDataChange takes the refresh path and redraws the guard panels.
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST, new PB_GetOtherPlayerInfo_Request()
            {
                data = friend.roleid.ToString(),
                requestType = 1
            }));
            WindowManager.ShowTip("dashang", "你已成功打赏该玩家", 2f);
            // The effect window's name is "effect" plus the current giftid, so giftid must still
            // hold the sent gift here; it is reset only at the end of this method.
            WindowManager.CreateWindow(guard, "effect" + giftid, typeof(CreatGiftNum), null, WindowManager.WindowLayer.IndependentUI, delegate (UnityEngine.Object obj)
            {
                CreatGiftNum effect = obj as CreatGiftNum;
                effect.giftnum = giftnum;
            });
        }
        else if (pkt.errcode == (uint)(errorcode.AWARDPLAYER_ERROR_CROSS_DAY))
        {
            Debug.Log("打赏失败，errcode:" + pkt.errcode);
            WindowManager.ShowTip("dashang", "打赏失败", 2f);
        }
        // Clears the selection after every response, so another send needs a fresh pick.
        giftid = 0;
    }

    /// <summary>
    /// 购买物品后的返回
    /// </summary>
    /// <param name="pkt"></param>
    private void BuyGiftRespon(NetPacket pkt)
    {
        // A successful purchase triggers the award with the current giftid and giftnum, the same
        // values SendGifts used when it sent the purchase.
        if (pkt.errcode == (uint)(errorcode.SUCCESS))
        {
            Debug.Log("购买礼物成功");
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_AWARDPLAYER_REQUEST, new PB_AwardPlayer_Request()
            {
                userid = friend.roleid,
                giftid = giftid,
                giftnum = giftnum
            }));
            WindowManager.ShowTip("dashang", "购买成功", 2f);
        }
        else
        {
            Debug.Log("购买失败，errcode:" + pkt.errcode);
            WindowManager.ShowTip("dashang", "购买失败", 2f);
        }
    }

    /// <summary>
    /// 背包物品数量变化时刷新礼物数量和金币、宝石显示
    /// </summary>
    /// <param name="id"></param>
    /// <param name="num"></param>
    /// <param name="dlt"></param>
    private void ReceiveItemChange(long id, long num, long dlt)
    {
        // Only items found in giftdic are updated. A count of 0 hides the item only while the bag
        // tab is active (gift_bag false); the gift tab keeps every item visible.
        if (giftdic.ContainsKey(id))
        {
            for (int a = 1; a < gift_list.transform.childCount; a++)
            {
                Transform t = gift_list.transform.GetChild(a);
                if (t == giftdic[id])
                {
                    t.Find("number").GetComponent<Text>().text = "数量: " + num.ToString();
                    if (num == 0 && !gift_bag)
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }
        }
        // The balance labels are refreshed on every item change, whichever item changed.
        send_gift.transform.Find("gold/number").GetComponent<Text>().text = PlayerInfo.Instance.gold.ToString();
        send_gift.transform.Find("zuanshi/number").GetComponent<Text>().text = PlayerInfo.Instance.jewel.ToString();
    }

    #endregion

    #region 其他方法

    /// <summary>
    /// Its values are the cost_id values that SendGifts compares against to pick the currency.
    /// </summary>
    private enum CostType
    {
        typeGold = 10000001,
        typeJewel = 10000006
    }

    /// <summary>
    /// Closing the gift panel clears the selection, collapses the quantity panel, turns its arrow
    /// back to match, and resets the quantity label and giftnum to 1.
    /// </summary>
    private void ExitBag()
    {
        if (gift_list.GetComponent<ToggleGroup>().AnyTogglesOn())
        {
            gift_list.GetComponent<ToggleGroup>().SetAllTogglesOff();
        }
        if (number_panel.activeInHierarchy == true)
        {
            number_panel.SetActive(false);
            // The arrow is rotated 180 degrees on every open and close of the quantity panel, so
            // each close must rotate it back to stay in step.
            gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
        }
        send_gift.SetActive(false);
        gift_number.transform.Find("number").GetComponent<Text>().text = string.Empty + 1;
        giftnum = 1;
        giftid = 0;
    }

    private void SwitchOnClick(GameObject go, bool isOn)
    {
        go.SetActive(isOn);
    }

    /// <summary>
    /// The two flags set the two panels directly; callers pass opposite values so that exactly one
    /// panel shows.
    /// </summary>
    private void ArrowOnClick(bool perinfo, bool definfo)
    {
        person_info.SetActive(perinfo);
        defence_info.SetActive(definfo);
    }



    /// <summary>
    /// Flips the arrow and toggles the quantity panel in one step, keeping the two in step.
    /// </summary>
    private void GiftNumber()
    {
        gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
        GameObject number = send_gift.transform.Find("number_panel").gameObject;
        number.SetActive(!number.activeInHierarchy);
    }

    /// <summary>
    /// On: every item from child 1 onward (child 0 is the template) is shown with its price and its
    /// count hidden. Off: the quantity panel is collapsed, the label colour is reset and the
    /// selection is cleared.
    /// </summary>
    private void BagSwGift(bool value)
    {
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
        }
        else
        {
            if (send_gift.transform.Find("number_panel").gameObject.activeInHierarchy == true)
            {
                send_gift.transform.Find("number_panel").gameObject.SetActive(false);
                gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
            }
            widgeDir.GetComponent<Transform>("gift&bag").Find("gift").GetComponent<Text>().color = new Color32(78, 56, 128, 255);
            gift_list.GetComponent<ToggleGroup>().SetAllTogglesOff();
            giftid = 0;
        }
    }
    /// <summary>
    /// On: every child is hidden, then each child's object id is found by searching giftdic, and
    /// only items held in the bag with a nonzero count are shown, with the count visible and the
    /// price hidden. A child not found in giftdic keeps id 0.
    /// </summary>
    private void GiftSwBag(bool value)
    {
        if (value)
        {
            gift_bag = false;
            giftid = 0;
            widgeDir.GetComponent<Transform>("gift&bag").Find("bag").GetComponent<Text>().color = new Color32(172, 154, 253, 255);
            for (int i = 0; i < gift_list.transform.childCount; i++)
            {
                long id = 0;
                Transform t = gift_list.transform.GetChild(i);
                t.gameObject.SetActive(false);
                foreach (KeyValuePair<long, Transform> temp in giftdic)
                {
                    if (temp.Value == t)
                    {
                        id = temp.Key;
                    }
                }
                if (User.Current.CurrentRole.packageinfo.iteminfo.ContainsKey(id))
                {
                    if (User.Current.CurrentRole.packageinfo.iteminfo[id].objnum != 0)
                    {
                        t.gameObject.SetActive(true);
                        t.Find("number").gameObject.SetActive(true);
                        t.Find("price_bg").gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            if (send_gift.transform.Find("number_panel").gameObject.activeInHierarchy == true)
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
        // With no gift selected a tip is shown and nothing is sent.
        if (giftid == 0)
        {
            WindowManager.ShowTip("dashang", "请选择一种礼物", 1.5f);
            return;
        }
        else
        {
            Config.GiftItem gift = Config.GiftItem.GetItem(giftid);
            Config.ShopItem sitem = Config.ShopItem.GetItemToObjId(giftid);
            CostType mtype = 0;
            string mcost = string.Empty;
            // The currency comes from the shop item's cost_id and sets both the unit word for the
            // dialog and the CostType for the balance check.
            if (sitem.cost_id == 10000001)
            {
                mcost = "金币";
                mtype = CostType.typeGold;
            }
            else
            if (sitem.cost_id == 10000006)
            {
                mcost = "宝石";
                mtype = CostType.typeJewel;
            }
            long userid = friend.roleid;

            //  普通判断
            ItemBase item = new ItemBase();
            item.objnum = 0;
            if (User.Current.CurrentRole.packageinfo.iteminfo.ContainsKey(giftid))
            {
                item = User.Current.CurrentRole.packageinfo.iteminfo[giftid];
            }
            // With enough of the gift in the bag, the award is sent at once, with no purchase.
            if (item.objnum >= giftnum)
            {
                Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_AWARDPLAYER_REQUEST, new PB_AwardPlayer_Request()
                {
                    userid = userid,
                    giftid = giftid,
                    giftnum = giftnum
                }));
            }
            else
            {
                // The cost covers only the shortfall: giftnum 10 with 3 held at price 20 buys 7
                // for 140. The dialog uses the bag count read at this moment.
                long goldNum = (giftnum - item.objnum) * sitem.price;
                MessageBox box = MessageBox.ShowMessageBox("提示", "您没有足够的<color=#ffd800>" + gift.name + "</color>，是否花费<color=#ffd800>" + (goldNum) + "</color>" + mcost + "购买<color=#ffd800>" + (giftnum - item.objnum) + "</color>个<color=#ffd800>" + gift.name + "</color>", MessageBox.ButtonType.MB_OKCANCEL, false);
                // On confirm, the balance is checked before the purchase is sent; BuyGiftRespon
                // then sends the award for the full giftnum. A short balance offers the gold
                // exchange or the gem recharge.
                box.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
                {
                    if (mtype == CostType.typeGold)
                    {
                        if (PlayerInfo.Instance.gold >= sitem.price * (giftnum - item.objnum))
                        {
                            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SHOPBUY_REQUEST, new PB_ShopBuy_Request()
                            {
                                shoptype = (int)sitem.storetype,
                                itemid = giftid,
                                itemnum = giftnum - item.objnum
                            }));
                        }
                        else
                        {
                            MessageBox boxx = MessageBox.ShowMessageBox("提示", "金币不足，是否前往兑换？", MessageBox.ButtonType.MB_OKCANCEL, false);
                            boxx.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
                            {
                                WinRecharge.OnClickChangeGold();
                            });
                        }
                    }
                    if (mtype == CostType.typeJewel)
                    {
                        if (PlayerInfo.Instance.jewel >= sitem.price * (giftnum - item.objnum))
                        {
                            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SHOPBUY_REQUEST, new PB_ShopBuy_Request()
                            {
                                shoptype = (int)sitem.storetype,
                                itemid = giftid,
                                itemnum = giftnum - item.objnum
                            }));
                        }
                        else
                        {
                            MessageBox boxx = MessageBox.ShowMessageBox("提示", "宝石不足，是否前往充值？", MessageBox.ButtonType.MB_OKCANCEL, false);
                            boxx.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
                            {
                                OnClickRecharge();
                            });
                        }
                    }
                });
            }
        }
    }


    /// <summary>
    /// The label text is parsed with long.Parse, so each quantity button must hold digits only; the
    /// arrow turns back because GiftNumber turned it when the panel opened.
    /// </summary>
    private void SelectNumber(string number)
    {
        gift_number.transform.Find("number").GetComponent<Text>().text = number;
        gift_number.transform.Find("arrow").Rotate(new Vector3(0, 0, 180));
        giftnum = long.Parse(number);
        number_panel.SetActive(false);
    }
    /// <summary>
    /// 选择礼物
    /// </summary>
    /// <param name="selected"></param>
    /// <param name="mtran"></param>
    private void SelectGift(bool selected, Transform mtran)
    {
        // Selecting a gift sets giftid by searching giftdic for its transform; deselecting hides
        // the marker and leaves giftid unchanged.
        mtran.Find("selected").gameObject.SetActive(selected);
        if (selected)
        {
            foreach (KeyValuePair<long, Transform> temp in giftdic)
            {
                if (temp.Value == mtran)
                {
                    giftid = temp.Key;
                }
            }
        }

    }

    /// <summary>
    /// unix时间戳转本地时间
    /// </summary>
    /// <param name="timeStamp"></param>
    private string ConvertTimeToDateTime(long timeStamp)
    {
        // The epoch start is shifted to local time first, so the result is local time.
        System.DateTime dateTimeStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Appending seven zeros multiplies seconds by 10^7, which is the number of .NET ticks (100
        // ns each), so a timestamp of 1 becomes 10000000 ticks, one second.
        long lTime = long.Parse(timeStamp + "0000000"); ;
        System.TimeSpan toNow = new System.TimeSpan(lTime);
        // Invariant culture formats as "MM/dd/yyyy HH:mm:ss"; splitting on '/' gives "MM", "dd"
        // and "yyyy HH:mm:ss", which are rearranged into "yyyy/MM/dd HH:mm:ss".
        string dt = dateTimeStart.Add(toNow).ToString(System.Globalization.CultureInfo.InvariantCulture);
        string[] tttt = dt.Split('/');
        dt = tttt[2].Substring(0, 4) + "/" + tttt[0] + "/" + tttt[1] + tttt[2].Remove(0, 4);
        return dt;
    }

    /// <summary>
    /// 点击充值宝石
    /// </summary>
    private void OnClickRecharge()
    {
        // Opens the recharge window from the "ui" bundle and calls InitInfo(false) on it once it
        // is created.
        WindowManager.CreateWindow("ui", "recharge", typeof(WinRecharge), null, WindowManager.WindowLayer.NormalUI, delegate (UnityEngine.Object ob)
        {
            WinRecharge rech = ob as WinRecharge;
            rech.InitInfo(false);
        });
    }

    /// <summary>
    /// 查看其他玩家基本信息
    /// </summary>
    /// <param name="roleid"></param>
    private void OpenOtherPlayerInfo(string roleid)
    {
        // The flag lets only one lookup be pending at a time; further clicks are ignored until
        // OnAllDataChange clears it.
        if (!isLookOther)
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST, new PB_GetOtherPlayerInfo_Request()
            {
                data = roleid,
                requestType = 1

            }));

            isLookOther = true;
        }
    }

    /// <summary>
    /// 查看玩家信息的成功函数
    /// </summary>
    /// <param name="pkt"></param>
    private void OnAllDataChange(NetPacket pkt)
    {
        // The same response id serves two modes, and isLookOther picks which one runs: open a new
        // window for the looked-up player, or refresh this player's guard data after a gift.
        if (isLookOther)
        {
            if (pkt.errcode == (uint)(errorcode.SUCCESS))
            {
                PB_OtherPlayerInfo other = pkt.DecodePB<PB_OtherPlayerInfo>();
                Model.FriendInfo myfriend = new Model.FriendInfo();
                myfriend.roleid = other.userid;
                myfriend.rolename = other.name;
                myfriend.head_icon = other.useicon;
                myfriend.lv = (int)other.lv;
                myfriend.lvhistory = (int)other.lvhistory;
                myfriend.praise = other.thumbuptime;
                myfriend.skin = other.skins;
                myfriend.goldlimit = other.goldtoday;
                myfriend.battleInfo = other.battleinfo;
                myfriend.glamour = other.glamour;
                myfriend.guardvalue = other.guardvalue;
                myfriend.guardlist = other.guardlist;
                // The record list is reversed in place before it is stored, so the list methods
                // show it in reverse of the received order.
                other.recordlist.Reverse();
                myfriend.recordlist = other.recordlist;
                // This window's handlers are removed before the new window registers its own; they
                // return when the new window's OnDestroy calls register on OpenTrans, which is set
                // to this transform here.
                destroy();
                WindowManager.CreateWindow("ui", "player_info", typeof(WinOtherPlayer), null, WindowManager.WindowLayer.NormalUI, delegate (UnityEngine.Object obj)
                {
                    WinOtherPlayer player = obj as WinOtherPlayer;
                    player.friend = myfriend;
                    player.OpenTrans = transform;

                });

            }
            // The flag is cleared whatever the error code, so a failed lookup still lets the next
            // click send a request.
            isLookOther = false;
        }
        else
        {
            if (pkt.errcode == (uint)(errorcode.SUCCESS))
            {
                // Only the guard-related fields are replaced; profile and record fields in friend
                // stay as they were, and only the three guard views are redrawn.
                PB_OtherPlayerInfo other = pkt.DecodePB<PB_OtherPlayerInfo>();
                friend.glamour = other.glamour;
                friend.guardvalue = other.guardvalue;
                friend.guardlist = other.guardlist;
                other.recordlist.Reverse();
                friend.recordlist = other.recordlist;
                LoadDefenceInfo();
                RecentGift();
                DefenceRank();
            }
        }
    }

    #endregion
}
