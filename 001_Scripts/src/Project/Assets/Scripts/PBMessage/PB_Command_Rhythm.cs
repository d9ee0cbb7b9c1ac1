/*
 * Carries a rhythm-game command as a protobuf message: a role id, a step counter, level,
 * direction, frame number and the position of the rhythm block. Its scalar fields are plain values
 * rather than nullables, so each one is always written, zeros included, and only position can be
 * absent. PacketBase.Read fills it through _PB_Command_Rhythm_readers, and PacketBase.WriteBase
 * emits it through _PB_Command_Rhythm_writers in field order.
 */
namespace PBMessage
{
	using ProtoBuf;

/// <summary>
	/// 节奏游戏命令包
	/// </summary>
	public class PB_Command_Rhythm : PacketBase
    {
		/// <summary>
		/// 角色id
		/// </summary>
		private long _id;
		/// <summary>
		/// 当前调用类的次数
		/// </summary>
		private long _stepCount;
		/// <summary>
		/// 等级
		/// </summary>
		private int _level;
		/// <summary>
		/// 方向
		/// </summary>
		private int _dir;
		/// <summary>
		/// 帧数
		/// </summary>
		private long _frame;
		/// <summary>
		/// 节奏方块坐标
		/// </summary>
		private PB_IntVector3 _position;

        /// <summary>
        /// Scalars start at 0 and position at null, so even an untouched instance writes fields 1
        /// to 5 as zeros.
        /// </summary>
        public PB_Command_Rhythm() 
		{
		}

		/// <summary>
		/// Entry i of the returned table handles field i+1.
		/// </summary>
		protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Command_Rhythm_readers;
        }
        

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Command_Rhythm_writers;
        }
        

		/// <summary>
		/// Factory whose signature matches PacketBase.CreateHandle.
		/// </summary>
		public static PacketBase CreatePacket()
        {
            return new PB_Command_Rhythm();
        }
        
		/// <summary>
		/// 角色id
		/// </summary>
		public long id
        {
            get 
            {
                return _id;
            }
            set 
            {
                _id = value;
            }
        }
        /// <summary>
		/// 当前调用类的次数
		/// </summary>
		public long stepCount
        {
            get 
            {
                return _stepCount;
            }
            set 
            {
                _stepCount = value;
            }
        }
        /// <summary>
		/// 等级
		/// </summary>
		public int level
        {
            get 
            {
                return _level;
            }
            set 
            {
                _level = value;
            }
        }
        /// <summary>
		/// 方向
		/// </summary>
		public int dir
        {
            get 
            {
                return _dir;
            }
            set 
            {
                _dir = value;
            }
        }
        /// <summary>
		/// 帧数
		/// </summary>
		public long frame
        {
            get 
            {
                return _frame;
            }
            set 
            {
                _frame = value;
            }
        }
        /// <summary>
		/// 节奏方块坐标
		/// </summary>
		public PB_IntVector3 position
        {
            get 
            {
                // Null unless assigned or read from a field-6 sub-message.
                return _position;
            }
            set 
            {
                _position = value;
            }
        }

        /// <summary>
        /// The index is the field number minus one: field 6 selects index 5, which builds a new
        /// PB_IntVector3 from the nested message. The order must stay in step with the field
        /// numbers in the writer table.
        /// </summary>
        private static ReadHandle[] _PB_Command_Rhythm_readers = new ReadHandle[]{
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_Command_Rhythm)p)._id = ReadInt64(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_Command_Rhythm)p)._stepCount = ReadInt64(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_Command_Rhythm)p)._level = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_Command_Rhythm)p)._dir = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_Command_Rhythm)p)._frame = ReadInt64(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{						((PB_Command_Rhythm)p).position = (PB_IntVector3)((PB_IntVector3)new PB_IntVector3().ReadSubItem(r));
					 
					}
		};
		
        /// <summary>
        /// Plain long and int arguments bind to the non-nullable Write overloads, which write
        /// unconditionally, so the false check argument changes nothing.
        /// </summary>
        private static WriteHandle[] _PB_Command_Rhythm_writers = new WriteHandle[]{
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt64(1, ((PB_Command_Rhythm)p)._id, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt64(2, ((PB_Command_Rhythm)p)._stepCount, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(3, ((PB_Command_Rhythm)p)._level, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(4, ((PB_Command_Rhythm)p)._dir, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						// frame is a long and goes out as a varint like the other integers.
						WriteInt64(5, ((PB_Command_Rhythm)p)._frame, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{						WriteSubItem(((PB_Command_Rhythm)p)._position, 6, w);
					}
		};


    }
}
