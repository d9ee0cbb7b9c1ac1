/*
 * Defines end-of-match message packets on top of PacketBase: per-player match statistics,
 * per-player overall ranking entries, and two settlement messages that nest them. Each class keeps
 * one static table of reader delegates and one of writer delegates, and hands them to the base
 * class through fieldReadMap and fieldWriteMap. Each writer emits one field under a fixed numeric
 * tag. Nested and repeated fields go through ReadSubItem and WriteSubItem of the nested packet
 * class. PB_GameEndInfo_Report carries a list of PB_GameEnd_PlayerInfo, while PB_GameEndInfo
 * carries one PB_GameEnd_PlayerInfo plus a list of PB_GameEnd_RankInfo.
 */
namespace PBMessage
{
	//玩家局内数据
	public class PB_GameEnd_PlayerInfo:PacketBase
	{
		public PB_GameEnd_PlayerInfo()
		{
		}
		
		/// <summary>
		/// Each reader takes the reader r and the packet p, casts p to this class and stores one
		/// decoded value. Every entry sits at the same position as the writer for the same field,
		/// whose tags run 1 to 24. Adding, removing or reordering an entry therefore means editing
		/// both tables together.
		/// </summary>
		private static ReadHandle[] _PB_GameEnd_PlayerInfo_readers = new ReadHandle[]
		{
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._roleid = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._rank = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._newlv = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._allscore = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._allgold = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._score_cube = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._score_click = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._score_kill = ReadInt64(r),			
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._gold_score = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._gold_pick = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._gold_click = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._gold_godkill = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._gold_triplekill = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._gold_quadrakill = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._gold_pentakill = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._mykill.Add((PB_KillInfo)new PB_KillInfo().ReadSubItem(r)),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._bekill.Add((PB_KillInfo)new PB_KillInfo().ReadSubItem(r)),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._height0_num = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._height2_num = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._height3_num = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._height4_num = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._maxhitnum = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._clickgrade = ReadInt64(r),
			(r, p) => ((PB_GameEnd_PlayerInfo)p)._groupid = ReadInt64(r),
		};
		
		/// <summary>
		/// Returns the single static table, so every instance shares the same delegates. That is
		/// why each handler only touches the packet passed to it and holds no state of its own.
		/// </summary>
		protected override ReadHandle[] fieldReadMap() { return _PB_GameEnd_PlayerInfo_readers; } 
		
		/// <summary>
		/// The last argument of WriteInt64 is true for exactly the fields declared long? and false
		/// for plain long fields. If a field's nullability changes, its flag changes with it, and
		/// likewise in the other classes here.
		/// </summary>
		private static WriteHandle[] _PB_GameEnd_PlayerInfo_writers = new WriteHandle[]
		{
			(w, p) => WriteInt64(1, ((PB_GameEnd_PlayerInfo)p)._roleid, w, false),
			(w, p) => WriteInt64(2, ((PB_GameEnd_PlayerInfo)p)._rank, w, true),
			(w, p) => WriteInt64(3, ((PB_GameEnd_PlayerInfo)p)._newlv, w, true),
			(w, p) => WriteInt64(4, ((PB_GameEnd_PlayerInfo)p)._allscore, w, false),
			(w, p) => WriteInt64(5, ((PB_GameEnd_PlayerInfo)p)._allgold, w, true),
			(w, p) => WriteInt64(6, ((PB_GameEnd_PlayerInfo)p)._score_cube, w, false),
			(w, p) => WriteInt64(7, ((PB_GameEnd_PlayerInfo)p)._score_click, w, false),
			(w, p) => WriteInt64(8, ((PB_GameEnd_PlayerInfo)p)._score_kill, w, false),			
			(w, p) => WriteInt64(9, ((PB_GameEnd_PlayerInfo)p)._gold_score, w, true),
			(w, p) => WriteInt64(10, ((PB_GameEnd_PlayerInfo)p)._gold_pick, w, false),
			(w, p) => WriteInt64(11, ((PB_GameEnd_PlayerInfo)p)._gold_click, w, true),
			(w, p) => WriteInt64(12, ((PB_GameEnd_PlayerInfo)p)._gold_godkill, w, true),
			(w, p) => WriteInt64(13, ((PB_GameEnd_PlayerInfo)p)._gold_triplekill, w, true),
			(w, p) => WriteInt64(14, ((PB_GameEnd_PlayerInfo)p)._gold_quadrakill, w, true),
			(w, p) => WriteInt64(15, ((PB_GameEnd_PlayerInfo)p)._gold_pentakill, w, true),
			(w, p) => { for (int i = 0; i < ((PB_GameEnd_PlayerInfo)p)._mykill.Count; ++i) {  WriteSubItem(((PB_GameEnd_PlayerInfo)p)._mykill[i], 16, w);  }},
			(w, p) => { for (int i = 0; i < ((PB_GameEnd_PlayerInfo)p)._bekill.Count; ++i) {  WriteSubItem(((PB_GameEnd_PlayerInfo)p)._bekill[i], 17, w);  }},
			(w, p) => WriteInt64(18, ((PB_GameEnd_PlayerInfo)p)._height0_num, w, false),
			(w, p) => WriteInt64(19, ((PB_GameEnd_PlayerInfo)p)._height2_num, w, false),
			(w, p) => WriteInt64(20, ((PB_GameEnd_PlayerInfo)p)._height3_num, w, false),
			(w, p) => WriteInt64(21, ((PB_GameEnd_PlayerInfo)p)._height4_num, w, false),
			(w, p) => WriteInt64(22, ((PB_GameEnd_PlayerInfo)p)._maxhitnum, w, false),
			(w, p) => WriteInt64(23, ((PB_GameEnd_PlayerInfo)p)._clickgrade, w, true),
			(w, p) => WriteInt64(24, ((PB_GameEnd_PlayerInfo)p)._groupid, w, true),
		};
		
		/// <summary>
		/// Like fieldReadMap, this returns the static table shared by all instances.
		/// </summary>
		protected override WriteHandle[] fieldWriteMap(){ return _PB_GameEnd_PlayerInfo_writers; }
		
		/// <summary>
		/// Returns a fresh instance typed as PacketBase, with every long? field null, every plain
		/// long 0 and both lists empty.
		/// </summary>
		public static PacketBase CreatePacket()
		{
			return new PB_GameEnd_PlayerInfo();
		}
	
		/// <summary>
		/// A plain long holds 0 until set, and its property returns the raw value without any
		/// substitution.
		/// </summary>
		long _roleid;
		public long roleid 
		{
			get { return _roleid; }
			set { _roleid = value; } 
		}
		
		/// <summary>
		/// The nullable backing field lets "never set" be told apart from a stored value, but the
		/// property hides it. On a fresh instance _rank is null, yet rank returns 0. After rank =
		/// 5, _rank holds 5 and cannot be reset to null through the property.
		/// </summary>
		long? _rank;
		public long rank 
		{
			get { return _rank ?? 0; }
			set { _rank = value; } 
		}
		
		long? _newlv;
		public long newlv 
		{
			get { return _newlv ?? 0; }
			set { _newlv = value; } 
		}
		
		long _allscore;
		public long allscore 
		{
			get { return _allscore; }
			set { _allscore = value; } 
		}
		
		long? _allgold;
		public long allgold 
		{
			get { return _allgold ?? 0; }
			set { _allgold = value; } 
		}
		
		long _score_cube;
		public long score_cube 
		{
			get { return _score_cube; }
			set { _score_cube = value; } 
		}
		
		long _score_click;
		public long score_click 
		{
			get { return _score_click; }
			set { _score_click = value; } 
		}
		
		long _score_kill;
		public long score_kill 
		{
			get { return _score_kill; }
			set { _score_kill = value; } 
		}
		
		long? _gold_score;
		public long gold_score 
		{
			get { return _gold_score ?? 0; }
			set { _gold_score = value; } 
		}
		
		long _gold_pick;
		public long gold_pick 
		{
			get { return _gold_pick; }
			set { _gold_pick = value; } 
		}
		
		long? _gold_click;
		public long gold_click 
		{
			get { return _gold_click ?? 0; }
			set { _gold_click = value; } 
		}
		
		long? _gold_godkill;
		public long gold_godkill 
		{
			get { return _gold_godkill ?? 0; }
			set { _gold_godkill = value; } 
		}
		
		long? _gold_triplekill;
		public long gold_triplekill 
		{
			get { return _gold_triplekill ?? 0; }
			set { _gold_triplekill = value; } 
		}
		
		long? _gold_quadrakill;
		public long gold_quadrakill 
		{
			get { return _gold_quadrakill ?? 0; }
			set { _gold_quadrakill = value; } 
		}
		
		long? _gold_pentakill;
		public long gold_pentakill 
		{
			get { return _gold_pentakill ?? 0; }
			set { _gold_pentakill = value; } 
		}
		
		/// <summary>
		/// The list is created with the instance, so reading can call Add without a null check. The
		/// setter replaces the whole list object rather than copying items into the existing one.
		/// </summary>
		private System.Collections.Generic.List<PB_KillInfo> _mykill = new System.Collections.Generic.List<PB_KillInfo>();
		public System.Collections.Generic.List<PB_KillInfo> mykill 
		{
			get { return _mykill; }
			set { _mykill = value; }
		}
		
		/// <summary>
		/// Filled and written the same way as _mykill, under tag 17 instead of 16.
		/// </summary>
		private System.Collections.Generic.List<PB_KillInfo> _bekill = new System.Collections.Generic.List<PB_KillInfo>();
		public System.Collections.Generic.List<PB_KillInfo> bekill 
		{
			get { return _bekill; }
			set { _bekill = value; }
		}
		
		long _height0_num;
		public long height0_num 
		{
			get { return _height0_num; }
			set { _height0_num = value; } 
		}
		
		long _height2_num;
		public long height2_num 
		{
			get { return _height2_num; }
			set { _height2_num = value; } 
		}
		
		long _height3_num;
		public long height3_num 
		{
			get { return _height3_num; }
			set { _height3_num = value; } 
		}
		
		long _height4_num;
		public long height4_num 
		{
			get { return _height4_num; }
			set { _height4_num = value; } 
		}
		
		long _maxhitnum;
		public long maxhitnum 
		{
			get { return _maxhitnum; }
			set { _maxhitnum = value; } 
		}
		
		/// <summary>
		/// Same nullable pattern as _rank: reads 0 through clickgrade until a value is set.
		/// </summary>
		long? _clickgrade;
		public long clickgrade 
		{
			get { return _clickgrade ?? 0; }
			set { _clickgrade = value; } 
		}
		
		long? _groupid;
		public long groupid 
		{
			get { return _groupid ?? 0; }
			set { _groupid = value; } 
		}
	}
	
	//玩家总排名
	public class PB_GameEnd_RankInfo:PacketBase
	{
		public PB_GameEnd_RankInfo()
		{
		}
		
		/// <summary>
		/// Unlike PB_GameEnd_PlayerInfo, every numeric field here is nullable, and one entry reads
		/// a string. The position order still matches the writer tags 1 to 8.
		/// </summary>
		private static ReadHandle[] _PB_GameEnd_RankInfo_readers = new ReadHandle[]
		{
			(r, p) => ((PB_GameEnd_RankInfo)p)._roleid = ReadInt64(r),
			(r, p) => ((PB_GameEnd_RankInfo)p)._rank = ReadInt64(r),
			(r, p) => ((PB_GameEnd_RankInfo)p)._name = ReadString(r),
			(r, p) => ((PB_GameEnd_RankInfo)p)._useicon = ReadInt64(r),
			(r, p) => ((PB_GameEnd_RankInfo)p)._allscore = ReadInt64(r),
			(r, p) => ((PB_GameEnd_RankInfo)p)._allgold = ReadInt64(r),
			(r, p) => ((PB_GameEnd_RankInfo)p)._newlv = ReadInt64(r),
			(r, p) => ((PB_GameEnd_RankInfo)p)._groupid = ReadInt64(r),
		};
		
		protected override ReadHandle[] fieldReadMap() { return _PB_GameEnd_RankInfo_readers; } 
		
		/// <summary>
		/// Every writer here passes true, matching the nullable declarations below, including the
		/// string field _name.
		/// </summary>
		private static WriteHandle[] _PB_GameEnd_RankInfo_writers = new WriteHandle[]
		{
			(w, p) => WriteInt64(1, ((PB_GameEnd_RankInfo)p)._roleid, w, true),
			(w, p) => WriteInt64(2, ((PB_GameEnd_RankInfo)p)._rank, w, true),
			(w, p) => WriteString(3, ((PB_GameEnd_RankInfo)p)._name, w, true),
			(w, p) => WriteInt64(4, ((PB_GameEnd_RankInfo)p)._useicon, w, true),
			(w, p) => WriteInt64(5, ((PB_GameEnd_RankInfo)p)._allscore, w, true),
			(w, p) => WriteInt64(6, ((PB_GameEnd_RankInfo)p)._allgold, w, true),
			(w, p) => WriteInt64(7, ((PB_GameEnd_RankInfo)p)._newlv, w, true),
			(w, p) => WriteInt64(8, ((PB_GameEnd_RankInfo)p)._groupid, w, true),
		};
		
		protected override WriteHandle[] fieldWriteMap(){ return _PB_GameEnd_RankInfo_writers; }
		
		public static PacketBase CreatePacket()
		{
			return new PB_GameEnd_RankInfo();
		}
	
		/// <summary>
		/// Here roleid is long?, so it reads as 0 until set, while PB_GameEnd_PlayerInfo stores
		/// roleid as a plain long.
		/// </summary>
		long? _roleid;
		public long roleid 
		{
			get { return _roleid ?? 0; }
			set { _roleid = value; } 
		}
		
		long? _rank;
		public long rank 
		{
			get { return _rank ?? 0; }
			set { _rank = value; } 
		}
		
		/// <summary>
		/// The string has no default substitution in its getter, so name returns null until set or
		/// read, unlike the long? properties that fall back to 0.
		/// </summary>
		string _name;
		public string name 
		{
			get { return _name; }
			set { _name = value; } 
		}
		
		long? _useicon;
		public long useicon 
		{
			get { return _useicon ?? 0; }
			set { _useicon = value; } 
		}
		
		long? _allscore;
		public long allscore 
		{
			get { return _allscore ?? 0; }
			set { _allscore = value; } 
		}
		
		long? _allgold;
		public long allgold 
		{
			get { return _allgold ?? 0; }
			set { _allgold = value; } 
		}
		
		long? _newlv;
		public long newlv 
		{
			get { return _newlv ?? 0; }
			set { _newlv = value; } 
		}
		
		long? _groupid;
		public long groupid 
		{
			get { return _groupid ?? 0; }
			set { _groupid = value; } 
		}
	}
	
	//比赛结算界面
	public class PB_GameEndInfo_Report:PacketBase
	{
		public PB_GameEndInfo_Report()
		{
		}
		
		/// <summary>
		/// The fourth entry decodes a whole nested PB_GameEnd_PlayerInfo through ReadSubItem and
		/// appends it, so one report accumulates one player entry per tag-4 item.
		/// </summary>
		private static ReadHandle[] _PB_GameEndInfo_Report_readers = new ReadHandle[]
		{
			(r, p) => ((PB_GameEndInfo_Report)p)._wingroup = ReadInt64(r),
			(r, p) => ((PB_GameEndInfo_Report)p)._roomtype = ReadInt64(r),
			(r, p) => ((PB_GameEndInfo_Report)p)._battletime = ReadInt64(r),
			(r, p) => ((PB_GameEndInfo_Report)p)._players.Add((PB_GameEnd_PlayerInfo)new PB_GameEnd_PlayerInfo().ReadSubItem(r)),
		};
		
		protected override ReadHandle[] fieldReadMap() { return _PB_GameEndInfo_Report_readers; } 
		
		/// <summary>
		/// All three scalar fields are plain long and pass false. Each player is written as its own
		/// tag-4 sub item.
		/// </summary>
		private static WriteHandle[] _PB_GameEndInfo_Report_writers = new WriteHandle[]
		{
			(w, p) => WriteInt64(1, ((PB_GameEndInfo_Report)p)._wingroup, w, false),
			(w, p) => WriteInt64(2, ((PB_GameEndInfo_Report)p)._roomtype, w, false),
			(w, p) => WriteInt64(3, ((PB_GameEndInfo_Report)p)._battletime, w, false),
			(w, p) => { for (int i = 0; i < ((PB_GameEndInfo_Report)p)._players.Count; ++i) {  WriteSubItem(((PB_GameEndInfo_Report)p)._players[i], 4, w);  }},
		};
		
		protected override WriteHandle[] fieldWriteMap(){ return _PB_GameEndInfo_Report_writers; }
		
		public static PacketBase CreatePacket()
		{
			return new PB_GameEndInfo_Report();
		}
	
		/// <summary>
		/// The three scalars are plain long, so they read 0 until set, with no separate unset
		/// state.
		/// </summary>
		long _wingroup;
		public long wingroup 
		{
			get { return _wingroup; }
			set { _wingroup = value; } 
		}
		
		long _roomtype;
		public long roomtype 
		{
			get { return _roomtype; }
			set { _roomtype = value; } 
		}
		
		long _battletime;
		public long battletime 
		{
			get { return _battletime; }
			set { _battletime = value; } 
		}
		
		/// <summary>
		/// Created with the instance so the reader can append directly. The setter swaps in the
		/// caller's list object.
		/// </summary>
		private System.Collections.Generic.List<PB_GameEnd_PlayerInfo> _players = new System.Collections.Generic.List<PB_GameEnd_PlayerInfo>();
		public System.Collections.Generic.List<PB_GameEnd_PlayerInfo> players 
		{
			get { return _players; }
			set { _players = value; }
		}
	}
	
	//比赛结算界面
	public class PB_GameEndInfo:PacketBase
	{
		public PB_GameEndInfo()
		{
		}
		
		/// <summary>
		/// The third entry assigns through the player property rather than a list. If tag 3 appears
		/// more than once, the later sub item replaces the earlier one.
		/// </summary>
		private static ReadHandle[] _PB_GameEndInfo_readers = new ReadHandle[]
		{
			(r, p) => ((PB_GameEndInfo)p)._battletype = ReadInt64(r),
			(r, p) => ((PB_GameEndInfo)p)._battletime = ReadInt64(r),
			(r, p) => ((PB_GameEndInfo)p).player = (PB_GameEnd_PlayerInfo)new PB_GameEnd_PlayerInfo().ReadSubItem(r),
			(r, p) => ((PB_GameEndInfo)p)._ranks.Add((PB_GameEnd_RankInfo)new PB_GameEnd_RankInfo().ReadSubItem(r)),
		};
		
		protected override ReadHandle[] fieldReadMap() { return _PB_GameEndInfo_readers; } 
		
		/// <summary>
		/// The single _player is written once as a tag-3 sub item, while each entry of _ranks
		/// becomes its own tag-4 sub item in list order.
		/// </summary>
		private static WriteHandle[] _PB_GameEndInfo_writers = new WriteHandle[]
		{
			(w, p) => WriteInt64(1, ((PB_GameEndInfo)p)._battletype, w, true),
			(w, p) => WriteInt64(2, ((PB_GameEndInfo)p)._battletime, w, true),
			(w, p) => WriteSubItem(((PB_GameEndInfo)p)._player, 3, w),
			(w, p) => { for (int i = 0; i < ((PB_GameEndInfo)p)._ranks.Count; ++i) {  WriteSubItem(((PB_GameEndInfo)p)._ranks[i], 4, w);  }},
		};
		
		protected override WriteHandle[] fieldWriteMap(){ return _PB_GameEndInfo_writers; }
		
		public static PacketBase CreatePacket()
		{
			return new PB_GameEndInfo();
		}
	
		/// <summary>
		/// Same nullable pattern as the other classes: battletype and battletime return 0 until a
		/// value is set.
		/// </summary>
		long? _battletype;
		public long battletype 
		{
			get { return _battletype ?? 0; }
			set { _battletype = value; } 
		}
		
		long? _battletime;
		public long battletime 
		{
			get { return _battletime ?? 0; }
			set { _battletime = value; } 
		}
		
		/// <summary>
		/// Unlike the lists, this is not created with the instance, so player is null until a tag-3
		/// item is read or a caller assigns it.
		/// </summary>
		PB_GameEnd_PlayerInfo _player;
		public PB_GameEnd_PlayerInfo player
		{
			get { return _player; }
			set { _player = value; }
		}
		
		/// <summary>
		/// Holds one PB_GameEnd_RankInfo per tag-4 item read, in arrival order. It starts empty, so
		/// a message without tag 4 leaves ranks with zero entries.
		/// </summary>
		private System.Collections.Generic.List<PB_GameEnd_RankInfo> _ranks = new System.Collections.Generic.List<PB_GameEnd_RankInfo>();
		public System.Collections.Generic.List<PB_GameEnd_RankInfo> ranks 
		{
			get { return _ranks; }
			set { _ranks = value; }
		}
	}
	
}
