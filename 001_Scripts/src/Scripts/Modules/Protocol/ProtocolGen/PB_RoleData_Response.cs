/*
 * Defines a packet with a single nullable user id as field 1. It has one read and one write
 * delegate, handed to PacketBase through the map overrides. The property reads 0 when no id is
 * present.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_RoleData_Response : PacketBase
	{
		private long? _userid;

		/// <summary>
		/// The single slot decodes field 1 into _userid; its position pairs with the field number
		/// used by the writer.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_RoleData_Response_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_RoleData_Response)p)._userid = new long?(PacketBase.ReadInt64(r));
			})
		};

		private static PacketBase.WriteHandle[] _PB_RoleData_Response_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(1, ((PB_RoleData_Response)p)._userid, w, true);
			})
		};

		public long userid
		{
			get
			{
				long? highPriority = this._userid;
				// A fresh response reports userid 0 until it is set or read.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._userid = new long?(value);
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_RoleData_Response._PB_RoleData_Response_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_RoleData_Response._PB_RoleData_Response_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_RoleData_Response();
		}
	}
}
