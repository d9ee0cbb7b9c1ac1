/*
 * Defines a packet with a single numeric join type. It follows the same pattern of one static read
 * delegate and one write delegate, both handed to PacketBase through the map overrides. The value
 * is stored as a nullable long behind a plain long property.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_MatchJoin_Request : PacketBase
	{
		private long? _jointype;

		/// <summary>
		/// The only slot stores the decoded value into _jointype; its position matches field number
		/// 1 used by the writer.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_MatchJoin_Request_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_MatchJoin_Request)p)._jointype = new long?(PacketBase.ReadInt64(r));
			})
		};

		private static PacketBase.WriteHandle[] _PB_MatchJoin_Request_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(1, ((PB_MatchJoin_Request)p)._jointype, w, true);
			})
		};

		public long jointype
		{
			get
			{
				long? highPriority = this._jointype;
				// An unset join type reads as 0; a new instance returns 0 until the setter or the
				// reader fills the field.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._jointype = new long?(value);
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_MatchJoin_Request._PB_MatchJoin_Request_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_MatchJoin_Request._PB_MatchJoin_Request_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_MatchJoin_Request();
		}
	}
}
