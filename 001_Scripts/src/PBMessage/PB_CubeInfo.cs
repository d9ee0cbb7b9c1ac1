/*
 * Holds the state of one map cube as a protobuf message: status, integer position, the ids of the
 * seizing and seized roles, colour, current and pre-seizure height, submitted score and a dropped
 * item. PacketBase.Read fills it by looking up _PB_CubeInfo_readers at field number minus one.
 * PacketBase.WriteBase emits it by running _PB_CubeInfo_writers in array order. Every scalar is
 * backed by a nullable, so a field that was never set or received is left out when the message is
 * written, while its property still reads as zero.
 */
namespace PBMessage
{
	using System;
	using ProtoBuf;

/// <summary>
	/// 单挑地图信息
	/// </summary>
	public class PB_CubeInfo : PacketBase
    {
		/// <summary>
		/// 状态信息
		/// </summary>
		private System.Nullable<int> _cubestate;
		/// <summary>
		/// 坐标
		/// </summary>
		private PB_IntVector3 _pos;
		/// <summary>
		/// 攻击者id
		/// </summary>
		private System.Nullable<long> _seizingroleid;
		/// <summary>
		/// 被攻击者id
		/// </summary>
		private System.Nullable<long> _seizedroleid;
		/// <summary>
		/// 颜色
		/// </summary>
		private System.Nullable<int> _color;
		/// <summary>
		/// 高度
		/// </summary>
		private System.Nullable<int> _height;
		/// <summary>
		/// 被占领前高度
		/// </summary>
		private System.Nullable<int> _seizedheight;
		/// <summary>
		/// 提交积分
		/// </summary>
		private System.Nullable<float> _cubescore;
        /// <summary>
		/// 掉落物品
		/// </summary>
		private System.Nullable<int> _dropitem;

        /// <summary>
        /// Every backing field starts null, so a new instance writes no fields until a property is
        /// assigned.
        /// </summary>
        public PB_CubeInfo() 
		{
		}

		/// <summary>
		/// Gives PacketBase.Read the reader table, where entry i handles protobuf field i+1.
		/// </summary>
		protected override ReadHandle[] fieldReadMap()
        {
            return _PB_CubeInfo_readers;
        }
        

        /// <summary>
        /// Gives PacketBase.WriteBase the writer table, which it runs from the first entry to the
        /// last.
        /// </summary>
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_CubeInfo_writers;
        }
        

		/// <summary>
		/// Parameterless factory whose signature matches PacketBase.CreateHandle.
		/// </summary>
		public static PacketBase CreatePacket()
        {
            return new PB_CubeInfo();
        }
        
		/// <summary>
		/// 状态信息
		/// </summary>
		public int cubestate
        {
            get 
            {
                // An absent value reads as 0, so this getter cannot tell a state of 0 from a
                // missing field.
                return _cubestate ?? 0;
            }
            set 
            {
                // Assigning any value, 0 included, makes the field present, so the writer will
                // emit it.
                _cubestate = value;
            }
        }
        /// <summary>
		/// 坐标
		/// </summary>
		public PB_IntVector3 pos
        {
            get 
            {
                // Null until assigned or read from a field-2 sub-message; the writer skips a null
                // pos.
                return _pos;
            }
            set 
            {
                _pos = value;
            }
        }
        /// <summary>
		/// 攻击者id
		/// </summary>
		public long seizingroleid
        {
            get 
            {
                // A missing id reads as 0L.
                return _seizingroleid ?? 0L;
            }
            set 
            {
                _seizingroleid = value;
            }
        }
        /// <summary>
		/// 被攻击者id
		/// </summary>
		public long seizedroleid
        {
            get 
            {
                return _seizedroleid ?? 0L;
            }
            set 
            {
                _seizedroleid = value;
            }
        }
        /// <summary>
		/// 颜色
		/// </summary>
		public int color
        {
            get 
            {
                return _color ?? 0;
            }
            set 
            {
                _color = value;
            }
        }
        /// <summary>
		/// 高度
		/// </summary>
		public int height
        {
            get 
            {
                return _height ?? 0;
            }
            set 
            {
                _height = value;
            }
        }
        /// <summary>
		/// 被占领前高度
		/// </summary>
		public int seizedheight
        {
            get 
            {
                return _seizedheight ?? 0;
            }
            set 
            {
                _seizedheight = value;
            }
        }
        /// <summary>
		/// 提交积分
		/// </summary>
		public float cubescore
        {
            get 
            {
                // Reads as 0f when the score was never set or received.
                return _cubescore ?? 0f;
            }
            set 
            {
                _cubescore = value;
            }
        }
        /// <summary>
		/// 掉落物品
		/// </summary>
		public int dropitem
        {
            get 
            {
                return _dropitem ?? 0;
            }
            set 
            {
                _dropitem = value;
            }
        }

        /// <summary>
        /// Each entry's index is its field number minus one: a field-9 header selects index 8 and
        /// fills _dropitem. Inserting or reordering entries shifts every later field, so this array
        /// must stay aligned with the field numbers used in _PB_CubeInfo_writers.
        /// </summary>
        private static ReadHandle[] _PB_CubeInfo_readers = new ReadHandle[]{
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p)._cubestate = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p).pos = (PB_IntVector3)((PB_IntVector3)new PB_IntVector3().ReadSubItem(r));
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p)._seizingroleid = ReadInt64(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p)._seizedroleid = ReadInt64(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p)._color = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p)._height = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p)._seizedheight = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_CubeInfo)p)._cubescore = ReadSingle(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{						((PB_CubeInfo)p)._dropitem = ReadInt32(r);
					 
					}
		};
		
        /// <summary>
        /// Each entry passes a nullable field with check = true, so fields that were never set are
        /// skipped rather than written as zero.
        /// </summary>
        private static WriteHandle[] _PB_CubeInfo_writers = new WriteHandle[]{
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(1, ((PB_CubeInfo)p)._cubestate, w, true);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						// pos goes out as a length-delimited sub-message under field 2, and
						// WriteSubItem writes nothing when it is null.
						WriteSubItem(((PB_CubeInfo)p)._pos, 2, w);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt64(3, ((PB_CubeInfo)p)._seizingroleid, w, true);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt64(4, ((PB_CubeInfo)p)._seizedroleid, w, true);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(5, ((PB_CubeInfo)p)._color, w, true);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(6, ((PB_CubeInfo)p)._height, w, true);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(7, ((PB_CubeInfo)p)._seizedheight, w, true);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						// The score uses WriteSingle, which puts a fixed 32-bit float on the wire.
						WriteSingle(8, ((PB_CubeInfo)p)._cubescore, w, true);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{						WriteInt32(9, ((PB_CubeInfo)p)._dropitem, w, true);
					}
		};


    }
}
