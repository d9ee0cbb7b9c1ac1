/*
 * Wraps one NetSession per connection attempt and adds reconnect scheduling, an authentication
 * gate for outgoing packets and a cache that holds one packet for resending. Connect builds a
 * fresh session and wires its events to OnConnect, OnClose, OnError and OnPacket. Those forward to
 * the public ConnectEvent, CloseEvent and PacketEvent and schedule reconnects. OnUpdate must be
 * called every frame: it pumps the session, fires a due reconnect and resends the cached packet
 * after authentication. The public events are invoked without null checks, so they must be
 * assigned before the first connection.
 */
using System;
using System.Collections.Generic;
using Shared;

namespace Net
{
    public class NetClient
    {
        public delegate void PacketHandler(NetPacket packet);

        private string ip;
        private int port;
        private NetSession session_;
        public bool authenticated = false;

        public const int MaxReconnectCount = 20;
        public System.Action<bool, string> ConnectEvent;
        public System.Action<NetPacket> PacketEvent;
        public System.Action CloseEvent;

        /// <summary>
        /// float.MaxValue means no reconnect is scheduled.
        /// </summary>
        private float nextConnectTime = float.MaxValue;
        private float now;
        private bool connecting;

        public Dictionary<int, PacketHandler> Handlers = new Dictionary<int, PacketHandler>();

        public bool reconnectUrgent = false;

        public int reconnectCount = 0;

        public ClientType clientType;

        public NetClient(ClientType clientType, string ip, int port)
        {
            this.clientType = clientType;
            this.ip = ip;
            this.port = port;
        }

        public NetClient(ClientType clientType)
        {
            this.clientType = clientType;
        }

        /// <summary>
        /// Unsubscribing keeps late events from an old session from reaching this client. The
        /// session itself is not closed here.
        /// </summary>
        private void clearSession()
        {
            if (session_ != null)
            {
                session_.ConnectEvent -= OnConnect;
                session_.CloseEvent -= OnClose;
                session_.ErrorEvent -= OnError;
                session_.PacketEvent -= OnPacket;
                session_ = null;
            }
        }

        public void Connect(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
            Connect();
        }

        public void Connect()
        {
            clearSession();
            // Every new connection starts unauthenticated. Until authenticated is set to true
            // again, SendPacket lets only the login and battle-server-load requests through.
            authenticated = false;
            session_ = new NetSession();
            session_.ConnectEvent += OnConnect;
            session_.CloseEvent += OnClose;
            session_.ErrorEvent += OnError;
            session_.PacketEvent += OnPacket;
            session_.Connect(ip, port);
        }

        private void OnConnect(bool stat, string msg)
        {
            ConnectEvent(stat, msg);
            // Success resets the retry count and the urgency and hides the connect window. Failure
            // increments the count and schedules another attempt after reconnectDelay.
            if (stat)
            {
                reconnectCount = 0;
                reconnectUrgent = false;
                NetConnectWindow.Hide();
            }
            else
            {
                reconnectCount++;
                ReConnect(reconnectDelay);
            }
        }

        private void OnClose()
        {
            JALVAVEL.Logger.Log("NetCLient.OnClose");
            clearSession();

            // CloseEvent fires after the session has been detached, so listeners see no active
            // session.
            CloseEvent();
            ReConnect(reconnectDelay);
        }

        private void OnError(int stat, string msg)
        {
            OnClose();
        }

        private void OnPacket(NetPacket pkt)
        {
            if (clientType == ClientType.Gate)
            {
                NetConnectWindow.Hide();
            }
            PacketEvent(pkt);
        }

        public void Close()
        {
            if (session_ != null)
            {
                session_.Close();
                clearSession();
            }
            else
            {
                // With no session, Close falls back to OnClose, which fires CloseEvent and asks
                // for a reconnect.
                OnClose();
            }
        }

        public void OnUpdate()
        {
            if (session_ != null)
            {
                session_.OnUpdate();
            }

            now = UnityEngine.Time.time;

            // A scheduled reconnect fires only once its time has passed and needReconnect is true.
            // The schedule is reset first, so each request triggers at most one attempt.
            if (now > nextConnectTime && needReconnect)
            {
                nextConnectTime = float.MaxValue;
                if (reconnectUrgent && clientType == ClientType.Battle)
                {
                    NetConnectWindow.Show(reconnectCount);
                }
                Connect(ip, port);
            }
            else if (session_ != null && session_.IsConnected && unsendPacket != null && authenticated)
            {
                SendPacket(unsendPacket);
            }
        }

        /// <summary>
        /// Math.Min keeps the earliest pending time. Example: with an attempt due at now+4,
        /// ReConnect(1) moves it to now+1, while ReConnect(8) leaves it alone. now is the time of
        /// the last OnUpdate, and nothing is scheduled while needReconnect is false.
        /// </summary>
        public void ReConnect(float delay)
        {
            if (connecting || !needReconnect)
            {
                return;
            }

            nextConnectTime = System.Math.Min(nextConnectTime, now + delay);
        }
        public NetPacket unsendPacket;

        public bool needReconnect = false;

        /// <summary>
        /// Returns 0 on success and 1 otherwise. Before authentication, other opcodes are cached
        /// when needCache is true and return 1 without scheduling a reconnect. Gate clients show
        /// the connect window after every send that reaches the session, and OnPacket hides it when
        /// the next packet arrives.
        /// </summary>
        public int SendPacket(NetPacket pkt)
        {
            if (!authenticated && pkt.opcode != (int)PBMessage.PBMessageID.MSG_LOGIN_REQUEST
                && pkt.opcode != (int)PBMessage.PBMessageID.MSG_CHANNELLOGIN_REQUEST
                && pkt.opcode != (int)PBMessage.PBMessageID.MSG_LOADBATTLESERVER_REQUEST)
            {
                reconnectUrgent = true;
                if (pkt.needCache)
                {
                    unsendPacket = pkt;
                }
                return 1;
            }

            // Without a session the status stays 1, so the failure path caches the packet and
            // schedules a reconnect in 1 second.
            int stat = 1;
            if (session_ != null)
            {
                stat = session_.SendPacket(pkt);
            }

            if (stat == 0)
            {
                if (pkt.needCache)
                {
                    unsendPacket = null;
                }
            }
            else
            {
                reconnectUrgent = true;
                if (pkt.needCache)
                {
                    unsendPacket = pkt;
                }
                ReConnect(1.0f);
            }

            if (clientType == ClientType.Gate)
            {
                NetConnectWindow.Show(reconnectCount);
            }
            return stat;
        }

        private float reconnectDelay
        {
            get
            {
                // 1 second after a failed send or an urgent state, otherwise 4 seconds.
                return reconnectUrgent ? 1.0f : 4.0f;
            }
        }
    }
}
