/*
 * Defines a packet carrying a room id, a room type and a repeated list of long role values. It has
 * three read and three write delegates in field order 1 to 3, handed to PacketBase through the map
 * overrides. The two numbers are nullable longs exposed as plain longs. The list starts empty so
 * that each decoded field-3 value can be appended.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_OnBattleJoin_Response : PacketBase
	{
		private long? _roomid;

		private long? _roomtype;

		/// <summary>
		/// Initialised here so the third reader can append on a fresh instance; reading never
		/// clears it, so values accumulate if the same instance is read twice.
		/// </summary>
		private List<long> _roles = new List<long>();

		/// <summary>
		/// Slot 2 adds one long per field-3 occurrence; values arriving as 7, 9, 7 give a list of
		/// 7, 9, 7, duplicates kept.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_OnBattleJoin_Response_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_OnBattleJoin_Response)p)._roomid = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_OnBattleJoin_Response)p)._roomtype = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_OnBattleJoin_Response)p)._roles.Add(PacketBase.ReadInt64(r));
			})
		};

		private static PacketBase.WriteHandle[] _PB_OnBattleJoin_Response_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(1, ((PB_OnBattleJoin_Response)p)._roomid, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(2, ((PB_OnBattleJoin_Response)p)._roomtype, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// Writes every list element as its own field-3 entry. An empty list produces no
				// field 3 at all, and a null list assigned through the setter would stop this
				// loop.
				List<long> roleList = ((PB_OnBattleJoin_Response)p)._roles;
				for (int i = 0; i < roleList.Count; i++)
				{
					// The elements go out with false as the last argument, unlike the nullable
					// room id and room type above, which pass their nullable fields with true.
					PacketBase.WriteInt64(3, roleList[i], w, false);
				}
			})
		};

		public long roomid
		{
			get
			{
				long? highPriority = this._roomid;
				// An unset room id reads as 0; roomtype follows the same rule.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._roomid = new long?(value);
			}
		}

		public long roomtype
		{
			get
			{
				long? highPriority = this._roomtype;
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._roomtype = new long?(value);
			}
		}

		public List<long> roles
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
			return PB_OnBattleJoin_Response._PB_OnBattleJoin_Response_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_OnBattleJoin_Response._PB_OnBattleJoin_Response_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_OnBattleJoin_Response();
		}
	}
}
