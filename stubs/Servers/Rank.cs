// Stand-in for the game server, rank area: 20301 → 20302 rank lists computed from the roles: world (types 0–3: the
// first 50 of all roles, rank -1 = outside) and friends (types 10–13: the role and its friends, numbered by the client);
// the value of a type: 0 rank level, 1 best single score, 2 best team score, 3 skins owned; selfrank always.
using System.Linq;
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        public const int WorldRankSize = 50;

        [Area]
        void RankArea()
        {
            On(PBMessageID.MSG_RANKINFO_REQUEST, OnRankInfo);
        }

        long RankValue(RoleData r, long type)
        {
            switch (type % 10)
            {
                case 0: return r.Lv;
                case 1: return r.Battle[5][0];     // singlehistory.maxscoreall
                case 2: return r.Battle[8][0];     // grouphistory.maxscoreall
                case 3: return r.Skins.Count;
                default: return r.Glamour;
            }
        }

        void OnRankInfo(Session s, NetPacket p)
        {
            long type = p.DecodePB<PB_Request>().userdata;
            var me = s.Role;
            var roles = type >= 10 ? new[] { me }.Concat(me.Friends.Keys.Select(Role).Where(r => r != null)) : Roles.Values.Where(r => r.Account != null);
            var sorted = roles.OrderByDescending(r => RankValue(r, type)).ThenBy(r => r.Id).ToList();
            if (type < 10 && sorted.Count > WorldRankSize)
                sorted.RemoveRange(WorldRankSize, sorted.Count - WorldRankSize);
            var resp = new PB_RankInfo_Response { type = type };
            for (int i = 0; i < sorted.Count; i++)
                resp.ranks.Add(RankRow(sorted[i], type, i + 1));
            int mine = sorted.IndexOf(me);
            resp.selfrank = RankRow(me, type, mine < 0 ? -1 : mine + 1);
            s.Send(PBMessageID.MSG_RANKINFO_RESPONSE, resp);
        }

        PB_RankRoleInfo RankRow(RoleData r, long type, long rank)
        {
            return new PB_RankRoleInfo { roleid = r.Id, rank = rank, useicon = r.UseIcon, name = r.Name, lv = r.Lv, userdata = RankValue(r, type) };
        }
    }
}
