/*
 * Store, recharge, exchange and bag tests each enter the hall as a seeded account, click through
 * the windows with Player.Execute and wait on GameObject.Find until a view appears. Payments go
 * through ChannelSDK, whose orders stay unpaid unless TestPaid is set. The paying tests turn
 * TestPaid on and restore it in finally blocks. Results are read back from UI texts through
 * Hall.Text and, for equipping, from the client's role model.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Store, equip, recharge, week card, exchange and bag, each from the hall's buttons as a player uses them.
public class StoreTests
{
    static void Click(string path)
    {
        string r = Player.Execute("click " + path);
        Assert.True(r.StartsWith("ok"), r);
    }
    static bool Shown(string path) => GameObject.Find(path) != null;
    static void Open(string button, string view)
    {
        Click(button);
        Boot.Until(() => Shown(view));
    }

    /// <summary>
    /// Matches the screen dump's [Text "..."] form, quotes and bracket included, so the tip has to
    /// be a Text's whole string.
    /// </summary>
    static void Tip(string text) => Boot.Until(() => Player.Execute("screen").Contains("[Text \"" + text + "\"]"));

    // recharge rows: 0 the week card, 1-4 the diamond packs (the two templates come first)
    static string Row(int i, string child) => GameObject.Find("recharge/Center/scroll/list_view_shop").transform.GetChild(i + 2).Find(child).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>
    /// Selects a shop row, presses buy and confirms the message box. The outcome, a tip or the got
    /// window, is left to the caller to check.
    /// </summary>
    static void BuySkin(string row)
    {
        Click("list_view_shop/" + row);
        Click("store/right/btn");
        Click("MessageBox/btn_ok");
    }

    static void Pay(string row, string buy)
    {
        Click(row);
        Click(buy);
        // The buy button vanishing means the info window closed after the purchase.
        Boot.Until(() => !Shown(buy));
    }

    [Fact]
    public void StoreListsSkinsAndMountsWithTheOwnedOnesUnlocked()
    {
        Hall.Enter("store_browse");
        Open("Bottom/background/Skin", "store/right/btn");
        Assert.Equal("骑马英雄", Hall.Text("right/tittle/name"));
        Assert.Equal("确定", Hall.Text("right/btn/text"));
        // text1 follows the unlocked count: 1 here, and 2 after a purchase in the next test.
        Assert.Equal("1", Hall.Text("tip/text1"));
        Assert.Equal("7", Hall.Text("tip/text3"));
        Assert.False(Shown("list_view_shop/1/lock"));
        Assert.True(Shown("list_view_shop/7/lock"));
        Assert.Equal("不死病毒", Hall.Text("list_view_shop/7/name/text"));

        Click("menu/zuoqi");
        // Switching to mounts removes the skin rows; mount rows 8 and 10 show as locked.
        Assert.False(Shown("list_view_shop/1"));
        Transform previews = GameObject.Find("store_role_obj").transform;   // the skins' preview cameras go with their rows
        Assert.Equal(3, Enumerable.Range(0, previews.childCount).Count(i => previews.GetChild(i).name == "role_camera"));
        Assert.True(Shown("list_view_shop/8/lock") && Shown("list_view_shop/10/lock"));
        Assert.Equal("0", Hall.Text("tip/text1"));
        Assert.Equal("3", Hall.Text("tip/text3"));
        Assert.Equal("疾风马", Hall.Text("right/tittle/name"));
        Assert.Equal("2000", Hall.Text("right/btn/text"));
    }

    [Fact]
    public void BuyingASkinWithGoldShowsItsWindowThenTheStore()
    {
        Hall.Enter("store_buyer");
        Open("Bottom/background/Skin", "store/right/btn");
        BuySkin("7");
        // Row 7 costs more than this account's gold, so only a tip appears.
        Tip("金币不足，无法购买!");

        BuySkin("2");
        Boot.Until(() => Shown("store_get/main/continue_btn"));
        // The got window replaces the store's right panel until continue is pressed.
        Assert.False(Shown("store/right"));
        Assert.Equal("骑鸟英雄", Hall.Text("store_get/main/tittle/name"));
        Assert.Equal("恭喜您解锁第2个皮肤!", Hall.Text("store_get/main/tips/name"));
        Click("continue_btn");
        Assert.Equal("7000", Hall.Text("store/Top/gold/money_num"));
        Assert.Equal("确定", Hall.Text("right/btn/text"));
        Assert.False(Shown("list_view_shop/2/lock"));
        Assert.Equal("2", Hall.Text("tip/text1"));
    }

    [Fact]
    public void EquippingAnOwnedSkinChangesTheHallModel()
    {
        Hall.Enter("store_equip");
        Open("Bottom/background/Skin", "store/right/btn");
        BuySkin("2");
        Open("continue_btn", "store/right/btn");
        Click("store/right/btn");
        // A child count of 1 with the 13000004 prefix means the hall model was replaced, not added
        // alongside the old one.
        Boot.Until(() => Hall.Current != null && GameObject.Find("/Player").transform.childCount == 1
            && GameObject.Find("/Player").transform.GetChild(0).name.StartsWith("13000004"));
        Assert.False(Shown("store"));
        Assert.Equal(13000004, Model.User.Current.CurrentRole.baseinfo.useskin);
    }

    [Fact]
    public void RechargeOrdersStayUnpaidUntilATestPaysThem()
    {
        Hall.Enter("pay_user");
        Open("money and ping/diamond", "recharge/Top/diamond/num");
        Assert.Equal("周卡", Row(0, "tittle"));
        Assert.Equal("3280钻石", Row(4, "tittle"));
        Assert.Equal("RMB 6", Row(1, "price/num"));
        Assert.Equal("首充双倍", Row(1, "price"));
        Click("temp_diamond(Clone)#1");
        Assert.Equal("获得60钻石，首次购买额外赠送60钻石", Hall.Text("rechargeinfo_bs/bg/show/note"));
        // Counting orders before the click picks out the one this step creates.
        int orders = ChannelSDK.Orders.Count;
        Click("rechargeinfo_bs/bg/buy");
        Tip("创建订单成功！");
        Assert.Equal(orders + 1, ChannelSDK.Orders.Count);
        Assert.Contains("\"amount\":\"6.00\"", ChannelSDK.Orders[orders]);
        // An unpaid order changes nothing: after a second the balance is still 100.
        Player.Run(1);
        Assert.Equal("100", Hall.Text("recharge/Top/diamond/num"));

        ChannelSDK.TestPaid = true;
        try
        {
            Pay("temp_diamond(Clone)#1", "rechargeinfo_bs/bg/buy");
            // The first pack with TestPaid gives 100 + 60 + 60 first-purchase bonus = 220. After
            // that the first-charge label is empty, and the next pack adds only 60, to 280.
            Boot.Until(() => Hall.Text("recharge/Top/diamond/num") == "220");
            Assert.Equal("", Row(1, "price"));
            Pay("temp_diamond(Clone)#1", "rechargeinfo_bs/bg/buy");
            Boot.Until(() => Hall.Text("recharge/Top/diamond/num") == "280");
        }
        finally { ChannelSDK.TestPaid = false; }
    }

    [Fact]
    public void WeekCardShowsItsRemainingDaysOnceBought()
    {
        string tz = Environment.GetEnvironmentVariable("TZ");
        // Switches to a non-UTC zone; ClearCachedData makes TimeZoneInfo.Local reread TZ, and the
        // finally restores both.
        Environment.SetEnvironmentVariable("TZ", "America/New_York");
        TimeZoneInfo.ClearCachedData();
        ChannelSDK.TestPaid = true;
        try
        {
            Hall.Enter("weekcard_user");
            Open("money and ping/diamond", "recharge/Top/zhouka/num");
            Assert.Equal("未购买", Hall.Text("Top/zhouka/num"));
            Click("temp_zhouka(Clone)");
            Assert.Equal("￥30", Hall.Text("rechargeinfo_zk/bg/buy/money"));
            Assert.Equal("1.购买后7天内每日金币获取上限提升至5000\n2.周卡期间再次购买，天数累加", Hall.Text("temp0/note"));
            Click("rechargeinfo_zk/bg/close");
            Boot.Until(() => !Shown("rechargeinfo_zk"));
            Pay("temp_zhouka(Clone)", "rechargeinfo_zk/bg/buy");
            Boot.Until(() => Hall.Text("Top/zhouka/num") == "剩余7天");
            Pay("temp_zhouka(Clone)", "rechargeinfo_zk/bg/buy");
            // A second card bought while one runs adds its days: 7, then 14.
            Boot.Until(() => Hall.Text("Top/zhouka/num") == "剩余14天");
        }
        finally
        {
            ChannelSDK.TestPaid = false;
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void ExchangingDiamondsForGoldNeedsTheDiamonds()
    {
        Hall.Enter("exchange_user");
        Open("money and ping/money", "rechargeinfo_jb/bg/bottom/buy");
        Click("bg/bottom/add");
        Click("bg/bottom/add");
        // Two presses of add raise the amount from 1 to 3 diamonds, shown as 300 gold at 100 each.
        Assert.Equal("3", Hall.Text("bg/bottom/buy/money"));
        Assert.Equal("300", Hall.Text("center/gold/num"));
        Click("bg/bottom/buy");
        // 10000 + 300 gold, and 100 - 3 = 97 diamonds.
        Boot.Until(() => Hall.Text("money/number/Text") == "10300" && Hall.Text("diamond/num") == "97");
        Tip("购买金币成功");
        Click("bg/bottom/max");
        Click("bg/bottom/buy");
        // max spends the remaining 97 diamonds, so gold reaches 10300 + 9700 = 20000.
        Boot.Until(() => Hall.Text("diamond/num") == "0");
        Assert.Equal("20000", Hall.Text("money/number/Text"));
        Click("bg/bottom/buy");
        Tip("宝石数量不足！");
    }

    [Fact]
    public void BagTabsShowItemsGiftsOrTheEmptyMessage()
    {
        Hall.Enter("bag_user");
        Open("Bottom/background/bag", "bag/Top/Close");
        Assert.Equal("喇叭", Hall.Text("grid/10000007/name"));
        Assert.Equal("拥有:3", Hall.Text("grid/10000007/num"));
        Assert.False(Shown("bag/message_tips"));
        // The gifts tab hides item rows and shows the empty message; the items tab restores them.
        Click("ToggleGroup/gifts");
        Assert.False(Shown("grid/10000007"));
        Assert.True(Shown("bag/message_tips"));
        Click("ToggleGroup/items");
        Assert.True(Shown("grid/10000007"));
        Assert.False(Shown("bag/message_tips"));
    }

    [Fact]
    public void UsingAGoldBagTurnsItIntoGold()
    {
        Hall.Enter("seed_cangku");
        Open("Bottom/background/bag", "bag/Top/Close");
        Open("grid/16000001", "bag_use/bg/bottom/bg/use");
        Assert.Equal("金币袋", Hall.Text("bag_use/bg/top/title"));
        Click("bg/bottom/bg/add");
        // One add makes 2 bags at 1000 gold each.
        Assert.Equal("使用2个金币袋，获得2000金币", Hall.Text("bg/center/note"));
        Click("bg/bottom/bg/use");
        Tip("使用 金币袋 成功！");
        // After use, 3 bags remain, shown in both the use window and the grid.
        Boot.Until(() => Hall.Text("bag/Top/money/number") == "10000" && Hall.Text("bg/bottom/own") == "已拥有：<color=#fffc00>3</color>");
        Assert.Equal("拥有:3", Hall.Text("grid/16000001/num"));
    }
}
