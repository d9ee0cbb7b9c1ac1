/*
 * Defines a packet holding a nested PB_ItemBase reward and two level numbers. Its three read and
 * three write delegates follow field order 1 to 3 and are handed to PacketBase through the map
 * overrides. It is also nested inside the login response as that message's field 8. Both level
 * numbers are nullable longs that read as 0 when absent.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_SeasonReward_Info : PacketBase
	{
		private PB_ItemBase _seasonreward;

		private long? _brforelv;

		private long? _afterlv;

		/// <summary>
		/// Slot 0 decodes the reward into a new PB_ItemBase via ReadSubItem and assigns it through
		/// the property. Slots 1 and 2 fill brforelv and afterlv.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_SeasonReward_Info_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_SeasonReward_Info)p).seasonreward = (PB_ItemBase)new PB_ItemBase().ReadSubItem(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_SeasonReward_Info)p)._brforelv = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_SeasonReward_Info)p)._afterlv = new long?(PacketBase.ReadInt64(r));
			})
		};

		private static PacketBase.WriteHandle[] _PB_SeasonReward_Info_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// The reward goes out as field 1 and the two levels as fields 2 and 3 in the
				// writers below.
				PacketBase.WriteSubItem(((PB_SeasonReward_Info)p)._seasonreward, 1, w);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(2, ((PB_SeasonReward_Info)p)._brforelv, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(3, ((PB_SeasonReward_Info)p)._afterlv, w, true);
			})
		};

		public PB_ItemBase seasonreward
		{
			get
			{
				return this._seasonreward;
			}
			set
			{
				this._seasonreward = value;
			}
		}

		public long brforelv
		{
			get
			{
				long? highPriority = this._brforelv;
				// Returns 0 when the level was never set or read; afterlv below uses the same
				// rule.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._brforelv = new long?(value);
			}
		}

		public long afterlv
		{
			get
			{
				long? highPriority = this._afterlv;
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._afterlv = new long?(value);
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_SeasonReward_Info._PB_SeasonReward_Info_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_SeasonReward_Info._PB_SeasonReward_Info_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_SeasonReward_Info();
		}
	}
}
