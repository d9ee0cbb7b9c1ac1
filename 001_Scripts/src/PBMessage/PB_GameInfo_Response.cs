/*
 * Holds a game-state snapshot: the current frame, a countdown and total time, a list of fighting
 * roles, a list of integer speeds, a rank seed and a list of PB_Frame_Data entries. Field numbers
 * run from 1 to 8 with 5 unused, and both tables keep a null at slot 4 so that later entries stay
 * at field number minus one. The three list fields are filled by appending one element per
 * occurrence read, and are written back as one field per element.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace PBMessage
{
    public class PB_GameInfo_Response : PacketBase
    {
        /// <summary>
        /// frame is a plain long defaulting to 0, while countdown, alltime and rankseed below are
        /// nullable and read as 0 when unset.
        /// </summary>
        long _frame;
        public long frame
        {
            get { return _frame; }
            set { _frame = value; }
        }
        long? _countdown;
        public long countdown
        {
            get { return _countdown.HasValue ? _countdown.Value : 0; }
            set { _countdown = value; }
        }
        long? _alltime;
        public long alltime
        {
            get { return _alltime.HasValue ? _alltime.Value : 0; }
            set { _alltime = value; }
        }
        List<PB_RoleFightInfo_2> _fightroles = new List<PB_RoleFightInfo_2>();
        public List<PB_RoleFightInfo_2> fightroles
        {
            get { return _fightroles; }
            set { _fightroles = value; }
        }
        /// <summary>
        /// Repeated int field 6 appends each value read, and the writer emits one WriteInt32 per
        /// element. A list of [3, 5], for example, produces two field-6 entries in that order.
        /// </summary>
        List<int> _speed = new List<int>();
        public List<int> speed
        {
            get { return _speed; }
            set { _speed = value; }
        }
        int? _rankseed;
        public int rankseed
        {
            get { return _rankseed.HasValue ? _rankseed.Value : 0; }
            set { _rankseed = value; }
        }
        /// <summary>
        /// Each field-8 occurrence appends a new PB_Frame_Data, which in turn fills its own command
        /// list.
        /// </summary>
        List<PB_Frame_Data> _framedata = new List<PB_Frame_Data>();
        public List<PB_Frame_Data> framedata
        {
            get { return _framedata; }
            set { _framedata = value; }
        }
        public PB_GameInfo_Response()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_GameInfo_Response_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_GameInfo_Response_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_GameInfo_Response();
        }

        /// <summary>
        /// Slot 4 is null because field 5 is not part of this message. Removing it would move the
        /// speed reader to index 4 and the rankseed reader to index 5, off their field numbers 6
        /// and 7.
        /// </summary>
        static ReadHandle[] _PB_GameInfo_Response_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_GameInfo_Response)p)._frame = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_GameInfo_Response)p)._countdown = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_GameInfo_Response)p)._alltime = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_GameInfo_Response)p)._fightroles.Add((PB_RoleFightInfo_2)new PB_RoleFightInfo_2().ReadSubItem(r)); },
			        null,
			        (ProtoReader r, PacketBase p) => { ((PB_GameInfo_Response)p)._speed.Add(ReadInt32(r)); },
			        (ProtoReader r, PacketBase p) => { ((PB_GameInfo_Response)p)._rankseed = ReadInt32(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_GameInfo_Response)p)._framedata.Add((PB_Frame_Data)new PB_Frame_Data().ReadSubItem(r)); }
		        };
        
        /// <summary>
        /// The writers mirror the readers, and only the three repeated fields loop. Each of those
        /// lists must be non-null because its Count is read.
        /// </summary>
        static WriteHandle[] _PB_GameInfo_Response_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt64(1, ((PB_GameInfo_Response)p)._frame, w); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(2, ((PB_GameInfo_Response)p)._countdown, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(3, ((PB_GameInfo_Response)p)._alltime, w, true); },
			        (ProtoWriter w, PacketBase p) => { for(int n1=0; n1<((PB_GameInfo_Response)p)._fightroles.Count; n1++){ WriteSubItem(((PB_GameInfo_Response)p)._fightroles[n1], 4, w); }},
			        null,
			        (ProtoWriter w, PacketBase p) => { for(int n1=0; n1<((PB_GameInfo_Response)p)._speed.Count; n1++){ WriteInt32(6, ((PB_GameInfo_Response)p)._speed[n1], w); }},
			        (ProtoWriter w, PacketBase p) => { WriteInt32(7, ((PB_GameInfo_Response)p)._rankseed, w, true); },
			        (ProtoWriter w, PacketBase p) => { for(int n1=0; n1<((PB_GameInfo_Response)p)._framedata.Count; n1++){ WriteSubItem(((PB_GameInfo_Response)p)._framedata[n1], 8, w); }}
		        };
    }
}
