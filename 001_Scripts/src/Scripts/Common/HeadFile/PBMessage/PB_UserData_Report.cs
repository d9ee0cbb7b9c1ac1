/*
 * Reports five device and account strings as fields 1 to 5 of one packet: device id, device name,
 * phone type, channel and user id. Reading and writing go through parallel static arrays whose
 * positions follow the field numbers, and PacketBase reaches them through fieldReadMap and
 * fieldWriteMap.
 */
using ProtoBuf;

namespace PBMessage
{
    public class PB_UserData_Report : PacketBase
    {
        /// <summary>
        /// All five start as null, and an unset one is handed to WriteString as null.
        /// </summary>
        private string _deviceid;
        private string _devicename;
        private string _phonetype;
        private string _channel;
        private string _userid;

        public PB_UserData_Report() { }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_UserData_Report_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_UserData_Report_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_UserData_Report();
        }

        //  required属性
        public string deviceid
        {
            get { return this._deviceid; }
            set { this._deviceid = value; }
        }
        public string devicename
        {
            get { return this._devicename; }
            set { this._devicename = value; }
        }
        public string phonetype
        {
            get { return this._phonetype; }
            set { this._phonetype = value; }
        }
        public string channel
        {
            get { return this._channel; }
            set { this._channel = value; }
        }
        public string userid
        {
            get { return this._userid; }
            set { this._userid = value; }
        }

        /// <summary>
        /// Order is field order: deviceid at index 0 is field 1, so userid at index 4 is field 5.
        /// Keep this order in step with the writers' numbers.
        /// </summary>
        private static ReadHandle[] _PB_UserData_Report_readers = new ReadHandle[] {
        (ProtoReader r, PacketBase p) => { ((PB_UserData_Report)p)._deviceid = PacketBase.ReadString(r); },
        (ProtoReader r, PacketBase p) => { ((PB_UserData_Report)p)._devicename = PacketBase.ReadString(r); },
        (ProtoReader r, PacketBase p) => { ((PB_UserData_Report)p)._phonetype = PacketBase.ReadString(r); },
        (ProtoReader r, PacketBase p) => { ((PB_UserData_Report)p)._channel = PacketBase.ReadString(r); },
        (ProtoReader r, PacketBase p) => { ((PB_UserData_Report)p)._userid = PacketBase.ReadString(r); }
        };

        /// <summary>
        /// Each writer carries its field number explicitly, 1 through 5, so the numbers here and
        /// the reader order above must be changed together.
        /// </summary>
        private static WriteHandle[] _PB_UserData_Report_writers = new WriteHandle[] {
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteString(1, ((PB_UserData_Report)p)._deviceid, w, true);
        }
        ,
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteString(2, ((PB_UserData_Report)p)._devicename, w, true);
        }
        ,
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteString(3, ((PB_UserData_Report)p)._phonetype, w, true);
        }
        ,
        (ProtoWriter w, PacketBase p) =>
        {
            PacketBase.WriteString(4, ((PB_UserData_Report)p)._channel, w, true);
        }
        ,
        (ProtoWriter w, PacketBase p) =>
        {
            // Field 5 is the last; a sixth string would need both a reader at index 5 and a writer
            // using number 6.
            PacketBase.WriteString(5, ((PB_UserData_Report)p)._userid, w, true);
        }
        };

    }
}
