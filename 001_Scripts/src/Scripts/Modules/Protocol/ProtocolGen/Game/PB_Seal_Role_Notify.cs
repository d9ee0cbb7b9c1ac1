/*
 * Defines a notification with a numeric seal time and a seal reason string. It has one read and
 * one write delegate per field, in field order 1 and 2, handed to PacketBase through the map
 * overrides. The time is a nullable long exposed as a plain long that reads 0 when absent. The
 * reason string has no initial value, so it stays null until set.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace PBMessage
{
	public class PB_Seal_Role_Notify : PacketBase
	{
		private long? _sealtime;

		private string _sealreason;

		/// <summary>
		/// Slot 0 stores the time and slot 1 the reason, matching field numbers 1 and 2 in the
		/// writers.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_Seal_Role_Notify_readers = new PacketBase.ReadHandle[]
		{
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Seal_Role_Notify)p)._sealtime = new long?(PacketBase.ReadInt64(r));
			}),
			new PacketBase.ReadHandle((ProtoReader r, PacketBase p) =>
			{
				((PB_Seal_Role_Notify)p)._sealreason = PacketBase.ReadString(r);
			})
		};

		private static PacketBase.WriteHandle[] _PB_Seal_Role_Notify_writers = new PacketBase.WriteHandle[]
		{
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteInt64(1, ((PB_Seal_Role_Notify)p)._sealtime, w, true);
			}),
			new PacketBase.WriteHandle((ProtoWriter w, PacketBase p) =>
			{
				PacketBase.WriteString(2, ((PB_Seal_Role_Notify)p)._sealreason, w, true);
			})
		};

		public long sealtime
		{
			get
			{
				long? highPriority = this._sealtime;
				// An unset seal time yields 0, so a notice lacking field 1 cannot be told apart
				// from one carrying 0 through this property.
				return highPriority.HasValue ? highPriority.GetValueOrDefault() : 0L;
			}
			set
			{
				this._sealtime = new long?(value);
			}
		}

		public string sealreason
		{
			get
			{
				return this._sealreason;
			}
			set
			{
				this._sealreason = value;
			}
		}

		protected override PacketBase.ReadHandle[] fieldReadMap()
		{
			return PB_Seal_Role_Notify._PB_Seal_Role_Notify_readers;
		}

		protected override PacketBase.WriteHandle[] fieldWriteMap()
		{
			return PB_Seal_Role_Notify._PB_Seal_Role_Notify_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_Seal_Role_Notify();
		}
	}
}
