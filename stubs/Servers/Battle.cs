// Stand-in for the game server, battle area: 20001 individual match → 20002 with a battle server room;
// 30101 result report → 30100 the result (ranks, level, gold), also for self-play and the guide; the room's first
// report counts for all its players; the results update the roles (level with 20203, gold, battle bests); 30102 a team out
// is accepted; a report for a room that is gone → 30104; 10016, the player left the game guide, is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        public const long GoldId = 10000001;
        // Gold of a result: the rank's settlement gold (type_rank num) shared by placing, and per multi-kill.
        const long GoldGodKill = 50, GoldTripleKill = 10, GoldQuadraKill = 20, GoldPentaKill = 30;
        static readonly Config.RankItem[] RankItems = Tables.Load<Config.RankItem>("type_rank");
        static readonly Config.RhythmItem[] Rhythms = Tables.Load<Config.RhythmItem>("type_rhythm");
        public readonly HashSet<long> GuideReported = new HashSet<long>();

        [Area]
        void BattleArea()
        {
            On(PBMessageID.MSG_MATCHJOIN_REQUEST, OnMatchJoin);
            On(PBMessageID.MSG_BATTLEENG_RESULT_REPORT, OnResultReport);
            On(PBMessageID.MSG_BATTLEENG_GROUP_REPORT, (s, p) => { });
            On(PBMessageID.MSG_NEWGUILD_REPORT, (s, p) => GuideReported.Add(s.Role.Id));
        }

        void OnMatchJoin(Session s, NetPacket p)
        {
            var room = StandIns.Battle.JoinSingle(s.Role);
            s.Role.PlayState = 3;
            s.Send(PBMessageID.MSG_MATCHJOIN_RESPONSE, new PB_MatchJoin_Response { roominfo = room });
        }

        void OnResultReport(Session s, NetPacket p)
        {
            var report = p.DecodePB<PB_GameEndInfo_Report>();
            var me = s.Role;
            var type = (Battle.BattleType)report.roomtype;
            BattleRoom room = null;
            if (type == Battle.BattleType.Single || type == Battle.BattleType.Group)
            {
                room = StandIns.Battle.RoomOf(me.Id);
                if (room == null)
                {
                    s.Send(PBMessageID.MSG_BATTLEENG_RESULT_REPORT_RESPONSE, null);
                    return;
                }
                lock (StandIns.Battle.Lock)
                {
                    if (room.Result == null)
                        room.Result = report;
                    report = room.Result;
                }
            }
            me.PlayState = 0;
            var players = report.players;
            var ranked = RankPlayers(report, type == Battle.BattleType.Group);
            var mine = players.FirstOrDefault(x => x.roleid == me.Id) ?? new PB_GameEnd_PlayerInfo { roleid = me.Id };
            long battletime = room == null ? report.battletime : room.Frame * BattleServer.FrameMs / 1000;
            var result = new PB_GameEndInfo { battletype = report.roomtype, battletime = battletime, player = mine, ranks = new List<PB_GameEnd_RankInfo>() };
            foreach (var x in players)
            {
                long rank = ranked[x.roleid];
                x.gold_click = Rhythms.Where(r => r.id == ClickGrade(x)).Select(r => r.gold).FirstOrDefault();
                long lv = LevelOf(x.roleid, room);
                long newlv = NewLevel(lv, rank, players.Count, type, ranked.Values.Max());
                long gold = Gold(x, lv, rank, ranked.Values.Max(), type);
                var fighter = room == null ? null : room.Roles.FirstOrDefault(f => f.userid == x.roleid);
                RoleData r;
                Roles.TryGetValue(x.roleid, out r);
                result.ranks.Add(new PB_GameEnd_RankInfo
                {
                    roleid = x.roleid, rank = rank, groupid = x.groupid, allscore = x.allscore, allgold = gold, newlv = newlv,
                    name = r != null ? r.Name : fighter != null ? fighter.name : "",
                    useicon = r != null ? r.UseIcon : fighter != null ? fighter.useicon : 14000001,
                });
                if (x.roleid == me.Id)
                {
                    mine.rank = rank;
                    mine.newlv = newlv;
                    mine.gold_score = gold - KillGold(x) - x.gold_pick - x.gold_click;
                    mine.allgold = gold;
                    mine.clickgrade = ClickGrade(x);
                    if (me.Lv != newlv)
                        s.Send(PBMessageID.MSG_LV_CHANGE_NOTIFY, new PB_Response { userdata = newlv });
                    me.Lv = newlv;
                    me.LvHistory = Math.Max(me.LvHistory, newlv);
                    ChangeItem(me, GoldId, gold);
                    RecordBests(me, x, type);
                }
            }
            result.ranks.Sort((a, b) => a.rank.CompareTo(b.rank));
            s.Send(PBMessageID.MSG_BATTLEENG_RESULT, result);
        }

        /// <summary>Rank of each player: by score; in a team battle by the team's score, the winning team first.</summary>
        static Dictionary<long, long> RankPlayers(PB_GameEndInfo_Report report, bool team)
        {
            var ranks = new Dictionary<long, long>();
            if (!team)
            {
                var order = report.players.OrderByDescending(x => x.allscore).ToList();
                for (int i = 0; i < order.Count; i++)
                    ranks[order[i].roleid] = i + 1;
                return ranks;
            }
            var teams = report.players.GroupBy(x => x.groupid)
                .OrderByDescending(g => g.Key == report.wingroup && report.wingroup != 0)
                .ThenByDescending(g => g.Sum(x => x.allscore)).Select(g => g.Key).ToList();
            foreach (var x in report.players)
                ranks[x.roleid] = teams.IndexOf(x.groupid) + 1;
            return ranks;
        }

        long LevelOf(long roleId, BattleRoom room)
        {
            RoleData r;
            if (Roles.TryGetValue(roleId, out r))
                return r.Lv;
            var f = room == null ? null : room.Roles.FirstOrDefault(x => x.userid == roleId);
            return f == null ? 1 : f.lv;
        }

        /// <summary>A star up for the first place (winning team), a star down for the last; self-play and the guide don't change it.</summary>
        long NewLevel(long lv, long rank, int count, Battle.BattleType type, long last)
        {
            if (type != Battle.BattleType.Single && type != Battle.BattleType.Group)
                return lv;
            if (rank == 1 && Tables.RankRow(lv + 1) != null)
                return lv + 1;
            if (rank == last && last > 1 && lv > 1)
                return lv - 1;
            return lv;
        }

        // The rhythm rating (type_rhythm id): the first row whose percent the share of perfect taps (per 10000) reaches.
        static long ClickGrade(PB_GameEnd_PlayerInfo x)
        {
            long all = x.height4_num + x.height3_num + x.height2_num + x.height0_num;
            long perfect = all == 0 ? 0 : x.height4_num * 10000 / all;
            var item = Rhythms.FirstOrDefault(r => perfect >= r.percent);
            return item == null ? 0 : item.id;
        }

        static long KillGold(PB_GameEnd_PlayerInfo x)
        {
            return x.gold_godkill * GoldGodKill + x.gold_triplekill * GoldTripleKill + x.gold_quadrakill * GoldQuadraKill + x.gold_pentakill * GoldPentaKill;
        }

        long Gold(PB_GameEnd_PlayerInfo x, long lv, long rank, long last, Battle.BattleType type)
        {
            var item = RankItems.FirstOrDefault(r => r.id == lv);
            long num = item == null ? 0 : item.num;
            long placing = num * (last - rank + 1) / Math.Max(1, last);
            return placing + x.gold_pick + x.gold_click + KillGold(x);
        }

        /// <summary>The bests of the battle's kind and of all kinds (day, week, history).</summary>
        static void RecordBests(RoleData r, PB_GameEnd_PlayerInfo x, Battle.BattleType type)
        {
            long[] got = { x.allscore, x.score_cube, x.score_kill, x.score_click, x.maxhitnum };
            int kind = type == Battle.BattleType.Group ? 6 : 3;
            foreach (int i in new[] { 0, 1, 2, kind, kind + 1, kind + 2 })
                for (int k = 0; k < 5; k++)
                    r.Battle[i][k] = Math.Max(r.Battle[i][k], got[k]);
        }
    }
}
