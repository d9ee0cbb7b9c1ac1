/*
 * Skill command payload holding two 64-bit values, id and skillid, at protobuf fields 1 and 2,
 * which PB_Command nests as field 4. Both are plain longs, so an unset value and zero look the
 * same.
 */
using ProtoBuf;
namespace PBMessage
{
    public class PB_Command_Skill : PacketBase
    {
        long _id;
        public long id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Like id, this has no nullable backing, and its writer passes no trailing flag argument.
        /// </summary>
        long _skillid;
        public long skillid
        {
            get { return _skillid; }
            set { _skillid = value; }
        }
        public PB_Command_Skill()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Command_Skill_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Command_Skill_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_Command_Skill();
        }

        /// <summary>
        /// Reader index 0 fills id and index 1 fills skillid, matching writer field numbers 1 and
        /// 2.
        /// </summary>
        static ReadHandle[] _PB_Command_Skill_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_Command_Skill)p)._id = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_Command_Skill)p)._skillid = ReadInt64(r); }
		        };
        
        static WriteHandle[] _PB_Command_Skill_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt64(1, ((PB_Command_Skill)p)._id, w); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(2, ((PB_Command_Skill)p)._skillid, w); }
		        };
    }
}
