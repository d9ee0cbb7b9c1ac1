/*
 * Holds one string, name, carried as field 1. The reader at index 0 fills it, and the writer emits
 * it under number 1 through PacketBase.
 */
using ProtoBuf;

namespace PBMessage
{
    public class PB_SetName_Request : PacketBase
    {
        /// <summary>
        /// Null until assigned or read; the writer passes whatever is here to WriteString.
        /// </summary>
        private string _name;

        public PB_SetName_Request() { }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_SetName_Request_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_SetName_Request_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_SetName_Request();
        }

        //  required属性
        public string name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Each call of this reader replaces _name, so if it runs twice, the later string wins.
        /// </summary>
        private static ReadHandle[] _PB_SetName_Request_readers = new ReadHandle[] {
        (ProtoReader r, PacketBase p) => { ((PB_SetName_Request)p)._name = PacketBase.ReadString(r); }
        };

        private static WriteHandle[] _PB_SetName_Request_writers = new WriteHandle[] {
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteString(1, ((PB_SetName_Request)p)._name, w, true);
        }
        };

    }
}
