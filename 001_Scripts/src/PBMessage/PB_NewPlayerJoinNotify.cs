/*
 * Defines a packet wrapping one nested PB_RoleFightInfo under field 1. Its read and write
 * delegates reach PacketBase through the two map overrides. The role reference starts as null and
 * is set only by assignment or by reading.
 */
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_NewPlayerJoinNotify : PacketBase
	{
		private PB_RoleFightInfo _role;

		/// <summary>
		/// Each read creates a fresh PB_RoleFightInfo, fills it through ReadSubItem and assigns it
		/// through the role setter. A second occurrence replaces the first.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_NewPlayerJoinNotify_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_NewPlayerJoinNotify)p).role = (PB_RoleFightInfo)new PB_RoleFightInfo().ReadSubItem(r);
			})
		};

		private static PacketBase.WriteHandle[] _PB_NewPlayerJoinNotify_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// Writes the role under field number 1, the same number the single reader slot
				// corresponds to.
				PacketBase.WriteSubItem(((PB_NewPlayerJoinNotify)p)._role, 1, w);
			})
		};

		public PB_RoleFightInfo role
		{
			get
			{
				return this._role;
			}
			set
			{
				this._role = value;
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_NewPlayerJoinNotify._PB_NewPlayerJoinNotify_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_NewPlayerJoinNotify._PB_NewPlayerJoinNotify_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_NewPlayerJoinNotify();
		}
	}
}
