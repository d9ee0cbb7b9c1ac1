/*
 * Describes a change in a character's motion through nine protobuf fields, numbered 1 to 9 with no
 * gaps, each mapping onto one slot of the reader and writer tables. The fields are role id, speed,
 * direction, height type, a position, the cube the move started from, a list of cubes being
 * seized, remaining time and total score. Scalars use nullable backing fields that read as 0 when
 * unset. The two nested messages are plain references, and seizingcubes is a list that reading
 * appends to.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace PBMessage
{
    public class PB_CharacterMotionChange : PacketBase
    {
        long? _roleid;
        public long roleid
        {
            get { return _roleid.HasValue ? _roleid.Value : 0; }
            set { _roleid = value; }
        }
        /// <summary>
        /// This float is read with ReadSingle and written with WriteSingle as field 2; when unset
        /// it reads as 0.
        /// </summary>
        float? _speed;
        public float speed
        {
            get { return _speed.HasValue ? _speed.Value : 0; }
            set { _speed = value; }
        }
        int? _direction;
        public int direction
        {
            get { return _direction.HasValue ? _direction.Value : 0; }
            set { _direction = value; }
        }
        int? _heighttype;
        public int heighttype
        {
            get { return _heighttype.HasValue ? _heighttype.Value : 0; }
            set { _heighttype = value; }
        }
        /// <summary>
        /// The position and the start cube are each replaced by a freshly read sub-item when their
        /// field arrives. They remain null if the field never appears.
        /// </summary>
        PB_Vector3 _pos;
        public PB_Vector3 pos
        {
            get { return _pos; }
            set { _pos = value; }
        }
        PB_CubeInfo _movestartcube;
        public PB_CubeInfo movestartcube
        {
            get { return _movestartcube; }
            set { _movestartcube = value; }
        }
        /// <summary>
        /// Repeated field 7 is created empty with the instance, so the reader can append to it
        /// without a null check. Assigning through the setter replaces the list, and the writer
        /// needs it to be non-null because it reads Count.
        /// </summary>
        List<PB_CubeInfo> _seizingcubes = new List<PB_CubeInfo>();
        public List<PB_CubeInfo> seizingcubes
        {
            get { return _seizingcubes; }
            set { _seizingcubes = value; }
        }
        long? _lefttime;
        public long lefttime
        {
            get { return _lefttime.HasValue ? _lefttime.Value : 0; }
            set { _lefttime = value; }
        }
        long? _scoreall;
        public long scoreall
        {
            get { return _scoreall.HasValue ? _scoreall.Value : 0; }
            set { _scoreall = value; }
        }
        public PB_CharacterMotionChange()
        {
        }
        
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_CharacterMotionChange_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_CharacterMotionChange_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_CharacterMotionChange();
        }

        /// <summary>
        /// The field-7 reader adds one cube per occurrence, so a message with three field-7 entries
        /// yields three list items in arrival order. Every other entry overwrites a single value.
        /// </summary>
        static ReadHandle[] _PB_CharacterMotionChange_readers = new ReadHandle[]{
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._roleid = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._speed = ReadSingle(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._direction = ReadInt32(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._heighttype = ReadInt32(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._pos = (PB_Vector3)new PB_Vector3().ReadSubItem(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._movestartcube = (PB_CubeInfo)new PB_CubeInfo().ReadSubItem(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._seizingcubes.Add((PB_CubeInfo)new PB_CubeInfo().ReadSubItem(r)); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._lefttime = ReadInt64(r); },
			        (ProtoReader r, PacketBase p) => { ((PB_CharacterMotionChange)p)._scoreall = ReadInt64(r); }
		        };
        
        /// <summary>
        /// The seizingcubes writer emits one field-7 sub-item per element, in list order, and
        /// writes nothing when the list is empty. The other entries each write a single field.
        /// </summary>
        static WriteHandle[] _PB_CharacterMotionChange_writers = new WriteHandle[]{
			        (ProtoWriter w, PacketBase p) => { WriteInt64(1, ((PB_CharacterMotionChange)p)._roleid, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteSingle(2, ((PB_CharacterMotionChange)p)._speed, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt32(3, ((PB_CharacterMotionChange)p)._direction, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt32(4, ((PB_CharacterMotionChange)p)._heighttype, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteSubItem(((PB_CharacterMotionChange)p)._pos, 5, w); },
			        (ProtoWriter w, PacketBase p) => { WriteSubItem(((PB_CharacterMotionChange)p)._movestartcube, 6, w); },
			        (ProtoWriter w, PacketBase p) => { for(int n1=0; n1<((PB_CharacterMotionChange)p)._seizingcubes.Count; n1++){ WriteSubItem(((PB_CharacterMotionChange)p)._seizingcubes[n1], 7, w); }},
			        (ProtoWriter w, PacketBase p) => { WriteInt64(8, ((PB_CharacterMotionChange)p)._lefttime, w, true); },
			        (ProtoWriter w, PacketBase p) => { WriteInt64(9, ((PB_CharacterMotionChange)p)._scoreall, w, true); }
		        };
    }
}
