/*
 * Wraps a single 64-bit userdata value as field 1 of a packet. PacketBase gets its one reader and
 * one writer through the two map methods.
 */
using ProtoBuf;
using System;

namespace PBMessage
{
    public class PB_Request : PacketBase
    {
        /// <summary>
        /// A plain Int64, so it reads as 0 until it is set or read, and there is always a value to
        /// write.
        /// </summary>
        private Int64 _userdata;

        public PB_Request() { }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Request_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Request_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_Request();
        }

        //  required属性
        public Int64 userdata
        {
            get { return this._userdata; }
            set { this._userdata = value; }
        }

        /// <summary>
        /// The single reader at index 0 fills field 1; each call overwrites the value.
        /// </summary>
        private static ReadHandle[] _PB_Request_readers = new ReadHandle[] {
        (ProtoReader r, PacketBase p) => { ((PB_Request)p)._userdata = (long)PacketBase.ReadInt64(r); }
        };

        private static WriteHandle[] _PB_Request_writers = new WriteHandle[] {
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteInt64(1, ((PB_Request)p)._userdata, w, false);
        }
        };

    }
}
