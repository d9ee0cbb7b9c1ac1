/*
 * Defines a packet carrying a room id, a battle type and a repeated list of PB_RoleFightInfo
 * entries. It follows the same pattern: three read delegates and three write delegates, in field
 * order 1 to 3, handed to PacketBase through the map overrides. The two numbers are nullable longs
 * read through plain long properties. The roles list is created at construction so that reading
 * can append to it directly.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_OnBattleJoin_Request : PacketBase
	{
		private long? _roomid;

		private long? _battletype;

		/// <summary>
		/// Created up front so the third reader can call Add on a fresh instance; reading appends
		/// and never clears, so reading into a used instance keeps the old entries.
		/// </summary>
		private List<PB_RoleFightInfo> _roles = new List<PB_RoleFightInfo>();

		/// <summary>
		/// Slots 0 and 1 fill the two numbers. Slot 2 appends one decoded role per occurrence, so a
		/// message with three field-3 entries yields a list of three.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_OnBattleJoin_Request_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_OnBattleJoin_Request)p)._roomid = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_OnBattleJoin_Request)p)._battletype = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_OnBattleJoin_Request)p)._roles.Add((PB_RoleFightInfo)new PB_RoleFightInfo().ReadSubItem(r));
			})
		};

		private static PacketBase.WriteHandle[] _PB_OnBattleJoin_Request_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(1, ((PB_OnBattleJoin_Request)p)._roomid, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(2, ((PB_OnBattleJoin_Request)p)._battletype, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// Emits one field-3 entry per element, in list order. An empty list writes
				// nothing. The loop expects a non-null list, so anything assigned through the
				// roles setter must not be null.
				List<PB_RoleFightInfo> roleList = ((PB_OnBattleJoin_Request)p)._roles;
				for (int i = 0; i < roleList.Count; i++)
				{
					PacketBase.WriteSubItem(roleList[i], 3, w);
				}
			})
		};

		public long roomid
		{
			get
			{
				long? highPriority = this._roomid;
				// Returns 0 when no room id was set or read; battletype below behaves the same
				// way.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._roomid = new long?(value);
			}
		}

		public long battletype
		{
			get
			{
				long? highPriority = this._battletype;
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._battletype = new long?(value);
			}
		}

		public List<PB_RoleFightInfo> roles
		{
			get
			{
				return this._roles;
			}
			set
			{
				this._roles = value;
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_OnBattleJoin_Request._PB_OnBattleJoin_Request_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_OnBattleJoin_Request._PB_OnBattleJoin_Request_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_OnBattleJoin_Request();
		}
	}
}
