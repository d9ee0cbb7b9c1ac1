using System.Linq;
using PBMessage;
using Servers;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

// World messages (hall World), the hall ticker and the follow/fans/black list window, from the hall as a player uses them.
public class WorldSocialTests
{
    /// <summary>
    /// Resetting before entering keeps messages, purchases and list changes made by earlier tests
    /// out of this one.
    /// </summary>
    static WinHall EnterFresh(string account)
    {
        StandIns.Reset();
        return Hall.Enter(account);
    }

    /// <summary>
    /// Only active children are named, so hidden rows left under the list are not counted.
    /// </summary>
    static string[] Rows(string list) =>
        GameObject.Find(list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

    /// <summary>
    /// Reads the Text under each active row of the world message list; field selects which child,
    /// e.g. "infobg/info/name" gives the sender instead of the message body.
    /// </summary>
    static string[] Messages(string field = "msgbg/msg") =>
        GameObject.Find("msghis/msgmask/msglist").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.Find(field).GetComponent<Text>().text).ToArray();

    /// <summary>
    /// Matches a Text whose grandparent is named tipPanel, using Contains so tips with extra
    /// trailing detail, like the mute end time, still match.
    /// </summary>
    static bool Tip(string text) => WindowManager.Container.GetComponentsInChildren<Text>().Any(t => t.transform.parent.parent.name == "tipPanel" && t.text.Contains(text));

    /// <summary>
    /// The second client is disposed by callers through using once its message has been seen.
    /// </summary>
    static PlayerClient Other(string account)
    {
        var c = new PlayerClient();
        c.Login(account, "123456");
        return c;
    }

    [Fact]
    public void WorldMessagesListSendAndBuyAHornAtItsPrice()
    {
        EnterFresh("seed_xinghe");   // no horn, 60 diamonds
        Player.Execute("click hall/World");
        Boot.Until(() => GameObject.Find("msghis/msgmask/msglist") != null);
        Assert.Equal(new[] { "有没有人一起组队冲王者？", "新赛季开始啦，大家加油！" }, Messages());
        Assert.Equal("×0", Hall.Text("trumphas/num"));

        Player.Execute("click msghis/send");
        // 59 characters are rejected with the length tip, so the accepted limit lies below that.
        Player.Execute("type InputField " + new string('好', 59));
        Player.Execute("click input&publish/submit");
        Assert.True(Tip("超出字数限制"));
        Player.Execute("type InputField 今晚八点开黑");
        Player.Execute("click input&publish/submit");
        // With no horn, sending offers one for 5 diamonds; confirming takes 60 down to 55 and the
        // horn count from ×0 to ×1.
        Assert.Equal("喇叭不足，是否消耗<color=#ffd800>5宝石</color>购买", Hall.Text("MessageBox/message"));
        Player.Execute("click MessageBox/btn_ok");
        Boot.Until(() => Hall.Text("trumphas/num") == "×1", 5);
        Assert.Equal("55", Hall.Text("diamond/num"));

        // The input still holds the text, so this submit spends the new horn: the list grows to 3
        // and the count returns to ×0.
        Player.Execute("click input&publish/submit");
        Boot.Until(() => Messages().Length == 3, 5);
        Assert.Equal("今晚八点开黑", Messages()[2]);
        Assert.Equal("星河漫步", Messages("infobg/info/name")[2]);
        Boot.Until(() => Hall.Text("trumphas/num") == "×0", 5);
        Assert.Null(GameObject.Find("worldmsg/Fabroadcast"));

        using (var other = Other("seed_jiezou"))
        {
            // A message from the other account lands as the fourth entry while the window is open.
            other.Send(PBMessageID.MSG_SEND_WORLDCHAT_REQUEST, new PB_FriendMessage_Request { userid = 100003, message = "来了" });
            Boot.Until(() => Messages().Length == 4, 5);
        }
        Assert.Equal("来了", Messages()[3]);
    }

    [Fact]
    public void AMutedRoleGetsTheTipAndSendsNothing()
    {
        EnterFresh("seed_muted");
        Player.Execute("click hall/World");
        Boot.Until(() => GameObject.Find("msghis/send") != null);
        Player.Execute("click msghis/send");
        Player.Execute("type InputField 我又来了");
        Player.Execute("click input&publish/submit");
        Boot.Until(() => Tip("您因为发布违规信息而被系统禁言至"), 5);
        // The mute tip comes with no new row and an unchanged ×10 horn count, so nothing was sent
        // or spent.
        Assert.Equal(2, Messages().Length);
        Assert.Equal("×10", Hall.Text("trumphas/num"));
    }

    [Fact]
    public void TickerThatStartedEmptyShowsAndScrollsTheNewestMessageCollapsesAndOpensTheList()
    {
        StandIns.Reset();
        // Clearing the seeded messages under the game lock makes the ticker start hidden; Run(1)
        // lets the hall settle before that is checked.
        lock (StandIns.Game.Lock)
            StandIns.Game.WorldMessages.Clear();
        Hall.Enter("player01");
        Player.Run(1);
        Assert.Null(GameObject.Find("worldtips"));

        using (var other = Other("seed_jiezou"))
            other.Send(PBMessageID.MSG_SEND_WORLDCHAT_REQUEST, new PB_FriendMessage_Request { userid = 100003, message = "周末一起冲王者吧，有意者私聊我" });
        Boot.Until(() => GameObject.Find("worldtips") != null, 5);
        Assert.Equal("<color=yellow>[节奏大师]</color>：周末一起冲王者吧，有意者私聊我", Hall.Text("hidebc/broadcast/Text"));
        var text = (RectTransform)GameObject.Find("hidebc/broadcast/Text").transform;
        // An x position below -10 shows the ticker text has scrolled left.
        Boot.Until(() => text.anchoredPosition.x < -10, 5);

        // The world button collapses hidebc to zero width, and tapping the ticker opens the list
        // holding only the new message.
        Player.Execute("click worldtips/world");
        Boot.Until(() => ((RectTransform)GameObject.Find("worldtips/hidebc").transform).sizeDelta.x == 0, 2);

        Player.Execute("click hidebc/broadcast");
        Boot.Until(() => GameObject.Find("msghis/msgmask/msglist") != null, 5);
        Assert.Equal(new[] { "周末一起冲王者吧，有意者私聊我" }, Messages());
    }

    [Fact]
    public void FollowsFansAndBlackListWithTheirActions()
    {
        EnterFresh("seed_lanxin");   // follows 节奏大师 (online); 星河漫步 (offline) is a fan
        Player.Execute("click Bottom/background/Social");
        Boot.Until(() => GameObject.Find("left_ui/newfriend") != null);
        Player.Execute("click left_ui/newfriend");
        Player.Execute("click operation_buttons/contacts");
        Boot.Until(() => GameObject.Find("socialcontact/Left/social/focus") != null);

        Player.Execute("click social/focus");
        Boot.Until(() => GameObject.Find("Grid/0/online") != null, 5);
        Assert.Equal("在线", Hall.Text("Grid/0/online"));
        Assert.Equal("取消关注", Hall.Text("Grid/0/more1/Text"));

        // The fan is offline and offers 关注, while more1 asks to black the player and removes the
        // row once confirmed.
        Player.Execute("click social/fans");
        Boot.Until(() => Hall.Text("Grid/0/online") == "离线", 5);
        Assert.Equal(new[] { "0" }, Rows("ScrollRect/Grid"));
        Assert.Equal("关注", Hall.Text("Grid/0/more/Text"));

        Player.Execute("click Grid/0/more1");
        Assert.Equal("你要拉黑该玩家吗？", Hall.Text("MessageBox/message"));
        Player.Execute("click MessageBox/btn_ok");
        Boot.Until(() => GameObject.Find("Grid/0") == null && Tip("拉黑该玩家成功"), 5);

        Player.Execute("click social/blacklist");
        Boot.Until(() => GameObject.Find("Grid/0/more1/Text") != null, 5);
        Assert.Equal("取消拉黑", Hall.Text("Grid/0/more1/Text"));
        Player.Execute("click Grid/0/more1");
        Player.Execute("click MessageBox/btn_ok");
        Boot.Until(() => GameObject.Find("Grid/0") == null && Tip("取消拉黑该玩家成功"), 5);
        // After unblacking, the player does not come back on the fans list.
        Player.Execute("click social/fans");
        Player.Run(1);
        Assert.Empty(Rows("ScrollRect/Grid"));
    }
}
