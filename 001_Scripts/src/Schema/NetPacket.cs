/*
 * Defines the packet format for the game connection. A 14-byte header holds a 4-byte body length,
 * a 2-byte version, a 4-byte opcode and a 4-byte error code, and a protobuf body follows it.
 * NewPBPacket writes a message after the reserved header space. DecodePB reads the body back into
 * a message type. DecodeHeader and EncodeHeader read or write the header fields starting at
 * position 0. NetEvent is a plain holder for an event type, a status and a payload.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.IO;
using PBMessage;

namespace Net
{
    public class NetPacket : Shared.ByteBuffer
    {
        public static NetPacket NewPBPacket(int msgid, PacketBase pbmsg)
        {
            // The id is cast to ushort, so ids above 65535 wrap. A nonzero id makes the
            // constructor start writing at byte 14, leaving room for the header.
            NetPacket pkt = new NetPacket((ushort)msgid);
            using (MemoryStream ms = new MemoryStream())
            {
                using (ProtoBuf.ProtoWriter writer = new ProtoBuf.ProtoWriter(ms, null, null))
                {
                    pbmsg.Write(writer);
                }
                byte[] bytes = ms.ToArray();
                pkt.WriteBuffer(bytes);
            }
            return pkt;
        }

        public T DecodePB<T>() where T : PacketBase, new()
        {
            T pbmsg = new T();

            // Decodes only the bytes after the 14-byte header, as copied by GetData.
            using (MemoryStream ms = new MemoryStream(GetData()))
            {
                using (ProtoBuf.ProtoReader reader = new ProtoBuf.ProtoReader(ms, null, null))
                {
                    pbmsg.Read(reader);
                }
            }

            return pbmsg;
        }

        
        /// <summary>
        /// True by default, so NetClient keeps a failed or unauthenticated send for resending. A
        /// subclass can override this to opt out.
        /// </summary>
        public virtual bool needCache
        {
            get
            {
                return true;
            }
        }

        public const int VERSION = 1;
        public const int HeaderLength = 14;
        public const int NETPACKET_HEAD_LEN = HeaderLength;
        public const int SizeLength = 4;
        public const int VersionLength = 2;
        public const int OpcodeLength = 4;
        public const int ErrCodeLength = 4;
        public const int MaxBodyLength = 4096000;
        public NetPacket(ushort code = 0)
        {
            m_opcode = code;
            if (code == 0)
            {
                wpos = 0;
            }
            else
            {
                wpos = HeaderLength;
            }
        }

        /// <summary>
        /// The copy's read position starts at byte 14, so reads begin at the body. Its write
        /// position sits at the end of the copied bytes.
        /// </summary>
        public NetPacket(NetPacket source)
        {
            storage = new List<byte>(source.ToBuffer());
            m_errcode = source.m_errcode;
            m_opcode = source.m_opcode;
            wpos = source.size;
            rpos = HeaderLength;
        }

        public void Reset()
        {
            storage.RemoveRange(0, size);
        }

        public uint opcode
        {
            get
            {
                return m_opcode;
            }
        }

        public uint errcode
        {
            get
            {
                return m_errcode;
            }
        }
        private string m_token;
        protected UInt32 m_opcode;
        protected UInt32 m_errcode;

        public int bodyLength;

        /// <summary>
        /// 拆包
        /// </summary>
        /// <returns></returns>
        public int DecodeHeader()
        {
            // Reads from byte 0 in header order. The version value only advances the read
            // position. A body length over 4,096,000 is reset to 0 and returns 1; otherwise the
            // method returns 0.
            rpos = 0;
            bodyLength = this.ReadInt32();
            int v = this.ReadUInt16();
            m_opcode = this.ReadUInt32();
            m_errcode = this.ReadUInt32();

            //确保是我们要处理的数据
            if (bodyLength > MaxBodyLength)
            {
                bodyLength = 0;
                return 1;
            }
            return 0;
        }

        public void EncodeHeader()
        {
            // Rewinds and overwrites the first 14 bytes, leaving the write position at byte 14.
            // bodyLength must be set beforehand. The error code is always written as 0.
            wpos = 0;
            WriteInt32(bodyLength);
            WriteInt16(VERSION);
            WriteUInt32(opcode);
            WriteUInt32(0);
        }

        public virtual void Pack()
        {
        }

        public NetPacket Unpack()
        {
            NetPacket pkt = new NetPacket(this);
            return pkt;
        }

        public byte[] GetData()
        {
            // The body length is recomputed from the current size. Example: a size of 20 gives a
            // 6-byte body, copied from offset 14.
            bodyLength = size - HeaderLength;
            byte[] data = new byte[bodyLength];
            System.Array.ConstrainedCopy(buffer.ToArray(), HeaderLength, data, 0, bodyLength);
            return data;
        }
    }

    public class NetEvent
    {
        public NetEventType eventType;
        public int stat;
        public object data;
    }
}
