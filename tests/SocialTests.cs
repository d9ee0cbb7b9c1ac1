/*
 * Drives the social screens end to end, as a player would use them. Each test resets the game
 * server, may edit the seeded roles under the server's lock, logs the launcher's player into the
 * hall and opens the contact list through Social.Open. Other players are separate PlayerClient
 * sessions that log in and send protocol requests. The launcher's side is steered by text commands
 * to Player.Execute and watched with GameObject.Find and Boot.Until polling. Outcomes are checked
 * in the UI hierarchy, in the client model under Social.Me, and in the server's RoleData read
 * through Social.Role.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using PBMessage;
using Servers;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

// Chat, friends, QR codes, player popup, black list and report: hall → Social → the windows, as a player does it.
static class Social
{
    /// <summary>
    /// The launcher's own role in the client model. Tests read friends, the black list and message
    /// counters from it to see what the client believes, as against the server's RoleData.
    /// </summary>
    public static Model.Role Me => Model.User.Current.CurrentRole;
    public static GameServer Server => StandIns.Game;
    /// <summary>
    /// Takes Server.Lock for the lookup, the same lock Open holds while setup edits roles.
    /// </summary>
    public static RoleData Role(long id) { lock (Server.Lock) return Server.Role(id); }

    // fresh server state (seed edited by setup), log in, open the contact list
    public static void Open(string account = "seed_lanxin", Action<GameServer> setup = null)
    {
        // Reset comes first so that setup edits the fresh seed. Setup runs before Hall.Enter, so
        // the login already sees the edited friends and black list.
        StandIns.Reset();
        if (setup != null)
            lock (Server.Lock) setup(Server);
        Hall.Enter(account);
        OpenChat();
    }

    public static void OpenChat()
    {
        Do("click Bottom/background/Social");
        // The Social window counts as open once the system-messages row exists. Tests that call
        // this after a second login rely on the same wait.
        Boot.Until(() => GameObject.Find("left_bottom_list/contact_system") != null);
    }

    public static string Do(string command)
    {
        string r = Player.Execute(command);
        // Any reply that doesn't start with "ok" fails the test, with the command and the reply in
        // the message, so a click on a missing path stops at the step that caused it.
        Assert.True(r.StartsWith("ok"), command + ": " + r);
        return r;
    }

    /// <summary>
    /// Polls the "screen" dump until the text appears anywhere in it; this is how tips and message
    /// boxes are awaited. It only checks containment, so a longer string holding the text also
    /// matches.
    /// </summary>
    public static void Shows(string text) => Boot.Until(() => Player.Execute("screen").Contains(text));

    // names on the active rows of the contact list
    public static string[] Rows() => GameObject.Find("left_bottom_list").GetComponentsInChildren<Text>().Where(t => t.name == "contact_id").Select(t => t.text).ToArray();

    public static void Popup(string row)
    {
        // The row's arrow_social child opens the popup. The wait ends when the name field exists,
        // not when it is filled.
        Do("click " + row + "/arrow_social");
        Boot.Until(() => GameObject.Find("popwindow/pop_window/pw_name") != null);
    }

    // a PNG file of a texture, as the camera stand-in reads it
    public static string Png(Texture2D tex, string path)
    {
        Color32[] px = tex.GetPixels32();
        var raw = new MemoryStream();
        // GetPixels32 returns rows bottom-up, so y walks from the top row down to write PNG's
        // top-down order.
        for (int y = tex.height - 1; y >= 0; y--)
        {
            // Each scanline starts with filter type 0 (None), so a row takes 1 + 4 * width bytes,
            // e.g. 257 bytes for a 64-wide texture.
            raw.WriteByte(0);
            for (int x = 0; x < tex.width; x++) { var c = px[y * tex.width + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }); }
        }
        var z = new MemoryStream();
        // Disposing the zlib stream flushes the compressed data and its trailer into z before z is
        // read below; leaveOpen keeps z itself open.
        using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
        var png = new MemoryStream();
        // PNG file signature.
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            // Bitwise CRC-32 with the reflected polynomial. -(int)(crc & 1) is all ones when the
            // low bit is 1 and zero otherwise, so the polynomial is XORed in only for odd values.
            foreach (byte b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
            // The length field counts only the data. The CRC covers type and data and is stored
            // inverted, as PNG requires.
            png.Write(BE((uint)data.Length)); png.Write(body); png.Write(BE(~crc));
        }
        // Header: big-endian width and height, then bit depth 8 and colour type 6 (RGBA), followed
        // by zero compression, filter and interlace methods. This matches the four bytes per pixel
        // written above.
        Chunk("IHDR", BE((uint)tex.width).Concat(BE((uint)tex.height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", new byte[0]);
        File.WriteAllBytes(path, png.ToArray());
        return path;
    }

    /// <summary>
    /// Big-endian order, e.g. 200 gives 00 00 00 C8.
    /// </summary>
    static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
}

public class SocialTests : IDisposable
{
    public void Dispose() => Boot.ForgetListeners();   // no listener of this test's windows outlives it

    [Fact]
    public void ContactListTabsShowRecentContactsAllFriendsAndLockedGroupChat()
    {
        // Adds friend 100004 with a last contact 50 * 3600 = 180000 seconds back. The recent tab
        // is expected to leave it out, while the all-friends tab lists it third.
        Social.Open(setup: g => g.Role(100001).Friends[100004] = new FriendLink { LastTime = GameServer.Now - 50 * 3600 });
        Assert.Equal(new[] { "节奏大师", "星河漫步" }, Social.Rows());
        Assert.NotNull(GameObject.Find("left_bottom_list/contact_system"));
        Social.Do("click lt_buttons/friends");
        Assert.Equal(new[] { "节奏大师", "星河漫步", "小飞龙" }, Social.Rows());
        // The system-messages row belongs to the recent tab only.
        Assert.Null(GameObject.Find("left_bottom_list/contact_system"));
        Social.Do("click lt_buttons/groupchat");
        Assert.NotNull(GameObject.Find("left_ui/left_bottom_locked"));
        Assert.Null(GameObject.Find("left_ui/left_bottom_list_bg"));
    }

    [Fact]
    public void FriendLoggingInAndOutChangesTheRow()
    {
        Social.Open();
        var xinghe = Social.Me.friends[100002];
        // Friend 100002 starts offline, shown by the gray row prefab and state 1.
        Assert.Equal("temp_gray(Clone)", xinghe.tran.name);
        using (var other = new PlayerClient())
        {
            other.Login("seed_xinghe", "123456");
            Boot.Until(() => xinghe.tran != null && xinghe.tran.name == "temp(Clone)");
            Assert.Equal(2, xinghe.state);
        }
        // Disposing the client logs the friend out, so the row has to turn gray again with state
        // 1.
        Boot.Until(() => xinghe.tran != null && xinghe.tran.name == "temp_gray(Clone)");
        Assert.Equal(1, xinghe.state);
    }

    [Fact]
    public void ChatWithAFriendRelaysBothWaysMakesRedDotsAndIsRefusedForAnOfflineFriend()
    {
        Social.Open();
        using (var jiezou = new PlayerClient())
        {
            jiezou.Login("seed_jiezou", "123456");
            // A friend messages role 100001. The client should count it on the friend's row and
            // put a red dot on the hall's Social button.
            jiezou.Send(PBMessageID.MSG_SENDCHATMESSAGE_REQUEST, new PB_FriendMessage_Request { userid = 100001, message = "晚上组队吗" });
            Boot.Until(() => GameObject.Find("temp(Clone)/redbar/msgnum") != null);
            Assert.Equal("1", GameObject.Find("temp(Clone)/redbar/msgnum").GetComponent<Text>().text);
            Assert.NotNull(GameObject.Find("hall/Bottom/background/Social/redbar"));

            // Opening the conversation shows the message and clears both red dots.
            Social.Do("click temp(Clone)");
            Assert.Equal("晚上组队吗", GameObject.Find("temp_message_in(Clone)/m_in_message_bg/m_in_message").GetComponent<Text>().text);
            Assert.Null(GameObject.Find("temp(Clone)/redbar"));
            Assert.Null(GameObject.Find("hall/Bottom/background/Social/redbar"));
            Social.Do("type message_inputfield 好啊");
            Social.Do("click message_submit");
            // The reply reaches the friend as a notify whose sender is 100001, so relaying works
            // in both directions.
            var got = jiezou.WaitFor(PBMessageID.MSG_SENDCHATMESSAGE_NOTIFY).DecodePB<PB_FriendMessage_Response>();
            Assert.Equal("好啊", got.message);
            Assert.Equal(100001, got.senderInfo.userid);
            Boot.Until(() => GameObject.Find("temp_message_out(Clone)/m_out_message_bg/m_out_message") != null);
        }

        // With jiezou disposed the friend is offline. Sending is refused with a tip, and no
        // outgoing bubble is added.
        Social.Do("click temp_gray(Clone)");
        Social.Do("type message_inputfield 在吗");
        Social.Do("click message_submit");
        Social.Shows("无法向离线玩家发送消息");
        Assert.Null(GameObject.Find("temp_message_out(Clone)"));
    }

    [Fact]
    public void ChatHistoryIsReadBackAtTheNextLoginAndCleared()
    {
        Social.Open();
        // History for role 100001 lives in Chat100001 under the persistent data path, which the
        // second boot below reuses.
        string folder = Application.persistentDataPath, file = Path.Combine(folder, "Chat100001");
        Social.Do("click temp(Clone)");
        Social.Do("type message_inputfield 记得带耳机");
        Social.Do("click message_submit");
        Boot.Until(() => GameObject.Find("temp_message_out(Clone)") != null);

        // Drops the first session's listeners before the launcher boots again in the same folder,
        // so only the new session's windows react.
        Boot.ForgetListeners();
        GameLauncher.Program.Boot(folder);
        Boot.Until(() => GameObject.Find("login_record/frame") != null);
        Hall.LogIn("seed_lanxin", "123456");
        Boot.Until(() => Hall.Current != null && GameObject.Find("SceneHall") != null);
        Social.OpenChat();
        Social.Do("click temp(Clone)");
        // After the fresh login, the outgoing bubble has to come back from the saved file.
        Assert.Equal("记得带耳机", GameObject.Find("temp_message_out(Clone)/m_out_message_bg/m_out_message").GetComponent<Text>().text);

        Social.Popup("temp(Clone)");
        Social.Do("click friend_set");
        Boot.Until(() => GameObject.Find("clear_button") != null);
        Social.Do("click clear_button");
        Social.Do("click clear_warning/submit");
        Assert.Null(GameObject.Find("temp_message_out(Clone)"));
        // Clearing from the friend settings also rewrites the file, so the text is gone from disk
        // too.
        Assert.DoesNotContain("记得带耳机", Encoding.UTF8.GetString(File.ReadAllBytes(file)));
    }

    [Fact]
    public void SystemMessageLinksOpenThePopupAndAddTheFriend()
    {
        Social.Open();
        using (var feilong = new PlayerClient())
        {
            feilong.Login("seed_feilong", "123456");
            // An add-friend request from 100004 yields a system message with two links, seac100004
            // and addf100004.
            feilong.Send(PBMessageID.MSG_ADDFRIEND_REQUEST, new PB_Friend_Request { roleid = 100001 });
            Boot.Until(() => GameObject.Find("contact_system/redbar/msgnum") != null);
            Social.Do("click contact_system");
            var text = GameObject.Find("temp_message_system(Clone)/m_in_message_bg/m_in_message").GetComponent<LinkImageText>();
            Assert.Equal("玩家<a href=seac100004>小飞龙</a>已将你添加为好友，<a href=addf100004>点击添加对方为好友</a>", text.text);

            float left = text.rectTransform.position.x + Screen.width / 2f + text.rectTransform.rect.xMin;   // the text's left edge on the screen
            // The click offsets assume each CJK glyph is about fontSize wide. Going 3 font sizes
            // in passes the two leading characters and lands on the name link.
            Social.Do("click m_in_message " + (left + 3 * text.fontSize) + " 0");
            Boot.Until(() => GameObject.Find("popwindow/pop_window/pw_name") != null && GameObject.Find("pw_name").GetComponent<Text>().text == "小飞龙");
            Social.Do("click pop_window/close");
            // Going 16 font sizes in passes the 2 + 3 + 9 = 14 characters before the second link,
            // so the click hits the add link.
            Social.Do("click m_in_message " + (left + 16 * text.fontSize) + " 0");
            Boot.Until(() => Social.Me.friends.ContainsKey(100004));
            Assert.True(Social.Role(100001).Friends.ContainsKey(100004));
        }
    }

    [Fact]
    public void SearchFindsAPlayerByNameOrIdAndShowsNotFound()
    {
        Social.Open("player05");
        Social.Do("click newfriend");
        // Searches by name, then by numeric id, then by an unknown name; each search replaces the
        // result area.
        Social.Do("type role_name_input 星河漫步");
        Boot.Until(() => GameObject.Find("seach_list/has_find/name") != null);
        Assert.Equal("星河漫步", GameObject.Find("has_find/name").GetComponent<Text>().text);
        Social.Do("type role_name_input 100004");
        Boot.Until(() => GameObject.Find("has_find/name").GetComponent<Text>().text == "小飞龙");
        Social.Do("type role_name_input 没有这个人");
        Boot.Until(() => GameObject.Find("seach_list/not_find") != null);
        // An unknown name shows not_find and removes the has_find entry.
        Assert.Null(GameObject.Find("seach_list/has_find"));
    }

    [Fact]
    public void AddFriendRefusesSelfAndFriendsAndOffersToUnblackListFirst()
    {
        // Seeds 100004 into the black list, so the third add attempt hits the remove-and-add
        // prompt.
        Social.Open(setup: g => g.Role(100001).Black.Add(100004));
        Social.Do("click newfriend");
        // Searching one's own id finds a result, but its add button is refused.
        Social.Do("type role_name_input 100001");
        Boot.Until(() => GameObject.Find("has_find/add") != null);
        Social.Do("click has_find/add");
        Social.Shows("无法将自己加为好友");
        Social.Do("type role_name_input 节奏大师");
        // Waiting on the name, not just on has_find, keeps the click from hitting the previous
        // result's add button.
        Boot.Until(() => GameObject.Find("has_find/name") != null && GameObject.Find("has_find/name").GetComponent<Text>().text == "节奏大师");
        Social.Do("click has_find/add");
        Social.Shows("对方已经是你的好友了");

        Social.Do("type role_name_input 小飞龙");
        Boot.Until(() => GameObject.Find("has_find/name") != null && GameObject.Find("has_find/name").GetComponent<Text>().text == "小飞龙");
        Social.Do("click has_find/add");
        Social.Shows("该玩家在你的黑名单中，是否移除后重新添加");
        // Confirming takes 100004 off the black list and adds them; both sides are checked below.
        Social.Do("click MessageBox/btn_ok");
        Boot.Until(() => Social.Rows().Contains("小飞龙"));
        Assert.False(Social.Me.isinblacklist(100004));
        Assert.DoesNotContain(100004, Social.Role(100001).Black);
        Assert.True(Social.Role(100001).Friends.ContainsKey(100004));
    }

    [Fact]
    public void OwnQRCodeIsShownAndAScannedCodeAddsThatPlayer()
    {
        Social.Open();
        Social.Do("click newfriend");
        var own = (Texture2D)GameObject.Find("mw_left/QRCode").GetComponent<RawImage>().texture;
        // The own code holds "role" followed by the role id.
        Assert.Equal("role100001", QRCode.DecodeImage(own.GetPixels32(), own.width, own.height));

        string folder = Application.persistentDataPath;
        try
        {
            // The webcam frame comes from the PNG named by UNITY_WEBCAM_IMAGE. A plain texture
            // with no code keeps the scan window open with the camera running.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", Social.Png(new Texture2D(64, 64), Path.Combine(folder, "blank.png")));
            Social.Do("click operation_buttons/scan");
            Boot.Until(() => GameObject.Find("qrseachwindow/camera") != null);
            var camera = (WebCamTexture)GameObject.Find("qrseachwindow/camera").GetComponent<RawImage>().texture;
            Assert.True(camera.isPlaying);
            // Going back closes the window and has to stop the camera.
            Social.Do("click rightBtn/back");
            Assert.Null(GameObject.Find("qrseachwindow"));
            Assert.False(camera.isPlaying);

            // A generated code for role100004 is read by the scan, adds that player and closes the
            // window, within a 10-second wait.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", Social.Png(QRCode.GenerateTexture("role100004", 200, 200), Path.Combine(folder, "qr.png")));
            Social.Do("click operation_buttons/scan");
            Boot.Until(() => Social.Me.friends.ContainsKey(100004), 10);
            Assert.Null(GameObject.Find("qrseachwindow"));
            Assert.True(Social.Role(100001).Friends.ContainsKey(100004));
        }
        finally
        {
            // Cleared so that later tests don't get this image from the camera.
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", null);
        }
    }

    [Fact]
    public void PopupShowsTheFriendSetsARemarkCutToSixSendsAMessageAndOpensTheProfile()
    {
        Social.Open();
        Social.Popup("temp(Clone)");
        Assert.Equal("节奏大师", GameObject.Find("pw_name").GetComponent<Text>().text);
        Assert.Equal("ID:100003", GameObject.Find("pw_id").GetComponent<Text>().text);
        Social.Do("click pw_remark");
        // The eight-character remark is cut to its first six characters. The popup, the server
        // link and the contact row all show the cut value.
        Social.Do("type pw_change_remark 我的节奏大师朋友");
        Boot.Until(() => GameObject.Find("pop_window/pw_remark").GetComponent<Text>().text == "我的节奏大师");
        Assert.Equal("我的节奏大师", Social.Role(100001).Friends[100003].Remark);
        Assert.Equal("我的节奏大师", Social.Me.friends[100003].tran.Find("contact_id").GetComponent<Text>().text);

        Social.Do("click player_message");
        Boot.Until(() => GameObject.Find("player_info") != null);
        var profile = GameObject.Find("player_info").GetComponent<WinOtherPlayer>().friend;
        // 208 is the seeded praise count of friend 100003.
        Assert.Equal((100003L, "节奏大师", 208L), (profile.roleid, profile.rolename, profile.praise));
        Assert.Null(GameObject.Find("popwindow"));

        Social.Popup("temp(Clone)");
        Social.Do("click send_message");
        Boot.Until(() => GameObject.Find("popwindow") == null);
        // With a remark set, the chat title reads remark(name).
        Assert.Equal("我的节奏大师(节奏大师)", GameObject.Find("title/mail_to").GetComponent<Text>().text);
        Assert.NotNull(GameObject.Find("message_input/message_inputfield"));
    }

    [Fact]
    public void FriendSettingsPinOnTopDoNotDisturbAndDeleteTheFriend()
    {
        Social.Open();
        // The server's FriendLink object for 100003, kept to check IsTop and IsNotInterrupt after
        // each toggle.
        var link = Social.Role(100001).Friends[100003];
        Social.Popup("temp(Clone)");
        Social.Do("click friend_set");
        Boot.Until(() => GameObject.Find("cot_slideButton") != null);
        Social.Do("click cot_slideButton");
        Boot.Until(() => Social.Me.friends[100003].onTop == 1);
        Assert.Equal(1, link.IsTop);
        Social.Do("click nd_slideButton");
        Boot.Until(() => Social.Me.friends[100003].noDisturbing == 1);
        Assert.Equal(1, link.IsNotInterrupt);

        Social.Do("click fsw_delete_friend");
        // Deleting is confirmed through the same clear_warning dialog as clearing history.
        Social.Do("click clear_warning/submit");
        Boot.Until(() => GameObject.Find("friendsetwindow") == null);
        Assert.False(Social.Me.friends.ContainsKey(100003));
        Assert.Equal(new[] { "星河漫步" }, Social.Rows());
        Assert.False(Social.Role(100001).Friends.ContainsKey(100003));
    }

    [Fact]
    public void BlackListingFromThePopupDropsTheFriend()
    {
        Social.Open();
        Social.Popup("temp(Clone)");
        // The report button first asks whether to black-list; OK takes that path instead of
        // opening the report form.
        Social.Do("click pop_window/report");
        Social.Shows("是否确认将他加入黑名单");
        Social.Do("click MessageBox/btn_ok");
        Boot.Until(() => GameObject.Find("popwindow") == null);
        Social.Shows("拉黑成功");
        Assert.True(Social.Me.isinblacklist(100003));
        Assert.Equal(new[] { "星河漫步" }, Social.Rows());
        Assert.Contains(100003, Social.Role(100001).Black);
        // Black-listing also removes the friend on the server and from the contact rows.
        Assert.False(Social.Role(100001).Friends.ContainsKey(100003));
    }

    [Fact]
    public void BlackListWindowListsAndRemoves()
    {
        Social.Open(setup: g => g.Role(100001).Black.Add(100004));
        Social.Do("click newfriend");
        Social.Do("click operation_buttons/blacklist");
        Boot.Until(() => GameObject.Find("blacklistwindow/list_mask/list/temp(Clone)/name") != null);
        Assert.Equal("小飞龙", GameObject.Find("list/temp(Clone)/name").GetComponent<Text>().text);
        Social.Do("click temp(Clone)/remove");
        // Removing the last entry makes the window show not_have.
        Boot.Until(() => GameObject.Find("blacklistwindow/not_have") != null);
        Assert.Empty(Social.Me.blacklist);
        Assert.Empty(Social.Role(100001).Black);
    }

    [Fact]
    public void ReportWithReasonsTextAndBlackList()
    {
        Social.Open();
        Social.Popup("temp(Clone)");
        Social.Do("click pop_window/report");
        // Cancelling the black-list question opens the report form instead.
        Social.Do("click MessageBox/btn_cancel");
        Boot.Until(() => GameObject.Find("report/rw_bg/rw_mid/rw_player_name") != null);
        Assert.Equal("节奏大师", GameObject.Find("rw_player_name").GetComponent<Text>().text);
        // The two reasons chosen here are expected back as the bits 1 | 4 = 5.
        Social.Do("click temp_toggle(Clone)#1");
        Social.Do("click temp_toggle(Clone)#3");
        Social.Do("type rw_input_reason 挂机");
        // drag_to_blacklist makes the report black-list the player as well, sent as addblacklist
        // true.
        Social.Do("click drag_to_blacklist");
        Social.Do("click rw_button_submit");
        Boot.Until(() => GameObject.Find("report") == null && GameObject.Find("popwindow") == null);
        Social.Shows("举报成功");
        // Reports are keyed by the reporter's id; Single also proves that only one was filed.
        var report = Social.Server.Reports.Single();
        Assert.Equal(100001, report.Key);
        Assert.Equal((100003L, 1L | 4L, "挂机", true), (report.Value.userid, report.Value.type, report.Value.reason, report.Value.addblacklist));
        Assert.True(Social.Me.isinblacklist(100003));
        Assert.Contains(100003, Social.Role(100001).Black);
    }

    [Fact]
    public void RecentOpponentsOpenTheirPopupAndAChatWithThem()
    {
        Social.Open();
        // Written into the client model directly, so the recent opponents list has one row without
        // playing a match.
        Social.Me.lastPlayer.Add(new Model.Friend { roleid = 100004, rolename = "小飞龙", level = 3, head_icon = 14000003 });
        Social.Do("click newfriend");
        Social.Do("click operation_buttons/lastplayer");
        Boot.Until(() => GameObject.Find("lastplayer/list_mask/list/temp(Clone)/name") != null);
        Assert.Equal("小飞龙", GameObject.Find("list/temp(Clone)/name").GetComponent<Text>().text);
        Social.Do("click temp(Clone)/check");
        Boot.Until(() => GameObject.Find("pw_name") != null && GameObject.Find("pw_name").GetComponent<Text>().text == "小飞龙");
        Social.Do("click send_message");
        Boot.Until(() => GameObject.Find("popwindow") == null);
        // Messaging a non-friend adds them to tempfriends. Without a remark, the title is just the
        // name.
        Assert.True(Social.Me.tempfriends.ContainsKey(100004));
        Assert.Equal("小飞龙", GameObject.Find("title/mail_to").GetComponent<Text>().text);
    }

    [Fact]
    public void SystemPushesLandInTheSystemMessagesWithTheirTemplates()
    {
        Social.Open();
        lock (Social.Server.Lock)
        {
            // The chat notify's sender info has no userid. The tempfriends check below expects it
            // to be kept as a system message, not as a temporary friend.
            Social.Server.SendTo(100001, PBMessageID.MSG_SENDCHATMESSAGE_NOTIFY, new PB_FriendMessage_Response { senderInfo = new PB_FriendInfo { lasttime = GameServer.Now, remark = "" }, message = "维护公告" });
            Social.Server.SendTo(100001, PBMessageID.MSG_SEASON_REWARD_NOTIFY, new PB_SeasonReward_Info { brforelv = 10, afterlv = 8, seasonreward = new PB_ItemBase { objid = 10000001, objnum = 500 } });
        }
        // Both pushes have to be counted before the system row is opened.
        Boot.Until(() => Social.Me.newsysmessage == 2);
        Assert.False(Social.Me.tempfriends.ContainsKey(0));
        Social.Do("click contact_system");
        var texts = GameObject.Find("right/mail_bg/mail").GetComponentsInChildren<LinkImageText>().Select(t => t.text).ToArray();
        // The chat push keeps its text, while the single season push becomes two templated lines,
        // a rank change and a reward.
        Assert.Equal(new[] { "维护公告", "新赛季开始，你的段位由荣耀黄金调整为秩序白银", "上赛季你的段位为荣耀黄金，获得赛季奖励500金币" }, texts);
    }
}
