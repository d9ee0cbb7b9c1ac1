/*
 * Wraps one command as an integer type code plus three nested payloads, Rhythm, Relive and Skill,
 * at protobuf fields 2 to 4. Nothing here ties the type value to which payload is filled. Each
 * payload is read into a new object when its field arrives and is written through WriteSubItem.
 * PB_Frame_Data collects these commands in a list.
 */
using ProtoBuf;
namespace PBMessage
{
    public class PB_Command : PacketBase
    {
        /// <summary>
        /// This is a plain int, not a nullable, so it defaults to 0 and its writer passes no
        /// trailing true argument.
        /// </summary>
        int _type;
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        PB_Command_Rhythm _command_Rhythm;
        public PB_Command_Rhythm command_Rhythm
        {
            get { return _command_Rhythm; }
            set { _command_Rhythm = value; }
        }
        PB_Command_Relive _command_Relive;
        public PB_Command_Relive command_Relive
        {
            get { return _command_Relive; }
            set { _command_Relive = value; }
        }
        PB_Command_Skill _command_Skill;
        public PB_Command_Skill command_Skill
        {
            get { return _command_Skill; }
            set { _command_Skill = value; }
        }
        public PB_Command()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Command_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Command_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_Command();
        }

        /// <summary>
        /// There are four readers, with index equal to field number minus one and no gaps. Each
        /// sub-message reader builds a fresh instance and casts the result of ReadSubItem back to
        /// its type.
        /// </summary>
        static ReadHandle[] _PB_Command_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_Command)p)._type = ReadInt32(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_Command)p)._command_Rhythm = (PB_Command_Rhythm)new PB_Command_Rhythm().ReadSubItem(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_Command)p)._command_Relive = (PB_Command_Relive)new PB_Command_Relive().ReadSubItem(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_Command)p)._command_Skill = (PB_Command_Skill)new PB_Command_Skill().ReadSubItem(r); }
		        };
        
        /// <summary>
        /// Payloads are written as sub-items 2 to 4 in table order, after the type code at field 1.
        /// </summary>
        static WriteHandle[] _PB_Command_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt32(1, ((PB_Command)p)._type, w); },
			        (ProtoWriter w, PacketBase p) => { WriteSubItem(((PB_Command)p)._command_Rhythm, 2, w); },
			        (ProtoWriter w, PacketBase p) => { WriteSubItem(((PB_Command)p)._command_Relive, 3, w); },
			        (ProtoWriter w, PacketBase p) => { WriteSubItem(((PB_Command)p)._command_Skill, 4, w); }
		        };
    }
}
