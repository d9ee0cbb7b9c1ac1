/*
 * Builds and runs the recharge shop window. InitInfo wires the top bar buttons, shows the
 * week-card time and the diamond and gold balances, fills the shop grid from the recharge config,
 * and starts a scrolling notice coroutine. Message listeners refresh the balances and rebuild the
 * grid when a purchase changes, and clicking a row opens a week-card or diamond detail window. The
 * detail windows use the static helpers here: IsHaveItem reads purchase state and DoPayItem takes
 * finished orders. OnDestroy stops the coroutine and drops the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class WinRecharge : Window {
    private Transform grid;
    private Transform recharge_zhouka_clone;
    private Transform recharge_diamond_clone;
    /// <summary>
    /// Chooses what the close button does: true recreates the hall window, false just destroys this
    /// window.
    /// </summary>
    private bool IsCreateHall = true;

    private Button submit_problem_btn;

    private Text submit_problem_notice;

    private RectTransform submit_problem_notice_rect;
    private RectTransform submit_problem_scroll;

    private bool IsShowMoveNotice = true;

    Text goldNum;
    Text zhoukaNum;
    Text diamondNum;
    


    public WinRecharge() {
    }

    void Start() {
    }

    /// <summary>
    /// Must run before anything else uses the window, because every field is looked up here.
    /// ShowRecharge needs grid and the notice coroutine needs the notice rect, so those two calls
    /// come last. Clearing ApiRequest.IsPaying lets row clicks through again, since OnClickItem
    /// refuses clicks while it is set.
    /// </summary>
    public void InitInfo(bool IsCreateHall) {
        this.IsCreateHall = IsCreateHall;
        ApiRequest.IsPaying = false;

        /*取消*/
        Button btn_backGo = transform.Find("Top/Close").GetComponent<Button>();
        // Removing existing listeners first keeps a second InitInfo call from binding each handler
        // twice.
        btn_backGo.onClick.RemoveAllListeners();
        btn_backGo.onClick.AddListener(OnClickClose);
        /*兑换金币*/
        Button btn_gold = transform.Find("Top/gold").GetComponent<Button>();
        btn_gold.onClick.RemoveAllListeners();
        btn_gold.onClick.AddListener(OnClickChangeGold);

        zhoukaNum = transform.Find("Top/zhouka/num").GetComponent<Text>();
        goldNum = transform.Find("Top/gold/num").GetComponent<Text>();
        diamondNum = transform.Find("Top/diamond/num").GetComponent<Text>();
        zhoukaNum.text = GetZKTime(GetTimeStamp(DateTime.Now), Model.User.Current.CurrentRole.baseinfo.weekcardtime);
        diamondNum.text = "" + Model.PlayerInfo.Instance.jewel;
        goldNum.text = "" + Model.PlayerInfo.Instance.gold;

        grid = transform.Find("Center/scroll/list_view_shop");
        recharge_zhouka_clone = grid.Find("temp_zhouka");
        recharge_diamond_clone = grid.Find("temp_diamond");

        submit_problem_scroll = transform.Find("Bottom/notice/scroll").GetComponent<RectTransform>();
        submit_problem_notice = submit_problem_scroll.Find("Text").GetComponent<Text>();
        submit_problem_notice_rect = submit_problem_scroll.Find("Text").GetComponent<RectTransform>();

        submit_problem_btn = transform.Find("Bottom/btn").GetComponent<Button>();
        submit_problem_btn.onClick.RemoveAllListeners();
        submit_problem_btn.onClick.AddListener(OnClickSubmitProblem);

        RegisterReturnEvent();

        ShowRecharge();

        // The handle is kept so OnDestroy can stop the marquee.
        ShowMoveNoticeCoroutine = StartCoroutine(ShowMoveNotice());
    }

    Coroutine ShowMoveNoticeCoroutine = null;

    /// <summary>
    /// Marquee for the bottom notice. When the text is wider than its box, it moves left one unit
    /// per frame until its right end has passed the box's left edge, then jumps to the box's right
    /// edge and pauses two seconds. Example: box 300 wide, text 500 wide, start x 0; after 500
    /// frames x is -500, the test fails, x becomes 300 and the wait starts. Text that fits is held
    /// at x 0. The loop ends once OnDestroy clears IsShowMoveNotice.
    /// </summary>
    IEnumerator ShowMoveNotice() {
        while (IsShowMoveNotice) {
            if (submit_problem_notice.preferredWidth > submit_problem_notice_rect.sizeDelta.x) {
                var v = submit_problem_notice_rect.anchoredPosition3D;

                if (submit_problem_notice.preferredWidth + v.x > 0) {
                    v.x -= 1;
                    submit_problem_notice_rect.anchoredPosition3D = v;
                    yield return 0;
                }
                else {
                    v.x = submit_problem_notice_rect.sizeDelta.x;
                    submit_problem_notice_rect.anchoredPosition3D = v;

                    yield return new WaitForSeconds(2);
                }
            }
            else {
                var v = submit_problem_notice_rect.anchoredPosition3D;
                if (v.x != 0) {
                    v.x = 0;
                    submit_problem_notice_rect.anchoredPosition3D = v;
                }
                yield return null;
            }
        }

        yield return null;
    }


    private Messenger.Listener listener = new Messenger.Listener();
    /// <summary>
    /// Each change notification redraws from the model (PlayerInfo or the current role) rather than
    /// from the message payload.
    /// </summary>
    void RegisterReturnEvent() {
        listener.AddListener<PBMessage.PB_Package_Change_Notify>("MainRoleGoldChange", RecvChangeGoldNotify);
        listener.AddListener<PBMessage.PB_Package_Change_Notify>("MainRoleJewelChange", RecvChangeJewelNotify);
        listener.AddListener<PBMessage.PB_Response>("MainRoleZhouKaChange", RecvChangeZKNotify);
        listener.AddListener<PBMessage.PB_ChargeItemInfo>("MainRoleBuyItemChange", RecvBuyItemChangeNotify);
    }
    void UnRegisterReturnEvent() {
        listener.RemoveAllListener();
    }
    void RecvChangeGoldNotify(PBMessage.PB_Package_Change_Notify notify) {
        goldNum.text = "" + Model.PlayerInfo.Instance.gold;

    }

    void RecvChangeJewelNotify(PBMessage.PB_Package_Change_Notify notify) {
        diamondNum.text = "" + Model.PlayerInfo.Instance.jewel;
    }

    void RecvChangeZKNotify(PBMessage.PB_Response notify) {
        zhoukaNum.text = GetZKTime(GetTimeStamp(DateTime.Now), Model.User.Current.CurrentRole.baseinfo.weekcardtime);
    }

    /// <summary>
    /// A purchase can change which diamond rows show their first-purchase text, so the whole grid
    /// is redrawn.
    /// </summary>
    void RecvBuyItemChangeNotify(PBMessage.PB_ChargeItemInfo notify) {
        ShowRecharge();
    }

    /// <summary>
    /// Returns the not-purchased text when the card has expired, otherwise the remaining whole days
    /// rounded up. Example: endtime - currtime = 90000 s is 1 day plus 3600 s, so hour is non-zero
    /// and the result shows 2 days. Exactly 86400 s shows 1 day, and equal times show 0 days.
    /// </summary>
    public static string GetZKTime(long currtime, long endtime) {
        if (currtime > endtime) {
            return "未购买";
        }
        long timediff = endtime - currtime;
        long hour = timediff % (24 *3600);    //余数

        long day = timediff /(24*3600);   //整数部分

        if (hour != 0)
            day += 1;
        return "剩余" + day + "天";
    }
    /// <summary>
    /// Seconds from 1970-01-01 to dt, after dt is converted to UTC. Convert.ToInt32 rounds
    /// fractional seconds to the nearest whole one and throws OverflowException past the Int32
    /// range.
    /// </summary>
    public static long GetTimeStamp(System.DateTime dt) {
        System.DateTime dtStart = new System.DateTime(1970, 1, 1);
        int toNow = Convert.ToInt32((dt.ToUniversalTime() - dtStart).TotalSeconds);
        return toNow;
    }

    /// <summary>
    /// Works in the other direction: the epoch is taken as UTC and moved to local time, then the
    /// seconds are added, giving a local string with four fractional digits.
    /// </summary>
    public static string FormatTime(long unixTimeStamp) {
        // Unix timestamp is seconds past epoch
        System.DateTime dtDateTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp);
        return dtDateTime.ToString("yyyy/MM/dd HH:mm:ss:ffff");
    }

    //显示充值配置
    public const string diamondpicpath = "diamondpic";
    /// <summary>
    /// Reuses rows already in the grid, deletes surplus ones, then fills one row per config item in
    /// Configs.Values order. The count and the indexing skip the grid's first two children, so rows
    /// sit at child index 2 onward. Items beyond the existing rows get a new row cloned from the
    /// template that matches their type.
    /// </summary>
    void ShowRecharge() {
        int itemCount = Config.RechargeItem.Configs.Values.Count;
        int gridItemCnt = grid.childCount - 2;
        if (gridItemCnt < itemCount) {
        }
        else if (gridItemCnt > itemCount) {
            for (int i = itemCount; i < gridItemCnt; i++) {
                // Index 2 is always the first row. DestroyImmediate removes it at once, so the
                // next pass finds the following row there and the recount below is accurate.
                // Example: 7 children and 3 items remove 2 rows, leaving 5 children and
                // gridItemCnt 3.
                Transform child = grid.GetChild(2);
                if (child)
                    DestroyImmediate(child.gameObject);
            }
        }
        gridItemCnt = grid.childCount - 2;

        int index = 0;
        foreach (Config.RechargeItem item in Config.RechargeItem.Configs.Values) {
            Transform tran = null;
            // Existing rows are taken by position. An item whose type is neither 0 nor 1 and has
            // no existing row gets a null transform, which ShowRechargeItem ignores.
            if (index < gridItemCnt) {
                tran = grid.GetChild(index + 2);
            }
            else if (item.type == 0) {
                tran = Clone(recharge_zhouka_clone, false);
            }
            else if (item.type == 1) {
                tran = Clone(recharge_diamond_clone, false);
            }
            ShowRechargeItem(tran, item);
            index++;
        }

    }
    //显示充值配置项
    void ShowRechargeItem(Transform tran, Config.RechargeItem item) {
        // Covers the null transform left for an item type without a template.
        if (!tran || item == null) {
            return;
        }
        //描述
        if (item.type == 0) {
            //周卡
            tran.Find("price").GetComponent<Text>().text = "" + item.describe2;
        }
        else if (item.type == 1) {
            //钻石
            tran.Find("day/num").GetComponent<Text>().text = "" + item.diamond;

            // Once a diamond item has been bought, its describe1 text is blanked.
            bool isHaveItem = IsHaveItem(item.id);
            tran.Find("price").GetComponent<Text>().text = "" + (isHaveItem ? "" : item.describe1);
        }

        //图片
        if (item.type == 0) {
        }
        else if (item.type == 1) {
            // The icon field may carry a .png suffix, which is stripped before the sprite lookup
            // in the diamondpic set.
            ChangeSprite(diamondpicpath, ("" + item.icon).Replace(".png", ""), tran.Find("day/icon").GetComponent<Image>());
        }

        //RMB
        tran.Find("price/num").GetComponent<Text>().text = "RMB " + item.rmb;

        //描述
        tran.Find("tittle").GetComponent<Text>().text = "" + item.name;

        //点击回调
        Button btn = tran.GetComponent<Button>();
        // Rows are reused across redraws, so the old click handler must be removed or each click
        // would fire once per redraw.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => OnClickItem(tran, item));
    }

    //点击充值配置项
    void OnClickItem(Transform tran, Config.RechargeItem item) {
        // Blocks opening another order while an earlier order request is still flagged as in
        // progress.
        if (ApiRequest.IsPaying) {
            WindowManager.ShowTip("提示", "正在获取订单，请稍后再点击.", 2);
            return;
        }

        if (item.type == 0) {
            // The detail window receives the item in the creation callback, since InitInfo needs
            // the created component.
            var winobj = WindowManager.CreateWindow("ui", "rechargeinfo_zk", typeof(WinRechargeInfoZK), null, WindowManager.WindowLayer.NormalUI, (obj) => {
                var win = obj as WinRechargeInfoZK;
                win.InitInfo(item);
            });
        }
        else if (item.type == 1) {
            var winobj = WindowManager.CreateWindow("ui", "rechargeinfo_bs", typeof(WinRechargeInfoBS), null, WindowManager.WindowLayer.NormalUI, (obj) => {
                var win = obj as WinRechargeInfoBS;
                win.InitInfo(item);
            });
        }
    }


    void OnClickClose() {
        if (IsCreateHall) {
            // Recreates the hall window, passing this window's transform; this branch does not
            // itself destroy the window.
            WindowManager.CreateWindow("ui", "hall", typeof(WinHall), transform);
        }
        else {
            Destroy(gameObject);
        }
    }

    //点击提交问题反馈
    void OnClickSubmitProblem() {
        MessageBox messageBox = MessageBox.ShowMessageBox("联系客服", "客服电话：400-000-0000" + "\n微信公众号：勇士冲冲冲", MessageBox.ButtonType.MB_OK, false);
    }

    /********************功能函数区********************/
    //点击兑换金币
    public static void OnClickChangeGold() {
        ApiRequest.SendEvent("ClickGold", "点击兑金币", null, 0.01f);
        var winobj = WindowManager.CreateWindow("ui", "rechargeinfo_jb", typeof(WinRechargeInfoJB), null, WindowManager.WindowLayer.NormalUI);
    }

    //是否购买过钻石配置
    public static bool IsHaveItem(long ID) {
        // Linear scan of the role's purchased charge IDs that returns true as soon as one matches.
        foreach (var v in Model.User.Current.CurrentRole.baseinfo.chargeid) {
            if (ID == v) {
                return true;
            }
        }
        return false;
    }

    //充值
    public static void DoPayItem(RechargeOrderInfo info) {
        // Hands the order, serialized to JSON, to whatever is registered for the ReCharge event.
        Interface.Dispatch("ReCharge", info.ToStringJSON());
    }

    void OnDestroy() {
        // Clearing the flag ends the marquee loop, and stopping the coroutine ends it at once.
        // Unregistering keeps later notifications from writing to destroyed Text components.
        IsShowMoveNotice = false;
        if (ShowMoveNoticeCoroutine != null)
            StopCoroutine(ShowMoveNoticeCoroutine);

        UnRegisterReturnEvent();
    }
}
