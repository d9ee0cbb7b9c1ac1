/*
 * Wraps one TCP socket that connects, receives framed packets and sends packets asynchronously,
 * and passes every outcome through a synchronized event queue. The asynchronous socket callbacks
 * never raise the public events themselves. Instead they enqueue NetEvent items, and OnUpdate
 * later dequeues them and raises ConnectEvent, PacketEvent, ErrorEvent or CloseEvent on whatever
 * thread calls it. Receiving is a chain of StartRecive and HandleRead calls that fills packetRead,
 * first with a header of NETPACKET_HEAD_LEN bytes and then with the body length that header names.
 * No event reaches a listener unless OnUpdate is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using JALVAVEL;

namespace Net
{
    public class NetSession
    {
        //网络相关错误
        public const int ERR_UNKNOW = 0;                //#网络未知错误
        /// <summary>
        /// These codes travel as stat in Error events and become the first argument of ErrorEvent.
        /// </summary>
        public const int ERR_CONNECT = 1;               //#连接错误
        public const int ERR_READ = 2;                  //#读取错误
        public const int ERR_WRITE = 3;                 //#写错误
        public const int ERR_CLOSE = 4;                 //#关闭时发生错误


        public Socket socket { get { return socket_; } }
        /// <summary>
        /// Mirrors Socket.Connected, which reports the state as of the socket's last operation.
        /// </summary>
        public bool IsConnected { get { return socket.Connected; } }

        /// <summary>
        /// Raised only from OnUpdate, with the object returned by packetRead.Unpack.
        /// </summary>
        public System.Action<NetPacket> PacketEvent;
        public System.Action<int, string> ErrorEvent;
        public System.Action CloseEvent;
        /// <summary>
        /// The bool is true when the connect succeeded; the string holds the exception text on
        /// failure and is null on success.
        /// </summary>
        public System.Action<bool, string> ConnectEvent;

        private Socket socket_ = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        /// <summary>
        /// A single buffer reused for every incoming packet; receives are chained one after
        /// another, so only one fills it at a time.
        /// </summary>
        private NetPacket packetRead = new NetPacket(0);        //进待读取处理用

        /// <summary>
        /// Synchronized because socket callbacks enqueue from I/O threads while OnUpdate dequeues
        /// on the caller's thread.
        /// </summary>
        private Queue events = Queue.Synchronized(new Queue()); //同步处理队列
        public void Connect(string ip, int port)
        {
            // Returns at once; the result arrives later as a Connect event queued by OnConnect.
            socket.BeginConnect(ip, port, OnConnect, socket);
        }

        private void OnConnect(IAsyncResult result)
        {
            try
            {
                // Throws SocketException when the connection attempt failed.
                socket.EndConnect(result);

                events.Enqueue(new NetEvent() { eventType = NetEventType.Connect, stat = 0 });

                // Clears leftover data before the first header read starts.
                packetRead.Reset();
                StartRecive(0, NetPacket.NETPACKET_HEAD_LEN);
            }
            catch (SocketException exp)
            {
                // Close returns early here because the socket is not connected, so no Close event
                // comes ahead of this failed Connect event.
                Close();
                events.Enqueue(new NetEvent() { eventType = NetEventType.Connect, stat = 1, data = "connect exception:" + exp.ToString() });
            }
        }

        public void OnUpdate()
        {
            //更新消息队列
            int i = 0;
            // Takes a snapshot of the count, so events enqueued while handlers run wait for the
            // next call instead of extending this loop.
            int count = events.Count;
            while (i++ < count)
            {
                NetEvent ne = events.Dequeue() as NetEvent;
                if (ne == null)
                    continue;
                switch (ne.eventType)
                {
                    case NetEventType.Connect:
                        if (ConnectEvent != null)
                            ConnectEvent(ne.stat == 0, ne.data as string);
                        break;
                    case NetEventType.Packet:
                        if (PacketEvent != null)
                            PacketEvent(ne.data as NetPacket);
                        break;
                    case NetEventType.Error:
                        if (ErrorEvent != null)
                            ErrorEvent(ne.stat, ne.data as string);
                        break;
                    case NetEventType.Close:
                        if (CloseEvent != null)
                            CloseEvent();
                        break;

                }
            }
        }

        public void Close()
        {
            // Socket errors during shutdown are logged, while ObjectDisposedException and any
            // other exception are swallowed.
            try
            {
                // Closing a session that is not connected does nothing and queues no Close event.
                if (IsConnected == false)
                    return;
                socket_.Shutdown(SocketShutdown.Both);
                socket_.Close();
                // Queued only after shutdown and close both returned without throwing.
                events.Enqueue(new NetEvent() { eventType = NetEventType.Close });

            }
            catch (SocketException exp)
            {

                Logger.LogError("Close Exception:" + exp.ToString());
            }
            catch(ObjectDisposedException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Close runs first, so a connected session gets a Close event queued ahead of the Error
        /// event.
        /// </summary>
        private void handleError(int type, string desc)
        {
            Close();
            events.Enqueue(new NetEvent() { eventType = NetEventType.Error, stat = type, data = desc });
        }

        private void StartRecive(int pos, int len)
        {
            // pos is where the next received bytes go in packetRead: 0 for a new header,
            // NETPACKET_HEAD_LEN for a body, or the point reached by a partial read.
            packetRead.wpos = pos;

            // The buffer holds exactly the bytes still needed, and HandleRead compares the
            // received count with its length to detect a short read.
            byte[] bbuffer = new byte[len];
            try
            {
                // The socket travels with the buffer as state, so HandleRead can ignore a
                // completion that belongs to a socket other than socket_.
                socket_.BeginReceive(bbuffer, 0, len, 0,
                    HandleRead, new object[] { socket_, bbuffer });
            }
            catch (SocketException exp)
            {
                handleError(ERR_READ, "StartRecive Exception:" + exp.ToString());
            }
        }

        private void HandleRead(IAsyncResult result)
        {
            object[] objs = result.AsyncState as object[];
            try
            {
                SocketError error;
                int ret = (objs[0] as Socket).EndReceive(result, out error);

                // A completion for a socket that is no longer socket_ is dropped without touching
                // packetRead.
                if (socket_ != (objs[0] as Socket))
                    return;

                // The received bytes are copied into packetRead before deciding whether more are
                // needed.
                packetRead.WriteBuffer(objs[1] as byte[], ret);
                if (ret < (objs[1] as byte[]).Length)
                {
                    if (error == SocketError.Success)
                    {
                        //对端关闭连接
                        if (ret == 0)
                        {
                            Close();
                            return;
                        }

                        // On a short read, only the remainder is requested. For example, if 10
                        // body bytes were asked for and 4 arrived, the next receive asks for 10 -
                        // 4 = 6 bytes at packetRead.wpos.
                        StartRecive(packetRead.wpos, (objs[1] as byte[]).Length - ret);
                    }
                    else
                        handleError(ERR_READ, "Read Error! " + ret + " get," + (objs[1] as byte[]).Length + " need.");
                    return;
                }

                // A size equal to the header length means the header has just completed, because a
                // finished body always leaves size above it.
                if (packetRead.size == NetPacket.NETPACKET_HEAD_LEN)
                {
                    int result3 = packetRead.DecodeHeader();
                    if (result3 != (int)NetRetType.OK)
                    {
                        handleError(ERR_READ, "DecodeHeader Error!" + result3);
                        return;
                    }

                    // With a zero-length body the packet is already complete and falls through to
                    // dispatch.
                    if (packetRead.bodyLength > 0)
                    {
                        StartRecive(NetPacket.NETPACKET_HEAD_LEN, packetRead.bodyLength);
                        return;
                    }
                }

                // Unpack reads from just past the header.
                packetRead.rpos = NetPacket.NETPACKET_HEAD_LEN;
                // Packets with opcode 0 are consumed from the stream but never dispatched.
                if (packetRead.opcode != 0)
                    events.Enqueue(new NetEvent() { eventType = NetEventType.Packet, data = packetRead.Unpack() });

                // Resetting and immediately starting the next header read keeps exactly one
                // receive outstanding.
                packetRead.Reset();
                StartRecive(0, NetPacket.NETPACKET_HEAD_LEN);
            }
            catch (SocketException exp)
            {
                // Errors from a replaced socket are ignored, while errors on the current one close
                // it and raise ERR_READ. An ObjectDisposedException, such as when Close runs
                // during a pending receive, is swallowed.
                if (socket_ != (objs[0] as Socket))
                    return;
                handleError(ERR_READ, "HandleRead exception: " + exp.ToString());
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public int SendPacket(NetPacket pkt)
        {
            // Returns NetRetType.ERR without packing anything when the session is not connected.
            if (socket_ == null || IsConnected == false)
                return (int)NetRetType.ERR;

            // Pack fills the packet, and bodyLength is then derived from the total size; for
            // example, a size of NETPACKET_HEAD_LEN + 20 gives a body length of 20.
            pkt.Pack();
            if (0 == pkt.size)
                pkt.bodyLength = 0;
            else
                pkt.bodyLength = pkt.size - NetPacket.NETPACKET_HEAD_LEN;

            // The header is encoded only after bodyLength is set, so it carries the final length.
            pkt.EncodeHeader();
            byte[] buff = pkt.ToBuffer();

            try
            {
                // Sends pkt.size bytes of the buffer; errors during completion surface later
                // through HandleWrite, not through this return value.
                socket_.BeginSend(buff, 0, pkt.size, 0, HandleWrite, socket_);
            }
            catch (SocketException exp)
            {
                handleError(ERR_WRITE, "SendPacket Exception:" + exp.ToString());
                return (int)NetRetType.SEND_ERR;
            }
            catch(ObjectDisposedException)
            {
                Logger.LogWarning("send packet after close");
                return (int)NetRetType.OBJECT_DISPOSABLE;
            }
            return (int)NetRetType.OK;
        }

        private void HandleWrite(IAsyncResult result)
        {
            try
            {
                (result.AsyncState as Socket).EndSend(result);
            }
            catch (SocketException exp)
            {
                // Send errors on a socket that has been replaced are ignored; otherwise the
                // session closes and raises ERR_WRITE.
                if (socket_ != (result.AsyncState as Socket))
                    return;
                handleError(ERR_WRITE, "HandleWrite Exception:" + exp.ToString());
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
