/*
 * An integer x, y, z vector serialised as a protobuf message with fields 1, 2 and 3. It is nested
 * inside other messages, such as PB_CubeInfo.pos and PB_Command_Rhythm.position, through
 * ReadSubItem and WriteSubItem. All three coordinates are always written, even when zero.
 */
namespace PBMessage
{
	using ProtoBuf;

/// <summary>
	/// 坐标向量,整型
	/// </summary>
	public class PB_IntVector3 : PacketBase
    {
		/// <summary>
		/// x轴
		/// </summary>
		private int _x;
		/// <summary>
		/// y轴
		/// </summary>
		private int _y;
		/// <summary>
		/// z轴
		/// </summary>
		private int _z;

        /// <summary>
        /// Coordinates start at 0.
        /// </summary>
        public PB_IntVector3() 
		{
		}

		/// <summary>
		/// Index i of the returned table reads field i+1.
		/// </summary>
		protected override ReadHandle[] fieldReadMap()
        {
            return _PB_IntVector3_readers;
        }
        

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_IntVector3_writers;
        }
        

		public static PacketBase CreatePacket()
        {
            return new PB_IntVector3();
        }
        
		/// <summary>
		/// x轴
		/// </summary>
		public int x
        {
            get 
            {
                return _x;
            }
            set 
            {
                _x = value;
            }
        }
        /// <summary>
		/// y轴
		/// </summary>
		public int y
        {
            get 
            {
                return _y;
            }
            set 
            {
                _y = value;
            }
        }
        /// <summary>
		/// z轴
		/// </summary>
		public int z
        {
            get 
            {
                return _z;
            }
            set 
            {
                _z = value;
            }
        }

        /// <summary>
        /// A field-2 header maps to index 1 and sets _y; PacketBase.Read skips any field number
        /// above 3.
        /// </summary>
        private static ReadHandle[] _PB_IntVector3_readers = new ReadHandle[]{
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_IntVector3)p)._x = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_IntVector3)p)._y = ReadInt32(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{						((PB_IntVector3)p)._z = ReadInt32(r);
					 
					}
		};
		
        /// <summary>
        /// Writes x, y and z in field order as varints, using the overloads that do not check for a
        /// value.
        /// </summary>
        private static WriteHandle[] _PB_IntVector3_writers = new WriteHandle[]{
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(1, ((PB_IntVector3)p)._x, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteInt32(2, ((PB_IntVector3)p)._y, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{						WriteInt32(3, ((PB_IntVector3)p)._z, w, false);
					}
		};


    }
}
