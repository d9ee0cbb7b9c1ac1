// Stand-in for the game server, profile area: 20110 → 20111 music choice; 20112 → 20113 avatar; 20150 → 20151 rename
// (27 when the name is taken; free once, then a rename card 16000003, then type_parameter 6 gold); 20040 → 20006 another
// player's card (data = role id or name); 20531 → 20532 a gift (打赏) with 20202 and 20533 to the receiver; 20031 → 20032
// a thumb-up with 20033 to its target; activity codes (type_present rows of a codetype) rewarded with 20211 once online;
// 20120 → 20121 the settings (layout, music switch) kept on the role for the next login reply.
using System.Linq;
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        public const long RenameCard = 16000003;

        [Area]
        void ProfileArea()
        {
            On(PBMessageID.MSG_SET_USEMUSIC_REQUEST, OnSetMusic);
            On(PBMessageID.MSG_SET_USEICON_REQUEST, OnSetIcon);
            On(PBMessageID.MSG_SET_NAME_REQUEST, OnSetName);
            On(PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST, OnOtherPlayer);
            On(PBMessageID.MSG_AWARDPLAYER_REQUEST, OnAward);
            On(PBMessageID.MSG_SOCIAL_THUMBUP_REQUEST, OnThumbUp);
            On(PBMessageID.MSG_SAVESETTING_REQUEST, OnSaveSetting);
            LoggedIn += s => RewardCodes(s.Role);
        }

        void OnSetMusic(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_SetMusic_Request>();
            if (!s.Role.Musics.Contains(req.musicid) || req.musicclock < 1 || req.musicclock > 3)
            {
                s.Send(PBMessageID.MSG_SET_USEMUSIC_RESPONSE, null, Err.BadRequest);
                return;
            }
            s.Role.UseMusic = req.musicid;
            s.Role.UseClock = req.musicclock;
            s.Send(PBMessageID.MSG_SET_USEMUSIC_RESPONSE, new PB_SetMusic_Response { musicid = req.musicid, musicclock = req.musicclock });
        }

        void OnSaveSetting(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_SettingInfo>();
            s.Role.BtnX = req.btnx;
            s.Role.BtnY = req.btny;
            s.Role.SkillX = req.skillx;
            s.Role.SkillY = req.skilly;
            s.Role.MusicSwitch = req.musicswitch;
            s.Role.BtnType = req.btntype;
            s.Send(PBMessageID.MSG_SAVESETTING_RESPONSE, null);
        }

        void OnSetIcon(Session s, NetPacket p)
        {
            long icon = p.DecodePB<PB_Request>().userdata;
            if (!Tables.HeadIcons.Contains(icon))
            {
                s.Send(PBMessageID.MSG_SET_USEICON_RESPONSE, null, Err.BadRequest);
                return;
            }
            s.Role.UseIcon = icon;
            s.Send(PBMessageID.MSG_SET_USEICON_RESPONSE, new PB_Response { userdata = icon });
        }

        void OnSetName(Session s, NetPacket p)
        {
            var r = s.Role;
            string name = (p.DecodePB<PB_SetName_Request>().name ?? "").Trim();
            long cost = Tables.Param(6, 1000);
            uint err = name.Length == 0 ? Err.BadName
                : Roles.Values.Any(x => x != r && x.Name == name) ? Err.NameTaken
                : !r.IfCn && r.Count(RenameCard) <= 0 && r.Count(10000001) < cost ? Err.NoGold : 0;
            if (err != 0)
            {
                s.Send(PBMessageID.MSG_SET_NAME_RESPONSE, null, err);
                return;
            }
            if (r.IfCn)
                r.IfCn = false;
            else if (r.Count(RenameCard) > 0)
                ChangeItem(r, RenameCard, -1);
            else
                ChangeItem(r, 10000001, -cost);
            r.Name = name;
            s.Send(PBMessageID.MSG_SET_NAME_RESPONSE, new PB_SetName_Response { name = name });
        }

        void OnOtherPlayer(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_GetOtherPlayerInfo_Request>();
            long id;
            var r = long.TryParse(req.data, out id) ? Role(id) : null;
            r = r ?? RoleByName(req.data);
            if (r == null)
                s.Send(PBMessageID.MSG_ROLEDATA_RESPONSE, null, Err.NotFound);
            else
                s.Send(PBMessageID.MSG_ROLEDATA_RESPONSE, OtherInfo(r, req.requestType));
        }

        void OnAward(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_AwardPlayer_Request>();
            var from = s.Role;
            var to = Role(req.userid);
            uint err = to == null ? Err.NotFound
                : req.giftnum <= 0 || !Tables.Gifts.Any(g => g.objectid == req.giftid) ? Err.BadRequest
                : from.Count(req.giftid) < req.giftnum ? Err.NoItem : 0;
            if (err != 0)
            {
                s.Send(PBMessageID.MSG_AWARDPLAYER_RESPONSE, null, err);
                return;
            }
            ChangeItem(from, req.giftid, -req.giftnum);
            var rec = new GiftRecord { From = from.Id, GiftId = req.giftid, Num = req.giftnum, Time = Now };
            to.Received.Add(rec);
            long value = GuardValueOf(rec);
            from.GuardValue += value;
            to.Glamour += value;
            s.Send(PBMessageID.MSG_AWARDPLAYER_RESPONSE, null);
            long total = to.Received.Where(g => g.From == from.Id).Sum(g => GuardValueOf(g));
            SendTo(to.Id, PBMessageID.MSG_AWARDPLAYER_NOTIFY, new PB_AwardPlayer_Notify
            {
                record = new PB_GuardRecord { gifttype = rec.GiftId, giftnum = rec.Num, largesstime = rec.Time, guardinfo = Guard(from, value) },
                guard = Guard(from, total),
            });
        }

        void OnThumbUp(Session s, NetPacket p)
        {
            var to = Role(p.DecodePB<PB_Request>().userdata);
            if (to == null)
            {
                s.Send(PBMessageID.MSG_SOCIAL_THUMBUP_RESPONSE, null, Err.NotFound);
                return;
            }
            to.ThumbUp++;
            s.Send(PBMessageID.MSG_SOCIAL_THUMBUP_RESPONSE, new PB_Response { userdata = to.Id });
            SendTo(to.Id, PBMessageID.MSG_SOCIAL_THUMBUP_NOTIFY, new PB_ThumbUp_Notify { name = s.Role.Name });
        }

        /// <summary>An activity code redeemed for a role (its type_present codetype): rewarded now if online, else at its next login.</summary>
        public void RedeemCode(RoleData r, long codetype)
        {
            r.Codes.Add(codetype);
            RewardCodes(r);
        }

        void RewardCodes(RoleData r)
        {
            if (r.Session == null)
                return;
            foreach (long code in r.Codes)
            {
                var n = new PB_ActivityCodeReward_Notify();
                foreach (var row in Tables.Presents.Where(x => x.codetype == code))
                {
                    Give(r, row.objectid, row.number);
                    n.rewards.Add(new PB_ItemBase { objid = row.objectid, objnum = row.number, objtype = row.objectid / 1000000 });
                }
                SendTo(r.Id, PBMessageID.MSG_ACTIVITYCODE_REWARD_NOTIFY, n);
            }
            r.Codes.Clear();
        }
    }
}
