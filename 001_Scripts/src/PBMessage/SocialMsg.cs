/*
 * Defines the social message classes for friends, guards and friend lists. Each class is a
 * PacketBase subclass that serializes from tables instead of from per-field code. Every class
 * holds two static handler arrays. Each reader parses one value and stores it on the instance.
 * Each writer emits one field under a fixed numeric tag. fieldReadMap and fieldWriteMap hand these
 * arrays to the base class. Nested messages are read by creating an empty child and calling
 * ReadSubItem on it, and written with WriteSubItem under the parent's tag, so PB_FriendInfo,
 * PB_Guard and PB_GuardRecord must stay in step with the classes that contain them.
 */
#region Designer generated code

#pragma warning disable CS0612
#pragma warning disable 1591
using System.Collections.Generic;

namespace PBMessage
{
    #region PB_FriendInfo
    /// <summary>
    /// Friend entry whose scalar fields are all nullable longs, so an instance can tell a field
    /// that was never set or received apart from one holding 0. It is reused as the element of
    /// friend lists, the sender of a message response and the payload of a state notification.
    /// </summary>
    public class PB_FriendInfo : PacketBase
    {
        /// <summary>
        /// Each long? field stays null until a setter or a reader assigns it. The writers receive
        /// the nullable value itself, while the public getters turn null into 0.
        /// </summary>
        private long? _userid;
        /// <summary>
        /// Both string fields start as null, unlike PB_Guard, whose name starts as string.Empty, so
        /// callers of name and remark must handle null when the field was never set or read.
        /// </summary>
        private string _name = null;
        private long? _lv;
        private long? _useicon;
        private string _remark = null;
        private long? _relation;
        private long? _state;
        private long? _lasttime;
        private long? _istop;
        private long? _isnotinterrupt;
        private long? _ismessagenotify;
        public PB_FriendInfo() {}

        #region 读写函数定义
        /// <summary>
        /// Eleven readers in the same order as the writers' tags 1 to 11: the entry at position k
        /// stores into the field that the writers emit under tag k+1. Reordering either array alone
        /// would pair values with the wrong fields.
        /// </summary>
        private static ReadHandle[] _PB_FriendInfo_readers = new ReadHandle[] {
        (r, p) => { (p as PB_FriendInfo)._userid = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._name = (string)ReadString(r); },
        (r, p) => { (p as PB_FriendInfo)._lv = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._useicon = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._remark = (string)ReadString(r); },
        (r, p) => { (p as PB_FriendInfo)._relation = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._state = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._lasttime = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._istop = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._isnotinterrupt = (long?)ReadInt64(r); },
        (r, p) => { (p as PB_FriendInfo)._ismessagenotify = (long?)ReadInt64(r); },
        };
        /// <summary>
        /// Each writer passes its tag explicitly and hands over the raw nullable field. The final
        /// true argument is passed in every class that stores long? or null-initialised strings,
        /// while classes with plain long fields pass false.
        /// </summary>
        private static WriteHandle[] _PB_FriendInfo_writers = new WriteHandle[] {
        (w, p) => { WriteInt64( 1, (p as PB_FriendInfo)._userid, w, true); },
        (w, p) => { WriteString(2, (p as PB_FriendInfo)._name, w, true); },
        (w, p) => { WriteInt64( 3, (p as PB_FriendInfo)._lv, w, true); },
        (w, p) => { WriteInt64( 4, (p as PB_FriendInfo)._useicon, w, true); },
        (w, p) => { WriteString(5, (p as PB_FriendInfo)._remark, w, true); },
        (w, p) => { WriteInt64( 6, (p as PB_FriendInfo)._relation, w, true); },
        (w, p) => { WriteInt64( 7, (p as PB_FriendInfo)._state, w, true); },
        (w, p) => { WriteInt64( 8, (p as PB_FriendInfo)._lasttime, w, true); },
        (w, p) => { WriteInt64( 9, (p as PB_FriendInfo)._istop, w, true); },
        (w, p) => { WriteInt64(10, (p as PB_FriendInfo)._isnotinterrupt, w, true); },
        (w, p) => { WriteInt64(11, (p as PB_FriendInfo)._ismessagenotify, w, true); },
        };
        #endregion
        /// <summary>
        /// Both maps return the shared static arrays, so every instance uses the same handlers and
        /// the handlers reach the instance only through the cast parameter p.
        /// </summary>
        protected override ReadHandle[] fieldReadMap() { return _PB_FriendInfo_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_FriendInfo_writers; }
        /// <summary>
        /// Worked case: a fresh instance has _userid null and userid returns 0. After userid = 0
        /// the getter still returns 0, but _userid now holds 0 instead of null, and that value is
        /// what the first writer receives.
        /// </summary>
        public long userid { get { return _userid ?? default(long); } set { _userid = value; } }
        public string name { get { return _name; } set { _name = value; } }
        public long lv { get { return _lv ?? default(long); } set { _lv = value; } }
        public long useicon { get { return _useicon ?? default(long); } set { _useicon = value; } }
        public string remark { get { return _remark; } set { _remark = value; } }
        public long relation { get { return _relation ?? default(long); } set { _relation = value; } }
        public long state { get { return _state ?? default(long); } set { _state = value; } }
        public long lasttime { get { return _lasttime ?? default(long); } set { _lasttime = value; } }
        public long istop { get { return _istop ?? default(long); } set { _istop = value; } }
        public long isnotinterrupt { get { return _isnotinterrupt ?? default(long); } set { _isnotinterrupt = value; } }
        public long ismessagenotify { get { return _ismessagenotify ?? default(long); } set { _ismessagenotify = value; } }
        /// <summary>
        /// Static factory that returns a new, empty instance typed as PacketBase.
        /// </summary>
        public static PacketBase CreatePacket() { return new PB_FriendInfo(); }
    }
    #endregion

    #region PB_GuardRecord
    /// <summary>
    /// Gift record whose first three fields are plain longs starting at 0, so unset and zero look
    /// the same, plus one nested PB_Guard.
    /// </summary>
    public class PB_GuardRecord : PacketBase
    {
        private long _gifttype    = default(long);
        private long _giftnum    = default(long);
        private long _largesstime    = default(long);
        /// <summary>
        /// Stays null until tag 4 is read or the property is set. The fourth writer hands this
        /// reference to WriteSubItem as is.
        /// </summary>
        private PB_Guard _guardinfo = null;
        public PB_GuardRecord() {}

        #region 读写函数定义
        /// <summary>
        /// The fourth reader builds a new PB_Guard, fills it through ReadSubItem and casts the
        /// result with as. The cast yields null if ReadSubItem returns anything other than a
        /// PB_Guard. It assigns through the property, whose setter only stores the value.
        /// </summary>
        private static ReadHandle[] _PB_GuardRecord_readers = new ReadHandle[] {
        (r, p) => { (p as PB_GuardRecord)._gifttype = ReadInt64(r); },
        (r, p) => { (p as PB_GuardRecord)._giftnum = ReadInt64(r); },
        (r, p) => { (p as PB_GuardRecord)._largesstime = ReadInt64(r); },
        (r, p) => { (p as PB_GuardRecord).guardinfo = new PB_Guard().ReadSubItem(r) as PB_Guard; },
        };
        /// <summary>
        /// Tags 1 to 3 go through WriteInt64 with false because the fields are non-nullable; tag 4
        /// goes through WriteSubItem with the nested guard.
        /// </summary>
        private static WriteHandle[] _PB_GuardRecord_writers = new WriteHandle[] {
        (w, p) => { WriteInt64(     1, (p as PB_GuardRecord)._gifttype, w, false); },
        (w, p) => { WriteInt64(     2, (p as PB_GuardRecord)._giftnum, w, false); },
        (w, p) => { WriteInt64(     3, (p as PB_GuardRecord)._largesstime, w, false); },
        (w, p) => { WriteSubItem((p as PB_GuardRecord)._guardinfo, 4, w); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_GuardRecord_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_GuardRecord_writers; }
        public long gifttype { get { return _gifttype; } set { _gifttype = value; } }
        public long giftnum { get { return _giftnum; } set { _giftnum = value; } }
        public long largesstime { get { return _largesstime; } set { _largesstime = value; } }
        public PB_Guard guardinfo { get { return _guardinfo; } set { _guardinfo = value; } }
        public static PacketBase CreatePacket() { return new PB_GuardRecord(); }
    }
    #endregion

    #region PB_Guard
    /// <summary>
    /// Guard entry with plain long fields and a name that starts as string.Empty, so name returns
    /// an empty string rather than null unless a caller assigns null. It is used alone in
    /// PB_SocialInfo's guard list and nested inside PB_GuardRecord.
    /// </summary>
    public class PB_Guard : PacketBase
    {
        private long _guardvalue    = default(long);
        private string _name    = string.Empty;
        private long _id    = default(long);
        private long _icon    = default(long);
        private long _lv    = default(long);
        public PB_Guard() {}

        #region 读写函数定义
        /// <summary>
        /// Five readers lined up with writer tags 1 to 5: guardvalue, name, id, icon, lv.
        /// </summary>
        private static ReadHandle[] _PB_Guard_readers = new ReadHandle[] {
        (r, p) => { (p as PB_Guard)._guardvalue = ReadInt64(r); },
        (r, p) => { (p as PB_Guard)._name = ReadString(r); },
        (r, p) => { (p as PB_Guard)._id = ReadInt64(r); },
        (r, p) => { (p as PB_Guard)._icon = ReadInt64(r); },
        (r, p) => { (p as PB_Guard)._lv = ReadInt64(r); },
        };
        private static WriteHandle[] _PB_Guard_writers = new WriteHandle[] {
        (w, p) => { WriteInt64(     1, (p as PB_Guard)._guardvalue, w, false); },
        (w, p) => { WriteString(    2, (p as PB_Guard)._name, w, false); },
        (w, p) => { WriteInt64(     3, (p as PB_Guard)._id, w, false); },
        (w, p) => { WriteInt64(     4, (p as PB_Guard)._icon, w, false); },
        (w, p) => { WriteInt64(     5, (p as PB_Guard)._lv, w, false); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_Guard_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_Guard_writers; }
        public long guardvalue { get { return _guardvalue; } set { _guardvalue = value; } }
        public string name { get { return _name; } set { _name = value; } }
        public long id { get { return _id; } set { _id = value; } }
        public long icon { get { return _icon; } set { _icon = value; } }
        public long lv { get { return _lv; } set { _lv = value; } }
        public static PacketBase CreatePacket() { return new PB_Guard(); }
    }
    #endregion

    #region PB_SocialInfo
    /// <summary>
    /// Aggregate of four repeated fields and one scalar. Each list tag may occur any number of
    /// times, and the guardvalue total sits under tag 5.
    /// </summary>
    public class PB_SocialInfo : PacketBase
    {
        /// <summary>
        /// All four lists are created at construction, so the readers can call Add at once without
        /// a null check.
        /// </summary>
        private List<PB_FriendInfo> _friendlist = new List<PB_FriendInfo>();
        private List<PB_OtherPlayerInfo> _blacklist = new List<PB_OtherPlayerInfo>();
        private List<PB_Guard> _guardlist = new List<PB_Guard>();
        private List<PB_GuardRecord> _recordlist = new List<PB_GuardRecord>();
        private long _guardvalue    = default(long);
        public PB_SocialInfo() {}

        #region 读写函数定义
        /// <summary>
        /// Each occurrence of a repeated tag appends one freshly read element. Reading into an
        /// instance that already holds entries therefore adds to them instead of replacing them.
        /// Example: two guards under tag 3 run the third reader twice and grow guardlist by two.
        /// </summary>
        private static ReadHandle[] _PB_SocialInfo_readers = new ReadHandle[] {
        (r, p) => { (p as PB_SocialInfo)._friendlist.Add(new PB_FriendInfo().ReadSubItem(r) as PB_FriendInfo); },
        (r, p) => { (p as PB_SocialInfo)._blacklist.Add(new PB_OtherPlayerInfo().ReadSubItem(r) as PB_OtherPlayerInfo); },
        (r, p) => { (p as PB_SocialInfo)._guardlist.Add(new PB_Guard().ReadSubItem(r) as PB_Guard); },
        (r, p) => { (p as PB_SocialInfo)._recordlist.Add(new PB_GuardRecord().ReadSubItem(r) as PB_GuardRecord); },
        (r, p) => { (p as PB_SocialInfo)._guardvalue = ReadInt64(r); },
        };
        /// <summary>
        /// Each list writer emits one WriteSubItem per element, all under the same tag, in list
        /// order. An empty list writes nothing for that tag. Example: three friends produce tag 1
        /// three times, then the blacklist, guard and record entries follow.
        /// </summary>
        private static WriteHandle[] _PB_SocialInfo_writers = new WriteHandle[] {
        (w, p) => { for (int i = 0; i < (p as PB_SocialInfo)._friendlist.Count; ++i) WriteSubItem((p as PB_SocialInfo)._friendlist[i], 1, w); },
        (w, p) => { for (int i = 0; i < (p as PB_SocialInfo)._blacklist.Count; ++i) WriteSubItem((p as PB_SocialInfo)._blacklist[i], 2, w); },
        (w, p) => { for (int i = 0; i < (p as PB_SocialInfo)._guardlist.Count; ++i) WriteSubItem((p as PB_SocialInfo)._guardlist[i], 3, w); },
        (w, p) => { for (int i = 0; i < (p as PB_SocialInfo)._recordlist.Count; ++i) WriteSubItem((p as PB_SocialInfo)._recordlist[i], 4, w); },
        (w, p) => { WriteInt64(5, (p as PB_SocialInfo)._guardvalue, w, false); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_SocialInfo_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_SocialInfo_writers; }
        /// <summary>
        /// The setter swaps the list reference itself, so the assigned list is the one that later
        /// writers iterate and later readers append to.
        /// </summary>
        public List<PB_FriendInfo> friendlist { get { return _friendlist; } set { _friendlist = value; } }
        public List<PB_OtherPlayerInfo> blacklist { get { return _blacklist; } set { _blacklist = value; } }
        public List<PB_Guard> guardlist { get { return _guardlist; } set { _guardlist = value; } }
        public List<PB_GuardRecord> recordlist { get { return _recordlist; } set { _recordlist = value; } }
        public long guardvalue { get { return _guardvalue; } set { _guardvalue = value; } }
        public static PacketBase CreatePacket() { return new PB_SocialInfo(); }
    }
    #endregion

    #region PB_FriendMessage_Request
    /// <summary>
    /// Outgoing message to one user: target userid under tag 1 and text under tag 2. Both fields
    /// are non-nullable with defaults 0 and string.Empty.
    /// </summary>
    public class PB_FriendMessage_Request : PacketBase
    {
        private long _userid    = default(long);
        private string _message    = string.Empty;
        public PB_FriendMessage_Request() {}

        #region 读写函数定义
        private static ReadHandle[] _PB_FriendMessage_Request_readers = new ReadHandle[] {
        (r, p) => { (p as PB_FriendMessage_Request)._userid = ReadInt64(r); },
        (r, p) => { (p as PB_FriendMessage_Request)._message = ReadString(r); },
        };
        /// <summary>
        /// Plain fields go through the writers with false, as in the other classes that store
        /// non-nullable values.
        /// </summary>
        private static WriteHandle[] _PB_FriendMessage_Request_writers = new WriteHandle[] {
        (w, p) => { WriteInt64(     1, (p as PB_FriendMessage_Request)._userid, w, false); },
        (w, p) => { WriteString(    2, (p as PB_FriendMessage_Request)._message, w, false); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_FriendMessage_Request_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_FriendMessage_Request_writers; }
        public long userid { get { return _userid; } set { _userid = value; } }
        public string message { get { return _message; } set { _message = value; } }
        public static PacketBase CreatePacket() { return new PB_FriendMessage_Request(); }
    }
    #endregion

    #region PB_FriendMessage_Response
    /// <summary>
    /// Incoming message that nests the sender's PB_FriendInfo under tag 1 and carries the text
    /// under tag 2. Unlike the request, the message starts as null and is written with the true
    /// flag.
    /// </summary>
    public class PB_FriendMessage_Response : PacketBase
    {
        private PB_FriendInfo _senderInfo = null;
        private string _message    = null;
        public PB_FriendMessage_Response() {}

        #region 读写函数定义
        /// <summary>
        /// The sender is read into a new PB_FriendInfo through ReadSubItem and stored via the
        /// property. The text reader assigns the field directly.
        /// </summary>
        private static ReadHandle[] _PB_FriendMessage_Response_readers = new ReadHandle[] {
        (r, p) => { (p as PB_FriendMessage_Response).senderInfo = new PB_FriendInfo().ReadSubItem(r) as PB_FriendInfo; },
        (r, p) => { (p as PB_FriendMessage_Response)._message = ReadString(r); },
        };
        private static WriteHandle[] _PB_FriendMessage_Response_writers = new WriteHandle[] {
        (w, p) => { WriteSubItem((p as PB_FriendMessage_Response)._senderInfo, 1, w); },
        (w, p) => { WriteString(     2, (p as PB_FriendMessage_Response)._message, w, true); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_FriendMessage_Response_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_FriendMessage_Response_writers; }
        public PB_FriendInfo senderInfo { get { return _senderInfo; } set { _senderInfo = value; } }
        public string message { get { return _message; } set { _message = value; } }
        public static PacketBase CreatePacket() { return new PB_FriendMessage_Response(); }
    }
    #endregion

    #region PB_UpdateFriendRemark_Request
    /// <summary>
    /// Sets the remark for one friend: userid under tag 1 and the new remark text under tag 2, both
    /// starting at non-null defaults.
    /// </summary>
    public class PB_UpdateFriendRemark_Request : PacketBase
    {
        private long _userid    = default(long);
        private string _remark    = string.Empty;
        public PB_UpdateFriendRemark_Request() {}

        #region 读写函数定义
        private static ReadHandle[] _PB_UpdateFriendRemark_Request_readers = new ReadHandle[] {
        (r, p) => { (p as PB_UpdateFriendRemark_Request)._userid = ReadInt64(r); },
        (r, p) => { (p as PB_UpdateFriendRemark_Request)._remark = ReadString(r); },
        };
        private static WriteHandle[] _PB_UpdateFriendRemark_Request_writers = new WriteHandle[] {
        (w, p) => { WriteInt64(     1, (p as PB_UpdateFriendRemark_Request)._userid, w, false); },
        (w, p) => { WriteString(    2, (p as PB_UpdateFriendRemark_Request)._remark, w, false); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_UpdateFriendRemark_Request_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_UpdateFriendRemark_Request_writers; }
        public long userid { get { return _userid; } set { _userid = value; } }
        public string remark { get { return _remark; } set { _remark = value; } }
        public static PacketBase CreatePacket() { return new PB_UpdateFriendRemark_Request(); }
    }
    #endregion

    #region PB_UpdateFriendSetting_Request
    /// <summary>
    /// Changes one friend setting: settype picks which setting, setstate gives its value and userid
    /// names the friend. The tags are 1, 2 and 3 in that order, so userid travels last even though
    /// other requests put it first.
    /// </summary>
    public class PB_UpdateFriendSetting_Request : PacketBase
    {
        private long _settype    = default(long);
        private long _setstate    = default(long);
        private long _userid    = default(long);
        public PB_UpdateFriendSetting_Request() {}

        #region 读写函数定义
        private static ReadHandle[] _PB_UpdateFriendSetting_Request_readers = new ReadHandle[] {
        (r, p) => { (p as PB_UpdateFriendSetting_Request)._settype = ReadInt64(r); },
        (r, p) => { (p as PB_UpdateFriendSetting_Request)._setstate = ReadInt64(r); },
        (r, p) => { (p as PB_UpdateFriendSetting_Request)._userid = ReadInt64(r); },
        };
        private static WriteHandle[] _PB_UpdateFriendSetting_Request_writers = new WriteHandle[] {
        (w, p) => { WriteInt64(     1, (p as PB_UpdateFriendSetting_Request)._settype, w, false); },
        (w, p) => { WriteInt64(     2, (p as PB_UpdateFriendSetting_Request)._setstate, w, false); },
        (w, p) => { WriteInt64(     3, (p as PB_UpdateFriendSetting_Request)._userid, w, false); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_UpdateFriendSetting_Request_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_UpdateFriendSetting_Request_writers; }
        public long settype { get { return _settype; } set { _settype = value; } }
        public long setstate { get { return _setstate; } set { _setstate = value; } }
        public long userid { get { return _userid; } set { _userid = value; } }
        public static PacketBase CreatePacket() { return new PB_UpdateFriendSetting_Request(); }
    }
    #endregion

    #region PB_OnlineFriendsList_Response
    /// <summary>
    /// List of online friends as a repeated PB_FriendInfo under tag 1, plus a nullable list type
    /// under tag 2.
    /// </summary>
    public class PB_OnlineFriendsList_Response : PacketBase
    {
        private List<PB_FriendInfo> _onlineList = new List<PB_FriendInfo>();
        private long? _friendlisttype;
        public PB_OnlineFriendsList_Response() {}

        #region 读写函数定义
        private static ReadHandle[] _PB_OnlineFriendsList_Response_readers = new ReadHandle[] {
        (r, p) => { (p as PB_OnlineFriendsList_Response)._onlineList.Add(new PB_FriendInfo().ReadSubItem(r) as PB_FriendInfo); },
        (r, p) => { (p as PB_OnlineFriendsList_Response)._friendlisttype = (long?)ReadInt64(r); },
        };
        /// <summary>
        /// Friends are written one WriteSubItem per element under tag 1. The type is written with
        /// the true flag and its raw nullable value, so the writer can tell an unset type apart
        /// from 0.
        /// </summary>
        private static WriteHandle[] _PB_OnlineFriendsList_Response_writers = new WriteHandle[] {
        (w, p) => { for (int i = 0; i < (p as PB_OnlineFriendsList_Response)._onlineList.Count; ++i) WriteSubItem((p as PB_OnlineFriendsList_Response)._onlineList[i], 1, w); },
        (w, p) => { WriteInt64( 2, (p as PB_OnlineFriendsList_Response)._friendlisttype, w, true); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_OnlineFriendsList_Response_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_OnlineFriendsList_Response_writers; }
        public List<PB_FriendInfo> onlineList { get { return _onlineList; } set { _onlineList = value; } }
        /// <summary>
        /// Returns 0 both when the type was never set and when it was set to 0.
        /// </summary>
        public long friendlisttype { get { return _friendlisttype ?? default(long); } set { _friendlisttype = value; } }
        public static PacketBase CreatePacket() { return new PB_OnlineFriendsList_Response(); }
    }
    #endregion

    #region PB_FriendStateNotify
    /// <summary>
    /// Friend change notification: a plain changetype under tag 1 and the affected friend's
    /// PB_FriendInfo nested under tag 2.
    /// </summary>
    public class PB_FriendStateNotify : PacketBase
    {
        private long _changetype    = default(long);
        private PB_FriendInfo _friendinfo = null;
        public PB_FriendStateNotify() {}

        #region 读写函数定义
        /// <summary>
        /// The nested friend is read into a new PB_FriendInfo and stored through the property.
        /// friendinfo stays null if tag 2 never arrives.
        /// </summary>
        private static ReadHandle[] _PB_FriendStateNotify_readers = new ReadHandle[] {
        (r, p) => { (p as PB_FriendStateNotify)._changetype = ReadInt64(r); },
        (r, p) => { (p as PB_FriendStateNotify).friendinfo = new PB_FriendInfo().ReadSubItem(r) as PB_FriendInfo; },
        };
        private static WriteHandle[] _PB_FriendStateNotify_writers = new WriteHandle[] {
        (w, p) => { WriteInt64(     1, (p as PB_FriendStateNotify)._changetype, w, false); },
        (w, p) => { WriteSubItem((p as PB_FriendStateNotify)._friendinfo, 2, w); },
        };
        #endregion
        protected override ReadHandle[] fieldReadMap() { return _PB_FriendStateNotify_readers; }
        protected override WriteHandle[] fieldWriteMap() { return _PB_FriendStateNotify_writers; }
        public long changetype { get { return _changetype; } set { _changetype = value; } }
        public PB_FriendInfo friendinfo { get { return _friendinfo; } set { _friendinfo = value; } }
        public static PacketBase CreatePacket() { return new PB_FriendStateNotify(); }
    }
    #endregion
}
#pragma warning restore CS0612

#endregion
