/*
 * Carries a battle kill as two 64-bit identifiers plus a nested PB_CubeInfo, serialized as
 * protobuf fields 1 to 3 through the PacketBase delegate tables. The identifiers use nullable
 * backing fields that read as 0 when unset. The cube is a plain reference that stays null until it
 * is assigned or read.
 */
using ProtoBuf;
namespace PBMessage
{
    public class PB_BattleKill_Request : PacketBase
    {
        long? _killerid;
        public long killerid
        {
            get { return _killerid.HasValue ? _killerid.Value : 0; }
            set { _killerid = value; }
        }
        long? _bekilledid;
        public long bekilledid
        {
            get { return _bekilledid.HasValue ? _bekilledid.Value : 0; }
            set { _bekilledid = value; }
        }
        /// <summary>
        /// This is a nested message: its reader always builds a new PB_CubeInfo and replaces any
        /// previous reference rather than merging into it.
        /// </summary>
        PB_CubeInfo _cube;
        public PB_CubeInfo cube
        {
            get { return _cube; }
            set { _cube = value; }
        }
        public PB_BattleKill_Request()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_BattleKill_Request_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_BattleKill_Request_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_BattleKill_Request();
        }

        static ReadHandle[] _PB_BattleKill_Request_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKill_Request)p)._killerid = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKill_Request)p)._bekilledid = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKill_Request)p)._cube = (PB_CubeInfo)new PB_CubeInfo().ReadSubItem(r); }
		        };
        
        /// <summary>
        /// The table order matches the reader table, with index equal to field number minus one;
        /// the cube goes out as sub-item field 3 through WriteSubItem.
        /// </summary>
        static WriteHandle[] _PB_BattleKill_Request_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt64(1, ((PB_BattleKill_Request)p)._killerid, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(2, ((PB_BattleKill_Request)p)._bekilledid, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteSubItem(((PB_BattleKill_Request)p)._cube, 3, w); }
		        };
    }
}
