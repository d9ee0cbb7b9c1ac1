// Stand-in for the game server, world area: world (horn) messages 20603 → 20604 + 20600 to every online role (the sender
// included) + 20202 for the horn spent, 20215 for a muted role (a horn is bought through ShopBuy.cs, store type 4);
// follow, fans and black list of the social contact window (20020 → 20021, 20022–20028 → 20023–20029).
using System.Collections.Generic;
using System.Linq;
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        const long Horn = 10000007;

        [Area]
        void WorldArea()
        {
            On(PBMessageID.MSG_SEND_WORLDCHAT_REQUEST, OnWorldMessage);
            On(PBMessageID.MSG_SOCIAL_GETSOCIAL_REQUEST, OnSocialList);
            On(PBMessageID.MSG_SOCIAL_ATTENTION_REQUEST, (s, p) => OnSocialAction(s, p, PBMessageID.MSG_SOCIAL_ATTENTION_RESPONSE));
            On(PBMessageID.MSG_SOCIAL_UNATTENTION_REQUEST, (s, p) => OnSocialAction(s, p, PBMessageID.MSG_SOCIAL_UNATTENTION_RESPONSE));
            On(PBMessageID.MSG_SOCIAL_TOBLACK_REQUEST, (s, p) => OnSocialAction(s, p, PBMessageID.MSG_SOCIAL_TOBLACK_RESPONSE));
            On(PBMessageID.MSG_SOCIAL_UNBLACK_REQUEST, (s, p) => OnSocialAction(s, p, PBMessageID.MSG_SOCIAL_UNBLACK_RESPONSE));
        }

        void OnWorldMessage(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_FriendMessage_Request>();
            var r = s.Role;
            if (r.MuteTime > Now)
            {
                s.Send(PBMessageID.MSG_SEAL_HORN_NOTIFY, new PB_Seal_Role_Notify { sealtime = r.MuteTime, sealreason = r.MuteReason });
                return;
            }
            if (r.Count(Horn) < 1)
            {
                s.Send(PBMessageID.MSG_SEND_WORLDCHAT_RESPONSE, null, Err.NoHorn);
                return;
            }
            s.Send(PBMessageID.MSG_SEND_WORLDCHAT_RESPONSE, new PB_Response());
            var msg = new PB_MessageInfo { channel = 2, sender = FriendInfo(r, null), content = req.message, broadcasttime = Now };
            WorldMessages.Add(msg);
            SendToAll(PBMessageID.MSG_BROADCAST_MESSAGE_NOTIFY, msg);
            ChangeItem(r, Horn, -1);
        }

        /// <summary>The social list of a type: 0 follows, 1 fans, 2 black list.</summary>
        IEnumerable<long> SocialList(RoleData r, long type)
        {
            return type == 0 ? r.Follows : type == 1 ? (IEnumerable<long>)r.Fans : r.Black;
        }

        void OnSocialList(Session s, NetPacket p)
        {
            long type = p.DecodePB<PB_Request>().userdata;
            var resp = new PB_SocialRole_Reponse { socialtype = type };
            foreach (var o in SocialList(s.Role, type).Select(Role).Where(o => o != null))
                resp.roles.Add(new PB_SocialRoleBaseInfo { userid = o.Id, name = o.Name, useskin = o.UseSkin, lv = o.Lv, onlinestate = o.State });
            s.Send(PBMessageID.MSG_SOCIAL_GETSOCIAL_RESPONSE, resp);
        }

        /// <summary>20022 follow, 20024 unfollow, 20026 black-list (it ends the follows both ways), 20028 off the black list.</summary>
        void OnSocialAction(Session s, NetPacket p, int reply)
        {
            var req = p.DecodePB<PB_SocialAction_Request>();
            var r = s.Role;
            var t = Role(req.targetrole);
            if (t == null)
            {
                s.Send(reply, null, Err.NotFound);
                return;
            }
            if (reply == PBMessageID.MSG_SOCIAL_ATTENTION_RESPONSE)
            {
                r.Follows.Add(t.Id);
                t.Fans.Add(r.Id);
            }
            else if (reply == PBMessageID.MSG_SOCIAL_UNBLACK_RESPONSE)
                r.Black.Remove(t.Id);
            else
            {
                r.Follows.Remove(t.Id);
                t.Fans.Remove(r.Id);
                if (reply == PBMessageID.MSG_SOCIAL_TOBLACK_RESPONSE)
                {
                    r.Fans.Remove(t.Id);
                    t.Follows.Remove(r.Id);
                    if (!r.Black.Contains(t.Id))
                        r.Black.Add(t.Id);
                }
            }
            s.Send(reply, new PB_SocialAction_Response { action = req.action, targetrole = t.Id, attentionnum = r.Follows.Count, fansnum = r.Fans.Count, blacknum = r.Black.Count });
        }
    }
}
