/*
 * Defines three message types that travel as PacketBase packets. The first two are a request and a
 * response, each carrying a music id and a music clock value. The third is a player profile with
 * scalar fields, one nested battle record and two repeated guard lists. Each class stores scalars
 * in nullable backing fields, so an unset value reads as 0 through its property while the
 * serialisers still see null. Serialisation is table-driven: each class hands PacketBase a static
 * array of read handlers and one of write handlers, and both arrays follow the same field order.
 */
using System.Collections.Generic;

namespace PBMessage
{
	public class PB_SetMusic_Request : PacketBase {
		/// <summary>
		/// Nullable so that "never set" stays distinct from an explicit 0 when the field is passed
		/// to WriteInt64.
		/// </summary>
		private long? _musicid;

		private long? _musicclock;

		public PB_SetMusic_Request() {

		}

		/// <summary>
		/// Returns a shared static table rather than building one per call, so every instance reads
		/// with the same handlers.
		/// </summary>
		protected override ReadHandle[] fieldReadMap()
		{
			return _PB_SetMusic_Request_readers;
		}

		protected override WriteHandle[] fieldWriteMap()
		{
			return _PB_SetMusic_Request_writers;
		}

		/// <summary>
		/// Static factory returning a fresh, empty instance typed as PacketBase; all of its scalar
		/// properties read as 0 until set or read from a stream.
		/// </summary>
		public static PacketBase CreatePacket()
		{
			return new PB_SetMusic_Request();
		}

		public long musicid
		{
			get
			{
				// Falls back to 0 when the field was never assigned or read, so callers cannot
				// tell unset from zero through this property.
				return this._musicid ?? 0;
			}
			set
			{
				this._musicid = value;
			}
		}

		public long musicclock
		{
			get
			{
				return this._musicclock ?? 0;
			}
			set
			{
				this._musicclock = value;
			}
		}

		/// <summary>
		/// Handler k fills the field that the writer at position k tags with number k+1 (here
		/// musicid is 1, musicclock is 2), so the two arrays must be reordered together.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_SetMusic_Request_readers = new PacketBase.ReadHandle[2]{
			(r, p) => ((PB_SetMusic_Request) p)._musicid = ReadInt64(r),
			(r, p) => ((PB_SetMusic_Request) p)._musicclock = ReadInt64(r),
		};

		/// <summary>
		/// Passes the nullable backing field, not the property, so WriteInt64 receives null for a
		/// value that was never set instead of 0.
		/// </summary>
		private static PacketBase.WriteHandle[] _PB_SetMusic_Request_writers = new PacketBase.WriteHandle[2]{
			(w, p) => WriteInt64(1, ((PB_SetMusic_Request) p)._musicid, w, true),
			(w, p) => WriteInt64(2, ((PB_SetMusic_Request) p)._musicclock, w, true),
		};
	}

	/// <summary>
	/// Same layout and field numbers as the request: musicid is field 1 and musicclock is field 2.
	/// </summary>
	public class PB_SetMusic_Response : PacketBase {
		private long? _musicid;

		private long? _musicclock;

		public PB_SetMusic_Response() {

		}

		protected override ReadHandle[] fieldReadMap()
		{
			return _PB_SetMusic_Response_readers;
		}

		protected override WriteHandle[] fieldWriteMap()
		{
			return _PB_SetMusic_Response_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_SetMusic_Response();
		}

		public long musicid
		{
			get
			{
				return this._musicid ?? 0;
			}
			set
			{
				this._musicid = value;
			}
		}

		public long musicclock
		{
			get
			{
				return this._musicclock ?? 0;
			}
			set
			{
				this._musicclock = value;
			}
		}

		private static PacketBase.ReadHandle[] _PB_SetMusic_Response_readers = new PacketBase.ReadHandle[2]{
			(r, p) => ((PB_SetMusic_Response) p)._musicid = ReadInt64(r),
			(r, p) => ((PB_SetMusic_Response) p)._musicclock = ReadInt64(r),
		};

		private static PacketBase.WriteHandle[] _PB_SetMusic_Response_writers = new PacketBase.WriteHandle[2]{
			(w, p) => WriteInt64(1, ((PB_SetMusic_Response) p)._musicid, w, true),
			(w, p) => WriteInt64(2, ((PB_SetMusic_Response) p)._musicclock, w, true),
		};
	}

	/// <summary>
	/// Holds 17 serialised fields numbered 1 to 17 in declaration order. Fields 1 to 15 are single
	/// values, and 16 and 17 are repeated guard entries.
	/// </summary>
	public class PB_OtherPlayerInfo : PacketBase {
		private long? _userid;

		private string _name;

		private long? _lv;

		private long? _sextype;

		private long? _useicon;

		private long? _thumbuptime;

		private long? _relation;

		private long? _lvhistory;

		private long? _skins;

		private long? _goldtoday;

		private long? _responseType;

		/// <summary>
		/// A nested message with no default, so it stays null until it is assigned or read as field
		/// 12.
		/// </summary>
		private PB_BattleInfo _battleinfo;

		private long? _state;

		private long? _glamour;

		private long? _guardvalue;

		/// <summary>
		/// Created with the instance so the reader can append to it without a null check.
		/// </summary>
		private List<PB_Guard> _guardlist = new List<PB_Guard>();

		private List<PB_GuardRecord> _recordlist = new List<PB_GuardRecord>();

		public PB_OtherPlayerInfo() {

		}

		protected override ReadHandle[] fieldReadMap()
		{
			return _PB_OtherPlayerInfo_readers;
		}

		protected override WriteHandle[] fieldWriteMap()
		{
			return _PB_OtherPlayerInfo_writers;
		}

		public static PacketBase CreatePacket()
		{
			return new PB_OtherPlayerInfo();
		}

		public long userid
		{
			get
			{
				return this._userid ?? 0;
			}
			set
			{
				this._userid = value;
			}
		}

		public string name
		{
			get
			{
				// Unlike the numeric properties, this has no fallback and returns null when no
				// name was set or read.
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		public long lv
		{
			get
			{
				return this._lv ?? 0;
			}
			set
			{
				this._lv = value;
			}
		}

		public long sextype
		{
			get
			{
				return this._sextype ?? 0;
			}
			set
			{
				this._sextype = value;
			}
		}

		public long useicon
		{
			get
			{
				return this._useicon ?? 0;
			}
			set
			{
				this._useicon = value;
			}
		}

		public long thumbuptime
		{
			get
			{
				return this._thumbuptime ?? 0;
			}
			set
			{
				this._thumbuptime = value;
			}
		}

		public long relation
		{
			get
			{
				return this._relation ?? 0;
			}
			set
			{
				this._relation = value;
			}
		}

		public long lvhistory
		{
			get
			{
				return this._lvhistory ?? 0;
			}
			set
			{
				this._lvhistory = value;
			}
		}

		public long skins
		{
			get
			{
				return this._skins ?? 0;
			}
			set
			{
				this._skins = value;
			}
		}

		public long goldtoday
		{
			get
			{
				return this._goldtoday ?? 0;
			}
			set
			{
				this._goldtoday = value;
			}
		}

		public long responseType
		{
			get
			{
				return this._responseType ?? 0;
			}
			set
			{
				this._responseType = value;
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

		public long state
		{
			get
			{
				return this._state ?? 0;
			}
			set
			{
				this._state = value;
			}
		}

		/// <summary>
		/// 魅力值
		/// </summary>
		public long glamour
		{
			get
			{
				return this._glamour ?? 0;
			}
			set
			{
				this._glamour = value;
			}
		}

		/// <summary>
		/// 守护值
		/// </summary>
		public long guardvalue
		{
			get
			{
				return this._guardvalue ?? 0;
			}
			set
			{
				this._guardvalue = value;
			}
		}

		/// <summary>
		/// The setter replaces the whole list. The read and write handlers call Add and Count on
		/// whatever list is held here, so it must be non-null whenever the packet is serialised.
		/// </summary>
		public List<PB_Guard> guardlist
		{
			get
			{
				return this._guardlist;
			}
			set
			{
				this._guardlist = value;
			}
		}

		public List<PB_GuardRecord> recordlist
		{
			get
			{
				return this._recordlist;
			}
			set
			{
				this._recordlist = value;
			}
		}

		/// <summary>
		/// Repeated fields are read one element per handler call: entries 16 and 17 each build a
		/// new PB_Guard or PB_GuardRecord from the reader and append it. A list with three guards
		/// therefore triggers entry 16 three times.
		/// </summary>
		private static PacketBase.ReadHandle[] _PB_OtherPlayerInfo_readers = new PacketBase.ReadHandle[17]{
			(r, p) => ((PB_OtherPlayerInfo) p)._userid = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._name = ReadString(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._lv = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._sextype = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._useicon = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._thumbuptime = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._relation = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._lvhistory = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._skins = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._goldtoday = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._responseType = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p).battleinfo = (PB_BattleInfo) new PB_BattleInfo().ReadSubItem(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._state = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._glamour = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._guardvalue = ReadInt64(r),
			(r, p) => ((PB_OtherPlayerInfo) p)._guardlist.Add((PB_Guard) new PB_Guard().ReadSubItem(r)),
			(r, p) => ((PB_OtherPlayerInfo) p)._recordlist.Add((PB_GuardRecord) new PB_GuardRecord().ReadSubItem(r)),
		};

		/// <summary>
		/// Entries 16 and 17 write one sub-item per list element, all with the same field number.
		/// An empty list writes nothing, and three guards produce three items tagged 16.
		/// </summary>
		private static PacketBase.WriteHandle[] _PB_OtherPlayerInfo_writers = new PacketBase.WriteHandle[17]{
			(w, p) => WriteInt64(1, ((PB_OtherPlayerInfo) p)._userid, w, true),
			(w, p) => WriteString(2, ((PB_OtherPlayerInfo) p)._name, w, true),
			(w, p) => WriteInt64(3, ((PB_OtherPlayerInfo) p)._lv, w, true),
			(w, p) => WriteInt64(4, ((PB_OtherPlayerInfo) p)._sextype, w, true),
			(w, p) => WriteInt64(5, ((PB_OtherPlayerInfo) p)._useicon, w, true),
			(w, p) => WriteInt64(6, ((PB_OtherPlayerInfo) p)._thumbuptime, w, true),
			(w, p) => WriteInt64(7, ((PB_OtherPlayerInfo) p)._relation, w, true),
			(w, p) => WriteInt64(8, ((PB_OtherPlayerInfo) p)._lvhistory, w, true),
			(w, p) => WriteInt64(9, ((PB_OtherPlayerInfo) p)._skins, w, true),
			(w, p) => WriteInt64(10, ((PB_OtherPlayerInfo) p)._goldtoday, w, true),
			(w, p) => WriteInt64(11, ((PB_OtherPlayerInfo) p)._responseType, w, true),
			(w, p) => WriteSubItem(((PB_OtherPlayerInfo) p)._battleinfo, 12, w),
			(w, p) => WriteInt64(13, ((PB_OtherPlayerInfo) p)._state, w, true),
			(w, p) => WriteInt64(14, ((PB_OtherPlayerInfo) p)._glamour, w, true),
			(w, p) => WriteInt64(15, ((PB_OtherPlayerInfo) p)._guardvalue, w, true),
			(w, p) => { for (var i=0; i<((PB_OtherPlayerInfo) p)._guardlist.Count; ++i) WriteSubItem(((PB_OtherPlayerInfo) p)._guardlist[i], 16, w);},
			(w, p) => { for (var i=0; i<((PB_OtherPlayerInfo) p)._recordlist.Count; ++i) WriteSubItem(((PB_OtherPlayerInfo) p)._recordlist[i], 17, w);},
		};
	}
}
