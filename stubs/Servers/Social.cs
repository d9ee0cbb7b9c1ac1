// Stand-in for the game server, social area (the search, 20040 → 20006, is Profile.cs's): chat relay (20507 → 20508, 20509 to
// the receiver when online), friends (one-way: adding follows the player), remarks, settings, black lists and reports per role,
// the "X added you" system message (20600 channel 1 msgid 1, kept for the next login when offline) and presence (20520).
using System.Collections.Generic;
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>Reports received (20523), oldest first: reporter id and the request.</summary>
        public readonly List<KeyValuePair<long, PB_ReportUser_Request>> Reports = new List<KeyValuePair<long, PB_ReportUser_Request>>();

        [Area]
        void SocialArea()
        {
            On(PBMessageID.MSG_SENDCHATMESSAGE_REQUEST, OnChat);
            On(PBMessageID.MSG_ADDFRIEND_REQUEST, OnAddFriend);
            On(PBMessageID.MSG_DELFRIEND_REQUEST, OnDelFriend);
            On(PBMessageID.MSG_UPDATE_FRIENDREMARK_REQUEST, OnRemark);
            On(PBMessageID.MSG_SETTOP_REQUEST, (s, p) => OnFriendSetting(s, p, PBMessageID.MSG_SETTOP_RESPONSE));
            On(PBMessageID.MSG_NOTINTERRUPT_REQUEST, (s, p) => OnFriendSetting(s, p, PBMessageID.MSG_NOTINTERRUPT_RESPONSE));
            On(PBMessageID.MSG_ADDBLACKLIST_REQUEST, OnAddBlack);
            On(PBMessageID.MSG_DELBLACKLIST_REQUEST, OnDelBlack);
            On(PBMessageID.MSG_REPORT_REQUEST, OnReport);
            LoggedIn += s => Presence(s.Role, 1);
            LoggedOut += (s, r) => { if (!r.Online) Presence(r, 0); };
        }

        /// <summary>Tells every online player who has r in its friend list that r's state changed (0 off, 1 on).</summary>
        void Presence(RoleData r, long changetype)
        {
            foreach (var o in OnlineRoles)
                if (o.Friends.ContainsKey(r.Id))
                    SendTo(o.Id, PBMessageID.MSG_FRIENDCHANGESTATE_NOTIFY, new PB_FriendStateNotify { changetype = changetype, friendinfo = FriendInfo(r, o.Friends[r.Id]) });
        }

        void OnChat(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_FriendMessage_Request>();
            RoleData me = s.Role, to = Role(req.userid);
            if (to == null)
            {
                s.Send(PBMessageID.MSG_SENDCHATMESSAGE_RESPONSE, null, Err.NotFound);
                return;
            }
            if (!to.Online)
            {
                s.Send(PBMessageID.MSG_SENDCHATMESSAGE_RESPONSE, null, Err.Offline);
                return;
            }
            if (to.Black.Contains(me.Id))
            {
                s.Send(PBMessageID.MSG_SENDCHATMESSAGE_RESPONSE, null, Err.Blocked);
                return;
            }
            long now = Now;
            FriendLink link;
            if (me.Friends.TryGetValue(to.Id, out link)) link.LastTime = now;
            if (to.Friends.TryGetValue(me.Id, out link)) link.LastTime = now;
            var self = FriendInfo(me, null);
            self.lasttime = now;
            s.Send(PBMessageID.MSG_SENDCHATMESSAGE_RESPONSE, new PB_FriendMessage_Response { senderInfo = self, message = req.message });
            var sender = FriendInfo(me, link);
            sender.lasttime = now;
            SendTo(to.Id, PBMessageID.MSG_SENDCHATMESSAGE_NOTIFY, new PB_FriendMessage_Response { senderInfo = sender, message = req.message });
        }

        void OnAddFriend(Session s, NetPacket p)
        {
            var me = s.Role;
            var t = Role(p.DecodePB<PB_Friend_Request>().roleid);
            uint err = t == null ? Err.NotFound : t == me ? Err.Self : me.Friends.ContainsKey(t.Id) ? Err.AlreadyFriend
                : me.Friends.Count >= Tables.Param(5, 20) ? Err.FriendLimit : 0;
            if (err != 0)
            {
                s.Send(PBMessageID.MSG_ADDFRIEND_RESPONSE, null, err);
                return;
            }
            var link = me.Friends[t.Id] = new FriendLink { LastTime = Now };
            me.Black.Remove(t.Id);
            var reply = new PB_Friend_Notify();
            reply.roleinfos.Add(FriendInfo(t, link));
            s.Send(PBMessageID.MSG_ADDFRIEND_RESPONSE, reply);
            var note = new PB_MessageInfo { channel = 1, msgid = 1, broadcasttime = Now, sender = FriendInfo(me, null) };
            if (t.Session != null)
                SendTo(t.Id, PBMessageID.MSG_BROADCAST_MESSAGE_NOTIFY, note);
            else
                t.SysMessages.Add(note);
        }

        /// <summary>The friend the request names, or null after replying NotFriend.</summary>
        FriendLink Link(Session s, long id, int reply)
        {
            FriendLink link;
            if (s.Role.Friends.TryGetValue(id, out link))
                return link;
            s.Send(reply, null, Err.NotFriend);
            return null;
        }

        void OnDelFriend(Session s, NetPacket p)
        {
            long id = p.DecodePB<PB_Friend_Request>().roleid;
            if (Link(s, id, PBMessageID.MSG_DELFRIEND_RESPONSE) == null)
                return;
            s.Role.Friends.Remove(id);
            s.Send(PBMessageID.MSG_DELFRIEND_RESPONSE, new PB_Response { userdata = id });
        }

        void OnRemark(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_UpdateFriendRemark_Request>();
            var link = Link(s, req.userid, PBMessageID.MSG_UPDATE_FRIENDREMARK_RESPONSE);
            if (link == null)
                return;
            link.Remark = req.remark ?? "";
            s.Send(PBMessageID.MSG_UPDATE_FRIENDREMARK_RESPONSE, new PB_Response { userdata = req.userid });
        }

        /// <summary>settype 0 pin on top, 1 do not disturb.</summary>
        void OnFriendSetting(Session s, NetPacket p, int reply)
        {
            var req = p.DecodePB<PB_UpdateFriendSetting_Request>();
            var link = Link(s, req.userid, reply);
            if (link == null)
                return;
            if (req.settype == 0)
                link.IsTop = req.setstate;
            else
                link.IsNotInterrupt = req.setstate;
            s.Send(reply, new PB_Response { userdata = req.userid });
        }

        /// <summary>Black-lists t for me (and drops it from my friends); errcode, 0 when done.</summary>
        uint Block(RoleData me, long id)
        {
            if (Role(id) == null)
                return Err.NotFound;
            if (id == me.Id)
                return Err.Self;
            if (!me.Black.Contains(id))
                me.Black.Add(id);
            me.Friends.Remove(id);
            return 0;
        }

        void OnAddBlack(Session s, NetPacket p)
        {
            long id = p.DecodePB<PB_Friend_Request>().roleid;
            uint err = Block(s.Role, id);
            s.Send(PBMessageID.MSG_ADDBLACKLIST_RESPONSE, err == 0 ? new PB_Response { userdata = id } : null, err);
        }

        void OnDelBlack(Session s, NetPacket p)
        {
            long id = p.DecodePB<PB_Friend_Request>().roleid;
            if (!s.Role.Black.Remove(id))
            {
                s.Send(PBMessageID.MSG_DELBLACKLIST_RESPONSE, null, Err.BadRequest);
                return;
            }
            s.Send(PBMessageID.MSG_DELBLACKLIST_RESPONSE, new PB_Response { userdata = id });
        }

        void OnReport(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_ReportUser_Request>();
            uint err = Role(req.userid) == null ? Err.NotFound : req.userid == s.Role.Id ? Err.Self : 0;
            if (err == 0)
            {
                Reports.Add(new KeyValuePair<long, PB_ReportUser_Request>(s.Role.Id, req));
                if (req.addblacklist)
                    Block(s.Role, req.userid);
            }
            s.Send(PBMessageID.MSG_REPORT_RESPONSE, new PB_Response { userdata = req.userid }, err);
        }
    }
}
