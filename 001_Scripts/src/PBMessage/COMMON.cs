/*
 * Defines four protocol-buffer message classes on top of PacketBase. Each pairs private backing
 * fields with public properties and holds two static delegate tables, a read table handed out by
 * fieldReadMap and a write table handed out by fieldWriteMap. Every read delegate casts the
 * PacketBase argument to its own class and stores one decoded value. Every write delegate emits
 * one field under a hard-coded field number. In each class the delegate at position k of either
 * table deals with field number k+1, so the two tables must stay in the same order.
 * PB_RoleBaseInfo nests a PB_SettingInfo sub-message and carries one repeated field.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace PBMessage
{
    /// <summary>
    /// Role profile message with 23 fields, numbered 1 to 23 in the write table. Most numeric
    /// fields are long? so an unset value (null) stays distinct inside the object, even though the
    /// public getters report both unset and explicit zero as 0.
    /// </summary>
    public class PB_RoleBaseInfo: PacketBase
    {
        /// <summary>
        /// Each long? field below stays null until a setter or a read delegate assigns it, and its
        /// getter turns that null into 0.
        /// </summary>
        private long? _userid;
        /// <summary>
        /// Strings have no default; the getter returns null when the field was never set or read.
        /// </summary>
        private string _name;
        private long? _lv;
        private long? _sextype;
        private long? _useskin;
        private long? _usehorse;
        private long? _attentionnum;
        private long? _fannum;
        private long? _thumbuptime;
        private long? _usehand;
        private long? _isforbiddenattention;
        private long? _isforbiddenlook;
        private long? _usemucis;
        private long? _useclock;
        private long? _useicon;
        private long? _goldtoday;
        private long? _lvhistory;
        /// <summary>
        /// Nested sub-message, written as field 18; no instance is created up front, so it stays
        /// null until assigned or read.
        /// </summary>
        private PB_SettingInfo _settinginfo;
        private long? _skillid;
        private long? _glamour;
        private long? _weekcardtime;
        /// <summary>
        /// Repeated field 22. It starts as an empty list, so the read delegate can Add to it on a
        /// fresh instance without a null check.
        /// </summary>
        private List<long> _chargeid = new List<long>();
        /// <summary>
        /// Plain bool with no unset state: it always holds true or false and defaults to false.
        /// </summary>
        private bool _ifcn = false;
        /// <summary>
        /// Leaves every nullable field null, both strings and settinginfo null, chargeid empty and
        /// ifcn false.
        /// </summary>
        public PB_RoleBaseInfo()
        {
        }
        /// <summary>
        /// Returns the static table, so every instance shares the same array; changing an entry
        /// would change decoding for all instances.
        /// </summary>
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_RoleBaseInfo_readers;
        }
        /// <summary>
        /// Shared static write table; its positions must line up with those of the read table.
        /// </summary>
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_RoleBaseInfo_writers;
        }
        /// <summary>
        /// 创建packet
        /// </summary>
        public static PacketBase CreatePacket()
        {
            // Returns a fresh, fully unset instance typed as PacketBase, so a caller can create
            // this message without naming the concrete class.
            return new PB_RoleBaseInfo();
        }
        /// <summary>
        /// The setter always stores a value, so after any assignment, including 0, the backing
        /// field is no longer null.
        /// </summary>
        public long userid
        {
            get
            {
                return _userid??0;
            }
            set
            {
                _userid = value;
            }
        }
        /// <summary>
        /// Unlike the numeric properties, this getter does not map unset to a default and can
        /// return null.
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public long lv
        {
            get
            {
                return _lv??0;
            }
            set
            {
                _lv = value;
            }
        }
        public long sextype
        {
            get
            {
                return _sextype??0;
            }
            set
            {
                _sextype = value;
            }
        }
        public long useskin
        {
            get
            {
                return _useskin??0;
            }
            set
            {
                _useskin = value;
            }
        }
        public long usehorse
        {
            get
            {
                return _usehorse??0;
            }
            set
            {
                _usehorse = value;
            }
        }
        public long attentionnum
        {
            get
            {
                return _attentionnum??0;
            }
            set
            {
                _attentionnum = value;
            }
        }
        public long fannum
        {
            get
            {
                return _fannum??0;
            }
            set
            {
                _fannum = value;
            }
        }
        public long thumbuptime
        {
            get
            {
                return _thumbuptime??0;
            }
            set
            {
                _thumbuptime = value;
            }
        }
        public long usehand
        {
            get
            {
                return _usehand??0;
            }
            set
            {
                _usehand = value;
            }
        }
        public long isforbiddenattention
        {
            get
            {
                return _isforbiddenattention??0;
            }
            set
            {
                _isforbiddenattention = value;
            }
        }
        public long isforbiddenlook
        {
            get
            {
                return _isforbiddenlook??0;
            }
            set
            {
                _isforbiddenlook = value;
            }
        }
        public long usemucis
        {
            get
            {
                return _usemucis??0;
            }
            set
            {
                _usemucis = value;
            }
        }
        public long useclock
        {
            get
            {
                return _useclock??0;
            }
            set
            {
                _useclock = value;
            }
        }
        public long useicon
        {
            get
            {
                return _useicon??0;
            }
            set
            {
                _useicon = value;
            }
        }
        public long goldtoday
        {
            get
            {
                return _goldtoday??0;
            }
            set
            {
                _goldtoday = value;
            }
        }
        public long lvhistory
        {
            get
            {
                return _lvhistory??0;
            }
            set
            {
                _lvhistory = value;
            }
        }
        /// <summary>
        /// The read delegate assigns through this setter with a newly built PB_SettingInfo; callers
        /// may also assign null.
        /// </summary>
        public PB_SettingInfo settinginfo
        {
            get
            {
                return _settinginfo;
            }
            set
            {
                _settinginfo = value;
            }
        }
        public long skillid
        {
            get
            {
                return _skillid??0;
            }
            set
            {
                _skillid = value;
            }
        }
        public long glamour
        {
            get
            {
                return _glamour??0;
            }
            set
            {
                _glamour = value;
            }
        }
        public long weekcardtime
        {
            get
            {
                return _weekcardtime??0;
            }
            set
            {
                _weekcardtime = value;
            }
        }
        /// <summary>
        /// The setter replaces the list reference itself. The read delegate adds into whichever
        /// list is held at that moment and the write delegate iterates it, so a null list here
        /// would fail on either path.
        /// </summary>
        public List<long> chargeid
        {
            get
            {
                return _chargeid;
            }
            set
            {
                _chargeid = value;
            }
        }
        /// <summary>
        /// Written as field 23; unlike the nullable fields, false here is indistinguishable from
        /// never set.
        /// </summary>
        public bool ifcn
        {
            get
            {
                return _ifcn;
            }
            set
            {
                _ifcn = value;
            }
        }
        /// <summary>
        /// Position k decodes field k+1. For example, position 2 stores lv (field 3). Position 17
        /// builds a new PB_SettingInfo and lets it read its own sub-message before storing it
        /// through the property. Position 21 appends rather than assigns, so each occurrence of
        /// field 22 adds one element. Nothing here clears the list first, so reading into an
        /// instance that already holds values extends them.
        /// </summary>
        static ReadHandle[] _PB_RoleBaseInfo_readers = new ReadHandle[] { 
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._userid = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._name = ReadString(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._lv = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._sextype = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._useskin = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._usehorse = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._attentionnum = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._fannum = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._thumbuptime = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._usehand = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._isforbiddenattention = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._isforbiddenlook = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._usemucis = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._useclock = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._useicon = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._goldtoday = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._lvhistory = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t.settinginfo = (PB_SettingInfo)new PB_SettingInfo().ReadSubItem(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._skillid = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._glamour = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._weekcardtime = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._chargeid.Add(ReadInt64(r)); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; t._ifcn = ReadBoolean(r); }};
        /// <summary>
        /// Field numbers 1 to 23 are hard-coded in order and must match the read positions.
        /// Nullable values are passed through unchanged, null included. The chargeid entry writes
        /// one field-22 value per list element in list order, so [5, 9] yields two field-22 entries
        /// and an empty list yields none. chargeid and ifcn also pass an extra false argument that
        /// the other writes omit.
        /// </summary>
        static WriteHandle[] _PB_RoleBaseInfo_writers = new WriteHandle[] { 
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(1, t._userid, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteString(2, t._name, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(3, t._lv, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(4, t._sextype, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(5, t._useskin, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(6, t._usehorse, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(7, t._attentionnum, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(8, t._fannum, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(9, t._thumbuptime, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(10, t._usehand, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(11, t._isforbiddenattention, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(12, t._isforbiddenlook, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(13, t._usemucis, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(14, t._useclock, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(15, t._useicon, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(16, t._goldtoday, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(17, t._lvhistory, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteSubItem(t.settinginfo, 18, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(19, t._skillid, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(20, t._glamour, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteInt64(21, t._weekcardtime, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; foreach(var _val in t._chargeid) { WriteInt64(22, _val, w, false); } }, 
			delegate(ProtoWriter w, PacketBase p) { PB_RoleBaseInfo t = (PB_RoleBaseInfo)p; WriteBoolean(23, t._ifcn, w, false); }};
    }
    /// <summary>
    /// Role data for a fight: 9 fields numbered 1 to 9. The first seven are nullable or reference
    /// types, while _isrobot and _skillid are plain values with defaults, so these two have no
    /// unset state.
    /// </summary>
    public class PB_RoleFightInfo: PacketBase
    {
        /// <summary>
        /// Like the other long? fields here, null until set or read, and reported as 0 by its
        /// getter.
        /// </summary>
        private long? _userid;
        private string _name;
        private long? _lv;
        private long? _sextype;
        private long? _useskin;
        private long? _usehorse;
        /// <summary>
        /// Read and written as a string in field 7; the getter returns null when unset.
        /// </summary>
        private string _usertoken;
        /// <summary>
        /// Defaults to false; written as field 8 with the extra false argument.
        /// </summary>
        private bool _isrobot = false;
        /// <summary>
        /// Here skillid is a plain long defaulting to 0, unlike the long? of the same name in
        /// PB_RoleBaseInfo, so its getter needs no null mapping.
        /// </summary>
        private long _skillid = 0;
        /// <summary>
        /// Starts with the nullable fields and strings null, _isrobot false and _skillid 0.
        /// </summary>
        public PB_RoleFightInfo()
        {
        }
        /// <summary>
        /// Shared static read table, the same array for every instance.
        /// </summary>
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_RoleFightInfo_readers;
        }
        /// <summary>
        /// Shared static write table; keep its order in step with the read table.
        /// </summary>
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_RoleFightInfo_writers;
        }
        /// <summary>
        /// 创建packet
        /// </summary>
        public static PacketBase CreatePacket()
        {
            // Factory returning an empty instance as PacketBase.
            return new PB_RoleFightInfo();
        }
        /// <summary>
        /// Getter maps unset to 0; setter marks the field present even for 0.
        /// </summary>
        public long userid
        {
            get
            {
                return _userid??0;
            }
            set
            {
                _userid = value;
            }
        }
        /// <summary>
        /// Can return null when never set or read.
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public long lv
        {
            get
            {
                return _lv??0;
            }
            set
            {
                _lv = value;
            }
        }
        public long sextype
        {
            get
            {
                return _sextype??0;
            }
            set
            {
                _sextype = value;
            }
        }
        public long useskin
        {
            get
            {
                return _useskin??0;
            }
            set
            {
                _useskin = value;
            }
        }
        public long usehorse
        {
            get
            {
                return _usehorse??0;
            }
            set
            {
                _usehorse = value;
            }
        }
        /// <summary>
        /// Can return null; no default string is substituted.
        /// </summary>
        public string usertoken
        {
            get
            {
                return _usertoken;
            }
            set
            {
                _usertoken = value;
            }
        }
        /// <summary>
        /// Returns the stored bool directly; false covers both never set and explicitly false.
        /// </summary>
        public bool isrobot
        {
            get
            {
                return _isrobot;
            }
            set
            {
                _isrobot = value;
            }
        }
        /// <summary>
        /// Returns the field as is; there is no null to map.
        /// </summary>
        public long skillid
        {
            get
            {
                return _skillid;
            }
            set
            {
                _skillid = value;
            }
        }
        /// <summary>
        /// Position k decodes field k+1, for example position 6 reads usertoken (field 7) and
        /// position 8 reads skillid (field 9). Each delegate replaces the stored value, so a
        /// repeated field number keeps the last value read.
        /// </summary>
        static ReadHandle[] _PB_RoleFightInfo_readers = new ReadHandle[] { 
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._userid = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._name = ReadString(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._lv = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._sextype = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._useskin = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._usehorse = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._usertoken = ReadString(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._isrobot = ReadBoolean(r); },
			delegate(ProtoReader r, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; t._skillid = ReadInt64(r); }};
        /// <summary>
        /// Writes fields 1 to 9 in order. The two plain-valued fields (8 and 9) pass the extra
        /// false argument that the nullable writes omit.
        /// </summary>
        static WriteHandle[] _PB_RoleFightInfo_writers = new WriteHandle[] { 
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteInt64(1, t._userid, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteString(2, t._name, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteInt64(3, t._lv, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteInt64(4, t._sextype, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteInt64(5, t._useskin, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteInt64(6, t._usehorse, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteString(7, t._usertoken, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteBoolean(8, t._isrobot, w, false); },
			delegate(ProtoWriter w, PacketBase p) { PB_RoleFightInfo t = (PB_RoleFightInfo)p; WriteInt64(9, t._skillid, w, false); }};
    }
    /// <summary>
    /// Two-field message: time as field 1 and fightscore as field 2, both long? with 0 reported
    /// when unset.
    /// </summary>
    public class PB_FightHistoryInfo: PacketBase
    {
        /// <summary>
        /// Null until set or read; getter reports 0.
        /// </summary>
        private long? _time;
        private long? _fightscore;
        /// <summary>
        /// Leaves both fields null.
        /// </summary>
        public PB_FightHistoryInfo()
        {
        }
        /// <summary>
        /// Shared static two-entry read table.
        /// </summary>
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_FightHistoryInfo_readers;
        }
        /// <summary>
        /// Shared static two-entry write table.
        /// </summary>
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_FightHistoryInfo_writers;
        }
        /// <summary>
        /// 创建packet
        /// </summary>
        public static PacketBase CreatePacket()
        {
            // Factory returning an empty instance as PacketBase.
            return new PB_FightHistoryInfo();
        }
        /// <summary>
        /// Returns 0 when unset; any set, including 0, makes the field present.
        /// </summary>
        public long time
        {
            get
            {
                return _time??0;
            }
            set
            {
                _time = value;
            }
        }
        /// <summary>
        /// Same null-to-0 mapping as time.
        /// </summary>
        public long fightscore
        {
            get
            {
                return _fightscore??0;
            }
            set
            {
                _fightscore = value;
            }
        }
        /// <summary>
        /// Position 0 reads time (field 1) and position 1 reads fightscore (field 2); swapping the
        /// entries would swap the values on decode.
        /// </summary>
        static ReadHandle[] _PB_FightHistoryInfo_readers = new ReadHandle[] { 
			delegate(ProtoReader r, PacketBase p) { PB_FightHistoryInfo t = (PB_FightHistoryInfo)p; t._time = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_FightHistoryInfo t = (PB_FightHistoryInfo)p; t._fightscore = ReadInt64(r); }};
        /// <summary>
        /// Field numbers 1 and 2 are hard-coded and must match the read order.
        /// </summary>
        static WriteHandle[] _PB_FightHistoryInfo_writers = new WriteHandle[] { 
			delegate(ProtoWriter w, PacketBase p) { PB_FightHistoryInfo t = (PB_FightHistoryInfo)p; WriteInt64(1, t._time, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_FightHistoryInfo t = (PB_FightHistoryInfo)p; WriteInt64(2, t._fightscore, w); }};
    }
    /// <summary>
    /// Three-field message: objid as field 1, objnum as field 2 and objtype as field 3, all long?
    /// reported as 0 when unset.
    /// </summary>
    public class PB_ItemBase: PacketBase
    {
        /// <summary>
        /// Null until set or read.
        /// </summary>
        private long? _objid;
        private long? _objnum;
        private long? _objtype;
        /// <summary>
        /// Leaves all three fields null.
        /// </summary>
        public PB_ItemBase()
        {
        }
        /// <summary>
        /// Shared static three-entry read table.
        /// </summary>
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_ItemBase_readers;
        }
        /// <summary>
        /// Shared static three-entry write table.
        /// </summary>
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_ItemBase_writers;
        }
        /// <summary>
        /// 创建packet
        /// </summary>
        public static PacketBase CreatePacket()
        {
            // Factory returning an empty instance as PacketBase.
            return new PB_ItemBase();
        }
        /// <summary>
        /// Getter maps unset to 0; setter marks the field present.
        /// </summary>
        public long objid
        {
            get
            {
                return _objid??0;
            }
            set
            {
                _objid = value;
            }
        }
        /// <summary>
        /// Same null-to-0 mapping; an item with this unset reads back as 0.
        /// </summary>
        public long objnum
        {
            get
            {
                return _objnum??0;
            }
            set
            {
                _objnum = value;
            }
        }
        /// <summary>
        /// Same null-to-0 mapping as the other two properties.
        /// </summary>
        public long objtype
        {
            get
            {
                return _objtype??0;
            }
            set
            {
                _objtype = value;
            }
        }
        /// <summary>
        /// Position 0 reads objid, position 1 objnum and position 2 objtype, matching field numbers
        /// 1 to 3.
        /// </summary>
        static ReadHandle[] _PB_ItemBase_readers = new ReadHandle[] { 
			delegate(ProtoReader r, PacketBase p) { PB_ItemBase t = (PB_ItemBase)p; t._objid = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_ItemBase t = (PB_ItemBase)p; t._objnum = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_ItemBase t = (PB_ItemBase)p; t._objtype = ReadInt64(r); }};
        /// <summary>
        /// Writes objid, objnum and objtype as fields 1, 2 and 3, passing each nullable value
        /// unchanged.
        /// </summary>
        static WriteHandle[] _PB_ItemBase_writers = new WriteHandle[] { 
			delegate(ProtoWriter w, PacketBase p) { PB_ItemBase t = (PB_ItemBase)p; WriteInt64(1, t._objid, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_ItemBase t = (PB_ItemBase)p; WriteInt64(2, t._objnum, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_ItemBase t = (PB_ItemBase)p; WriteInt64(3, t._objtype, w); }};
    }
}
