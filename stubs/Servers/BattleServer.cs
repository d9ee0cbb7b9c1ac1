// Stand-in for the battle server (the real one is not part of this project): TCP on 127.0.0.1:39100, the same
// NetPacket framing. The game server opens a room (token, players) and hands its address to the clients (20002).
// 20003 checks the token → 20004; 30010 → 30011 game info (players filled up with robots that every client's
// CharacterAI drives, one rank seed for all); 30013 when the countdown ends; a 30050 frame every 50 ms relaying the
// 30051/30052 commands of all clients, the sender's included; 100 ping answered at once; 30017 for a player who
// joins late; 30014 when the game time is over. The battle itself is computed by the clients (lockstep).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Net;
using PBMessage;

namespace Servers
{
    public class BattleRoom
    {
        public string Token;
        public int BattleType;
        public readonly List<PB_RoleFightInfo_2> Roles = new List<PB_RoleFightInfo_2>();
        public readonly List<Session> Players = new List<Session>();
        public readonly List<PB_Frame_Data> Frames = new List<PB_Frame_Data>();
        public readonly List<PB_Command> Pending = new List<PB_Command>();
        public int RankSeed;
        public long Frame;
        public long CountdownEnd;       // ms on the server clock; 0 until the first player asks for the game
        public bool Started, Ended;
        public long EndedAt;
        public PB_GameEndInfo_Report Result;     // the first report received (30101)

        public bool Has(long roleId) { return Roles.Any(r => r.userid == roleId); }
        public PB_BattleRoomInfo Info() { return new PB_BattleRoomInfo { token = Token, serveraddr = "127.0.0.1:" + BattleServer.Port, battletype = BattleType }; }
    }

    public class BattleServer
    {
        public const int Port = 39100;
        public const int FrameMs = 50;
        // Test settings: the length of a game and of the countdown before it.
        public static long GameTimeMs = 300000;
        public static long CountdownMs = 3000;
        // Players of a room: an individual match is filled up to 4, a team battle has 3 teams of the matched team's size.
        public const int SingleSize = 4;

        public readonly object Lock = new object();
        public readonly Dictionary<string, BattleRoom> Rooms = new Dictionary<string, BattleRoom>();
        readonly Random random = new Random();
        readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        TcpListener listener;
        CancellationTokenSource stop;
        long nextRobot = 900001;

        long NowMs { get { return clock.ElapsedMilliseconds; } }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            stop = new CancellationTokenSource();
            var l = listener;
            Task.Run(() => AcceptLoop(l));
            Task.Run(() => FrameLoop(stop.Token));
            StandIns.Log("[battle-server] listening on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            stop.Cancel();
            listener.Stop();
            lock (Lock)
            {
                foreach (var room in Rooms.Values)
                    foreach (var s in room.Players)
                        s.Close();
                Rooms.Clear();
            }
        }

        static PB_RoleFightInfo_2 Fighter(long id, string name, long lv, long skin, long icon, int color, int group, long skill, bool robot)
        {
            return new PB_RoleFightInfo_2
            {
                userid = id, name = name, lv = lv, useskin = skin, useicon = icon, pos = new PB_IntVector3(),
                color = color, groupid = group, speed = 0, isrobot = robot, skillid = skill
            };
        }

        /// <summary>Opens a room for the given roles (groups: one list per team; an individual match passes one list).</summary>
        public PB_BattleRoomInfo CreateRoom(int battleType, List<List<RoleData>> groups)
        {
            lock (Lock)
            {
                var room = new BattleRoom { Token = Guid.NewGuid().ToString("N"), BattleType = battleType, RankSeed = random.Next(1, int.MaxValue) };
                bool team = battleType == (int)Battle.BattleType.Group;
                int[] teamColors = { 4, 7, 9 };
                int size = team ? Math.Max(1, groups[0].Count) : SingleSize;
                int teams = team ? 3 : 1;
                int color = 2;
                for (int g = 0; g < teams; g++)
                {
                    var members = g < groups.Count ? groups[g] : new List<RoleData>();
                    for (int i = 0; i < Math.Max(size, members.Count); i++)
                    {
                        int c = team ? teamColors[g] : color++;
                        long skill = team ? 1 + random.Next(3) : 0;
                        if (i < members.Count)
                        {
                            var r = members[i];
                            room.Roles.Add(Fighter(r.Id, r.Name, r.Lv, r.UseSkin, r.UseIcon, c, team ? g + 1 : 0, team ? Math.Max(1, r.SkillId) : 0, false));
                        }
                        else
                        {
                            long id = nextRobot++;
                            room.Roles.Add(Fighter(id, "电脑" + (id % 1000), 1, 13000003, 14000001 + random.Next(7), c, team ? g + 1 : 0, skill, true));
                        }
                    }
                }
                Rooms[room.Token] = room;
                return room.Info();
            }
        }

        /// <summary>An individual match (20001): the open room that has not started yet (the role's own first), else a new one.</summary>
        public PB_BattleRoomInfo JoinSingle(RoleData role)
        {
            lock (Lock)
            {
                var open = Rooms.Values.Where(r => r.BattleType == (int)Battle.BattleType.Single && !r.Started && !r.Ended).OrderByDescending(r => r.Has(role.Id)).FirstOrDefault();
                if (open == null)
                    return CreateRoom((int)Battle.BattleType.Single, new List<List<RoleData>> { new List<RoleData> { role } });
                if (!open.Has(role.Id))
                {
                    var f = Fighter(role.Id, role.Name, role.Lv, role.UseSkin, role.UseIcon, 2 + open.Roles.Count % 9, 0, 0, false);
                    f.joinframe = open.Frame + 1;   // every client creates the newcomer at the same frame (lockstep)
                    open.Roles.Add(f);
                    SendAll(open, PBMessageID.MSG_BATTLE_RELIVE_NOTIFY, new PB_RoleRelive_Response { roleinfo = f });
                }
                return open.Info();
            }
        }

        public BattleRoom RoomOf(long roleId)
        {
            lock (Lock)
                return Rooms.Values.LastOrDefault(r => r.Has(roleId));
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
                    return;
                }
                var s = new Session(c);
                _ = Task.Run(() => ReadLoop(s));
            }
        }

        async Task ReadLoop(Session s)
        {
            var head = new byte[NetPacket.HeaderLength];
            BattleRoom room = null;
            try
            {
                while (!s.Closed)
                {
                    await s.Stream.ReadExactlyAsync(head, 0, head.Length);
                    var pkt = new NetPacket(0);
                    pkt.WriteBuffer(head);
                    if (pkt.DecodeHeader() != 0)
                        break;
                    if (pkt.bodyLength > 0)
                    {
                        var body = new byte[pkt.bodyLength];
                        await s.Stream.ReadExactlyAsync(body, 0, body.Length);
                        pkt.WriteBuffer(body);
                    }
                    pkt.rpos = NetPacket.HeaderLength;
                    lock (Lock)
                        room = Handle(s, room, pkt);
                }
            }
            catch (Exception)
            {
            }
            s.Close();
            lock (Lock)
                if (room != null)
                    room.Players.Remove(s);
        }

        BattleRoom Handle(Session s, BattleRoom room, NetPacket pkt)
        {
            int op = (int)pkt.opcode;
            if (op == PBMessageID.MSG_LOADBATTLESERVER_REQUEST)
            {
                var req = pkt.DecodePB<PB_LoadBattleServer_Request>();
                BattleRoom r;
                if (!Rooms.TryGetValue(req.token ?? "", out r) || r.Ended || !r.Has(req.userid))
                {
                    s.Send(PBMessageID.MSG_LOADBATTLESERVER_RESPONSE, null, Err.NoTeam);
                    return room;
                }
                s.Role = new RoleData { Id = req.userid };
                s.Send(PBMessageID.MSG_LOADBATTLESERVER_RESPONSE, null);
                return r;
            }
            if (room == null)
                return room;
            if (op == PBMessageID.MSG_BATTLE_STARTGAMR_REQUEST)
            {
                if (!room.Players.Contains(s))
                    room.Players.Add(s);
                if (room.CountdownEnd == 0)
                    room.CountdownEnd = NowMs + CountdownMs;
                var info = new PB_GameInfo_Response
                {
                    frame = room.Frame,
                    countdown = room.Started ? 0 : Math.Max(1, room.CountdownEnd - NowMs),
                    alltime = GameTimeMs,
                    rankseed = room.RankSeed,
                    speed = new List<int> { 1100, 600 },
                    fightroles = room.Roles,
                    framedata = room.Frames,
                };
                s.Send(PBMessageID.MSG_BATTLE_STARTGAMR_RESPONSE, info);
            }
            else if (op == PBMessageID.MSG_BATTLE_COMMAND_RHYTHM)
                room.Pending.Add(new PB_Command { type = (int)PB_CommandType.E_Rhythm, command_Rhythm = pkt.DecodePB<PB_Command_Rhythm>() });
            else if (op == PBMessageID.MSG_BATTLE_COMMAND_SKILL)
                room.Pending.Add(new PB_Command { type = (int)PB_CommandType.E_Skill, command_Skill = pkt.DecodePB<PB_Command_Skill>() });
            else if (op == PBMessageID.MSG_PING)
                s.Send(PBMessageID.MSG_PING, new PB_Request { userdata = room.Frame });
            return room;
        }

        void SendAll(BattleRoom room, int opcode, PacketBase body)
        {
            foreach (var s in room.Players.ToList())
                s.Send(opcode, body);
        }

        async Task FrameLoop(CancellationToken token)
        {
            long next = NowMs;
            while (!token.IsCancellationRequested)
            {
                next += FrameMs;
                long wait = next - NowMs;
                if (wait > 0)
                {
                    try { await Task.Delay((int)wait, token); } catch (TaskCanceledException) { return; }
                }
                lock (Lock)
                {
                    foreach (var room in Rooms.Values.ToList())
                        Tick(room);
                }
            }
        }

        void Tick(BattleRoom room)
        {
            if (room.Ended)
            {
                if (NowMs - room.EndedAt > 60000)
                    Rooms.Remove(room.Token);
                return;
            }
            if (!room.Started)
            {
                if (room.CountdownEnd == 0 || NowMs < room.CountdownEnd)
                    return;
                room.Started = true;
                SendAll(room, PBMessageID.MSG_BATTLE_GAMEREALSTART_NOTIFY, new PB_Response { userdata = GameTimeMs });
            }
            room.Frame++;
            var frame = new PB_Frame_Data { frame = room.Frame, commands = room.Pending.ToList() };
            room.Pending.Clear();
            room.Frames.Add(frame);
            SendAll(room, PBMessageID.MSG_BATTLE_FRAME_DATA, frame);
            if (room.Frame * FrameMs >= GameTimeMs)
            {
                room.Ended = true;
                room.EndedAt = NowMs;
                SendAll(room, PBMessageID.MSG_BATTLE_GAMEREALSTOP_NOTIFY, null);
            }
        }
    }
}
