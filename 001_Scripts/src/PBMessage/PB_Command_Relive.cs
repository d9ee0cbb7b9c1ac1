/*
 * Relive command payload holding a single 64-bit id at protobuf field 1, nested inside PB_Command
 * as field 3.
 */
using ProtoBuf;
namespace PBMessage
{
    public class PB_Command_Relive : PacketBase
    {
        /// <summary>
        /// This is a non-nullable long defaulting to 0, so an unset id and an id of 0 cannot be
        /// told apart. It is written with WriteInt64 without a trailing flag argument.
        /// </summary>
        long _id;
        public long id
        {
            get { return _id; }
            set { _id = value; }
        }
        public PB_Command_Relive()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Command_Relive_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Command_Relive_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_Command_Relive();
        }

        static ReadHandle[] _PB_Command_Relive_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_Command_Relive)p)._id = ReadInt64(r); }
		        };
        
        /// <summary>
        /// Both tables have a single entry: reader index 0 and writer field number 1 refer to the
        /// same value.
        /// </summary>
        static WriteHandle[] _PB_Command_Relive_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt64(1, ((PB_Command_Relive)p)._id, w); }
		        };
    }
}
