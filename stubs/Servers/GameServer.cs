// Stand-in for the game server (the real one is not part of this project): TCP on 127.0.0.1:39000 with the client's
// NetPacket framing (14-byte header: int32 body length, uint16 version, uint32 opcode, uint32 errcode; then the body),
// bodies decoded and encoded with the game's own PB classes. All state lives in memory, under one lock.
// This file is the core: accept loop, sessions, the opcode → handler table, the state and the PB builders the areas share.
// Each area is a partial file (Login.cs; later Social.cs, Store.cs, Team.cs, Rank.cs, Battle.cs) whose [Area] method
// registers its handlers with On(opcode, handler).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Net;
using Newtonsoft.Json.Linq;
using PBMessage;

namespace Servers
{
    /// <summary>Marks the method of an area file that registers the area's handlers; the core calls it once.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AreaAttribute : Attribute { }

    /// <summary>Error codes sent in the header errcode; their texts are in the client's table error_code.</summary>
    public static class Err
    {
        public const uint Busy = 1;             // 系统繁忙
        public const uint WrongPassword = 2;    // 账号或密码错误
        public const uint Kicked = 3;           // 账号在其他地方登录 (10003)
        public const uint ChannelCode = 4;      // 渠道登录验证失败
        public const uint BadRequest = 5;       // 请求参数错误
        public const uint NoGold = 6;
        public const uint NoDiamond = 7;
        public const uint NoItem = 8;
        public const uint Owned = 9;
        public const uint NoGoods = 10;
        public const uint NotFound = 11;        // 玩家不存在 (search)
        public const uint Offline = 12;
        public const uint Muted = 13;
        public const uint NoHorn = 14;
        public const uint CannotUse = 15;
        public const uint NoTeam = 20;
        public const uint TeamFull = 21;
        public const uint NotLeader = 22;
        public const uint InTeam = 23;
        public const uint CrossDay = 26;        // 打赏跨天
        public const uint NameTaken = 27;
        public const uint BadName = 28;
        public const uint Self = 36;            // 不能添加自己
        public const uint AlreadyFriend = 37;
        public const uint NotFriend = 38;
        public const uint Blocked = 42;         // 消息被拒收
        public const uint FriendLimit = 52;
        public const uint Sealed = 58;          // 账号封停 (the client stays silent: 20214 shows the box)
    }

    public class Account
    {
        public string Name;
        public string Password;     // null for a channel account
        public long RoleId;
    }

    public class FriendLink
    {
        public string Remark = "";
        public long Relation, IsTop, IsNotInterrupt, LastTime;
    }

    /// <summary>A gift (打赏) received: sender, gift objectid, count, unix time.</summary>
    public class GiftRecord
    {
        public long From, GiftId, Num, Time;
    }

    public class Team
    {
        public long Id, Type, Leader;
        public List<long> Members = new List<long>();
        public bool Matching;
    }

    public class RoleData
    {
        public long Id;
        public string Account, Name, AccessToken;
        public long Lv, LvHistory, SexType, UseSkin, UseHorse, UseIcon, UseMusic, UseClock = 1, SkillId;
        public long ThumbUp, GoldToday, Glamour, WeekCardTime, GuardValue;
        public bool IfCn = true;                                 // the free rename is still there
        public bool FirstLoad = true;
        public long CreateTime, LastLogoff;
        public long SealTime, MuteTime;                          // unix seconds; in the future = banned / muted
        public string SealReason = "", MuteReason = "";
        public float BtnX, BtnY, SkillX, SkillY;
        public long MusicSwitch = 1, BtnType = 1;
        public Dictionary<long, long> Items = new Dictionary<long, long>();    // objid → count
        public List<long> Skins = new List<long>(), Horses = new List<long>(), Musics = new List<long>(), ChargeIds = new List<long>();
        public Dictionary<long, FriendLink> Friends = new Dictionary<long, FriendLink>();
        public List<long> Black = new List<long>();
        public HashSet<long> Follows = new HashSet<long>(), Fans = new HashSet<long>();
        public List<GiftRecord> Received = new List<GiftRecord>();
        public List<long> Codes = new List<long>();                          // activity codes (type_present codetype) not rewarded yet
        public List<PB_MessageInfo> SysMessages = new List<PB_MessageInfo>();  // kept for the next login
        /// <summary>Battle bests in PB_BattleInfo order (selfday..grouphistory), each {maxscoreall, maxscorerectl, maxscorekill, maxscoreclickcomb, maxnumclick}.</summary>
        public long[][] Battle = Enumerable.Range(0, 9).Select(i => new long[5]).ToArray();
        public long TeamId;
        public long PlayState;                                   // 0 idle, 3 in a game, 4 matching
        public bool BotOnline;                                   // a seeded player shown online without a connection
        public Session Session;

        public bool Online { get { return Session != null || BotOnline; } }
        /// <summary>Friend state as the client reads it: 1 offline, 2 online, 3 in a game, 4 matching.</summary>
        public long State { get { return !Online ? 1 : PlayState != 0 ? PlayState : 2; } }
        public long Count(long objid) { long n; return Items.TryGetValue(objid, out n) ? n : 0; }
    }

    /// <summary>One client connection; Role is set once it has logged in.</summary>
    public class Session
    {
        static int nextId;
        public readonly int Id = System.Threading.Interlocked.Increment(ref nextId);
        public RoleData Role;
        public bool Closed { get; private set; }
        internal readonly TcpClient Client;
        internal readonly NetworkStream Stream;
        readonly object sendLock = new object();

        internal Session(TcpClient client)
        {
            Client = client;
            Client.NoDelay = true;
            Stream = client.GetStream();
        }

        /// <summary>Sends one packet: header with errcode, then the body encoded by the PB class (none when body is null).</summary>
        public void Send(int opcode, PacketBase body, uint errcode = 0)
        {
            byte[] data = body == null ? new byte[0] : NetPacket.NewPBPacket(opcode, body).GetData();
            var frame = new Shared.ByteBuffer();
            frame.WriteInt32(data.Length);
            frame.WriteInt16(NetPacket.VERSION);
            frame.WriteUInt32((uint)opcode);
            frame.WriteUInt32(errcode);
            frame.WriteBuffer(data);
            byte[] bytes = frame.ToBuffer();
            lock (sendLock)
            {
                if (Closed)
                    return;
                try
                {
                    Stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    StandIns.Log("[game-server] send " + opcode + " failed: " + e.Message);
                    Close();
                }
            }
        }

        public void Close()
        {
            Closed = true;
            try { Client.Close(); } catch (Exception) { }
        }
    }

    public partial class GameServer
    {
        public const string Host = "127.0.0.1";
        public const int Port = 39000;

        public delegate void Handler(Session s, NetPacket p);

        /// <summary>Guards all the state below; handlers run inside it.</summary>
        public readonly object Lock = new object();
        public readonly Tables Tables;
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly Dictionary<long, RoleData> Roles = new Dictionary<long, RoleData>();
        public readonly Dictionary<long, Team> Teams = new Dictionary<long, Team>();
        /// <summary>Rank lists: rank type → role id → value (areas fill and read them).</summary>
        public readonly Dictionary<long, Dictionary<long, long>> RankLists = new Dictionary<long, Dictionary<long, long>>();
        /// <summary>World (horn) messages, oldest first; the login sends them as hornmsglist.</summary>
        public readonly List<PB_MessageInfo> WorldMessages = new List<PB_MessageInfo>();

        /// <summary>Raised inside the lock after a role has logged in on a session.</summary>
        public event Action<Session> LoggedIn;
        /// <summary>Raised inside the lock after a role's connection is gone (or it logged in as another role).</summary>
        public event Action<Session, RoleData> LoggedOut;

        readonly List<Session> sessions = new List<Session>();
        readonly Dictionary<int, Handler> handlers = new Dictionary<int, Handler>();
        readonly HashSet<int> beforeLogin = new HashSet<int>();
        TcpListener listener;
        long nextRoleId = 1000001;          // players are above 1000000, robots below (WinIndividualResult.cs:140)
        long nextTeamId = 1;

        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        public GameServer()
        {
            Tables = new Tables();
            foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.IsDefined(typeof(AreaAttribute), false))
                    m.Invoke(this, null);
            LoadSeed(Paths.Seed);
        }

        /// <summary>Registers the handler of an opcode; allowedBeforeLogin for the login requests.</summary>
        public void On(int opcode, Handler handler, bool allowedBeforeLogin = false)
        {
            handlers.Add(opcode, handler);
            if (allowedBeforeLogin)
                beforeLogin.Add(opcode);
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            var l = listener;
            Task.Run(() => AcceptLoop(l));
            StandIns.Log("[game-server] listening on " + Host + ":" + Port);
        }

        public void Stop()
        {
            Refuse(true);
            DropAll();
        }

        /// <summary>Tests: refuse (true) or accept again (false) new connections, as a server that is down.</summary>
        public void Refuse(bool refuse)
        {
            if (refuse && listener != null)
            {
                listener.Stop();
                listener = null;
            }
            else if (!refuse && listener == null)
                Start();
        }

        /// <summary>Tests: close every client connection from the server side.</summary>
        public void DropAll()
        {
            List<Session> all;
            lock (Lock)
                all = sessions.ToList();
            foreach (var s in all)
                s.Close();
        }

        /// <summary>Tests: close the connection of one role.</summary>
        public void Drop(long roleId)
        {
            Session s;
            lock (Lock)
                s = Roles.ContainsKey(roleId) ? Roles[roleId].Session : null;
            if (s != null)
                s.Close();
        }

        async Task AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try
                {
                    c = await l.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;     // stopped
                }
                var s = new Session(c);
                lock (Lock)
                    sessions.Add(s);
                _ = Task.Run(() => ReadLoop(s));
            }
        }

        async Task ReadLoop(Session s)
        {
            var head = new byte[NetPacket.HeaderLength];
            try
            {
                while (!s.Closed)
                {
                    await s.Stream.ReadExactlyAsync(head, 0, head.Length);
                    var pkt = new NetPacket(0);
                    pkt.WriteBuffer(head);
                    if (pkt.DecodeHeader() != 0 || pkt.bodyLength < 0)
                        break;
                    if (pkt.bodyLength > 0)
                    {
                        var body = new byte[pkt.bodyLength];
                        await s.Stream.ReadExactlyAsync(body, 0, body.Length);
                        pkt.WriteBuffer(body);
                    }
                    pkt.rpos = NetPacket.HeaderLength;
                    Dispatch(s, pkt);
                }
            }
            catch (Exception)
            {
                // connection closed or reset
            }
            s.Close();
            lock (Lock)
            {
                sessions.Remove(s);
                Detach(s);
            }
        }

        void Dispatch(Session s, NetPacket pkt)
        {
            int op = (int)pkt.opcode;
            Handler h;
            lock (Lock)
            {
                if (!handlers.TryGetValue(op, out h))
                {
                    StandIns.Log("[game-server] unknown opcode " + op + " ignored");
                    return;
                }
                if (s.Role == null && !beforeLogin.Contains(op))
                {
                    StandIns.Log("[game-server] opcode " + op + " before login ignored");
                    return;
                }
                try
                {
                    h(s, pkt);
                }
                catch (Exception e)
                {
                    StandIns.Log("[game-server] opcode " + op + ": " + e);
                }
            }
        }

        /// <summary>Unbinds the session's role (inside the lock) and raises LoggedOut.</summary>
        protected void Detach(Session s)
        {
            var r = s.Role;
            s.Role = null;
            if (r == null || r.Session != s)
                return;
            r.Session = null;
            r.PlayState = 0;
            r.LastLogoff = Now;
            if (LoggedOut != null)
                LoggedOut(s, r);
        }

        protected void RaiseLoggedIn(Session s)
        {
            if (LoggedIn != null)
                LoggedIn(s);
        }

        // ---- sending ----

        /// <summary>Sends to a role if it is connected.</summary>
        public void SendTo(long roleId, int opcode, PacketBase body, uint errcode = 0)
        {
            RoleData r;
            if (Roles.TryGetValue(roleId, out r) && r.Session != null)
                r.Session.Send(opcode, body, errcode);
        }

        /// <summary>Sends to every logged-in role, but the one excluded.</summary>
        public void SendToAll(int opcode, PacketBase body, long exceptRoleId = 0)
        {
            foreach (var r in Roles.Values)
                if (r.Session != null && r.Id != exceptRoleId)
                    r.Session.Send(opcode, body);
        }

        public IEnumerable<RoleData> OnlineRoles { get { return Roles.Values.Where(r => r.Session != null); } }

        // ---- state helpers ----

        public RoleData Role(long id)
        {
            RoleData r;
            return Roles.TryGetValue(id, out r) ? r : null;
        }

        public RoleData RoleByName(string name) { return Roles.Values.FirstOrDefault(r => r.Name == name); }

        public long NewTeamId() { return nextTeamId++; }

        /// <summary>Changes an item count by delta and tells the role (20202, itemnum = the new total).</summary>
        public void ChangeItem(RoleData r, long objid, long delta, long type = 0)
        {
            long n = Math.Max(0, r.Count(objid) + delta);
            r.Items[objid] = n;
            SendTo(r.Id, PBMessageID.MSG_PACKAGE_CHANGE_NOTIFY, new PB_Package_Change_Notify { type = type, itemid = objid, itemnum = n });
        }

        /// <summary>A new role with the starting items of type_parameter (ids 1–3) and the first skin, music, icon and rank.</summary>
        public RoleData NewRole(string account, string name)
        {
            var r = new RoleData { Id = nextRoleId++, Account = account, Name = name, CreateTime = Now, LastLogoff = Now };
            r.Lv = r.LvHistory = Tables.FirstRankId;
            r.UseSkin = Tables.Skins.Length > 0 ? Tables.Skins.Min(x => x.id) : 13000003;
            r.UseMusic = Tables.Music.Length > 0 ? Tables.Music.Min(x => x.id) : 11000001;
            r.UseIcon = Tables.HeadIcons.DefaultIfEmpty(14000001).Min();
            r.Skins.Add(r.UseSkin);
            r.Musics.Add(r.UseMusic);
            r.Items[10000001] = Tables.Param(1, 10000);   // gold
            r.Items[10000002] = Tables.Param(2, 0);       // integral
            r.Items[10000006] = Tables.Param(3, 100);     // diamond
            r.Items[10000007] = Tables.Param(4, 3);       // horn
            Roles[r.Id] = r;
            return r;
        }

        public Account NewAccount(string name, string password)
        {
            var a = new Account { Name = name, Password = password };
            var r = NewRole(name, name);
            a.RoleId = r.Id;
            Accounts[name] = a;
            return a;
        }

        // ---- seed ----

        /// <summary>Loads the seeded players of data/seed.json (accounts, roles, friends, black lists, gifts, world messages).</summary>
        void LoadSeed(string path)
        {
            if (!File.Exists(path))
                return;
            var root = JObject.Parse(File.ReadAllText(path));
            foreach (JObject j in root["roles"] ?? new JArray())
            {
                var r = new RoleData
                {
                    Id = (long)j["id"],
                    Account = (string)j["account"],
                    Name = (string)j["name"],
                    Lv = (long?)j["lv"] ?? Tables.FirstRankId,
                    UseSkin = (long?)j["useskin"] ?? 13000003,
                    UseHorse = (long?)j["usehorse"] ?? 0,
                    UseIcon = (long?)j["useicon"] ?? 14000001,
                    UseMusic = (long?)j["usemucis"] ?? 11000001,
                    UseClock = (long?)j["useclock"] ?? 1,
                    SexType = (long?)j["sextype"] ?? 0,
                    ThumbUp = (long?)j["thumbuptime"] ?? 0,
                    Glamour = (long?)j["glamour"] ?? 0,
                    GoldToday = (long?)j["goldtoday"] ?? 0,
                    BotOnline = (bool?)j["online"] ?? false,
                    FirstLoad = false,
                    CreateTime = Now - 86400 * 30,
                    LastLogoff = Now - 3600 * ((long?)j["offlinehours"] ?? 5),
                };
                r.LvHistory = Math.Max(r.Lv, (long?)j["lvhistory"] ?? r.Lv);
                r.Items[10000001] = (long?)j["gold"] ?? 10000;
                r.Items[10000006] = (long?)j["diamond"] ?? 100;
                r.Items[10000007] = (long?)j["horn"] ?? 0;
                foreach (var it in (JObject)j["items"] ?? new JObject())
                    r.Items[long.Parse(it.Key)] = (long)it.Value;
                r.Skins.AddRange(Longs(j["skins"]).DefaultIfEmpty(r.UseSkin));
                r.Horses.AddRange(Longs(j["horses"]));
                r.Musics.AddRange(Longs(j["musics"]).DefaultIfEmpty(r.UseMusic));
                r.Codes.AddRange(Longs(j["codes"]));
                if (!r.Skins.Contains(r.UseSkin)) r.Skins.Add(r.UseSkin);
                if (r.UseHorse != 0 && !r.Horses.Contains(r.UseHorse)) r.Horses.Add(r.UseHorse);
                if (!r.Musics.Contains(r.UseMusic)) r.Musics.Add(r.UseMusic);
                var single = Longs(j["single"]).ToArray();   // {maxscoreall, rectl, kill, clickcomb, numclick}
                var group = Longs(j["group"]).ToArray();
                for (int i = 0; i < 3; i++)
                {
                    if (single.Length == 5) { r.Battle[3 + i] = (long[])single.Clone(); }
                    if (group.Length == 5) { r.Battle[6 + i] = (long[])group.Clone(); }
                    for (int k = 0; k < 5; k++)
                        r.Battle[i][k] = Math.Max(r.Battle[3 + i][k], r.Battle[6 + i][k]);
                }
                if (j["sealdays"] != null)
                {
                    r.SealTime = Now + (long)((double)j["sealdays"] * 86400);
                    r.SealReason = (string)j["sealreason"] ?? "";
                }
                if (j["mutedays"] != null)
                {
                    r.MuteTime = Now + (long)((double)j["mutedays"] * 86400);
                    r.MuteReason = (string)j["mutereason"] ?? "";
                }
                Roles[r.Id] = r;
                if (r.Account != null)
                    Accounts[r.Account] = new Account { Name = r.Account, Password = (string)j["passwd"], RoleId = r.Id };
                nextRoleId = Math.Max(nextRoleId, r.Id + 1);
            }
            // relations once every role exists
            foreach (JObject j in root["roles"] ?? new JArray())
            {
                var r = Roles[(long)j["id"]];
                foreach (long f in Longs(j["friends"]))
                {
                    var other = Role(f);
                    if (other == null) continue;
                    r.Friends[f] = new FriendLink { LastTime = other.LastLogoff };
                    other.Friends[r.Id] = new FriendLink { LastTime = r.LastLogoff };
                }
                foreach (long b in Longs(j["black"]))
                    if (Roles.ContainsKey(b) && !r.Black.Contains(b)) r.Black.Add(b);
                foreach (long f in Longs(j["follows"]))
                {
                    var other = Role(f);
                    if (other == null) continue;
                    r.Follows.Add(f);
                    other.Fans.Add(r.Id);
                }
                foreach (JObject g in j["gifts"] ?? new JArray())   // gifts this role has sent: {to, gift, num, hoursago}
                {
                    var to = Role((long)g["to"]);
                    if (to == null) continue;
                    var rec = new GiftRecord { From = r.Id, GiftId = (long)g["gift"], Num = (long?)g["num"] ?? 1, Time = Now - 3600 * ((long?)g["hoursago"] ?? 24) };
                    to.Received.Add(rec);
                    long value = GuardValueOf(rec);
                    r.GuardValue += value;
                    to.Glamour += value;
                }
            }
            foreach (var r in Roles.Values)
                r.Received.Sort((a, b) => a.Time.CompareTo(b.Time));
            foreach (JObject m in root["world"] ?? new JArray())   // world messages: {from, content, minutesago}
            {
                var from = Role((long)m["from"]);
                if (from == null) continue;
                WorldMessages.Add(new PB_MessageInfo
                {
                    channel = 2,
                    broadcasttime = Now - 60 * ((long?)m["minutesago"] ?? 10),
                    content = (string)m["content"],
                    sender = FriendInfo(from, null),
                });
            }
        }

        static IEnumerable<long> Longs(JToken t)
        {
            return t == null ? Enumerable.Empty<long>() : t.Select(x => (long)x);
        }

        // ---- PB builders shared by the areas ----

        public long GuardValueOf(GiftRecord g)
        {
            var gift = Tables.Gifts.FirstOrDefault(x => x.objectid == g.GiftId);
            return (gift == null ? 1 : gift.guardvalue) * g.Num;
        }

        public PB_RoleBaseInfo BaseInfo(RoleData r)
        {
            var b = new PB_RoleBaseInfo
            {
                userid = r.Id,
                name = r.Name,
                lv = r.Lv,
                sextype = r.SexType,
                useskin = r.UseSkin,
                usehorse = r.UseHorse,
                attentionnum = r.Follows.Count,
                fannum = r.Fans.Count,
                thumbuptime = r.ThumbUp,
                usehand = 0,
                isforbiddenattention = 0,
                isforbiddenlook = 0,
                usemucis = r.UseMusic,
                useclock = r.UseClock,
                useicon = r.UseIcon,
                goldtoday = r.GoldToday,
                lvhistory = r.LvHistory,
                settinginfo = new PB_SettingInfo { btnx = r.BtnX, btny = r.BtnY, musicswitch = r.MusicSwitch, btntype = r.BtnType, skillx = r.SkillX, skilly = r.SkillY },
                skillid = r.SkillId,
                glamour = r.Glamour,
                weekcardtime = r.WeekCardTime,
                ifcn = r.IfCn,
            };
            b.chargeid.AddRange(r.ChargeIds);
            return b;
        }

        public PB_PackageInfo PackageInfo(RoleData r)
        {
            var p = new PB_PackageInfo();
            foreach (var it in r.Items)
            {
                var obj = Tables.Objects.FirstOrDefault(x => x.id == it.Key);
                p.iteminfo.Add(new PB_ItemBase { objid = it.Key, objnum = it.Value, objtype = obj == null ? 0 : obj.type });
            }
            p.skins.AddRange(r.Skins);
            p.horses.AddRange(r.Horses);
            p.musics.AddRange(r.Musics);
            return p;
        }

        /// <summary>All nine sub-messages, always present (the client reads each one).</summary>
        public PB_BattleInfo BattleInfo(RoleData r)
        {
            Func<int, PB_BattleSingleInfo> one = i => new PB_BattleSingleInfo
            {
                maxscoreall = r.Battle[i][0],
                maxscorerectl = r.Battle[i][1],
                maxscorekill = r.Battle[i][2],
                maxscoreclickcomb = r.Battle[i][3],
                maxnumclick = r.Battle[i][4],
            };
            return new PB_BattleInfo
            {
                selfday = one(0), selfweek = one(1), selfhistory = one(2),
                singleday = one(3), singleweek = one(4), singlehistory = one(5),
                groupday = one(6), groupweek = one(7), grouphistory = one(8),
            };
        }

        /// <summary>A role as a friend row (link null: as a stranger); remark is never null.</summary>
        public PB_FriendInfo FriendInfo(RoleData r, FriendLink link)
        {
            return new PB_FriendInfo
            {
                userid = r.Id,
                name = r.Name,
                lv = r.Lv,
                useicon = r.UseIcon,
                remark = link == null ? "" : link.Remark ?? "",
                relation = link == null ? 0 : link.Relation,
                state = r.State,
                lasttime = link == null || link.LastTime == 0 ? r.LastLogoff : link.LastTime,
                istop = link == null ? 0 : link.IsTop,
                isnotinterrupt = link == null ? 0 : link.IsNotInterrupt,
                ismessagenotify = 0,
            };
        }

        public PB_Guard Guard(RoleData from, long value)
        {
            return new PB_Guard { guardvalue = value, name = from.Name, id = from.Id, icon = from.UseIcon, lv = from.Lv };
        }

        /// <summary>Guards of a role: its givers by total guard value, highest first.</summary>
        public List<PB_Guard> GuardList(RoleData r)
        {
            return r.Received.GroupBy(g => g.From)
                .Select(g => new { from = Role(g.Key), value = g.Sum(x => GuardValueOf(x)) })
                .Where(x => x.from != null)
                .OrderByDescending(x => x.value)
                .Select(x => Guard(x.from, x.value)).ToList();
        }

        /// <summary>Gift records received, oldest first (the client reverses them).</summary>
        public List<PB_GuardRecord> RecordList(RoleData r)
        {
            return r.Received.Where(g => Role(g.From) != null)
                .Select(g => new PB_GuardRecord { gifttype = g.GiftId, giftnum = g.Num, largesstime = g.Time, guardinfo = Guard(Role(g.From), GuardValueOf(g)) })
                .ToList();
        }

        /// <summary>Another player's card (20006 and black list rows); responseType 1 = full profile.</summary>
        public PB_OtherPlayerInfo OtherInfo(RoleData r, long responseType)
        {
            var o = new PB_OtherPlayerInfo
            {
                userid = r.Id,
                name = r.Name,
                lv = r.Lv,
                sextype = r.SexType,
                useicon = r.UseIcon,
                thumbuptime = r.ThumbUp,
                relation = 0,
                lvhistory = r.LvHistory,
                skins = r.Skins.Count,
                goldtoday = r.GoldToday,
                responseType = responseType,
                battleinfo = BattleInfo(r),
                state = r.State,
                glamour = r.Glamour,
                guardvalue = r.GuardValue,
            };
            o.guardlist.AddRange(GuardList(r));
            o.recordlist.AddRange(RecordList(r));
            return o;
        }

        public PB_SocialInfo SocialInfo(RoleData r)
        {
            var s = new PB_SocialInfo { guardvalue = r.GuardValue };
            foreach (var f in r.Friends)
            {
                var other = Role(f.Key);
                if (other != null)
                    s.friendlist.Add(FriendInfo(other, f.Value));
            }
            foreach (long b in r.Black)
            {
                var other = Role(b);
                if (other != null)
                    s.blacklist.Add(new PB_OtherPlayerInfo { userid = other.Id, name = other.Name, lv = other.Lv, useicon = other.UseIcon, state = other.State });
            }
            s.guardlist.AddRange(GuardList(r));
            s.recordlist.AddRange(RecordList(r));
            return s;
        }
    }
}
