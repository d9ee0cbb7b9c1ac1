// Stand-in for the game server, login area: 10001 account login and 10004 channel login → 10002 with the role's data;
// accounts are created on first login; a second login on the same account sends 10003 to the first connection;
// a banned role gets 20214 (and the login reply carries errcode 58, which the client leaves silent); a role whose
// battle room is still running is sent back into it (battleserver).
using System;
using System.Linq;
using Net;
using PBMessage;

namespace Servers
{
    public partial class GameServer
    {
        [Area]
        void LoginArea()
        {
            On(PBMessageID.MSG_LOGIN_REQUEST, OnLogin, true);
            On(PBMessageID.MSG_CHANNELLOGIN_REQUEST, OnChannelLogin, true);
        }

        void OnLogin(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_Login_Request>();
            string name = (req.account ?? "").Trim();
            string pass = req.passwd ?? "";
            if (name.Length == 0 || pass.Length == 0)
            {
                s.Send(PBMessageID.MSG_LOGIN_RESPONSE, null, Err.BadRequest);
                return;
            }
            Account acc;
            if (Accounts.TryGetValue(name, out acc))
            {
                if (acc.Password != pass)
                {
                    s.Send(PBMessageID.MSG_LOGIN_RESPONSE, null, Err.WrongPassword);
                    return;
                }
            }
            else
                acc = NewAccount(name, pass);
            EnterGame(s, acc);
        }

        /// <summary>The channel SDK's code is taken as proof of sign-in: any non-empty code, account "channel_code".</summary>
        void OnChannelLogin(Session s, NetPacket p)
        {
            var req = p.DecodePB<PB_ChannelLogin_Request>();
            string code = (req.code ?? "").Trim();
            if (code.Length == 0)
            {
                s.Send(PBMessageID.MSG_LOGIN_RESPONSE, null, Err.ChannelCode);
                return;
            }
            string name = (req.channel ?? "") + "_" + code;
            Account acc;
            if (!Accounts.TryGetValue(name, out acc))
                acc = NewAccount(name, null);
            EnterGame(s, acc);
        }

        void EnterGame(Session s, Account acc)
        {
            var r = Roles[acc.RoleId];
            if (r.SealTime > Now)
            {
                s.Send(PBMessageID.MSG_SEAL_ROLE_NOTIFY, new PB_Seal_Role_Notify { sealtime = r.SealTime, sealreason = r.SealReason });
                s.Send(PBMessageID.MSG_LOGIN_RESPONSE, null, Err.Sealed);
                return;
            }
            if (r.Session != null && r.Session != s)
            {
                // the first connection is told and unbound, not closed: its client shows the box and returns to login itself
                var old = r.Session;
                old.Send(PBMessageID.MSG_LOGIN_OFF_NOTIFY, new PB_Response(), Err.Kicked);
                old.Role = null;
                r.Session = null;
            }
            if (s.Role != null && s.Role != r)
                Detach(s);
            s.Role = r;
            r.Session = s;
            r.PlayState = 0;
            r.AccessToken = Guid.NewGuid().ToString("N");

            var resp = new PB_Login_Response
            {
                user_id = r.Id,
                baseinfo = BaseInfo(r),
                packageinfo = PackageInfo(r),
                socialinfo = SocialInfo(r),
                battleinfo = BattleInfo(r),
                isfirstload = r.FirstLoad,
                messagelist = new PB_MessagePacket(),
                accesstoken = r.AccessToken,
                lastlogofftime = r.LastLogoff,
            };
            var room = StandIns.Battle.RoomOf(r.Id);
            if (room != null && room.Started && !room.Ended)
                resp.battleserver = room.Info();     // back into the battle that goes on without the player
            resp.messagelist.sysmsglist.AddRange(r.SysMessages);
            resp.messagelist.hornmsglist.AddRange(WorldMessages.Skip(Math.Max(0, WorldMessages.Count - 50)));
            r.SysMessages.Clear();
            r.FirstLoad = false;
            s.Send(PBMessageID.MSG_LOGIN_RESPONSE, resp);
            StandIns.Log("[game-server] login " + acc.Name + " → role " + r.Id + " (" + r.Name + ")");
            RaiseLoggedIn(s);
        }
    }
}
