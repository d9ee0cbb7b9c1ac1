/*
 * Team tests keep the launcher's player in the hall or the team window. Other accounts are
 * PlayerClient sessions that send team protocol requests and collect replies in their Received
 * list. TeamPlay.CreateTeam resets server state, enters the hall and opens the team window, and
 * Last decodes a client's newest packet of one opcode. Dispose runs four steps in order before the
 * next test boots in the same process: it destroys a leftover team window, runs one frame, clears
 * the static invite list and drops listeners.
 */
using System;
using System.Linq;
using Net;
using PBMessage;
using Servers;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

// Teams: the launcher's player in the hall or the team window; other players speak the protocol (PlayerClient).
static class TeamPlay
{
    /// <summary>
    /// The team window if one is open under the window container, otherwise null.
    /// </summary>
    public static WinTeam Window => WindowManager.Container.GetComponentInChildren<WinTeam>();

    public static void Enter(string account)
    {
        StandIns.Reset();
        Hall.Enter(account);
    }

    public static void CreateTeam(string account)
    {
        Enter(account);
        Player.Execute("click Center/btn_group");
        // The window counts as ready only once member slot 1 shows a name.
        Boot.Until(() => Window != null && !string.IsNullOrEmpty(Member(1)));
    }

    public static PlayerClient Other(string account)
    {
        var c = new PlayerClient();
        c.Login(account, "123456");
        return c;
    }

    public static long Team(PlayerClient c)
    {
        // Creates a Group-type team for another client and returns the id from its response.
        c.Send(PBMessageID.MSG_CREATETEAM_REQUEST, new PB_Request { userdata = (int)Battle.BattleType.Group });
        return c.WaitFor(PBMessageID.MSG_CREATETEAM_RESPONSE).DecodePB<PB_MatchTeamInfo>().teamid;
    }

    public static T Last<T>(PlayerClient c, int opcode) where T : PacketBase, new()
    {
        NetPacket p;
        // Searches under the list's lock. The newest packet with the opcode wins, or null comes
        // back if none has arrived yet.
        lock (c.Received)
            p = c.Received.LastOrDefault(x => x.opcode == opcode);
        if (p == null)
            return null;
        // Rewinding rpos to just past the header lets the same packet be decoded again. Boot.Until
        // polls call Last repeatedly, and tests read the result once more afterwards.
        p.rpos = NetPacket.HeaderLength;
        return p.DecodePB<T>();
    }

    /// <summary>
    /// The team id the server holds for the launcher's user.
    /// </summary>
    public static long LaunchersTeam => StandIns.Game.Role(Main.MyUserId).TeamId;

    public static string Member(int i) => GameObject.Find("member" + i + "/name/Text") == null ? null : Hall.Text("member" + i + "/name/Text");

    public static string Tip => GameObject.Find("tipPanel/bg/Text") == null ? null : Hall.Text("tipPanel/bg/Text");
}

public class TeamTests : IDisposable
{
    // the next test boots in this process: let the team window unregister while the game client is still there
    public void Dispose()
    {
        if (TeamPlay.Window != null)
            UnityEngine.Object.Destroy(TeamPlay.Window.gameObject);
        // Destroy takes effect at the end of a frame, so one frame runs before the invite list and
        // listeners are cleared.
        Player.Frame();
        Model.TeamFriendInviteListener.Instance.MatchTeamInviteList.Clear();
        Boot.ForgetListeners();
    }

    [Fact]
    public void GroupButtonOpensTheTeamWindowWithTheLeader()
    {
        TeamPlay.CreateTeam("team01");
        // Opening the team window leaves the hall.
        Assert.Null(Hall.Current);
        Assert.Equal("team01", TeamPlay.Member(1));
        Assert.Null(GameObject.Find("member1/add"));
        Assert.NotNull(GameObject.Find("member2/add"));
        Assert.Null(GameObject.Find("member2/name"));
        string skin = "" + Model.User.Current.CurrentRole.baseinfo.useskin;
        // The leader's model appears under the team camera, named by the equipped skin id.
        Boot.Until(() => GameObject.Find("team_role_obj/Camera/" + skin) != null);
    }

    [Fact]
    public void OnlineFriendsFollowPresenceAndAreInvited()
    {
        TeamPlay.CreateTeam("seed_lanxin");
        // Only online friends are listed: 100003 is, while 100002 is not until it logs in.
        Boot.Until(() => GameObject.Find("friendscroll/group/100003") != null);
        Assert.Null(GameObject.Find("friendscroll/group/100002"));
        Transform group = GameObject.Find("friendscroll/group").transform;
        using (var xinghe = TeamPlay.Other("seed_xinghe"))
        {
            Boot.Until(() => GameObject.Find("group/100002/invite") != null);
            Assert.Equal("星河漫步", Hall.Text("group/100002/name"));
            int rows = group.childCount;
            // A second session of the same account must not add a row.
            using (var again = TeamPlay.Other("seed_xinghe"))
            {
                Player.Run(1);
                Assert.Equal(rows, group.childCount);
                Player.Execute("click group/100002/invite");
                Boot.Until(() => TeamPlay.Tip == "邀请好友成功");
                // The invite is expected on the newer session, naming the inviter and the
                // launcher's team.
                Boot.Until(() => TeamPlay.Last<PB_MatchTeamInvite_Notify>(again, PBMessageID.MSG_INVITE_NOTIFY) != null);
                var invite = TeamPlay.Last<PB_MatchTeamInvite_Notify>(again, PBMessageID.MSG_INVITE_NOTIFY);
                Assert.Equal("蓝心", invite.invitername);
                Assert.Equal(TeamPlay.LaunchersTeam, invite.teamid);
            }
            // Once both sessions close, the friend's row is removed.
            Boot.Until(() => GameObject.Find("friendscroll/group/100002") == null);
        }
    }

    [Fact]
    public void InvitesAreListedDeclinedAndAccepted()
    {
        TeamPlay.Enter("seed_lanxin");
        using (var xinghe = TeamPlay.Other("seed_xinghe"))
        using (var other = TeamPlay.Other("team03"))
        {
            long first = TeamPlay.Team(xinghe), second = TeamPlay.Team(other);
            xinghe.Send(PBMessageID.MSG_INVITE_REQUEST, new PB_Request { userdata = Main.MyUserId });
            // A repeated invite from the same team still gets a response but yields only one row.
            xinghe.Send(PBMessageID.MSG_INVITE_REQUEST, new PB_Request { userdata = Main.MyUserId });
            Assert.NotNull(xinghe.WaitFor(PBMessageID.MSG_INVITE_RESPONSE));
            Assert.NotNull(xinghe.WaitFor(PBMessageID.MSG_INVITE_RESPONSE));
            other.Send(PBMessageID.MSG_INVITE_REQUEST, new PB_Request { userdata = Main.MyUserId });
            Boot.Until(() => GameObject.Find("list_0/" + second + "/id") != null && GameObject.Find("list_0/" + first + "/id") != null);
            Transform list = GameObject.Find("invitefriend/bg/list_0").transform;
            // Rows follow the header, newest first: team03's invite comes above xinghe's.
            Assert.Equal(new[] { "yaoqing", "" + second, "" + first }, Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name));
            Assert.Equal("team03", Hall.Text("list_0/" + second + "/id"));
            Assert.Equal("收到2个组队邀请", Hall.Text("yaoqing/tittle"));

            // Declining removes the row and lowers the count to 1. Accepting the other invite
            // joins team03's team as member 2.
            Player.Execute("click " + first + "/uninvite_btn");
            Boot.Until(() => Hall.Text("yaoqing/tittle") == "收到1个组队邀请" && GameObject.Find("list_0/" + first) == null);
            Player.Execute("click " + second + "/invite_btn");
            Boot.Until(() => TeamPlay.Window != null && TeamPlay.Member(2) == "蓝心");
            Assert.Equal("team03", TeamPlay.Member(1));
            Assert.Null(Hall.Current);
            Assert.Null(GameObject.Find("invitefriend"));
            Boot.Until(() => TeamPlay.Last<PB_MatchTeamInfo>(other, PBMessageID.MSG_JOINTEAM_Notify) != null);
            Assert.Equal(new[] { "team03", "蓝心" }, TeamPlay.Last<PB_MatchTeamInfo>(other, PBMessageID.MSG_JOINTEAM_Notify).roles.Select(r => r.name));

            Player.Execute("click right/match_auto");
            Boot.Until(() => TeamPlay.Tip == "只有队长才能自动匹配");

            // Twenty-one invites from fresh teams fill the list to 20. While the team window is
            // open, the invite window is expected not to appear.
            for (int i = 0; i < 21; i++)
            {
                TeamPlay.Team(xinghe);
                xinghe.Send(PBMessageID.MSG_INVITE_REQUEST, new PB_Request { userdata = Main.MyUserId });
            }
            Boot.Until(() => Model.TeamFriendInviteListener.Instance.MatchTeamInviteList.Count == 20);
            Player.Run(0.5f);
            Assert.Null(GameObject.Find("invitefriend"));
        }
    }

    [Fact]
    public void OwnSkillIsChosenAndTheOthersSeeIt()
    {
        TeamPlay.CreateTeam("seed_lanxin");
        using (var xinghe = TeamPlay.Other("seed_xinghe"))
        {
            xinghe.Send(PBMessageID.MSG_JOINTEAM_REQUEST, new PB_Request { userdata = TeamPlay.LaunchersTeam });
            Boot.Until(() => TeamPlay.Member(2) == "星河漫步");
            Player.Execute("click member1/skill/skill");
            Boot.Until(() => GameObject.Find("Skill/bg/list/skill2") != null);
            Assert.NotNull(GameObject.Find("Skill/bg/list/skill1/choose"));     // skill 0 is skill 1, as the team shows it
            Player.Execute("click Skill/bg/list/skill2");
            Boot.Until(() => GameObject.Find("Skill") == null);
            // The new icon shows locally, and the other member gets a change notify with the user
            // id and skill 2.
            Boot.Until(() => GameObject.Find("member1/skill/skill").GetComponent<Image>().sprite.name == "icon_skill2");
            Boot.Until(() => TeamPlay.Last<PB_ChangeSkill_Notify>(xinghe, PBMessageID.MSG_CHANGESKILL_NOTIFY) != null);
            var mine = TeamPlay.Last<PB_ChangeSkill_Notify>(xinghe, PBMessageID.MSG_CHANGESKILL_NOTIFY);
            Assert.Equal(Main.MyUserId, mine.userid);
            Assert.Equal(2, mine.skillid);

            // Another member's change updates only its own slot; the launcher's skill stays 2.
            xinghe.Send(PBMessageID.MSG_SAVESKILLSETTING_REQUEST, new PB_Request { userdata = 3 });
            Boot.Until(() => GameObject.Find("member2/skill/skill").GetComponent<Image>().sprite.name == "icon_skill3");
            Assert.Equal(2, Model.User.Current.CurrentRole.baseinfo.skillid);
        }
    }

    [Fact]
    public void LeavingTheTeamReturnsToTheHallAndTheOthersSeeIt()
    {
        TeamPlay.CreateTeam("seed_lanxin");
        using (var xinghe = TeamPlay.Other("seed_xinghe"))
        {
            long team = TeamPlay.LaunchersTeam;
            xinghe.Send(PBMessageID.MSG_JOINTEAM_REQUEST, new PB_Request { userdata = team });
            Boot.Until(() => TeamPlay.Member(2) == "星河漫步");
            xinghe.Send(PBMessageID.MSG_LEFTTEAM_REQUEST, null);
            // Once the other member leaves, slot 2 goes back to its add button.
            Boot.Until(() => GameObject.Find("member2/add") != null && GameObject.Find("member2/name") == null);

            xinghe.Send(PBMessageID.MSG_JOINTEAM_REQUEST, new PB_Request { userdata = team });
            Boot.Until(() => TeamPlay.Member(2) == "星河漫步");
            // Closing the window leaves the team and returns to the hall. The remaining member
            // gets a left notify listing only itself.
            Player.Execute("click top/close");
            Boot.Until(() => Hall.Current != null && TeamPlay.Window == null);
            Boot.Until(() => TeamPlay.Last<PB_MatchTeamInfo>(xinghe, PBMessageID.MSG_LEFTTEAM_Nitify) != null);
            Assert.Equal(new[] { "星河漫步" }, TeamPlay.Last<PB_MatchTeamInfo>(xinghe, PBMessageID.MSG_LEFTTEAM_Nitify).roles.Select(r => r.name));
        }
    }

    [Fact]
    public void LeaderMatchesWaitsCancelsAndAMatchOpensTheBattle()
    {
        TeamPlay.CreateTeam("seed_lanxin");
        // Shortens the server's match wait to 2 seconds for this test.
        StandIns.Game.MatchSeconds = 2;
        using (var xinghe = TeamPlay.Other("seed_xinghe"))
        {
            xinghe.Send(PBMessageID.MSG_JOINTEAM_REQUEST, new PB_Request { userdata = TeamPlay.LaunchersTeam });
            Boot.Until(() => TeamPlay.Member(2) == "星河漫步");
            Player.Execute("click right/match_auto");
            Boot.Until(() => GameObject.Find("MessageBox/message") != null && Hall.Text("MessageBox/message").StartsWith("正在匹配中"));
            Assert.Equal("取消匹配", Hall.Text("MessageBox/btn_ok/Text"));
            Player.Execute("click MessageBox/btn_ok");
            // Cancelling has to stop Matching on the server and close the box.
            Boot.Until(() => !StandIns.Game.Teams[TeamPlay.LaunchersTeam].Matching && GameObject.Find("MessageBox") == null);
            // Running past the match time checks that a cancelled match starts no battle.
            Player.Run((float)StandIns.Game.MatchSeconds + 0.5f);
            Assert.NotNull(TeamPlay.Window);

            Player.Execute("click right/match_auto");
            // The second match completes within MatchSeconds + 5 and closes the team window.
            Boot.Until(() => TeamPlay.Window == null, (float)StandIns.Game.MatchSeconds + 5);
            var room = TeamPlay.Last<PB_MatchJoin_Response>(xinghe, PBMessageID.MSG_MATCHJOIN_RESPONSE).roominfo;
            Assert.Equal("127.0.0.1:39100", room.serveraddr);
            Assert.Equal((long)Battle.BattleType.Group, room.battletype);
            Assert.Null(GameObject.Find("MessageBox"));
            Assert.Equal(Battle.BattleType.Group, Battle.GameBattle.battleType);
            // The launcher's battle has to end up on the token from the other member's room info.
            Boot.Until(() => Battle.GameBattle.Instance != null && Battle.GameBattle.token == room.token);
        }
    }
}
