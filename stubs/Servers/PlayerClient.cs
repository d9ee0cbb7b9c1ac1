// Stand-in for another player's game client, for tests: it speaks the game protocol to the game server stand-in
// (the client's NetPacket framing, the game's own PB classes), e.g. a second player who logs in, chats or invites.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Net;
using PBMessage;

namespace Servers
{
    public class PlayerClient : IDisposable
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly BlockingCollection<NetPacket> inbox = new BlockingCollection<NetPacket>();
        /// <summary>Every packet received, in order (WaitFor skips over packets but they stay here).</summary>
        public readonly List<NetPacket> Received = new List<NetPacket>();
        public PB_Login_Response LoginData;

        public PlayerClient(string host = GameServer.Host, int port = GameServer.Port)
        {
            client = new TcpClient(host, port) { NoDelay = true };
            stream = client.GetStream();
            Task.Run(ReadLoop);
        }

        public bool Connected { get { return !inbox.IsAddingCompleted; } }

        public void Send(int opcode, PacketBase body)
        {
            var pkt = NetPacket.NewPBPacket(opcode, body ?? new PB_Request());
            pkt.bodyLength = pkt.size - NetPacket.HeaderLength;
            pkt.EncodeHeader();
            byte[] bytes = pkt.ToBuffer();
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The next packet of that opcode (others are skipped), or null after the timeout.</summary>
        public NetPacket WaitFor(int opcode, int timeoutMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            NetPacket p;
            while (inbox.TryTake(out p, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
                if (p.opcode == opcode)
                    return p;
            return null;
        }

        /// <summary>Account login (10001 → 10002); throws on an errcode.</summary>
        public PB_Login_Response Login(string account, string password)
        {
            Send(PBMessageID.MSG_LOGIN_REQUEST, new PB_Login_Request { account = account, passwd = password, battleversion = 1 });
            var p = WaitFor(PBMessageID.MSG_LOGIN_RESPONSE);
            if (p == null)
                throw new TimeoutException("no login reply");
            if (p.errcode != 0)
                throw new InvalidOperationException("login errcode " + p.errcode);
            return LoginData = p.DecodePB<PB_Login_Response>();
        }

        async Task ReadLoop()
        {
            var head = new byte[NetPacket.HeaderLength];
            try
            {
                while (true)
                {
                    await stream.ReadExactlyAsync(head, 0, head.Length);
                    var pkt = new NetPacket(0);
                    pkt.WriteBuffer(head);
                    pkt.DecodeHeader();
                    if (pkt.bodyLength > 0)
                    {
                        var body = new byte[pkt.bodyLength];
                        await stream.ReadExactlyAsync(body, 0, body.Length);
                        pkt.WriteBuffer(body);
                    }
                    pkt.rpos = NetPacket.HeaderLength;
                    lock (Received)
                        Received.Add(pkt);
                    inbox.Add(pkt);
                }
            }
            catch (Exception)
            {
            }
            inbox.CompleteAdding();
        }

        public void Dispose()
        {
            try { client.Close(); } catch (Exception) { }
        }
    }
}
