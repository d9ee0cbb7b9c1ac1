/*
 * Defines a login request with a channel string, a code string and a nullable integer version. Its
 * read and write delegates follow field order 1 to 3 and are handed to PacketBase through the map
 * overrides. The two strings start as string.Empty rather than null. The version property reports
 * 0 until a value is set or read.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_ChannelLogin_Request : PacketBase
	{
		private int? _battleversion;

		/// <summary>
		/// Both strings start as string.Empty, so a request that never sets them still hands
		/// WriteString a non-null value.
		/// </summary>
		private string _channel = string.Empty;

		private string _code = string.Empty;

		/// <summary>
		/// The array order is channel, code, then version, matching field numbers 1, 2 and 3 in the
		/// writer array; the version is read last here even though its backing field is declared
		/// first.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_ChannelLogin_Request_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_ChannelLogin_Request)p)._channel = PacketBase.ReadString(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_ChannelLogin_Request)p)._code = PacketBase.ReadString(r);
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_ChannelLogin_Request)p)._battleversion = new int?(PacketBase.ReadInt32(r));
			})
		};

		private static PacketBase.WriteHandle[] _PB_ChannelLogin_Request_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteString(1, ((PB_ChannelLogin_Request)p)._channel, w, false);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteString(2, ((PB_ChannelLogin_Request)p)._code, w, false);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				// Only the version writer passes true as the last argument; the two string writers
				// above pass false.
				PacketBase.WriteInt32(3, ((PB_ChannelLogin_Request)p)._battleversion, w, true);
			})
		};

		public string channel
		{
			get
			{
				return this._channel;
			}
			set
			{
				this._channel = value;
			}
		}

		public string code
		{
			get
			{
				return this._code;
			}
			set
			{
				this._code = value;
			}
		}

		public int battleversion
		{
			get
			{
				int? highPriority = this._battleversion;
				// A new request reports battleversion 0 until it is set or read.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0;
			}
			set
			{
				this._battleversion = new int?(value);
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_ChannelLogin_Request._PB_ChannelLogin_Request_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_ChannelLogin_Request._PB_ChannelLogin_Request_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_ChannelLogin_Request();
		}
	}
}
