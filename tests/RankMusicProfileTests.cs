/*
 * Drives the hall's windows through Player.Execute clicks and typed input, reads labels back with
 * Hall.Text, and checks them against the server-side role records held by StandIns.Game. Each test
 * except the rank test enters the hall under a fresh name from NewName, so server state left by
 * other tests cannot match. Before creates a role and takes it offline so a test can edit it
 * before entering, and Giver and Give use a second client to buy a gift and award it to the user.
 * Boot.Until waits for server answers to reach the UI before any assertion reads them.
 */
using System;
using System.IO;
using System.Linq;
using Net;
using PBMessage;
using Servers;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

// Rank list, music, own profile, rename, other players, gifts, thumb-ups and code rewards, from the hall's buttons.
public class RankMusicProfileTests
{
    /// <summary>
    /// The name is "p9" plus the first 8 hex digits of a new GUID, 10 characters in all, so each
    /// call gives an account that no earlier run has used.
    /// </summary>
    static string NewName() => "p9" + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>
    /// The reply is passed as the failure message, so a path that cannot be clicked fails here
    /// rather than at a later, less telling assertion.
    /// </summary>
    static void Click(string path) { string r = Player.Execute("click " + path); Assert.True(r.StartsWith("ok"), r); }

    /// <summary>
    /// GameObject.Find only returns active objects, so this is false both for a path that does not
    /// exist and for one that is hidden.
    /// </summary>
    static bool Active(string path) => GameObject.Find(path) != null;

    /// <summary>
    /// The read takes the game's lock so it cannot interleave with the server's handlers changing
    /// the same role.
    /// </summary>
    static RoleData RoleOf(string name) { lock (StandIns.Game.Lock) return StandIns.Game.RoleByName(name); }

    /// <summary>
    /// Waiting for the name label in the profile's account page means the window is built before
    /// callers read or click inside it.
    /// </summary>
    static void OpenProfile()
    {
        Click("personal information/frame");
        Boot.Until(() => Active("player_info/Mid/Account/person_info/top/name&id/name_text"));
    }

    // the user was here before, then gone
    static RoleData Before(string name)
    {
        StandIns.Start();
        // Disposing the client ends the login, and the loop polls every 10 ms until the server has
        // cleared the session, so the returned role exists but is offline.
        using (var c = new PlayerClient()) c.Login(name, "123456");
        while (RoleOf(name).Session != null) System.Threading.Thread.Sleep(10);
        return RoleOf(name);
    }

    // another player who gives the user a gift (bought first), so that the user's guard lists show him
    static PlayerClient Giver(string to, long gift)
    {
        // The giver stays logged in after the gift, and callers dispose him through a using
        // declaration.
        var b = new PlayerClient();
        b.Login(NewName(), "123456");
        Give(b, to, gift);
        return b;
    }

    static void Give(PlayerClient b, string to, long gift)
    {
        // Shop type 4 sells the gift first so the giver owns the one he awards, and each step
        // asserts errcode 0 so a refused buy or award fails at that step.
        b.Send(PBMessageID.MSG_SHOPBUY_REQUEST, new PB_ShopBuy_Request { shoptype = 4, itemid = gift, itemnum = 1 });
        Assert.Equal(0u, b.WaitFor(PBMessageID.MSG_SHOPBUY_RESPONSE).errcode);
        // The receiver is addressed by the server id looked up from his name, not by anything the
        // giver's client knows.
        b.Send(PBMessageID.MSG_AWARDPLAYER_REQUEST, new PB_AwardPlayer_Request { userid = RoleOf(to).Id, giftid = gift, giftnum = 1 });
        Assert.Equal(0u, b.WaitFor(PBMessageID.MSG_AWARDPLAYER_RESPONSE).errcode);
    }

    [Fact]
    public void RankMenusWorldAndFriendsWithTheSelfRow()
    {
        // A seeded account, so the world rank and friend rows are known in advance; the wait needs
        // both the self row and its name because the rank answer arrives later than the window.
        Hall.Enter("seed_lanxin");
        Click("hall/Rank");
        Boot.Until(() => Active("rank/Mid/bg/Rank/frame/self") && Hall.Text("frame/self/name") == "蓝心");
        var me = RoleOf("蓝心");
        // Row names are role ids; the seeded world list puts row 100003 first.
        Assert.Equal("节奏大师", Hall.Text("frame_layout/100003/name"));
        Assert.Equal("1", Hall.Text("frame_layout/100003/order_bg/order"));
        Assert.Equal("段位", Hall.Text("frame_head/num_type"));

        Click("ToggleGroup/skin");
        // Each menu needs a new rank answer, so the self row's number is awaited until it equals
        // the role's skin count on the server.
        Boot.Until(() => Hall.Text("frame/self/num") == "" + me.Skins.Count);
        Assert.Equal("皮肤", Hall.Text("frame_head/num_type"));
        Assert.True(Active("ToggleGroup/skin/yes") && !Active("ToggleGroup/rank_promotion/yes"));

        Click("ToggleGroup/limit_game_time_score");
        // For this menu the self row must show the first value of the role's battle record at
        // index 5.
        Boot.Until(() => Hall.Text("frame/self/num") == "" + me.Battle[5][0]);
        Assert.Equal("最高积分", Hall.Text("frame_head/num_type"));

        Click("Mid/bg/switch");                        // friends: the user and his friends, numbered by the client
        // Row 100004 only appears in the world list, so its absence shows the friend list has
        // replaced it.
        Boot.Until(() => !Active("frame_layout/100004"));
        // GetComponentsInChildren also returns the list's own Transform and every grandchild;
        // filtering on the parent's name keeps one Transform per row.
        var rows = GameObject.Find("frame_layout").GetComponentsInChildren<Transform>().Where(t => t.parent.name == "frame_layout").ToList();
        Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.Find("order_bg/order").GetComponent<Text>().text));
        Assert.Equal(new[] { "100001", "100002", "100003" }, rows.Select(r => r.name).OrderBy(x => x));
        // The self row must carry the same order number as row 100001 in the friend list.
        Assert.Equal(Hall.Text("frame/self/order_bg/order"), rows.First(r => r.name == "100001").Find("order_bg/order").GetComponent<Text>().text);
        var nums = rows.Select(r => long.Parse(r.Find("num").GetComponent<Text>().text)).ToList();
        // Each row's number must already be in descending order, so the client sorts the friend
        // rows by value.
        Assert.Equal(nums.OrderByDescending(x => x), nums);

        // The request goes straight through the game client rather than a click, so only the
        // answer's type can move the menu selection.
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_RANKINFO_REQUEST, new PB_Request { userdata = 13 }));
        Boot.Until(() => Hall.Text("frame_head/num_type") == "皮肤");   // an answer of another type: the menu follows it
        Assert.True(Active("ToggleGroup/skin/yes") && !Active("ToggleGroup/limit_game_time_score/yes"));
    }

    [Fact]
    public void MusicFiltersNotOwnedBuyPreviewAndChooseASpeedTheHallPlays()
    {
        string name = NewName();
        string persistent = null;
        Hall.Enter(name);
        // The path is saved after entering so the preview's downloaded file can be checked on disk
        // later.
        persistent = Application.persistentDataPath;
        Click("hall/Bottom/background/Music");
        Boot.Until(() => Active("music_list/15/music_title"));
        // Row 11 shows a speed control and row 12 a buy button, so the account owns the first and
        // not the second.
        Assert.True(Active("music_list/11/music_speed") && Active("music_list/12/buy"));

        Click("ToggleGroup/rock_music");               // MENU_TOGGLE_SCIENT: type 3
        // Only the five rows 11 to 15 are probed; the rock menu must leave just row 15 active.
        Assert.Equal(new[] { "15" }, new[] { "11", "12", "13", "14", "15" }.Where(r => Active("music_list/" + r)));
        Click("ToggleGroup/electronic_music");         // type 2, and its own mark
        Assert.Equal(new[] { "12", "13" }, new[] { "11", "12", "13", "14", "15" }.Where(r => Active("music_list/" + r)));
        Assert.True(Active("ToggleGroup/electronic_music/yes") && !Active("ToggleGroup/classic_music/yes"));
        Click("ToggleGroup/all_music");
        // The toggle is clicked three times, giving on, off and on again, and PlayerPrefs must
        // hold 1 then 0, so every change is saved at once.
        Click("Left/stat/gou");                        // not owned only, remembered
        // Row 11 is owned, so with the not-owned filter on it disappears.
        Assert.False(Active("music_list/11"));
        Assert.Equal(1, PlayerPrefs.GetInt(WinMusic.save_not_have_music_btn));
        Click("Left/stat/gou");
        Assert.Equal(0, PlayerPrefs.GetInt(WinMusic.save_not_have_music_btn));
        Click("Left/stat/gou");

        Click("music_list/12/buy/music_buy");
        Click("MessageBox/btn_ok");
        // The filter is still on, so once the server adds 11000002 to the role, row 12 leaves the
        // list.
        Boot.Until(() => RoleOf(name).Musics.Contains(11000002) && !Active("music_list/12"));
        Assert.Equal("9000", Hall.Text("music/Top/money/number"));

        // The confirm message must name the track before the download, and afterwards the file
        // must exist under the saved persistent path.
        Click("music_list/13/buy/music_listen");       // preview: downloaded from the update host once
        Assert.Contains("《电音狂欢》", Hall.Text("MessageBox/message"));
        Click("MessageBox/btn_ok");
        Boot.Until(() => GameObject.Find("music").GetComponent<AudioSource>().isPlaying);
        Assert.True(File.Exists(Path.Combine(persistent, "sound.dianyin")));
        Assert.Equal("speed_kuaisu", GameObject.Find("music").GetComponent<AudioSource>().clip.name);

        // Turning the filter off brings the now-owned row 12 back with its speed control.
        Click("Left/stat/gou");
        Click("music_list/12/music_speed/very_fast_music");
        Click("MessageBox/btn_ok");
        // Choosing the speed is checked on both sides: the server stores the music and the hall's
        // background sound switches to the speed_jisu clip.
        Boot.Until(() => RoleOf(name).UseMusic == 11000002 && Main.bgsound.clip != null && Main.bgsound.clip.name == "speed_jisu");
        // The chosen speed is stored on the role as UseClock 3.
        Assert.Equal(3, RoleOf(name).UseClock);
        Click("music/Left/title/Close");
        Boot.Until(() => Hall.Current != null && !Active("music"));
        Assert.True(Main.bgsound.isPlaying);

        Click("hall/Bottom/background/Music");         // the toggle starts as it was left
        Boot.Until(() => Active("music_list/15/music_title"));
        // The last click left the filter off, and the reopened window starts with it off.
        Assert.False(GameObject.Find("Left/stat/gou").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void OwnProfileTabsAvatarWeekCardCapAndLogout()
    {
        string name = NewName();
        Hall.Enter(name);
        var role = RoleOf(name);
        // The notify is pushed straight to the role with an expiry seven days after GameServer.Now
        // (86400 × 7 seconds), and half a second of play lets the client take it before the
        // profile opens.
        StandIns.Game.SendTo(role.Id, PBMessageID.MSG_WEEKCARD_NOTIFY, new PB_Response { userdata = GameServer.Now + 86400 * 7 });
        Player.Run(0.5f);
        OpenProfile();
        Assert.Equal(name, Hall.Text("top/name&id/name_text"));
        Assert.Equal("ID：" + role.Id, Hall.Text("top/name&id/id_text"));
        Assert.Equal(5000, GameObject.Find("progress_bar").GetComponent<Slider>().maxValue);   // week card cap (type_parameter 21)

        Click("ToggleGroup/grade");
        Assert.EndsWith("倔强青铜", Hall.Text("Mid/Grade/grade"));
        // changeright steps the grade page to the next grade.
        Click("changeright");
        Assert.Equal("秩序白银", Hall.Text("Mid/Grade/grade"));
        Click("ToggleGroup/record");
        // A new account has no battles, so the best total score reads 0.
        Assert.Equal("0", Hall.Text("tableData_text/team/maxscoreall"));

        Click("ToggleGroup/account");
        Click("top/head_bg/head");
        // The head list is filled after the window opens, so the wait needs the first clone and at
        // least eight entries before the index is taken.
        Boot.Until(() => Active("ChangeHead/background/right/layout/temp(Clone)/head_icon") && GameObject.Find("layout").transform.childCount >= 8);
        var heads = GameObject.Find("ChangeHead/background/right/layout").GetComponentsInChildren<Button>().ToList();
        // The "#" suffix picks among clones sharing a name by 1-based position, hence the +1 on
        // the zero-based index.
        Click("layout/temp(Clone)#" + (heads.FindIndex(h => h.transform.Find("head_icon").GetComponent<Image>().sprite.name == "14000003") + 1));
        Click("ChangeHead/background/top/close");
        // Closing the picker must change both the server's UseIcon and the profile's own head
        // sprite.
        Boot.Until(() => RoleOf(name).UseIcon == 14000003 && GameObject.Find("top/head_bg/head/head_icon").GetComponent<Image>().sprite.name == "14000003");

        Click("top/user_center");
        Click("MessageBox/btn_ok");
        // Confirming the user-center prompt logs out: the login window shows and the profile is
        // gone.
        Boot.Until(() => Active("login_record/frame/login") && !Active("player_info"));
    }

    [Fact]
    public void RenameFreeOnceTakenNameRefused()
    {
        string name = NewName(), next = NewName();
        Hall.Enter(name);
        OpenProfile();
        Click("name&id/change_name");
        Assert.Equal("首次改名免费哦", Hall.Text("cn_cost/cost"));
        // This fixed name is taken on the server, so the first attempt must be refused with a tip
        // and the window stays open.
        Player.Execute("type cn_bg/input 星河漫步");
        Click("cn_change");
        Boot.Until(() => Active("tipPanel/bg/Text") && Hall.Text("tipPanel/bg/Text") == "该名称已被占用");
        Player.Execute("type cn_bg/input " + next);
        Click("cn_change");
        Boot.Until(() => Hall.Text("top/name&id/name_text") == next && !Active("ChangeName"));
        // The role is found under its new name, and its count of 10000001 is still 10000 because
        // the first rename cost nothing.
        Assert.Equal(next, RoleOf(next).Name);
        Assert.Equal(10000, RoleOf(next).Count(10000001));
    }

    [Fact]
    public void RenameCostsARenameCardThenGold()
    {
        string name = NewName(), second = NewName(), third = NewName();
        var role = Before(name);
        // Under the lock the free first rename is marked used and one rename card is added, while
        // the role is offline and before the hall loads it.
        lock (StandIns.Game.Lock) { role.IfCn = false; role.Items[GameServer.RenameCard] = 1; }
        Hall.Enter(name);
        OpenProfile();
        Click("name&id/change_name");
        Assert.Equal("本次改名会消耗一张改名卡", Hall.Text("cn_cost/cost"));
        Player.Execute("type cn_bg/input " + second);
        Click("cn_change");
        Boot.Until(() => Hall.Text("top/name&id/name_text") == second && !Active("ChangeName"));
        // The card pays for the second rename, so the count of 10000001 stays at 10000.
        Assert.Equal(0, role.Count(GameServer.RenameCard));
        Assert.Equal(10000, role.Count(10000001));

        Click("name&id/change_name");
        Assert.Equal("本次改名花费：1000", Hall.Text("cn_cost/cost"));
        Player.Execute("type cn_bg/input " + third);
        Click("cn_change");
        // With no card left, the cost label shows 1000 and the money label drops from 10000 to
        // 9000.
        Boot.Until(() => Hall.Text("top/name&id/name_text") == third && Hall.Text("player_info/Top/money/number") == "9000");
        Assert.Equal(9000, role.Count(10000001));
    }

    [Fact]
    public void AnotherPlayerFromTheGuardListWithHisSkinsAndRecords()
    {
        string name = NewName();
        Hall.Enter(name);
        using var b = Giver(name, 15000001);
        Give(b, name, 15000001);                       // the same guardian again: the charm grows by this gift alone
        // Both awards must reach the client as two records in the social list before the profile
        // is opened.
        Boot.Until(() => Model.User.Current.CurrentRole.socialinfo.recordlist.Count == 2);
        var other = RoleOf(b.LoginData.baseinfo.name);
        lock (StandIns.Game.Lock)
        {
            // Under the lock the other player gets every skin in the tables and a record value of
            // 4321, both read later from his profile.
            foreach (var s in StandIns.Game.Tables.Skins) StandIns.Game.Give(other, s.id, 1);
            other.Battle[8][0] = 4321;
        }
        OpenProfile();
        // The charm label must equal the server's Glamour for the user.
        Assert.Equal("" + RoleOf(name).Glamour, Hall.Text("top/usercp/num_text_Meili"));
        Click("arrow_up");
        // The giver is the only fan, so he is fan0.
        Click("fans_list/fan0");
        Boot.Until(() => Active("top_other/name&id/name_text"));
        Transform win = WindowManager.Container.GetComponentInChildren<WinOtherPlayer>().transform;
        Assert.Equal(other.Name, Hall.Text("top_other/name&id/name_text"));
        Text has = win.Find("Mid/Account/person_info/bottom_bg/skin_unlock/has").GetComponent<Text>();
        Assert.Equal("7", has.text);
        has.transform.parent.Find("all").GetComponent<Text>().color = new Color(1, 0, 0);   // all his skins: the count takes the total's colour
        // The "#2" suffix selects the second toggle of that name, the one in the other player's
        // window above the user's own profile.
        Click("ToggleGroup/account#2");
        Assert.Equal(new Color(1, 0, 0), has.color);
        Click("ToggleGroup/record#2");
        Click("pages/history");
        // The history page shows the 4321 set on the server earlier.
        Assert.Equal("4321", win.Find("Mid/Record/table/tableData_text/team/maxscoreall").GetComponent<Text>().text);
    }

    [Fact]
    public void GiftBuysWhatIsMissingReachesTheReceiverAndLoginGiftsPlay()
    {
        string name = NewName();
        // The role is created and taken offline first, so the gift arrives while the user is away
        // and plays as a login gift when he enters.
        Before(name);
        using var b = Giver(name, 15000001);
        Hall.Enter(name);
        OpenProfile();
        Boot.Until(() => Active("IndependentUI/ondestory/Text"));
        Assert.Equal("收到了来自" + b.LoginData.baseinfo.name + "的玫瑰花X 1", Hall.Text("IndependentUI/ondestory/Text"));

        Click("arrow_up");
        Click("fans_list/fan0");
        Boot.Until(() => Active("top_other/name&id/name_text"));
        Click("gift_button");
        Click("gift(Clone)#2");                        // 巧克力, none owned: bought for 500 gold first
        Click("send_gifts/send");
        // The confirm message must mention the 500 that the missing gift will cost.
        Assert.Contains("500", Hall.Text("MessageBox/message"));
        Click("MessageBox/btn_ok");
        // The giver's client must receive the award naming gift 15000002 and the user as its
        // guard.
        var n = b.WaitFor(PBMessageID.MSG_AWARDPLAYER_NOTIFY).DecodePB<PB_AwardPlayer_Notify>();
        Assert.Equal(15000002, n.record.gifttype);
        Assert.Equal(name, n.record.guardinfo.name);
        Boot.Until(() => Active("IndependentUI/gift/Text") && Hall.Text("top_other/usercp/num_text_Meili") == "5");
        Assert.Equal("X 1", Hall.Text("IndependentUI/gift/Text"));
        // The 500 spent leaves 9500 of the 10000 the account began with, and the bought gift is
        // passed on, leaving 0.
        Assert.Equal(9500, RoleOf(name).Count(10000001));
        Assert.Equal(0, RoleOf(name).Count(15000002));
    }

    [Fact]
    public void ThumbUpCountsAndTipsOnAResultScreen()
    {
        string name = NewName();
        Hall.Enter(name);
        using var b = new PlayerClient();
        b.Login(NewName(), "123456");
        long me = RoleOf(name).Id;
        b.Send(PBMessageID.MSG_SOCIAL_THUMBUP_REQUEST, new PB_Request { userdata = me });
        Assert.Equal(0u, b.WaitFor(PBMessageID.MSG_SOCIAL_THUMBUP_RESPONSE).errcode);
        // The first thumb-up only counts, and no tip shows because inCount is still false.
        Boot.Until(() => Model.User.Current.CurrentRole.baseinfo.thumbuptime == 1);
        Assert.False(Active("tipPanel"));
        Model.User.Current.CurrentRole.inCount = true;   // as the result screens set it
        b.Send(PBMessageID.MSG_SOCIAL_THUMBUP_REQUEST, new PB_Request { userdata = me });
        // With inCount set the second thumb-up shows a tip naming the sender.
        Boot.Until(() => Active("tipPanel/bg/Text"));
        Assert.Contains(b.LoginData.baseinfo.name, Hall.Text("tipPanel/bg/Text"));
        Model.User.Current.CurrentRole.inCount = false;
        OpenProfile();
        // Both thumb-ups count, so the profile shows 2.
        Assert.Equal("2", Hall.Text("top/praise/num_text_praise"));
    }

    [Fact]
    public void CodeRewardTipsOnTheRewardNotify()
    {
        string name = NewName();
        Hall.Enter(name);
        // Redeeming under the lock sends the reward notify, and each item's tip is an object named
        // after the item under WindowManager.
        lock (StandIns.Game.Lock) StandIns.Game.RedeemCode(RoleOf(name), 2);
        Boot.Until(() => Active("WindowManager/玫瑰花"));
        Assert.Equal("玫瑰花 + 5", GameObject.Find("WindowManager/玫瑰花").GetComponentInChildren<Text>().text);
        // The tips come one after another, so the second is awaited separately.
        Boot.Until(() => Active("WindowManager/喇叭"));
        Assert.Equal("喇叭 + 2", GameObject.Find("WindowManager/喇叭").GetComponentInChildren<Text>().text);
        // The client's package must hold the 5 that the tip announced.
        Assert.Equal(5, Model.User.Current.CurrentRole.packageinfo.GetItemCount(15000001));
    }
}
