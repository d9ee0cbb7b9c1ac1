/*
 * Defines a two-field packet holding a user id and a token. Each field has one read delegate and
 * one write delegate in the static arrays. fieldReadMap and fieldWriteMap hand those arrays to
 * PacketBase, which drives the actual reading and writing. The id is stored as a nullable long,
 * while callers see a plain long through the property.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_LoadBattleServer_Request : PacketBase
	{
		private long? _userid;

		private string _token;

		/// <summary>
		/// Slot 0 fills _userid and slot 1 fills _token, the same order as field numbers 1 and 2 in
		/// the writer array below; keep the two arrays in step when adding fields.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_LoadBattleServer_Request_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_LoadBattleServer_Request)p)._userid = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_LoadBattleServer_Request)p)._token = PacketBase.ReadString(r);
			})
		};

		private static PacketBase.WriteHandle[] _PB_LoadBattleServer_Request_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// The id goes out as field 1 and the token as field 2.
				PacketBase.WriteInt64(1, ((PB_LoadBattleServer_Request)p)._userid, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteString(2, ((PB_LoadBattleServer_Request)p)._token, w, true);
			})
		};

		public long userid
		{
			get
			{
				long? highPriority = this._userid;
				// Yields 0 until a value is set or read; a new instance reports userid 0, and any
				// assignment, including 0, makes HasValue true.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._userid = new long?(value);
			}
		}

		public string token
		{
			get
			{
				return this._token;
			}
			set
			{
				this._token = value;
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_LoadBattleServer_Request._PB_LoadBattleServer_Request_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_LoadBattleServer_Request._PB_LoadBattleServer_Request_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_LoadBattleServer_Request();
		}
	}
}
