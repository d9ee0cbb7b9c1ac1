/*
 * Holds the kill-report fields of a battle message and maps each one to a protobuf field number
 * for the PacketBase read and write machinery. There are six 64-bit identifiers and counters plus
 * a first-blood flag. The fieldReadMap and fieldWriteMap overrides hand the base class two static
 * delegate tables, so the class itself only supplies typed accessors and those tables. The tables
 * are shared by every instance, and each delegate casts the packet argument back to this type
 * before touching its fields.
 */
using ProtoBuf;
namespace PBMessage
{
    public class PB_BattleKillOthers_Response : PacketBase
    {
        /// <summary>
        /// Each numeric field is kept as a nullable, so an unset value and an explicit zero stay
        /// distinct internally. The getter still reports unset as 0, and any assignment through the
        /// setter, even of 0, marks the field as set. The same pattern repeats for the five fields
        /// below.
        /// </summary>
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
        long? _killscore;
        public long killscore
        {
            get { return _killscore.HasValue ? _killscore.Value : 0; }
            set { _killscore = value; }
        }
        long? _killallnum;
        public long killallnum
        {
            get { return _killallnum.HasValue ? _killallnum.Value : 0; }
            set { _killallnum = value; }
        }
        long? _killnownum;
        public long killnownum
        {
            get { return _killnownum.HasValue ? _killnownum.Value : 0; }
            set { _killnownum = value; }
        }
        long? _killoncenum;
        public long killoncenum
        {
            get { return _killoncenum.HasValue ? _killoncenum.Value : 0; }
            set { _killoncenum = value; }
        }
        /// <summary>
        /// Unlike the counters, the flag has no unset state and defaults to false, and its writer
        /// passes no trailing true argument.
        /// </summary>
        bool _isfirstblood;
        public bool isfirstblood
        {
            get { return _isfirstblood; }
            set { _isfirstblood = value; }
        }
        public PB_BattleKillOthers_Response()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_BattleKillOthers_Response_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_BattleKillOthers_Response_writers;
        }
        /// <summary>
        /// Returns a fresh, empty instance typed as PacketBase.
        /// </summary>
        public static PacketBase CreatePacket()
        {
            return new PB_BattleKillOthers_Response();
        }

        /// <summary>
        /// The reader table is indexed by field number minus one. Entries 0 to 5 fill fields 1 to
        /// 6, and the two nulls stand for field numbers 7 and 8, which this message does not use.
        /// The last entry, at index 8, reads field 9 into the first-blood flag. Dropping the nulls
        /// would shift that reader onto the wrong slot.
        /// </summary>
        static ReadHandle[] _PB_BattleKillOthers_Response_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKillOthers_Response)p)._killerid = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKillOthers_Response)p)._bekilledid = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKillOthers_Response)p)._killscore = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKillOthers_Response)p)._killallnum = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKillOthers_Response)p)._killnownum = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKillOthers_Response)p)._killoncenum = ReadInt64(r); },
			        null,
			        null,
			        (ProtoReader r, PacketBase p) => { ((PB_BattleKillOthers_Response)p)._isfirstblood = ReadBoolean(r); }
		        };
        
        /// <summary>
        /// The writer table uses the same layout, but each entry names its field number explicitly,
        /// so positions here must stay aligned with the reader table. The nullable counters are
        /// passed as long? with a true argument, while the bool is passed as it is.
        /// </summary>
        static WriteHandle[] _PB_BattleKillOthers_Response_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt64(1, ((PB_BattleKillOthers_Response)p)._killerid, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(2, ((PB_BattleKillOthers_Response)p)._bekilledid, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(3, ((PB_BattleKillOthers_Response)p)._killscore, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(4, ((PB_BattleKillOthers_Response)p)._killallnum, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(5, ((PB_BattleKillOthers_Response)p)._killnownum, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(6, ((PB_BattleKillOthers_Response)p)._killoncenum, w, true); },
			        null,
			        null,
			        (ProtoWriter w, PacketBase p) => { WriteBoolean(9, ((PB_BattleKillOthers_Response)p)._isfirstblood, w); }
		        };
    }
}
