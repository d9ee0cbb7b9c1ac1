/*
 * Defines a packet wrapping one nested PB_BattleRoomInfo message as field 1. Its read and write
 * delegates are handed to PacketBase through the map overrides. The property is a plain reference
 * with no default, so roominfo stays null until it is assigned or read.
 */
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_MatchJoin_Response : PacketBase
	{
		private PB_BattleRoomInfo _roominfo;

		/// <summary>
		/// Builds a new PB_BattleRoomInfo and lets its ReadSubItem decode the nested bytes. The
		/// result replaces any earlier room info rather than merging into it.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_MatchJoin_Response_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_MatchJoin_Response)p).roominfo = (PB_BattleRoomInfo)new PB_BattleRoomInfo().ReadSubItem(r);
			})
		};

		private static PacketBase.WriteHandle[] _PB_MatchJoin_Response_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// Writes the nested room info under field number 1 by passing the backing field
				// straight to WriteSubItem.
				PacketBase.WriteSubItem(((PB_MatchJoin_Response)p)._roominfo, 1, w);
			})
		};

		public PB_BattleRoomInfo roominfo
		{
			get
			{
				return this._roominfo;
			}
			set
			{
				this._roominfo = value;
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_MatchJoin_Response._PB_MatchJoin_Response_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_MatchJoin_Response._PB_MatchJoin_Response_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_MatchJoin_Response();
		}
	}
}
