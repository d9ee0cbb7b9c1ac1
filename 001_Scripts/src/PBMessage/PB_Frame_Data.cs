/*
 * Groups the commands for one frame: a frame number at field 1 and any number of PB_Command
 * entries at repeated field 2. PB_GameInfo_Response holds a list of these, so game info carries
 * frames, each frame carries commands, and each command carries its nested payloads.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace PBMessage
{
    public class PB_Frame_Data : PacketBase
    {
        long _frame;
        public long frame
        {
            get { return _frame; }
            set { _frame = value; }
        }
        /// <summary>
        /// The list starts empty, and each field-2 occurrence that is read appends one new
        /// PB_Command, keeping arrival order.
        /// </summary>
        List<PB_Command> _commands = new List<PB_Command>();
        public List<PB_Command> commands
        {
            get { return _commands; }
            set { _commands = value; }
        }
        public PB_Frame_Data()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Frame_Data_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Frame_Data_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_Frame_Data();
        }

        static ReadHandle[] _PB_Frame_Data_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_Frame_Data)p)._frame = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_Frame_Data)p)._commands.Add((PB_Command)new PB_Command().ReadSubItem(r)); }
		        };
        
        /// <summary>
        /// Writes the frame number, then one field-2 sub-item per command; an empty list writes no
        /// field 2 at all.
        /// </summary>
        static WriteHandle[] _PB_Frame_Data_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt64(1, ((PB_Frame_Data)p)._frame, w); },
			        (ProtoWriter w, PacketBase p) => { for(int n1=0; n1<((PB_Frame_Data)p)._commands.Count; n1++){ WriteSubItem(((PB_Frame_Data)p)._commands[n1], 2, w); }}
		        };
    }
}
