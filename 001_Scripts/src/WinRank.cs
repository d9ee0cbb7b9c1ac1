/*
 * Shows a set of leaderboards in either a world scope or a friend scope, and switches between them
 * with animated controls. Start looks up the UI pieces, registers RevRankInfo as the rank-response
 * handler and requests the world promotion board. OnClickRankMenu highlights a tab, sets the
 * header style and sends a request tagged with the board type. The response is stored by
 * SaveRankData into a per-type list with the player's own row first, then drawn by showRankList,
 * which calls ShowRankInfo on each row. currMenuState and isChooseWorld are the shared state read
 * by every click handler, and OnDestroy removes the handler that Start added.
 */
using System.Collections;
using System.Collections.Generic;
using Config;
using PBMessage;
using Net;
using System;
using UnityEngine;
using UnityEngine.UI;

public class WinRank : Window
{
    //子排行榜种类
    public enum RANK_TYPE
    {
        /// <summary>
        /// Each friend value is its world value plus 10, so type % 10 gives the tab index for
        /// either scope. RevRankInfo relies on this layout.
        /// </summary>
        RANK_PROMOTION_WORLD = 0,                 //世界排位
        LIMIT_GAME_TIME_SCORE_WORLD = 1,          //活动积分-世界
        TEAM_GAME_SCORE_WORLD = 2,                //极速战绩-世界
        SKIN_WORLD = 3,                          //皮肤-世界
        GLAMOUR_WORLD = 4,                        //魅力-世界

        RANK_PROMOTION_FRIEND = 10,                //排位-好友
        LIMIT_GAME_TIME_SCORE_FRIEND = 11,         //活动积分-好友
        TEAM_GAME_SCORE_FRIEND = 12,               //极速战绩-好友
        SKIN_FRIEND = 13,                         //皮肤-好友
        GLAMOUR_FRIEND = 14,                      //魅力-好友
    };

    /// <summary>
    /// Every UI reference below is filled by Start through Transform.Find, so methods that use them
    /// must not run before Start.
    /// </summary>
    private Button CloseBtn;

    private Button RankPromotionMenu;

    private Button LimitGameTimeScoreMenu;

    private Button TeamGameScoreMenu;

    private Button SkinMenu;

    private RectTransform frame_layout;

    private RectTransform frame_scroll;

    private Text typeText;

    private Transform typeTextBg;

    private Button switchFriendBtn;

    private Text switchFriendText;

    private Text switchWorldText;

    /// <summary>
    /// After Start runs, index 0 is the list-row template inside frame_layout, indexes 1 to 3 are
    /// the top-three slots and the last entry is the player's own row.
    /// </summary>
    private Transform[] rankItemCloneList;

    private const int TopThreeCount = 3;

    // 是全服true 1服false
    private bool isChooseWorld;

    Transform tbo;
    Transform tb;
    Transform tso;
    Transform ts;
    private Transform arrow;

    /// <summary>
    /// Resource folder that ShowRankInfo passes to ChangeSprite for avatar images.
    /// </summary>
    public const string picpath = "headicon";
    public const string rankiconpath = "rankicon";

    /// <summary>
    /// Holds the board currently requested or shown. OnClickRankMenu and RevRankInfo write it, and
    /// the switch button's listener reads it when clicked.
    /// </summary>
    private RANK_TYPE currMenuState;

    /// <summary>
    /// This one handle is used both by the switch-button cooldown and by the close delay, so
    /// starting either one stops the other if it is still pending.
    /// </summary>
    Coroutine coroutineDelayHide;

    void Start()
    {
        // The handler is registered before the first request below is sent, so its response can be
        // received.
        RegisterReturnEvent();

        //三个按钮
        CloseBtn = transform.Find("Top/Close").GetComponent<Button>();
        CloseBtn.onClick.AddListener(() => { OnClickClose(); });

        RankPromotionMenu = transform.Find("Left/ToggleGroup/rank_promotion").GetComponent<Button>();
        // The lambda reads isChooseWorld when the button is clicked, not when the listener is
        // added, so the same tab button serves both scopes.
        RankPromotionMenu.onClick.AddListener(() => { if (!isChooseWorld) OnClickRankMenu(RANK_TYPE.RANK_PROMOTION_FRIEND); else OnClickRankMenu(RANK_TYPE.RANK_PROMOTION_WORLD); });

        LimitGameTimeScoreMenu = transform.Find("Left/ToggleGroup/limit_game_time_score").GetComponent<Button>();
        LimitGameTimeScoreMenu.onClick.AddListener(() => { if (!isChooseWorld) OnClickRankMenu(RANK_TYPE.LIMIT_GAME_TIME_SCORE_FRIEND); else OnClickRankMenu(RANK_TYPE.LIMIT_GAME_TIME_SCORE_WORLD); });


        TeamGameScoreMenu = transform.Find("Left/ToggleGroup/team_game_score").GetComponent<Button>();
        TeamGameScoreMenu.onClick.AddListener(() => { if (!isChooseWorld) OnClickRankMenu(RANK_TYPE.TEAM_GAME_SCORE_FRIEND); else OnClickRankMenu(RANK_TYPE.TEAM_GAME_SCORE_WORLD); });
        

        SkinMenu = transform.Find("Left/ToggleGroup/skin").GetComponent<Button>();
        SkinMenu.onClick.AddListener(() => { if (!isChooseWorld) OnClickRankMenu(RANK_TYPE.SKIN_FRIEND); else OnClickRankMenu(RANK_TYPE.SKIN_WORLD); });

        //切换好友
        switchFriendBtn = transform.Find("Mid/bg/switch").GetComponent<Button>();
        // Clearing listeners first leaves exactly one click handler on this button.
        switchFriendBtn.onClick.RemoveAllListeners();
        switchFriendBtn.onClick.AddListener(() => { OnClickSwitch(currMenuState); });

        // This needs switchFriendBtn to be found first, because the switch parts are looked up
        // under its transform.
        LoadSwitchComponents();

        //排行榜
        Transform frameFree = transform.Find("Mid/bg/Rank/frame");
        typeText = frameFree.Find("frame_head/num_type").GetComponent<Text>();
        typeTextBg = frameFree.Find("frame_head/num_type/icon0");
        frame_scroll = frameFree.Find("frame_mask").GetComponent<RectTransform>();
        frame_layout = frame_scroll.Find("frame_layout").GetComponent<RectTransform>();

        rankItemCloneList = new Transform[]
        {
            frame_layout.Find("temp"),
            transform.Find("Mid/bg/Rank/top_three/first"),
            transform.Find("Mid/bg/Rank/top_three/second"),
            transform.Find("Mid/bg/Rank/top_three/third"),
            frameFree.Find("self"),
        };

        // This hides the "panel" child of slots 1 to 3 only, so the top-three slots stay empty,
        // and then hides the self row until showRankList activates it with data.
        for (int i = 1; i < rankItemCloneList.Length-1; ++i)
        {
            rankItemCloneList[i].Find("panel").gameObject.SetActive(false);
        }
        rankItemCloneList[rankItemCloneList.Length-1].gameObject.SetActive(false);

        // currMenuState starts as the friend variant on purpose: OnClickRankMenu returns early
        // when the requested type equals the current one, and the world request on the next line
        // would be skipped without this.
        isChooseWorld = true;
        currMenuState = RANK_TYPE.RANK_PROMOTION_FRIEND;
        OnClickRankMenu(RANK_TYPE.RANK_PROMOTION_WORLD);
    }






    /// <summary>
    /// Fills one row from info. The self row and list rows use direct child paths, while top-three
    /// slots use paths under "panel/". For promotion boards it shows a level icon, stars and a
    /// grade, and for other boards it shows the numeric userdata. A null row or null info leaves
    /// the row unchanged.
    /// </summary>
    void ShowRankInfo(RANK_TYPE type, Transform tran, RankRoleInfo info, bool isseft = false, bool istopthree = false)
    {
        if (tran == null || info == null)
        {
            return;
        }

        // The self row always uses the list-row layout, even if the caller asks for the top-three
        // layout.
        if (isseft)
            istopthree = false;

        //=====头像====================
        Image imgicon = null;
        if (istopthree)
        {
            imgicon = tran.Find("panel/head_bg/head").GetComponent<Image>();
        }
        else
        {
            imgicon = tran.Find("head_bg/head").GetComponent<Image>();
        }
        // The icon file name has ".png" removed before the sprite lookup, so a hypothetical
        // "a12.png" is loaded as "a12".
        ObjectPic objpic = ObjectPic.GetItem(info.useicon);
        ChangeSprite(picpath, "" + objpic.objecticon.Replace(".png", string.Empty), imgicon);

        //========名次====================
        Text numtext = null;
        if (istopthree)
        {
            numtext = tran.Find("panel/order_bg/order").GetComponent<Text>();
        }
        else
        {
            numtext = tran.Find("order_bg/order").GetComponent<Text>();
            if (isseft)
            {
                // A rank of -1 on the self row means SaveRankData did not find the player among
                // the returned entries. That case gets a larger, tinted, outlined label, and every
                // other rank resets these settings because rows are reused.
                if (info.rank == -1)
                {
                    numtext.fontSize = 26;
                    numtext.color = new Color(199 / 255f, 224 / 255f, 254 / 255f);
                    numtext.transform.GetComponent<Outline>().enabled = true;
                }
                else
                {
                    numtext.fontSize = 20;
                    numtext.color = Color.white;
                    numtext.transform.GetComponent<Outline>().enabled = false;
                }
            }

        }
        numtext.text = "" + info.rankStr;


        if (!istopthree)
        {
            // bg0 is shown for the first list entry and for an unranked self row, and bg1 is shown
            // for every other row.
            if ((!isseft && info.rank == 1) || (isseft && info.rank == -1))
            {
                tran.Find("order_bg/bg0").gameObject.SetActive(true);
                tran.Find("order_bg/bg1").gameObject.SetActive(false);
            }
            else
            {
                tran.Find("order_bg/bg0").gameObject.SetActive(false);
                tran.Find("order_bg/bg1").gameObject.SetActive(true);
            }
        }

        //======名字==================
        Text nametext = null;
        if (istopthree)
        {
            nametext = tran.Find("panel/name_bg/name").GetComponent<Text>();
        }
        else
        {
            nametext = tran.Find("name").GetComponent<Text>();
        }
        nametext.text = "" + info.name;


        //==================================
        Text numload = null;
        // Prefix shown before the star count, so 3 stars show as "x3".
        string nameload = "x";
        Image imgload = null;
        Text gradeload = null;

        // Top-three slots have three layouts: promotion boards use num_bg, score boards use
        // num_text, and any other type shows userdata in the name panel. In that last case numload
        // stays null, so the later value assignment is skipped.
        if (istopthree)
        {
            Transform panel = tran.Find("panel/num_panel");
            Transform namepanel = tran.Find("panel/name_bg");
            imgload = namepanel.Find("rank_icon").GetComponent<Image>();
            Text numip = namepanel.Find("num").GetComponent<Text>();

            gradeload = panel.Find("num_bg/grade").GetComponent<Text>();

            if (type == RANK_TYPE.RANK_PROMOTION_FRIEND || type == RANK_TYPE.RANK_PROMOTION_WORLD)
            {
                panel.Find("num_bg").gameObject.SetActive(true);
                panel.Find("num_text").gameObject.SetActive(false);
                numload = panel.Find("num_bg/num").GetComponent<Text>();
                namepanel.Find("bg0").gameObject.SetActive(true);
                namepanel.Find("bg1").gameObject.SetActive(false);
                numip.gameObject.SetActive(false);
            }
            else if (type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_FRIEND || type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_WORLD || 
                type == RANK_TYPE.TEAM_GAME_SCORE_FRIEND || type == RANK_TYPE.TEAM_GAME_SCORE_WORLD)
            {
                panel.Find("num_bg").gameObject.SetActive(false);
                panel.Find("num_text").gameObject.SetActive(true);
                numload = panel.Find("num_text/num").GetComponent<Text>();
                namepanel.Find("bg0").gameObject.SetActive(false);
                namepanel.Find("bg1").gameObject.SetActive(true);
                numip.gameObject.SetActive(false);
            }
            else
            {
                panel.Find("num_bg").gameObject.SetActive(false);
                panel.Find("num_text").gameObject.SetActive(false);
                namepanel.Find("bg0").gameObject.SetActive(true);
                namepanel.Find("bg1").gameObject.SetActive(false);
                numip.gameObject.SetActive(true);
                numip.text = "" + info.userdata;
            }
        }
        else
        {
            imgload = tran.Find("rank_icon").GetComponent<Image>();
            numload = tran.Find("num").GetComponent<Text>();
            gradeload = imgload.transform.Find("grade").GetComponent<Text>();

            // The number label is moved to fixed local x positions so it lines up with the header
            // that SetRankInFoStyle positions for the same board type.
            if (type == RANK_TYPE.RANK_PROMOTION_FRIEND || type == RANK_TYPE.RANK_PROMOTION_WORLD)
            {
                if (numload != null)
                {
                    numload.alignment = TextAnchor.MiddleLeft;
                    Vector3 pos = numload.rectTransform.localPosition;
                    pos.x = 289;
                    numload.rectTransform.localPosition = pos;
                }
            }
            else if (numload != null)
            {
                numload.alignment = TextAnchor.MiddleCenter;
                Vector3 pos = numload.rectTransform.localPosition;
                pos.x = 215;
                numload.rectTransform.localPosition = pos;
            }
        }


        // Promotion boards look up a level entry by info.lv. The icon name gets ".png" removed and
        // "_1" added, so a hypothetical "lv3.png" becomes "lv3_1". Each null check skips only its
        // own widget.
        if (type == RANK_TYPE.RANK_PROMOTION_FRIEND || type == RANK_TYPE.RANK_PROMOTION_WORLD)
        {
            RankItem item = RankItem.GetItem(info.lv);

            if (imgload != null)
            {
                imgload.gameObject.SetActive(true);
                ChangeSprite("playerlevelicon", item.icon.Replace(".png", string.Empty) + "_1", imgload);
            }
            if (numload != null)
            {
                numload.text = nameload + item.star;
            }
            if (gradeload != null)
            {
                gradeload.text = "" + item.describe;
            }
        }
        else
        {
            // The icon is hidden here because rows are reused, and a row last used for a promotion
            // board would otherwise keep its level icon.
            if (imgload != null)
            {
                imgload.gameObject.SetActive(false);
            }
            if (numload != null)
            {
                numload.text = "" + info.userdata;
            }
        }

    }

    /// <summary>
    /// Starts the 0.2 s destroy delay together with 0.2 s tweens that slide Left and Top to x
    /// -237.7 and fade Mid, bg and the list mask, so the window is destroyed after they end. The
    /// hall window is created straight away.
    /// </summary>
    private void OnClickClose()
    {
        // A pending switch cooldown is stopped here too, because both use the same handle.
        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }

        coroutineDelayHide = StartCoroutine(CloseDelay());


        WindowManager.CreateWindow("ui", "hall", typeof(WinHall));

        LeanTween.move(transform.Find("Left").GetComponent<RectTransform>(), new Vector3(-237.7f, 0), 0.2f).setFrom(new Vector3(0, 0));
        LeanTween.alpha(transform.Find("Left").GetComponent<RectTransform>(), 1, 0.2f).setFrom(new Vector3(1, 0));

        LeanTween.move(transform.Find("Top").GetComponent<RectTransform>(), new Vector3(-237.7f, 0), 0.2f).setFrom(new Vector3(0, 0));
        LeanTween.alpha(transform.Find("Top").GetComponent<RectTransform>(), 1, 0.2f).setFrom(new Vector3(1, 0));

        LeanTween.alpha(transform.Find("Mid").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1, 0));

        LeanTween.alpha(transform.Find("bg").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1, 0));

        LeanTween.alpha(transform.Find("Mid/bg/Rank/frame/frame_mask").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1/255f, 0));
    }

    /// <summary>
    /// The 0.2 s wait matches the close tweens. Destroying the object then triggers OnDestroy,
    /// which removes the response handler.
    /// </summary>
    private IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(gameObject);
    }



    /// <summary>
    /// Sends the analytics event before the duplicate check, so repeated clicks on the same tab are
    /// still recorded. When the type changes, it highlights the tab, restyles the header and sends
    /// the request. The data itself arrives later in RevRankInfo.
    /// </summary>
    private void OnClickRankMenu(RANK_TYPE type)
    {
        { // 打点
            string eventId = "ClickRankMenu";
            string ext = "点击子排行榜";
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("type", type.ToString());
            ApiRequest.SendEvent(eventId, ext, args);
        }

        if (currMenuState == type)
        {
            return;
        }

        currMenuState = type;

        // Friend and world variants share one tab. Any type not in the first three pairs, the
        // glamour values included, highlights the skin tab.
        if (type == RANK_TYPE.RANK_PROMOTION_FRIEND || type == RANK_TYPE.RANK_PROMOTION_WORLD)
        {
            setMenuButton(true, false, false, false);
        }
        else if (type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_FRIEND || type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_WORLD)
        {
            setMenuButton(false, true, false, false);
        }
        else if (type == RANK_TYPE.TEAM_GAME_SCORE_FRIEND || type == RANK_TYPE.TEAM_GAME_SCORE_WORLD)
        {
            setMenuButton(false, false, true, false);
        }
        else
        {
            setMenuButton(false, false, false, true);
        }

        SetRankInFoStyle(type);

        SendRankInfo(type);
    }



    /// <summary>
    /// Maps a board type to its stored list in SaveRankInfo. Any value not named in the branches,
    /// the two glamour values included, maps to SkinWorldList.
    /// </summary>
    private List<RankRoleInfo> ReturnRankRoleInfoList(RANK_TYPE type)
    {
        List<RankRoleInfo> lists = null;
        if (type == RANK_TYPE.RANK_PROMOTION_FRIEND)
        {
            lists = SaveRankInfo.Instance.RankPromotionFriendList;
        }
        else if (type == RANK_TYPE.RANK_PROMOTION_WORLD)
        {
            lists = SaveRankInfo.Instance.RankPromotionWorldList;
        }
        else if (type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_FRIEND)
        {
            lists = SaveRankInfo.Instance.LimitGameTimeScoreFriendList;
        }
        else if (type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_WORLD)
        {
            lists = SaveRankInfo.Instance.LimitGameTimeScoreWorldList;
        }
        else if (type == RANK_TYPE.TEAM_GAME_SCORE_FRIEND)
        {
            lists = SaveRankInfo.Instance.TeamGameScoreFriendList;
        }
        else if (type == RANK_TYPE.TEAM_GAME_SCORE_WORLD)
        {
            lists = SaveRankInfo.Instance.TeamGameScoreWorldList;
        }
        else if (type == RANK_TYPE.SKIN_FRIEND)
        {
            lists = SaveRankInfo.Instance.SkinFriendList;
        }
        else
        {
            lists = SaveRankInfo.Instance.SkinWorldList;
        }

        return lists;
    }

    /// <summary>
    /// Rebuilds the stored list for type. Each entry gets its 1-based position as its rank, and the
    /// player's own entry is inserted at index 0 with the rank it was found at, or -1 if it is
    /// absent.
    /// </summary>
    private void SaveRankData(RANK_TYPE type, List<PB_RankRoleInfo> ranks, PB_RankRoleInfo seft)
    {
        List<RankRoleInfo> lists = ReturnRankRoleInfoList(type);

        lists.Clear();

        // Friend entries are sorted by userdata in descending order before ranks are assigned,
        // while world entries keep the server's order. For example, friend userdata [50, 80, 20]
        // becomes [80, 50, 20], so a player holding the 50 entry gets rank 2.
        if (!isChooseWorld)
            ranks.Sort((x, y) => { return -x.userdata.CompareTo(y.userdata); });

        int myIndex = -1;
        for (int i = 0; i < ranks.Count; i++)
        {
            RankRoleInfo info = new RankRoleInfo();
            info.formPB(ranks[i], isChooseWorld, i + 1);
            if (seft != null && ranks[i].roleid == seft.roleid)
            {
                myIndex = i + 1;
            }
            lists.Add(info);
        }

        // With no self entry, the list holds ranked rows only, so showRankList draws its first
        // ranked entry in the self row.
        if (seft != null)
        {
            RankRoleInfo info = new RankRoleInfo();
            info.formPB(seft, isChooseWorld, myIndex);
            lists.Insert(0, info);
        }
        else
        {
            Debug.LogError("服务器获取自己数据为 null");
        }
    }

    private void SendRankInfo(RANK_TYPE type)
    {
        // The board type is sent as its enum value, for example 12 for friend team score, and the
        // response echoes it in resp.type.
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_RANKINFO_REQUEST, new PB_Request { userdata = (int)type }));
    }

    /// <summary>
    /// On error it redraws whatever is already stored for the current board. On success it adopts
    /// the board type in the response, stores the rows and redraws.
    /// </summary>
    private void RevRankInfo(NetPacket packet)
    {
        if (packet.errcode != 0)
        {
            showRankList(currMenuState);
            return;
        }

        PB_RankInfo_Response resp = packet.DecodePB<PB_RankInfo_Response>();

        // The response can be for a different board than the one now selected, for example after a
        // quick tab change, so the UI follows the response. Type 13 gives 13 % 10 = 3 and lights
        // the skin tab, while 4 or 14 lights no tab. Saving happens after this so the rows go into
        // the response's list.
        if (currMenuState != (RANK_TYPE)resp.type)
        {
            currMenuState = (RANK_TYPE)resp.type;
            setMenuButton(resp.type % 10 == 0, resp.type % 10 == 1, resp.type % 10 == 2, resp.type % 10 == 3);
            SetRankInFoStyle(currMenuState);
        }
        //收到數據 先保存一次
        SaveRankData(currMenuState, resp.ranks, resp.selfrank);

        showRankList(currMenuState);
    }

    void RegisterReturnEvent()
    {
        // Handlers is keyed by message id, so this window is the only receiver of rank responses
        // until OnDestroy removes the entry.
        Main.gameClient.Handlers.Add(PBMessageID.MSG_RANKINFO_RESPONSE, RevRankInfo);
    }

    void UnRegisterReturnEvent()
    {
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_RANKINFO_RESPONSE);
    }






    //==================================================================

    private void showRankList(RANK_TYPE type)
    {
        //设置隐藏
        frame_scroll.gameObject.SetActive(false);
        // The list content is reset to y = 0 so each redraw starts at the top, and the scroll area
        // stays hidden while rows are filled.
        Vector3 pos = frame_layout.anchoredPosition3D;
        pos.y = 0;
        frame_layout.anchoredPosition3D = pos;

        //读存数据 生成数据
        List<RankRoleInfo> list = ReturnRankRoleInfoList(type);

        // list[0], the player's own entry, is always drawn in this separate self row, outside the
        // scroll layout.
        Transform temp = rankItemCloneList[rankItemCloneList.Length-1];

        //除去自己
        int lastIndex = frame_layout.childCount - 1;
        int lastindex = list.Count - 1;

        //防止数据异常 去除多余
        if (lastIndex > lastindex)
        {
            // Extra children are hidden and named "-1". For example, with 10 children and 6
            // entries, children 6 to 9 are hidden. An empty list also hides child 0, the template.
            for (int i=lastindex+1;i< lastIndex+1;i++)
            {
                Transform child = frame_layout.GetChild(i);
                if (child != null && child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                    child.name = "-1";
                }
            }
        }

        //数据填充
        for (int i=0;i<list.Count;i++)
        {
            RankRoleInfo info = list[i];
            Transform tran = null;

            if (i == 0)
            {
                tran = temp;
            }
            else if (i > lastIndex)
            {
                // Rows beyond the existing children are cloned from the template. Reusing them by
                // child index on later calls requires the clones to become children of
                // frame_layout in list order.
                tran = Clone(rankItemCloneList[0]);     //克隆
            }
            else
            {
                tran = frame_layout.GetChild(i);    //读取第i个
            }



            if (tran != null)
            {
                if (!tran.gameObject.activeSelf)
                {
                    tran.gameObject.SetActive(true);
                }
                // List rows are named by role id, while the self row keeps its own name.
                if (i > 0)
                    tran.name = "" + list[i].roleid;
                // Rows are drawn with currMenuState rather than the type parameter, and only index
                // 0 uses the self layout.
                ShowRankInfo(currMenuState, tran, info, i == 0 ? true : false);
            }
            else
            {
                //克隆异常
                Debug.LogError("错误 tran 为 null i=" + i);
            }
        }



        frame_scroll.gameObject.SetActive(true);
    }








    /// <summary>
    /// Sets the column header text and position for the board. The icon background appears only for
    /// promotion boards, and any type outside the first three pairs gets the skin header.
    /// </summary>
    private void SetRankInFoStyle(RANK_TYPE type)
    {
        if (type == RANK_TYPE.RANK_PROMOTION_FRIEND || type == RANK_TYPE.RANK_PROMOTION_WORLD)
        {
            typeText.text = "段位";
            typeTextBg.gameObject.SetActive(true);
            Vector3 pos = typeText.rectTransform.localPosition;
            pos.x = 170.58f;
            typeText.rectTransform.localPosition = pos;
        }
        else if (type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_FRIEND || type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_WORLD)
        {
            typeText.text = "最高积分";
            typeTextBg.gameObject.SetActive(false);
            Vector3 pos = typeText.rectTransform.localPosition;
            pos.x = 216.8f;
            typeText.rectTransform.localPosition = pos;
        }
        else if (type == RANK_TYPE.TEAM_GAME_SCORE_FRIEND || type == RANK_TYPE.TEAM_GAME_SCORE_WORLD)
        {
            typeText.text = "最高积分";
            typeTextBg.gameObject.SetActive(false);
            Vector3 pos = typeText.rectTransform.localPosition;
            pos.x = 216.8f;
            typeText.rectTransform.localPosition = pos;
        }
        else
        {
            typeText.text = "皮肤";
            typeTextBg.gameObject.SetActive(false);
            Vector3 pos = typeText.rectTransform.localPosition;
            pos.x = 216.8f;
            typeText.rectTransform.localPosition = pos;
        }
    }
    /// <summary>
    /// Looks up the switch's background and foreground pieces and its arrow under the switch
    /// button.
    /// </summary>
    void LoadSwitchComponents()
    {
        Transform tran = switchFriendBtn.transform;
        tbo = tran.Find("bg_big");
        tso = tran.Find("bg_small");
        tb = tran.Find("big");
        ts = tran.Find("small");
        arrow = tran.Find("arrow");
    }

    /// <summary>
    /// Swaps the front and back graphics, flips isChooseWorld, maps type to its counterpart in the
    /// new scope and requests that board.
    /// </summary>
    private void OnClickSwitch(RANK_TYPE type)
    {
        if (isChooseWorld)
        {
            // The graphic moved to sibling index 3 draws above siblings with lower indices. Each
            // piece grows for 0.3 s, then settles over 0.2 s after a 0.3 s delay.
            ts.SetSiblingIndex(3);
            LeanTween.size(ts.GetComponent<RectTransform>(), new Vector2(140, 140), 0.3f);
            LeanTween.move(ts.GetComponent<RectTransform>(), new Vector3(-40.9f, 0, 0), 0.3f);

            LeanTween.size(ts.GetComponent<RectTransform>(), new Vector2(114, 114), 0.2f).setDelay(0.3f);
            LeanTween.move(ts.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.2f).setDelay(0.3f);

            LeanTween.size(tb.GetComponent<RectTransform>(), new Vector2(10, 10), 0.3f);
            LeanTween.move(tb.GetComponent<RectTransform>(), new Vector3(-90f, 0, 0), 0.3f);

            LeanTween.size(tb.GetComponent<RectTransform>(), new Vector2(72, 72), 0.2f).setDelay(0.3f);
            LeanTween.move(tb.GetComponent<RectTransform>(), new Vector3(-81.8f, 0, 0), 0.2f).setDelay(0.3f);


            LeanTween.size(tso.GetComponent<RectTransform>(), new Vector2(146, 146), 0.3f);
            LeanTween.move(tso.GetComponent<RectTransform>(), new Vector3(-40.9f, 0, 0), 0.3f);

            LeanTween.size(tso.GetComponent<RectTransform>(), new Vector2(120, 120), 0.2f).setDelay(0.3f);
            LeanTween.move(tso.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.2f).setDelay(0.3f);

            LeanTween.size(tbo.GetComponent<RectTransform>(), new Vector2(16, 16), 0.3f);
            LeanTween.move(tbo.GetComponent<RectTransform>(), new Vector3(-90f, 0, 0), 0.3f);

            LeanTween.size(tbo.GetComponent<RectTransform>(), new Vector2(78, 78), 0.2f).setDelay(0.3f);
            LeanTween.move(tbo.GetComponent<RectTransform>(), new Vector3(-81.8f, 0, 0), 0.2f).setDelay(0.3f);

            isChooseWorld = false;      //值改变

        }
        else
        {
            tb.SetSiblingIndex(3);
            LeanTween.size(tb.GetComponent<RectTransform>(), new Vector2(140, 140), 0.3f);
            LeanTween.move(tb.GetComponent<RectTransform>(), new Vector3(-40.9f, 0, 0), 0.3f);

            LeanTween.size(tb.GetComponent<RectTransform>(), new Vector2(114, 114), 0.2f).setDelay(0.3f);
            LeanTween.move(tb.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.2f).setDelay(0.3f);

            LeanTween.size(ts.GetComponent<RectTransform>(), new Vector2(10, 10), 0.3f);
            LeanTween.move(ts.GetComponent<RectTransform>(), new Vector3(-90f, 0, 0), 0.3f);

            LeanTween.size(ts.GetComponent<RectTransform>(), new Vector2(72, 72), 0.2f).setDelay(0.3f);
            LeanTween.move(ts.GetComponent<RectTransform>(), new Vector3(-81.8f, 0, 0), 0.2f).setDelay(0.3f);

            LeanTween.size(tbo.GetComponent<RectTransform>(), new Vector2(146, 146), 0.3f);
            LeanTween.move(tbo.GetComponent<RectTransform>(), new Vector3(-40.9f, 0, 0), 0.3f);

            LeanTween.size(tbo.GetComponent<RectTransform>(), new Vector2(120, 120), 0.2f).setDelay(0.3f);
            LeanTween.move(tbo.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.2f).setDelay(0.3f);

            LeanTween.size(tso.GetComponent<RectTransform>(), new Vector2(16, 16), 0.3f);
            LeanTween.move(tso.GetComponent<RectTransform>(), new Vector3(-90f, 0, 0), 0.3f);

            LeanTween.size(tso.GetComponent<RectTransform>(), new Vector2(78, 78), 0.2f).setDelay(0.3f);
            LeanTween.move(tso.GetComponent<RectTransform>(), new Vector3(-81.8f, 0, 0), 0.2f).setDelay(0.3f);

            isChooseWorld = true;      //值改变

        }


        LeanTween.rotateAround(arrow.GetComponent<RectTransform>(), new Vector3(0, 0, 1), 30f, 0.3f);
        LeanTween.rotateAround(arrow.GetComponent<RectTransform>(), new Vector3(0, 0, -1), 30f, 0.2f).setDelay(0.3f);

        // The button stays disabled for 0.5 s, the full length of the 0.3 s plus 0.2 s animation,
        // so a second click cannot start overlapping tweens.
        switchFriendBtn.interactable = false;
        //防止连续点击
        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }
        coroutineDelayHide = StartCoroutine(DelayHide());


        // 1服和全服 类型不一样需要切换
        if (isChooseWorld)
        {
            // For example, TEAM_GAME_SCORE_WORLD (2) switched to friend scope becomes
            // TEAM_GAME_SCORE_FRIEND (12). Glamour types pass through unchanged, and if the result
            // equals currMenuState, OnClickRankMenu returns after logging the event.
            if (type == RANK_TYPE.RANK_PROMOTION_FRIEND)
            {
                type = RANK_TYPE.RANK_PROMOTION_WORLD;
            }
            else if (type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_FRIEND)
            {
                type = RANK_TYPE.LIMIT_GAME_TIME_SCORE_WORLD;
            }
            else if (type == RANK_TYPE.TEAM_GAME_SCORE_FRIEND)
            {
                type = RANK_TYPE.TEAM_GAME_SCORE_WORLD;
            }
            else if (type == RANK_TYPE.SKIN_FRIEND)
            {
                type = RANK_TYPE.SKIN_WORLD;
            }
        }
        else
        {
            if (type == RANK_TYPE.RANK_PROMOTION_WORLD)
            {
                type = RANK_TYPE.RANK_PROMOTION_FRIEND;
            }
            else if (type == RANK_TYPE.LIMIT_GAME_TIME_SCORE_WORLD)
            {
                type = RANK_TYPE.LIMIT_GAME_TIME_SCORE_FRIEND;
            }
            else if (type == RANK_TYPE.TEAM_GAME_SCORE_WORLD)
            {
                type = RANK_TYPE.TEAM_GAME_SCORE_FRIEND;
            }
            else if (type == RANK_TYPE.SKIN_WORLD)
            {
                type = RANK_TYPE.SKIN_FRIEND;
            }
        }

        OnClickRankMenu(type);
    }

    /// <summary>
    /// Re-enables the switch button once the 0.5 s animation has ended. Starting CloseDelay cancels
    /// this coroutine.
    /// </summary>
    private IEnumerator DelayHide()
    {
        yield return new WaitForSeconds(0.5f);

        switchFriendBtn.interactable = true;
    }

    /// <summary>
    /// Each tab's "yes" child is its selected marker. Passing all false clears every marker.
    /// </summary>
    public void setMenuButton(bool isrankpromotion, bool islimitgametime, bool isteam, bool isskin)
    {
        RankPromotionMenu.transform.Find("yes").gameObject.SetActive(isrankpromotion);
        LimitGameTimeScoreMenu.transform.Find("yes").gameObject.SetActive(islimitgametime);
        TeamGameScoreMenu.transform.Find("yes").gameObject.SetActive(isteam);
        SkinMenu.transform.Find("yes").gameObject.SetActive(isskin);
    }

    /// <summary>
    /// Removing the handler keeps rank responses from being sent to this window after it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        UnRegisterReturnEvent();
    }
}
