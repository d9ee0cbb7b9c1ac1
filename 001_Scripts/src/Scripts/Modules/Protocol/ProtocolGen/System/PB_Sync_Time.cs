/*
 * Defines a packet carrying one long time value as field 1. Unlike the nullable fields in the
 * other packets, the value is a plain long that starts at 0.
 */
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_Sync_Time : PacketBase
	{
		/// <summary>
		/// Non-nullable, so the property returns the stored value directly, with no fallback for a
		/// missing field.
		/// </summary>
		private long _time;

		private static PacketBase.ReadHandle[] _PB_Sync_Time_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Sync_Time)p)._time = PacketBase.ReadInt64(r);
			})
		};

		private static PacketBase.WriteHandle[] _PB_Sync_Time_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// The value is passed with false as the last argument, the flag these classes pass
				// for non-nullable values.
				PacketBase.WriteInt64(1, ((PB_Sync_Time)p)._time, w, false);
			})
		};

		public long time
		{
			get
			{
				return this._time;
			}
			set
			{
				this._time = value;
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_Sync_Time._PB_Sync_Time_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_Sync_Time._PB_Sync_Time_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_Sync_Time();
		}
	}
}
