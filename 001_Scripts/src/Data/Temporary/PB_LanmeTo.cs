/*
 * Defines a set of protocol-buffer message classes, each deriving from PacketBase and describing
 * its wire format with two static delegate tables instead of attributes. For each class,
 * fieldReadMap hands PacketBase a table of readers that decode one field from a ProtoReader into
 * the instance, and fieldWriteMap hands it a table of writers that emit one field with an explicit
 * tag number. In every table shown, the entry at position i reads or writes the field that carries
 * tag i+1. Nested messages are decoded by creating a fresh instance and calling ReadSubItem, and
 * encoded with WriteSubItem. Repeated fields append one element per occurrence on read and loop
 * over the list on write.
 */
using System;
using System.Collections.Generic;

namespace PBMessage
{
    //C->S
    public class PB_ReportUser_Request : PacketBase
    {
        /// <summary>
        /// Backing fields for the four wire fields. The writers below send them with tags 1 to 4,
        /// in the same order as they are declared here.
        /// </summary>
        private long _userid;
        private long _type;
        private bool _addblacklist;
        private string _reason;
        public PB_ReportUser_Request()
        {
        }
        /// <summary>
        /// Returns the static table that is shared by every instance, so decoding allocates no
        /// per-packet delegates. PacketBase reaches this class's decoders only through this
        /// override, so the table must match the writers position by position.
        /// </summary>
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_ReportUser_Request_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_ReportUser_Request_writers;
        }
        /// <summary>
        /// Static factory that returns a new, empty instance typed as PacketBase, so callers that
        /// know only the base type can get an object to decode into.
        /// </summary>
        public static PacketBase CreatePacket()
        {
            return new PB_ReportUser_Request();
        }
        public Int64 userid
        {
            get
            {
                return this._userid;
            }
            set
            {
                this._userid = value;
            }
        }
        public Int64 type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }
        public bool addblacklist
        {
            get
            {
                return this._addblacklist;
            }
            set
            {
                this._addblacklist = value;
            }
        }
        public string reason
        {
            get
            {
                return this._reason;
            }
            set
            {
                this._reason = value;
            }
        }
        /// <summary>
        /// The table is static and shared, so no delegate can capture an instance. Each delegate
        /// receives the target as p and casts it, and the cast throws InvalidCastException if p is
        /// a different packet type. Entry 0 fills _userid, which is the field the writer at entry 0
        /// sends as tag 1, and so on up to _reason at entry 3 and tag 4.
        /// </summary>
        private static ReadHandle[] _PB_ReportUser_Request_readers = new ReadHandle[]
        {
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_ReportUser_Request)p)._userid = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_ReportUser_Request)p)._type = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_ReportUser_Request)p)._addblacklist = ReadBoolean(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_ReportUser_Request)p)._reason = ReadString(r);
														}
		};
        /// <summary>
        /// Each writer passes its tag number explicitly as the first argument. Changing a number
        /// here without also changing the reader at the same position makes this side and the
        /// decoder disagree on which field a tag holds.
        /// </summary>
        private static WriteHandle[] _PB_ReportUser_Request_writers = new WriteHandle[]
        {
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(1,((PB_ReportUser_Request)p)._userid,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(2,((PB_ReportUser_Request)p)._type,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteBoolean(3,((PB_ReportUser_Request)p)._addblacklist,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															// The last argument is true here, while the three
															// writers above pass false. Its effect is decided
															// inside WriteString.
															WriteString(4,((PB_ReportUser_Request)p)._reason,w,true);
														}
		};
    }
    /// <summary>
    /// Three 64-bit integer fields, sent as tags 1, 2 and 3 in declaration order.
    /// </summary>
    public class PB_AwardPlayer_Request : PacketBase
    {
        private long _userid;
        private long _giftid;
        private long _giftnum;
        public PB_AwardPlayer_Request()
        {
        }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_AwardPlayer_Request_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_AwardPlayer_Request_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_AwardPlayer_Request();
        }
        public long userid
        {
            get
            {
                return this._userid;
            }
            set
            {
                this._userid = value;
            }
        }
        public long giftid
        {
            get
            {
                return this._giftid;
            }
            set
            {
                this._giftid = value;
            }
        }
        public long giftnum
        {
            get
            {
                return this._giftnum;
            }
            set
            {
                this._giftnum = value;
            }
        }
        /// <summary>
        /// Entries 0 to 2 decode _userid, _giftid and _giftnum, which match the writers' tags 1 to
        /// 3. A second occurrence of the same tag simply overwrites the earlier value.
        /// </summary>
        private static ReadHandle[] _PB_AwardPlayer_Request_readers = new ReadHandle[]
        {
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_AwardPlayer_Request)p)._userid = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_AwardPlayer_Request)p)._giftid = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_AwardPlayer_Request)p)._giftnum = ReadInt64(r);
														}
		};
        /// <summary>
        /// Every field is written through WriteInt64 with the flag false, in the same way as the
        /// integer fields of PB_ReportUser_Request.
        /// </summary>
        private static WriteHandle[] _PB_AwardPlayer_Request_writers = new WriteHandle[]
        {
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(1,((PB_AwardPlayer_Request)p)._userid,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(2,((PB_AwardPlayer_Request)p)._giftid,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(3,((PB_AwardPlayer_Request)p)._giftnum,w,false);
														}
		};
    }

    /// <summary>
    /// Carries two nested messages rather than scalars. Both fields stay null until a reader
    /// assigns them or a caller sets them.
    /// </summary>
    public class PB_AwardPlayer_Notify : PacketBase
    {
        private PB_GuardRecord _record;
        private PB_Guard _guard;
        public PB_AwardPlayer_Notify()
        {
        }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_AwardPlayer_Notify_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_AwardPlayer_Notify_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_AwardPlayer_Notify();
        }
        public PB_GuardRecord record
        {
            get
            {
                return this._record;
            }
            set
            {
                this._record = value;
            }
        }
        public PB_Guard guard
        {
            get
            {
                return this._guard;
            }
            set
            {
                this._guard = value;
            }
        }
        /// <summary>
        /// Each reader builds a new PB_GuardRecord or PB_Guard and lets its ReadSubItem fill it
        /// from the embedded bytes. The result comes back typed as the base class, so it is cast
        /// back. Because the field is assigned and not merged, a repeated tag 1 or tag 2 replaces
        /// the earlier object.
        /// </summary>
        private static ReadHandle[] _PB_AwardPlayer_Notify_readers = new ReadHandle[]
        {
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_AwardPlayer_Notify)p)._record = (PB_GuardRecord)new PB_GuardRecord().ReadSubItem(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_AwardPlayer_Notify)p)._guard = (PB_Guard)new PB_Guard().ReadSubItem(r);
														}
		};
        /// <summary>
        /// The whole nested object and its tag go to WriteSubItem. Here record is tag 1 and guard
        /// is tag 2, which matches the reader positions above.
        /// </summary>
        private static WriteHandle[] _PB_AwardPlayer_Notify_writers = new WriteHandle[]
        {
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteSubItem(((PB_AwardPlayer_Notify)p)._record,1,w);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteSubItem(((PB_AwardPlayer_Notify)p)._guard,2,w);
														}
		};
    }

    /// <summary>
    /// Two integer fields: id is tag 1 and num is tag 2.
    /// </summary>
    public class PB_AddGift_Request : PacketBase
    {
        private long _id;
        private long _num;
        public PB_AddGift_Request()
        {
        }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_AddGift_Request_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_AddGift_Request_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_AddGift_Request();
        }
        public long id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
        public long num
        {
            get
            {
                return this._num;
            }
            set
            {
                this._num = value;
            }
        }
        /// <summary>
        /// Position 0 fills _id and position 1 fills _num, which mirrors the writer order below.
        /// </summary>
        private static ReadHandle[] _PB_AddGift_Request_readers = new ReadHandle[]
        {
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_AddGift_Request)p)._id = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_AddGift_Request)p)._num = ReadInt64(r);
														}
		};
        /// <summary>
        /// Both values are written with WriteInt64 and the flag false.
        /// </summary>
        private static WriteHandle[] _PB_AddGift_Request_writers = new WriteHandle[]
        {
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(1,((PB_AddGift_Request)p)._id,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(2,((PB_AddGift_Request)p)._num,w,false);
														}
		};
    }

    //S->C
    public class PB_MessagePacket : PacketBase
    {
        /// <summary>
        /// Both lists are created at construction, so the reader delegates can call Add straight
        /// away without first checking for or allocating a list.
        /// </summary>
        private List<PB_MessageInfo> _sysmsglist = new List<PB_MessageInfo>();
        private List<PB_MessageInfo> _hornmsglist = new List<PB_MessageInfo>();
        public PB_MessagePacket()
        {
        }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_MessagePacket_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_MessagePacket_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_MessagePacket();
        }
        /// <summary>
        /// The setter swaps in the whole list object. Any later decode appends to whichever list is
        /// assigned at that time.
        /// </summary>
        public List<PB_MessageInfo> sysmsglist
        {
            get
            {
                return _sysmsglist;
            }
            set
            {
                _sysmsglist = value;
            }
        }
        public List<PB_MessageInfo> hornmsglist
        {
            get
            {
                return _hornmsglist;
            }
            set
            {
                _hornmsglist = value;
            }
        }
        /// <summary>
        /// Each occurrence of tag 1 or tag 2 decodes one PB_MessageInfo and appends it. Three tag-1
        /// entries on the wire therefore become three sysmsglist items, in arrival order. Existing
        /// items are never cleared, so decoding into a reused instance adds to what is already
        /// there.
        /// </summary>
        private static ReadHandle[] _PB_MessagePacket_readers = new ReadHandle[]
        {
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessagePacket)p)._sysmsglist.Add((PB_MessageInfo)(new PB_MessageInfo().ReadSubItem(r)));
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessagePacket)p)._hornmsglist.Add((PB_MessageInfo)(new PB_MessageInfo().ReadSubItem(r)));
														}
		};
        /// <summary>
        /// Each list element is emitted as its own sub-item under the same tag, which is how this
        /// format carries repeated fields. A list of two messages produces two tag-1 records, and
        /// an empty list writes nothing for that tag.
        /// </summary>
        private static WriteHandle[] _PB_MessagePacket_writers = new WriteHandle[]
        {
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															for(int i=0;i<((PB_MessagePacket)p)._sysmsglist.Count;++i)
																WriteSubItem(((PB_MessagePacket)p)._sysmsglist[i],1,w);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															for(int i=0;i<((PB_MessagePacket)p)._hornmsglist.Count;++i)
																WriteSubItem(((PB_MessagePacket)p)._hornmsglist[i],2,w);
														}
		};
    }

	//S->C
    public class PB_MessageInfo : PacketBase
    {
        /// <summary>
        /// Eight wire fields with tags 1 to 8 in declaration order. Because title and content start
        /// as string.Empty, a message that omits them returns an empty string rather than null.
        /// </summary>
        private Int64 _channel;
        private Int64 _msgid;
        private Int64 _broadcasttime;
        private Int64 _deadline;
        private string _title = string.Empty; //deafult
        private string _content = string.Empty; //deafult
        /// <summary>
        /// Starts as an empty list so that the tag-7 reader can append to it. Decoding adds one
        /// string for each tag-7 occurrence.
        /// </summary>
        private List<string> _paramlist = new List<string>();
        private PB_FriendInfo _sender;
        public PB_MessageInfo()
        {
        }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_MessageInfo_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_MessageInfo_writers;
        }
        /// <summary>
        /// Used wherever a PB_MessageInfo must be created from the base type. The readers in
        /// PB_MessagePacket instead call the constructor directly.
        /// </summary>
        public static PacketBase CreatePacket()
        {
            return new PB_MessageInfo();
        }

        public Int64 channel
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

        public Int64 msgid
        {
            get
            {
                return this._msgid;
            }
            set
            {
                this._msgid = value;
            }
        }

        public Int64 broadcasttime
        {
            get
            {
                return this._broadcasttime;
            }
            set
            {
                this._broadcasttime = value;
            }
        }

        public Int64 deadline
        {
            get
            {
                return this._deadline;
            }
            set
            {
                this._deadline = value;
            }
        }

        public string title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
            }
        }
        public string content
        {
            get
            {
                return this._content;
            }
            set
            {
                this._content = value;
            }
        }
        public List<string> paramlist
        {
            get
            {
                return this._paramlist;
            }
            set
            {
                this._paramlist = value;
            }
        }
        public PB_FriendInfo sender
        {
            get
            {
                return this._sender;
            }
            set
            {
                this._sender = value;
            }
        }

        /// <summary>
        /// Positions 0 to 5 assign scalars, so a repeated tag overwrites the earlier value.
        /// Position 6 appends to _paramlist rather than assigning, and position 7 decodes a nested
        /// PB_FriendInfo into a new object.
        /// </summary>
        private static ReadHandle[] _PB_MessageInfo_readers = new ReadHandle[]
        {
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._channel = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._msgid = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._broadcasttime = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._deadline = ReadInt64(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._title = ReadString(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._content = ReadString(r);
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._paramlist.Add(ReadString(r));
														},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
															((PB_MessageInfo)p)._sender = (PB_FriendInfo)new PB_FriendInfo().ReadSubItem(r);
														}
		};
        private static WriteHandle[] _PB_MessageInfo_writers = new WriteHandle[]
        {
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(1,((PB_MessageInfo)p)._channel,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(2,((PB_MessageInfo)p)._msgid,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(3,((PB_MessageInfo)p)._broadcasttime,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteInt64(4,((PB_MessageInfo)p)._deadline,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteString(5,((PB_MessageInfo)p)._title,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															WriteString(6,((PB_MessageInfo)p)._content,w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															// Each string in the list is written as its own
															// tag-7 field. A list ["a", "b"] produces two tag-7
															// strings, which the reader at position 6 appends
															// back in the same order.
															for(int i=0;i<((PB_MessageInfo)p)._paramlist.Count;++i)
																WriteString(7,((PB_MessageInfo)p)._paramlist[i],w,false);
														},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
															// The sender is written as nested message tag 8,
															// matching the last reader, which rebuilds it with
															// PB_FriendInfo.ReadSubItem.
															WriteSubItem(((PB_MessageInfo)p)._sender,8,w);
														}
		};
    }

    // common area

    public class PB_RankRoleInfo : PacketBase
    {
        /// <summary>
        /// The numeric fields are nullable, so each one records whether a value was ever set or
        /// read, separately from the value itself. The public getters hide this difference, but the
        /// writers receive it.
        /// </summary>
        private Nullable<long> _roleid;
        private Nullable<long> _rank;
        private Nullable<long> _useicon;
        private string _name;
        private Nullable<long> _lv;
        private Nullable<long> _userdata;
        public PB_RankRoleInfo() { }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_RankRoleInfo_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_RankRoleInfo_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_RankRoleInfo();
        }
        public long roleid
        {
            // This and the other nullable getters return 0 when no value is present. A packet that
            // never received roleid and one that received 0 therefore both read as 0 here.
            get { return this._roleid.HasValue ? this._roleid.Value : 0; }
            set { this._roleid = value; }
        }
        public long rank
        {
            get { return this._rank.HasValue ? this._rank.Value : 0; }
            set { this._rank = value; }
        }
        public long useicon
        {
            get { return this._useicon.HasValue ? this._useicon.Value : 0; }
            set { this._useicon = value; }
        }
        public string name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        public long lv
        {
            get { return this._lv.HasValue ? this._lv.Value : 0; }
            set { this._lv = value; }
        }
        public long userdata
        {
            get { return this._userdata.HasValue ? this._userdata.Value : 0; }
            set { this._userdata = value; }
        }
        /// <summary>
        /// Wrapping the decoded long in Nullable sets HasValue to true even for a value of 0. After
        /// decoding, only fields that were actually on the wire count as present.
        /// </summary>
        private static ReadHandle[] _PB_RankRoleInfo_readers = new ReadHandle[]
		{
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankRoleInfo)p)._roleid = (Nullable<long>)ReadInt64(r);
			},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankRoleInfo)p)._rank = (Nullable<long>)ReadInt64(r);
			},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankRoleInfo)p)._useicon = (Nullable<long>)ReadInt64(r);
			},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankRoleInfo)p)._name = ReadString(r);
			},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankRoleInfo)p)._lv = (Nullable<long>)ReadInt64(r);
			},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankRoleInfo)p)._userdata = (Nullable<long>)ReadInt64(r);
			}
		};
        /// <summary>
        /// The nullable fields themselves, not their getter values, are passed along with the flag
        /// true, so WriteInt64 gets to see whether each one holds a value. name is passed as a
        /// string with the same flag.
        /// </summary>
        private static WriteHandle[] _PB_RankRoleInfo_writers = new WriteHandle[]
		{
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				WriteInt64(1,((PB_RankRoleInfo)p)._roleid,w,true);
			},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				WriteInt64(2,((PB_RankRoleInfo)p)._rank,w,true);
			},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				WriteInt64(3,((PB_RankRoleInfo)p)._useicon,w,true);
			},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				WriteString(4,((PB_RankRoleInfo)p)._name,w,true);
			},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				WriteInt64(5,((PB_RankRoleInfo)p)._lv,w,true);
			},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				WriteInt64(6,((PB_RankRoleInfo)p)._userdata,w,true);
			}
		};
    }

    public class PB_RankInfo_Response : PacketBase
    {
        /// <summary>
        /// type is nullable in the same way as the PB_RankRoleInfo fields. selfrank is a single
        /// nested entry, and ranks is a list created at construction so that tag-3 reads can append
        /// to it.
        /// </summary>
        private Nullable<long> _type;
        private PB_RankRoleInfo _selfrank;
        private List<PB_RankRoleInfo> _ranks = new List<PB_RankRoleInfo>();
        public PB_RankInfo_Response() { }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_RankInfo_Response_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_RankInfo_Response_writers;
        }
        public static PacketBase CreatePacket()
        {
            return new PB_RankInfo_Response();
        }
        public long type
        {
            // Returns 0 until a value has been set or decoded, matching the getters of
            // PB_RankRoleInfo.
            get { return this._type.HasValue ? this._type.Value : 0; }
            set { this._type = value; }
        }
        public PB_RankRoleInfo selfrank
        {
            get { return this._selfrank; }
            set { this._selfrank = value; }
        }
        public List<PB_RankRoleInfo> ranks
        {
            get { return this._ranks; }
            set { this._ranks = value; }
        }
        /// <summary>
        /// Position 0 assigns the decoded long to the nullable _type, which marks it as present.
        /// Position 1 replaces selfrank with a freshly decoded entry. Position 2 appends one
        /// PB_RankRoleInfo for each tag-3 occurrence.
        /// </summary>
        private static ReadHandle[] _PB_RankInfo_Response_readers = new ReadHandle[]
		{
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankInfo_Response)p)._type = ReadInt64(r);
			},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankInfo_Response)p)._selfrank = (PB_RankRoleInfo)new PB_RankRoleInfo().ReadSubItem(r);
			},
			delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
				((PB_RankInfo_Response)p)._ranks.Add((PB_RankRoleInfo)new PB_RankRoleInfo().ReadSubItem(r));
			}
		};
        private static WriteHandle[] _PB_RankInfo_Response_writers = new WriteHandle[]
		{
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				// The nullable _type is passed with the flag true, following the same pattern as
				// the PB_RankRoleInfo writers.
				WriteInt64(1,((PB_RankInfo_Response)p)._type,w,true);
			},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				WriteSubItem(((PB_RankInfo_Response)p)._selfrank,2,w);
			},
			delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
				// Writes one tag-3 sub-item for each rank, in list order. foreach throws
				// InvalidOperationException if the list is modified while it is being written.
				foreach (PB_RankRoleInfo rank in ((PB_RankInfo_Response)p)._ranks)
				{
					WriteSubItem(rank,3,w);
				}
			}
		};
    }

    // scene area
	
	
    public class PB_PlayerInfo_2 : PacketBase
    {
        /// <summary>
        /// Six fields sent as tags 1 to 6 in declaration order. name starts as string.Empty, so an
        /// omitted name reads as an empty string rather than null.
        /// </summary>
        private long _roleid;
        private long _lv;
		private string _name = string.Empty;  //defualt
        private long _useicon;
		private long _useskin;
		private long _skillid;
		
        public PB_PlayerInfo_2()
        {
        }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_PlayerInfo_2_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_PlayerInfo_2_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_PlayerInfo_2();
        }



        public long roleid
        {
            get
            {
                return this._roleid;
            }

            set { this._roleid = value; }
        }

        public long lv
        {
            get
            {
                return this._lv;
            }

            set { this._lv = value; }
        }

        public string name
        {
            get
            {
                return this._name;
            }

            set { this._name = value; }
        }

        public long useicon
        {
            get
            {
                return this._useicon;
            }

            set { this._useicon = value; }
        }
        public long useskin
        {
            get
            {
                return this._useskin;
            }

            set { this._useskin = value; }
        }
        public long skillid
        {
            get
            {
                return this._skillid;
            }

            set { this._skillid = value; }
        }


        /// <summary>
        /// Positions 0 to 5 decode roleid, lv, name, useicon, useskin and skillid in that order,
        /// which matches writer tags 1 to 6. Every field is assigned rather than appended.
        /// </summary>
        private static ReadHandle[] _PB_PlayerInfo_2_readers = new ReadHandle[]
        {
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_PlayerInfo_2)p)._roleid = ReadInt64(r);
            },
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_PlayerInfo_2)p)._lv = ReadInt64(r);
            },
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_PlayerInfo_2)p)._name = ReadString(r);
            },
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_PlayerInfo_2)p)._useicon = ReadInt64(r);
            },
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_PlayerInfo_2)p)._useskin = (Int64)ReadInt64(r);
            },
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_PlayerInfo_2)p)._skillid = ReadInt64(r);
            }
        };

        /// <summary>
        /// All integer fields are written with WriteInt64 and the flag false, and name is written
        /// with WriteString, also with false.
        /// </summary>
        private static WriteHandle[] _PB_PlayerInfo_2_writers = new WriteHandle[]
        {
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteInt64(1,((PB_PlayerInfo_2)p)._roleid,w,false);
            },
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteInt64(2,((PB_PlayerInfo_2)p)._lv,w,false);
            },
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteString(3,((PB_PlayerInfo_2)p)._name,w,false);
            },
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteInt64(4,((PB_PlayerInfo_2)p)._useicon,w,false);
            },
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteInt64(5,((PB_PlayerInfo_2)p)._useskin,w,false);
            },
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteInt64(6,((PB_PlayerInfo_2)p)._skillid,w,false);
            }
        };
    }

    public class PB_MatchTeamInfo : PacketBase
    {
        /// <summary>
        /// Declaration order here differs from wire order. teamid is tag 1, teamtype is tag 2 and
        /// the roles list is tag 3, so editing by field order alone would misplace tags.
        /// </summary>
        private long _teamid;
        private List<PB_PlayerInfo_2> _roles = new List<PB_PlayerInfo_2>();
        private long _teamtype;
        public PB_MatchTeamInfo()
        {
        }

        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_MatchTeamInfo_readers;
        }

        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_MatchTeamInfo_writers;
        }

        public static PacketBase CreatePacket()
        {
            return new PB_MatchTeamInfo();
        }



        public long teamid
        {
            get
            {
                return this._teamid;
            }

            set { this._teamid = value; }
        }

        public List<PB_PlayerInfo_2> roles
        {
            get
            {
                return this._roles;
            }

            set { this._roles = value; }
        }

        public long teamtype
        {
            get
            {
                return this._teamtype;
            }

            set { this._teamtype = value; }
        }

        /// <summary>
        /// The readers follow tag order rather than declaration order, so position 1 fills
        /// _teamtype and position 2 appends to _roles. Each tag-3 occurrence adds one decoded
        /// PB_PlayerInfo_2.
        /// </summary>
        private static ReadHandle[] _PB_MatchTeamInfo_readers = new ReadHandle[]
        {
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_MatchTeamInfo)p)._teamid = ReadInt64(r);
            },
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_MatchTeamInfo)p)._teamtype = ReadInt64(r);
            },
            delegate(global::ProtoBuf.ProtoReader r,PacketBase p){
                ((PB_MatchTeamInfo)p)._roles.Add((PB_PlayerInfo_2)(new PB_PlayerInfo_2().ReadSubItem(r)));
            }
        };

        private static WriteHandle[] _PB_MatchTeamInfo_writers = new WriteHandle[]
        {
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteInt64(1,((PB_MatchTeamInfo)p)._teamid,w,false);
            },
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                WriteInt64(2,((PB_MatchTeamInfo)p)._teamtype,w,false);
            },
            delegate(global::ProtoBuf.ProtoWriter w,PacketBase p){
                // Each role becomes a separate tag-3 sub-item. A team of four roles produces four
                // records, which decode back into a list of four.
                for(int i=0;i<((PB_MatchTeamInfo)p)._roles.Count;++i)
                    WriteSubItem(((PB_MatchTeamInfo)p)._roles[i],3,w);
            }
        };
    }
}
