/*
 * Defines the login response: a user id, several nested info messages, a first-load flag, an
 * access token and a last-logoff time. Each field maps to one slot in the static read and write
 * arrays. fieldReadMap and fieldWriteMap hand those arrays to PacketBase. Field number 6 has no
 * handler; both arrays keep a null in that slot, so every later slot still lines up with field
 * number minus one. Nested messages are decoded by creating a new instance and calling its
 * ReadSubItem.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_Login_Response : PacketBase
	{
		private long? _user_id;

		private PB_RoleBaseInfo _baseinfo;

		private PB_PackageInfo _packageinfo;

		private PB_SocialInfo _socialinfo;

		private PB_BattleInfo _battleinfo;

		private PB_BattleRoomInfo _battleserver;

		private PB_SeasonReward_Info _seasonreward;

		/// <summary>
		/// A plain bool rather than a nullable one, so it reads as false until set, and the writer
		/// always has a concrete value.
		/// </summary>
		private bool _isfirstload;

		private PB_MessagePacket _messagelist;

		private string _accesstoken;

		private long? _lastlogofftime;

		/// <summary>
		/// There are twelve slots, and slot i handles field i+1. The null at index 5 stands for
		/// field 6, keeping battleserver at index 6 for field 7 and lastlogofftime at index 11 for
		/// field 12. Removing the null would shift every later reader onto the wrong field.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_Login_Response_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p)._user_id = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p).baseinfo = (PB_RoleBaseInfo)new PB_RoleBaseInfo().ReadSubItem(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p).packageinfo = (PB_PackageInfo)new PB_PackageInfo().ReadSubItem(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p).socialinfo = (PB_SocialInfo)new PB_SocialInfo().ReadSubItem(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p).battleinfo = (PB_BattleInfo)new PB_BattleInfo().ReadSubItem(r);
			}),
			null,
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p).battleserver = (PB_BattleRoomInfo)new PB_BattleRoomInfo().ReadSubItem(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p).seasonreward = (PB_SeasonReward_Info)new PB_SeasonReward_Info().ReadSubItem(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p)._isfirstload = PacketBase.ReadBoolean(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p).messagelist = (PB_MessagePacket)new PB_MessagePacket().ReadSubItem(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p)._accesstoken = PacketBase.ReadString(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Login_Response)p)._lastlogofftime = new long?(PacketBase.ReadInt64(r));
			})
		};

		/// <summary>
		/// Mirrors the reader layout: the null at index 5 leaves field 6 unwritten, and the field
		/// numbers passed run 1 to 5, then 7 to 12.
		/// </summary>
		private static PacketBase.WriteHandle[] _PB_Login_Response_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(1, ((PB_Login_Response)p)._user_id, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteSubItem(((PB_Login_Response)p)._baseinfo, 2, w);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteSubItem(((PB_Login_Response)p)._packageinfo, 3, w);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteSubItem(((PB_Login_Response)p)._socialinfo, 4, w);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteSubItem(((PB_Login_Response)p)._battleinfo, 5, w);
			}),
			null,
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteSubItem(((PB_Login_Response)p)._battleserver, 7, w);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteSubItem(((PB_Login_Response)p)._seasonreward, 8, w);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// The flag goes out as field 9 with false as the last argument, like other
				// non-nullable values in these classes.
				PacketBase.WriteBoolean(9, ((PB_Login_Response)p)._isfirstload, w, false);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteSubItem(((PB_Login_Response)p)._messagelist, 10, w);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// The token goes out as field 11 with true as the last argument, as with the
				// nullable numeric fields here.
				PacketBase.WriteString(11, ((PB_Login_Response)p)._accesstoken, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(12, ((PB_Login_Response)p)._lastlogofftime, w, true);
			})
		};

		public long user_id
		{
			get
			{
				long? highPriority = this._user_id;
				// Reports 0 until a user id is set or read; lastlogofftime behaves the same way.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._user_id = new long?(value);
			}
		}

		public PB_RoleBaseInfo baseinfo
		{
			get
			{
				return this._baseinfo;
			}
			set
			{
				this._baseinfo = value;
			}
		}

		public PB_PackageInfo packageinfo
		{
			get
			{
				return this._packageinfo;
			}
			set
			{
				this._packageinfo = value;
			}
		}

		public PB_SocialInfo socialinfo
		{
			get
			{
				return this._socialinfo;
			}
			set
			{
				this._socialinfo = value;
			}
		}

		public PB_BattleInfo battleinfo
		{
			get
			{
				return this._battleinfo;
			}
			set
			{
				this._battleinfo = value;
			}
		}

		public PB_BattleRoomInfo battleserver
		{
			get
			{
				return this._battleserver;
			}
			set
			{
				this._battleserver = value;
			}
		}

		public PB_SeasonReward_Info seasonreward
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

		public bool isfirstload
		{
			get
			{
				return this._isfirstload;
			}
			set
			{
				this._isfirstload = value;
			}
		}

		public PB_MessagePacket messagelist
		{
			get
			{
				return this._messagelist;
			}
			set
			{
				this._messagelist = value;
			}
		}

		public string accesstoken
		{
			get
			{
				return this._accesstoken;
			}
			set
			{
				this._accesstoken = value;
			}
		}

		public long lastlogofftime
		{
			get
			{
				long? highPriority = this._lastlogofftime;
				// Returns 0 for a response whose field 12 was never read or set.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._lastlogofftime = new long?(value);
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_Login_Response._PB_Login_Response_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_Login_Response._PB_Login_Response_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_Login_Response();
		}

		/// <summary>
		/// An explicit parameterless constructor that does nothing; CreatePacket relies on it to
		/// build empty instances.
		/// </summary>
		public PB_Login_Response()
		{
		}
	}
}
