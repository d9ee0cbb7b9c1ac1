/*
 * A float x, y, z vector serialised as a protobuf message with fields 1 to 3, each a fixed 32-bit
 * float. It follows the same table pattern as the other messages: PacketBase.Read dispatches by
 * field number minus one into _PB_Vector3_readers. WriteBase runs _PB_Vector3_writers in order,
 * writing all three values even when they are 0.
 */
namespace PBMessage
{
	using ProtoBuf;

/// <summary>
	/// 向量,浮点型
	/// </summary>
	public class PB_Vector3 : PacketBase
    {
		/// <summary>
		/// x轴
		/// </summary>
		private float _x;
		/// <summary>
		/// y轴
		/// </summary>
		private float _y;
		/// <summary>
		/// z轴
		/// </summary>
		private float _z;

        /// <summary>
        /// Components start at 0f.
        /// </summary>
        public PB_Vector3() 
		{
		}

		protected override ReadHandle[] fieldReadMap()
        {
            return _PB_Vector3_readers;
        }
        

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_Vector3_writers;
        }
        

		public static PacketBase CreatePacket()
        {
            return new PB_Vector3();
        }
        
		/// <summary>
		/// x轴
		/// </summary>
		public float x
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
		public float y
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
		public float z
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
        /// The readers use ReadSingle to match the Fixed32 wire type that the writers emit.
        /// </summary>
        private static ReadHandle[] _PB_Vector3_readers = new ReadHandle[]{
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_Vector3)p)._x = ReadSingle(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{
						((PB_Vector3)p)._y = ReadSingle(r);
					 
					}, 
				delegate(ProtoReader r, PacketBase p)
					{						((PB_Vector3)p)._z = ReadSingle(r);
					 
					}
		};
		
        /// <summary>
        /// Non-nullable floats select the WriteSingle overload that always writes, so check is
        /// never read.
        /// </summary>
        private static WriteHandle[] _PB_Vector3_writers = new WriteHandle[]{
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteSingle(1, ((PB_Vector3)p)._x, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{
						WriteSingle(2, ((PB_Vector3)p)._y, w, false);
					}, 
				delegate(ProtoWriter w, PacketBase p)
					{						WriteSingle(3, ((PB_Vector3)p)._z, w, false);
					}
		};


    }
}
