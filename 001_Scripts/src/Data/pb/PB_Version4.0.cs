/*
 * Declares message classes for a packet layer, each a PacketBase subclass with typed properties
 * over private backing fields. Each class hands the base class two static delegate tables through
 * fieldReadMap and fieldWriteMap. Each reader delegate casts the packet to its concrete type and
 * stores one decoded value, and each writer emits one field under a fixed number counting up from
 * 1. Messages whose longs are nullable pass true as the last write argument for every field, while
 * messages with plain fields pass false. Repeated fields append one decoded element per reader
 * call and are written element by element under a single number.
 */
using System.Collections.Generic;

namespace PBMessage {
    /// <summary>
    /// Response carrying a numeric type under field 1 and a repeated list of PB_SocialRoleBaseInfo
    /// entries, each written under field 2.
    /// </summary>
    public class PB_SocialRole_Reponse : PacketBase {
        /// <summary>
        /// Stays null until set or decoded. The getter maps null to 0, so callers cannot tell an
        /// unset type from one set to 0, while the writer receives the nullable value itself.
        /// </summary>
        private long? _socialtype;
        /// <summary>
        /// Created empty for each instance, so decoding appends to a fresh list, and writing an
        /// untouched response runs the roles loop zero times.
        /// </summary>
        private List<PB_SocialRoleBaseInfo> _roles = new List<PB_SocialRoleBaseInfo>();

        public PB_SocialRole_Reponse() {}

        /// <summary>
        /// Returns the shared static table rather than a copy, so every instance of this message
        /// decodes through the same delegates.
        /// </summary>
        protected override ReadHandle[] fieldReadMap() { return _PB_SocialRole_Reponse_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_SocialRole_Reponse_writers; }

        /// <summary>
        /// Returns a new empty response typed as PacketBase, with its list empty and its nullable
        /// field null.
        /// </summary>
        public static PacketBase CreatePacket() { return new PB_SocialRole_Reponse(); }

        //repeat times:1
        public long socialtype {
            // An unset value and an explicit 0 both read as 0 here; only the backing field keeps
            // the difference.
            get { return _socialtype ?? 0; }
            set { _socialtype = value; }
        }

        //repeat times:-1
        public List<PB_SocialRoleBaseInfo> roles {
            get { return _roles; }
            set { _roles = value; }
        }

        /// <summary>
        /// The first delegate stores field 1 as the type. The second decodes one
        /// PB_SocialRoleBaseInfo through ReadSubItem and appends it, so a message with three role
        /// entries ends with a list of three in wire order. Keep this order aligned with the writer
        /// field numbers.
        /// </summary>
        private static ReadHandle[] _PB_SocialRole_Reponse_readers =
            new ReadHandle[] { (r,p) => ((PB_SocialRole_Reponse)p)._socialtype = ReadInt64(r), (r,p) => ((PB_SocialRole_Reponse)p)._roles.Add((PB_SocialRoleBaseInfo)new PB_SocialRoleBaseInfo().ReadSubItem(r))  };
        /// <summary>
        /// The roles writer walks the list at write time and writes each element under field 2. An
        /// empty list produces no output for that field.
        /// </summary>
        private static WriteHandle[] _PB_SocialRole_Reponse_writers =
            new WriteHandle[] { (w,p) => WriteInt64(1, ((PB_SocialRole_Reponse)p)._socialtype, w, true), (w,p) => {for(int i = 0; i < ((PB_SocialRole_Reponse)p)._roles.Count; i++){WriteSubItem(((PB_SocialRole_Reponse)p)._roles[i], 2, w);}} };
    }

    /// <summary>
    /// Notification with two nullable numeric fields, both written with the true flag and read back
    /// as 0 when absent.
    /// </summary>
    public class PB_SocialRole_UnDo_Notify : PacketBase {
        private long? _allrolenum;
        private long? _undorole;

        public PB_SocialRole_UnDo_Notify() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_SocialRole_UnDo_Notify_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_SocialRole_UnDo_Notify_writers; }

        public static PacketBase CreatePacket() { return new PB_SocialRole_UnDo_Notify(); }

        //repeat times:1
        public long allrolenum {
            get { return _allrolenum ?? 0; }
            set { _allrolenum = value; }
        }

        //repeat times:1
        public long undorole {
            get { return _undorole ?? 0; }
            set { _undorole = value; }
        }

        /// <summary>
        /// Order matches the writers: the first entry fills field 1 and the second fills field 2.
        /// Swapping them would store each value in the other property.
        /// </summary>
        private static ReadHandle[] _PB_SocialRole_UnDo_Notify_readers =
            new ReadHandle[] { (r,p) => ((PB_SocialRole_UnDo_Notify)p)._allrolenum = ReadInt64(r), (r,p) => ((PB_SocialRole_UnDo_Notify)p)._undorole = ReadInt64(r)  };
        private static WriteHandle[] _PB_SocialRole_UnDo_Notify_writers =
            new WriteHandle[] { (w,p) => WriteInt64(1, ((PB_SocialRole_UnDo_Notify)p)._allrolenum, w, true), (w,p) => WriteInt64(2, ((PB_SocialRole_UnDo_Notify)p)._undorole, w, true) };
    }

    /// <summary>
    /// Single-field request whose id is a plain long. It defaults to 0 and is passed to the writer
    /// with false instead of as a nullable value.
    /// </summary>
    public class PB_MatchExit_Request : PacketBase {
        private long _id;

        public PB_MatchExit_Request() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_MatchExit_Request_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_MatchExit_Request_writers; }

        public static PacketBase CreatePacket() { return new PB_MatchExit_Request(); }

        //repeat times:1
        public long id {
            get { return _id; }
            set { _id = value; }
        }

        private static ReadHandle[] _PB_MatchExit_Request_readers =
            new ReadHandle[] { (r,p) => ((PB_MatchExit_Request)p)._id = ReadInt64(r) };
        private static WriteHandle[] _PB_MatchExit_Request_writers =
            new WriteHandle[] { (w,p) => WriteInt64(1, ((PB_MatchExit_Request)p)._id, w, false) };
    }

    /// <summary>
    /// Registration request with a string and a numeric id. Unlike the nullable id, the string has
    /// no initializer and stays null until set or decoded.
    /// </summary>
    public class PB_BattleServerReg_Request : PacketBase {
        private string _address;
        private long? _serverid;

        public PB_BattleServerReg_Request() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_BattleServerReg_Request_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_BattleServerReg_Request_writers; }

        public static PacketBase CreatePacket() { return new PB_BattleServerReg_Request(); }

        //repeat times:1
        public string address {
            get { return _address; }
            set { _address = value; }
        }

        //repeat times:1
        public long serverid {
            get { return _serverid ?? 0; }
            set { _serverid = value; }
        }

        /// <summary>
        /// The address is read first and stored as field 1; the id comes second as field 2.
        /// </summary>
        private static ReadHandle[] _PB_BattleServerReg_Request_readers =
            new ReadHandle[] { (r,p) => ((PB_BattleServerReg_Request)p)._address = ReadString(r), (r,p) => ((PB_BattleServerReg_Request)p)._serverid = ReadInt64(r)  };
        /// <summary>
        /// The raw backing values are passed, so an unset address reaches WriteString as null and
        /// an unset id as a null long?.
        /// </summary>
        private static WriteHandle[] _PB_BattleServerReg_Request_writers =
            new WriteHandle[] { (w,p) => WriteString(1, ((PB_BattleServerReg_Request)p)._address, w, true), (w,p) => WriteInt64(2, ((PB_BattleServerReg_Request)p)._serverid, w, true) };
    }

    /// <summary>
    /// Purchase request with three nullable numeric fields, numbered 1 to 3 in declaration order.
    /// </summary>
    public class PB_ShopBuy_Request : PacketBase {
        private long? _shoptype;
        private long? _itemid;
        private long? _itemnum;

        public PB_ShopBuy_Request() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_ShopBuy_Request_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_ShopBuy_Request_writers; }

        public static PacketBase CreatePacket() { return new PB_ShopBuy_Request(); }

        //repeat times:1
        public long shoptype {
            get { return _shoptype ?? 0; }
            set { _shoptype = value; }
        }

        //repeat times:1
        public long itemid {
            get { return _itemid ?? 0; }
            set { _itemid = value; }
        }

        //repeat times:1
        public long itemnum {
            get { return _itemnum ?? 0; }
            set { _itemnum = value; }
        }

        /// <summary>
        /// Readers follow the same 1-2-3 order as the writers below, so a new field goes at the end
        /// of both tables with the next number.
        /// </summary>
        private static ReadHandle[] _PB_ShopBuy_Request_readers =
            new ReadHandle[] { (r,p) => ((PB_ShopBuy_Request)p)._shoptype = ReadInt64(r), (r,p) => ((PB_ShopBuy_Request)p)._itemid = ReadInt64(r), (r,p) => ((PB_ShopBuy_Request)p)._itemnum = ReadInt64(r)  };
        private static WriteHandle[] _PB_ShopBuy_Request_writers =
            new WriteHandle[] { (w,p) => WriteInt64(1, ((PB_ShopBuy_Request)p)._shoptype, w, true), (w,p) => WriteInt64(2, ((PB_ShopBuy_Request)p)._itemid, w, true), (w,p) => WriteInt64(3, ((PB_ShopBuy_Request)p)._itemnum, w, true) };
    }

    /// <summary>
    /// Same three fields and numbering as the purchase request, so the two decode identical
    /// payloads into different types.
    /// </summary>
    public class PB_ShopBuy_Response : PacketBase {
        private long? _shoptype;
        private long? _itemid;
        private long? _itemnum;

        public PB_ShopBuy_Response() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_ShopBuy_Response_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_ShopBuy_Response_writers; }

        public static PacketBase CreatePacket() { return new PB_ShopBuy_Response(); }

        //repeat times:1
        public long shoptype {
            get { return _shoptype ?? 0; }
            set { _shoptype = value; }
        }

        //repeat times:1
        public long itemid {
            get { return _itemid ?? 0; }
            set { _itemid = value; }
        }

        //repeat times:1
        public long itemnum {
            get { return _itemnum ?? 0; }
            set { _itemnum = value; }
        }

        private static ReadHandle[] _PB_ShopBuy_Response_readers =
            new ReadHandle[] { (r,p) => ((PB_ShopBuy_Response)p)._shoptype = ReadInt64(r), (r,p) => ((PB_ShopBuy_Response)p)._itemid = ReadInt64(r), (r,p) => ((PB_ShopBuy_Response)p)._itemnum = ReadInt64(r)  };
        private static WriteHandle[] _PB_ShopBuy_Response_writers =
            new WriteHandle[] { (w,p) => WriteInt64(1, ((PB_ShopBuy_Response)p)._shoptype, w, true), (w,p) => WriteInt64(2, ((PB_ShopBuy_Response)p)._itemid, w, true), (w,p) => WriteInt64(3, ((PB_ShopBuy_Response)p)._itemnum, w, true) };
    }

    /// <summary>
    /// Exchange message whose two longs are plain values defaulting to 0, written with the false
    /// flag.
    /// </summary>
    public class PB_ShopExchange : PacketBase {
        private long _exchangeid;
        private long _itemNum;

        public PB_ShopExchange() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_ShopExchange_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_ShopExchange_writers; }

        public static PacketBase CreatePacket() { return new PB_ShopExchange(); }

        //repeat times:1
        public long exchangeid {
            get { return _exchangeid; }
            set { _exchangeid = value; }
        }

        //repeat times:1
        public long itemNum {
            get { return _itemNum; }
            set { _itemNum = value; }
        }

        /// <summary>
        /// In both tables field 1 is exchangeid and field 2 is itemNum. Unlike the nullable
        /// messages, these fields have no absent state.
        /// </summary>
        private static ReadHandle[] _PB_ShopExchange_readers =
            new ReadHandle[] { (r,p) => ((PB_ShopExchange)p)._exchangeid = ReadInt64(r), (r,p) => ((PB_ShopExchange)p)._itemNum = ReadInt64(r) };
        private static WriteHandle[] _PB_ShopExchange_writers =
            new WriteHandle[] { (w,p) => WriteInt64(1, ((PB_ShopExchange)p)._exchangeid, w, false), (w,p) => WriteInt64(2, ((PB_ShopExchange)p)._itemNum, w, false) };
    }
    
    /// <summary>
    /// Notification with type, item id and count as nullable longs numbered 1 to 3. Its getters
    /// fold an unset value to 0, as the shop messages do.
    /// </summary>
    public class PB_Package_Change_Notify : PacketBase
    {
        private long? _type;
        private long? _itemid;
        private long? _itemnum;

        public PB_Package_Change_Notify() { }

        protected override ReadHandle[] fieldReadMap() { return _PB_Package_Change_Notify_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_Package_Change_Notify_writers; }

        public static PacketBase CreatePacket() { return new PB_Package_Change_Notify(); }

        //repeat times:1
        public long type
        {
            get { return _type ?? 0; }
            set { _type = value; }
        }

        //repeat times:1
        public long itemid
        {
            get { return _itemid ?? 0; }
            set { _itemid = value; }
        }

        //repeat times:1
        public long itemnum
        {
            get { return _itemnum ?? 0; }
            set { _itemnum = value; }
        }

        /// <summary>
        /// Each delegate assigns one backing field, which makes it non-null from then on even if
        /// the decoded value is 0.
        /// </summary>
        private static ReadHandle[] _PB_Package_Change_Notify_readers =
            new ReadHandle[] { (r, p) => ((PB_Package_Change_Notify)p)._type = ReadInt64(r), (r, p) => ((PB_Package_Change_Notify)p)._itemid = ReadInt64(r), (r, p) => ((PB_Package_Change_Notify)p)._itemnum = ReadInt64(r) };
        private static WriteHandle[] _PB_Package_Change_Notify_writers =
            new WriteHandle[] { (w, p) => WriteInt64(1, ((PB_Package_Change_Notify)p)._type, w, true), (w, p) => WriteInt64(2, ((PB_Package_Change_Notify)p)._itemid, w, true), (w, p) => WriteInt64(3, ((PB_Package_Change_Notify)p)._itemnum, w, true) };
    }

    /// <summary>
    /// Notification whose only field is a repeated list of PB_ItemBase rewards under field 1.
    /// </summary>
    public class PB_ActivityCodeReward_Notify : PacketBase {
        private List<PB_ItemBase> _rewards = new List<PB_ItemBase>();

        public PB_ActivityCodeReward_Notify() { }

        protected override ReadHandle[] fieldReadMap() { return _PB_ActivityCodeReward_Notify_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_ActivityCodeReward_Notify_writers; }

        public static PacketBase CreatePacket() { return new PB_ActivityCodeReward_Notify(); }

        //repeat times:-1
        public List<PB_ItemBase> rewards {
            get { return _rewards; }
            set { _rewards = value; }
        }

        /// <summary>
        /// Each call decodes and appends one reward without clearing the list first, so decoding
        /// into an instance that already holds rewards adds to them.
        /// </summary>
        private static ReadHandle[] _PB_ActivityCodeReward_Notify_readers =
            new ReadHandle[] { (r, p) => ((PB_ActivityCodeReward_Notify) p)._rewards.Add((PB_ItemBase) new PB_ItemBase().ReadSubItem(r)) };
        /// <summary>
        /// Writes every reward in list order under field 1; an empty list writes nothing.
        /// </summary>
        private static WriteHandle[] _PB_ActivityCodeReward_Notify_writers =
            new WriteHandle[] { (w, p) => { for (int i = 0; i < ((PB_ActivityCodeReward_Notify) p)._rewards.Count; i++) { WriteSubItem(((PB_ActivityCodeReward_Notify) p)._rewards[i], 1, w); } } };
    }

    /// <summary>
    /// Settings message mixing four floats and two longs. All six are plain fields numbered 1 to 6
    /// in declaration order and written with the false flag.
    /// </summary>
    public class PB_SettingInfo : PacketBase {
        private float _btnx;
        private float _btny;
        private long _musicswitch;
        private long _btntype;
        private float _skillx;
        private float _skilly;

        public PB_SettingInfo() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_SettingInfo_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_SettingInfo_writers; }

        public static PacketBase CreatePacket() { return new PB_SettingInfo(); }

        //repeat times:1
        public float btnx {
            get { return _btnx; }
            set { _btnx = value; }
        }

        //repeat times:1
        public float btny {
            get { return _btny; }
            set { _btny = value; }
        }

        //repeat times:1
        public long musicswitch {
            get { return _musicswitch; }
            set { _musicswitch = value; }
        }

        //repeat times:1
        public long btntype {
            get { return _btntype; }
            set { _btntype = value; }
        }

        //repeat times:1
        public float skillx {
            get { return _skillx; }
            set { _skillx = value; }
        }

        //repeat times:1
        public float skilly {
            get { return _skilly; }
            set { _skilly = value; }
        }

        /// <summary>
        /// Floats go through ReadSingle and longs through ReadInt64. Each entry's type matches the
        /// writer for the same position; for example, entry 3 pairs ReadInt64 with WriteInt64(3,
        /// ...).
        /// </summary>
        private static ReadHandle[] _PB_SettingInfo_readers =
            new ReadHandle[] { (r,p) => ((PB_SettingInfo)p)._btnx = ReadSingle(r), (r,p) => ((PB_SettingInfo)p)._btny = ReadSingle(r), (r,p) => ((PB_SettingInfo)p)._musicswitch = ReadInt64(r), (r,p) => ((PB_SettingInfo)p)._btntype = ReadInt64(r), (r,p) => ((PB_SettingInfo)p)._skillx = ReadSingle(r), (r,p) => ((PB_SettingInfo)p)._skilly = ReadSingle(r) };
        private static WriteHandle[] _PB_SettingInfo_writers =
            new WriteHandle[] { (w,p) => WriteSingle(1, ((PB_SettingInfo)p)._btnx, w, false), (w,p) => WriteSingle(2, ((PB_SettingInfo)p)._btny, w, false), (w,p) => WriteInt64(3, ((PB_SettingInfo)p)._musicswitch, w, false), (w,p) => WriteInt64(4, ((PB_SettingInfo)p)._btntype, w, false), (w,p) => WriteSingle(5, ((PB_SettingInfo)p)._skillx, w, false), (w,p) => WriteSingle(6, ((PB_SettingInfo)p)._skilly, w, false) };
    }
    
    /// <summary>
    /// Request with a string payload and a numeric request type. The properties are declared in the
    /// opposite order to the wire numbering, where data is field 1 and requestType is field 2.
    /// </summary>
    public class PB_GetOtherPlayerInfo_Request : PacketBase {
        private long _requestType;
        /// <summary>
        /// Starts as an empty string rather than null, so a fresh request written without setting
        /// data passes an empty string to WriteString. Decoding replaces it with whatever
        /// ReadString returns.
        /// </summary>
        private string _data = string.Empty;

        public PB_GetOtherPlayerInfo_Request() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_GetOtherPlayerInfo_Request_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_GetOtherPlayerInfo_Request_writers; }

        public static PacketBase CreatePacket() { return new PB_GetOtherPlayerInfo_Request(); }

        //repeat times:1
        public string data {
            get { return _data; }
            set { _data = value; }
        }

        //repeat times:1
        public long requestType {
            get { return _requestType; }
            set { _requestType = value; }
        }

        /// <summary>
        /// Table order follows the field numbers, not the property order above: data first, then
        /// requestType.
        /// </summary>
        private static ReadHandle[] _PB_GetOtherPlayerInfo_Request_readers =
            new ReadHandle[] { (r,p) => ((PB_GetOtherPlayerInfo_Request)p)._data = ReadString(r), (r,p) => ((PB_GetOtherPlayerInfo_Request)p)._requestType = ReadInt64(r)  };
        private static WriteHandle[] _PB_GetOtherPlayerInfo_Request_writers =
            new WriteHandle[] { (w,p) => WriteString(1, ((PB_GetOtherPlayerInfo_Request)p)._data, w, false), (w,p) => WriteInt64(2, ((PB_GetOtherPlayerInfo_Request)p)._requestType, w, false) };
    }
    
    /// <summary>
    /// Request holding one plain long under field 1, which is 0 until set.
    /// </summary>
    public class PB_Friend_Request : PacketBase {
        private long _roleid;

        public PB_Friend_Request() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_Friend_Request_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_Friend_Request_writers; }

        public static PacketBase CreatePacket() { return new PB_Friend_Request(); }

        //repeat times:1
        public long roleid {
            get { return _roleid; }
            set { _roleid = value; }
        }

        private static ReadHandle[] _PB_Friend_Request_readers =
            new ReadHandle[] { (r,p) => ((PB_Friend_Request)p)._roleid = ReadInt64(r) };
        private static WriteHandle[] _PB_Friend_Request_writers =
            new WriteHandle[] { (w,p) => WriteInt64(1, ((PB_Friend_Request)p)._roleid, w, false) };
    }

    /// <summary>
    /// Notification carrying a repeated list of PB_FriendInfo entries under field 1.
    /// </summary>
    public class PB_Friend_Notify : PacketBase {
        private List<PB_FriendInfo> _roleinfos = new List<PB_FriendInfo>();

        public PB_Friend_Notify() {}

        protected override ReadHandle[] fieldReadMap() { return _PB_Friend_Notify_readers; }

        protected override WriteHandle[] fieldWriteMap() { return _PB_Friend_Notify_writers; }

        public static PacketBase CreatePacket() { return new PB_Friend_Notify(); }

        //repeat times:-1
        public List<PB_FriendInfo> roleinfos {
            get { return _roleinfos; }
            set { _roleinfos = value; }
        }

        /// <summary>
        /// Each reader call decodes one PB_FriendInfo and appends it. The writer emits each list
        /// element under field 1, so N entries produce N occurrences.
        /// </summary>
        private static ReadHandle[] _PB_Friend_Notify_readers =
            new ReadHandle[] { (r,p) => ((PB_Friend_Notify)p)._roleinfos.Add((PB_FriendInfo)new PB_FriendInfo().ReadSubItem(r))  };
        private static WriteHandle[] _PB_Friend_Notify_writers =
            new WriteHandle[] { (w,p) => {for(int i = 0; i < ((PB_Friend_Notify)p)._roleinfos.Count; i++){WriteSubItem(((PB_Friend_Notify)p)._roleinfos[i], 1, w);}} };
    }
}
