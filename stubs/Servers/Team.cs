// Stand-in for the game server, team area: create (21001), online friends (20505), invite (21009 → 21011 to the friend),
// join (21003 → 21005 to the others), leave (21006 → 21008 to the rest; also when the connection is gone), match
// (21012, cancel 21014; after MatchSeconds the matching teams, up to three, get 20002 with one battle server room), skill (20126 → 20128
// to the team), and friend presence (20520 to the online friends when a role logs in or out, starts or stops matching).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        public const int TeamSize = 4;
        /// <summary>How long a team waits in the match queue before the matching teams are put in a battle room.</summary>
        public double MatchSeconds = 10;
        readonly Dictionary<long, int> matchRuns = new Dictionary<long, int>();   // team id → its latest match start (a cancelled wait ends no later one)

        [Area]
        void TeamArea()
        {
            On(PBMessageID.MSG_CREATETEAM_REQUEST, OnCreateTeam);
            On(PBMessageID.MSG_GETFRIENDLIST_REQUEST, OnOnlineFriends);
            On(PBMessageID.MSG_INVITE_REQUEST, OnInvite);
            On(PBMessageID.MSG_JOINTEAM_REQUEST, OnJoinTeam);
            On(PBMessageID.MSG_LEFTTEAM_REQUEST, OnLeaveTeam);
            On(PBMessageID.MSG_BEGINMATCH_REQUEST, OnBeginMatch);
            On(PBMessageID.MSG_STOPMATCH_REQUEST, OnStopMatch);
            On(PBMessageID.MSG_SAVESKILLSETTING_REQUEST, OnSaveSkill);
            LoggedOut += (s, r) => LeaveTeam(r);
        }

        public Team TeamOf(RoleData r)
        {
            Team t;
            return Teams.TryGetValue(r.TeamId, out t) && t.Members.Contains(r.Id) ? t : null;
        }

        PB_MatchTeamInfo TeamInfo(Team t)
        {
            var info = new PB_MatchTeamInfo { teamid = t.Id, teamtype = t.Type };
            foreach (var r in t.Members.Select(Role))
                info.roles.Add(new PB_PlayerInfo_2 { roleid = r.Id, lv = r.Lv, name = r.Name, useicon = r.UseIcon, useskin = r.UseSkin, skillid = r.SkillId });
            return info;
        }

        void SendToTeam(Team t, int opcode, PacketBase body, long exceptRoleId = 0)
        {
            foreach (long id in t.Members.Where(id => id != exceptRoleId))
                SendTo(id, opcode, body);
        }

        /// <summary>Takes the role out of its team (a match goes on without it); the first one left leads; the rest get 21008. False when it had no team.</summary>
        bool LeaveTeam(RoleData r)
        {
            var t = TeamOf(r);
            r.TeamId = 0;
            if (t == null)
                return false;
            if (r.PlayState == 4)
            {
                r.PlayState = 0;
                Presence(r, 2);
            }
            t.Members.Remove(r.Id);
            if (t.Members.Count == 0)
                Teams.Remove(t.Id);
            else
            {
                t.Leader = t.Members[0];
                SendToTeam(t, PBMessageID.MSG_LEFTTEAM_Nitify, TeamInfo(t));
            }
            return true;
        }

        /// <summary>Tells every online player who has r in its friend list that r's state changed (0 off, 1 on, 2 state).</summary>
        void OnCreateTeam(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_Request>();
            LeaveTeam(s.Role);
            var t = new Team { Id = NewTeamId(), Type = req.userdata, Leader = s.Role.Id };
            t.Members.Add(s.Role.Id);
            Teams[t.Id] = t;
            s.Role.TeamId = t.Id;
            s.Send(PBMessageID.MSG_CREATETEAM_RESPONSE, TeamInfo(t));
        }

        /// <summary>userdata 0: the online friends; otherwise all friends.</summary>
        void OnOnlineFriends(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_Request>();
            var resp = new PB_OnlineFriendsList_Response { friendlisttype = req.userdata };
            foreach (var f in s.Role.Friends)
            {
                var other = Role(f.Key);
                if (other != null && (req.userdata != 0 || other.Online))
                    resp.onlineList.Add(FriendInfo(other, f.Value));
            }
            s.Send(PBMessageID.MSG_GETFRIENDLIST_RESPONSE, resp);
        }

        void OnInvite(Session s, NetPacket p)
        {
            var friend = Role(p.DecodePB<PB_Request>().userdata);
            var t = TeamOf(s.Role);
            uint err = t == null ? Err.NoTeam : friend == null ? Err.NotFound : !friend.Online ? Err.Offline : t.Members.Count >= TeamSize ? Err.TeamFull : 0;
            s.Send(PBMessageID.MSG_INVITE_RESPONSE, null, err);
            if (err == 0)
                SendTo(friend.Id, PBMessageID.MSG_INVITE_NOTIFY, new PB_MatchTeamInvite_Notify { teamid = t.Id, teamtype = t.Type, invitername = s.Role.Name });
        }

        void OnJoinTeam(Session s, NetPacket p)
        {
            Team t;
            Teams.TryGetValue(p.DecodePB<PB_Request>().userdata, out t);
            uint err = t == null ? Err.NoTeam : t.Members.Contains(s.Role.Id) ? Err.InTeam : t.Members.Count >= TeamSize ? Err.TeamFull : 0;
            if (err != 0)
            {
                s.Send(PBMessageID.MSG_JOINTEAM_RESPONSE, null, err);
                return;
            }
            LeaveTeam(s.Role);
            t.Members.Add(s.Role.Id);
            s.Role.TeamId = t.Id;
            s.Send(PBMessageID.MSG_JOINTEAM_RESPONSE, TeamInfo(t));
            SendToTeam(t, PBMessageID.MSG_JOINTEAM_Notify, TeamInfo(t), s.Role.Id);
        }

        void OnLeaveTeam(Session s, NetPacket p)
        {
            s.Send(PBMessageID.MSG_LEFTTEAM_RESPONSE, null, LeaveTeam(s.Role) ? 0 : Err.NoTeam);
        }

        void OnBeginMatch(Session s, NetPacket p)
        {
            var t = TeamOf(s.Role);
            uint err = t == null ? Err.NoTeam : t.Leader != s.Role.Id ? Err.NotLeader : 0;
            s.Send(PBMessageID.MSG_BEGINMATCH_RESPONSE, null, err);
            if (err != 0 || t.Matching)
                return;
            t.Matching = true;
            SetPlayState(t, 4);
            int run;
            matchRuns.TryGetValue(t.Id, out run);
            matchRuns[t.Id] = ++run;
            Task.Delay(TimeSpan.FromSeconds(MatchSeconds)).ContinueWith(_ => { lock (Lock) if (matchRuns[t.Id] == run) MatchFound(t); });
        }

        void OnStopMatch(Session s, NetPacket p)
        {
            var t = TeamOf(s.Role);
            s.Send(PBMessageID.MSG_STOPMATCH_RESPONSE, null, t == null ? Err.NoTeam : 0);
            if (t != null)
                StopMatch(t);
        }

        void StopMatch(Team t)
        {
            if (!t.Matching)
                return;
            t.Matching = false;
            SetPlayState(t, 0);
        }

        /// <summary>0 idle, 3 in a game, 4 matching; the members' online friends get 20520 (changetype 2).</summary>
        void SetPlayState(Team t, long state)
        {
            foreach (var r in t.Members.Select(Role))
            {
                r.PlayState = state;
                Presence(r, 2);
            }
        }

        /// <summary>The team's wait is over: it and the other matching teams (up to three, groups 1..3) go into one battle room.</summary>
        void MatchFound(Team t)
        {
            if (!t.Matching || !Teams.ContainsKey(t.Id))
                return;
            var teams = new List<Team> { t };
            teams.AddRange(Teams.Values.Where(o => o != t && o.Matching && o.Type == t.Type).Take(2));
            var room = new PB_MatchJoin_Response { roominfo = StandIns.Battle.CreateRoom((int)t.Type, teams.Select(x => x.Members.Select(Role).ToList()).ToList()) };
            foreach (var team in teams)
            {
                team.Matching = false;
                SetPlayState(team, 3);
                SendToTeam(team, PBMessageID.MSG_MATCHJOIN_RESPONSE, room);
            }
        }

        void OnSaveSkill(Session s, NetPacket p)
        {
            s.Role.SkillId = p.DecodePB<PB_Request>().userdata;
            s.Send(PBMessageID.MSG_SAVESKILLSETTING_RESPONSE, null);
            var notify = new PB_ChangeSkill_Notify { userid = s.Role.Id, skillid = s.Role.SkillId };
            var t = TeamOf(s.Role);
            if (t == null)
                s.Send(PBMessageID.MSG_CHANGESKILL_NOTIFY, notify);
            else
                SendToTeam(t, PBMessageID.MSG_CHANGESKILL_NOTIFY, notify);
        }
    }
}
