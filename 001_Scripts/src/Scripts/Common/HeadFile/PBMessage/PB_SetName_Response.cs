/*
 * Mirrors PB_SetName_Request with the same single string in field 1, read and written the same
 * way, so both classes produce the same encoding for the same name.
 */
using ProtoBuf;

namespace PBMessage
{
    public class PB_SetName_Response : PacketBase
    {
        /// <summary>
        /// Null by default; reading replaces it, and writing sends it as field 1.
        /// </summary>
        private string _name;

        public PB_SetName_Response() { }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_SetName_Response_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_SetName_Response_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_SetName_Response();
        }

        //  required属性
        public string name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Assigns rather than appends, so a second call overwrites the first value.
        /// </summary>
        private static ReadHandle[] _PB_SetName_Response_readers = new ReadHandle[] {
        (ProtoReader r, PacketBase p) => { ((PB_SetName_Response)p)._name = PacketBase.ReadString(r); }
        };

        private static WriteHandle[] _PB_SetName_Response_writers = new WriteHandle[] {
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteString(1, ((PB_SetName_Response)p)._name, w, true);
        }
        };

    }
}
