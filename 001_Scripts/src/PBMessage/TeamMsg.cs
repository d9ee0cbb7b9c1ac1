/*
 * Protobuf message classes built on PacketBase. Each keeps its fields in nullable backing members
 * so an unset field differs from zero, and exposes them through properties that read 0 or an empty
 * string when unset. Each class hands PacketBase two static delegate tables. The readers fill
 * backing members, and the writers emit them with explicit field numbers 1, 2, 3 in table order.
 * Adding a field means adding a backing member, a property, and matching entries at the same
 * position in both tables.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace PBMessage
{
    // 组队邀请通知 (MSG_MATCHTEAMINVITE_NOTIFY)
    public class PB_MatchTeamInvite_Notify: PacketBase
    {
        /// <summary>
        /// Null until set in code or read from a packet; the properties hide this by returning
        /// defaults.
        /// </summary>
        private long? _teamid;
        private long? _teamtype;
        private string _invitername;
        public PB_MatchTeamInvite_Notify()
        {
        }
        /// <summary>
        /// Returns the shared static table, so no delegates are allocated per message.
        /// </summary>
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_MatchTeamInvite_Notify_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_MatchTeamInvite_Notify_writers;
        }
        public long teamid
        {
            // An unset teamid reads as 0, so callers cannot tell absent from zero through the
            // property.
            get { return _teamid ?? 0; }
            set { _teamid = value; }
        }
        public long teamtype
        {
            get { return _teamtype ?? 0; }
            set { _teamtype = value; }
        }
        public string invitername
        {
            get { return _invitername ?? ""; }
            set { _invitername = value; }
        }
        /// <summary>
        /// Entry order matches the writers' field numbers: teamid, then teamtype, then invitername.
        /// </summary>
        static ReadHandle[] _PB_MatchTeamInvite_Notify_readers = new ReadHandle[] { 
			delegate(ProtoReader r, PacketBase p) { PB_MatchTeamInvite_Notify t = (PB_MatchTeamInvite_Notify)p; t._teamid = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_MatchTeamInvite_Notify t = (PB_MatchTeamInvite_Notify)p; t._teamtype = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_MatchTeamInvite_Notify t = (PB_MatchTeamInvite_Notify)p; t._invitername = ReadString(r); }};
        /// <summary>
        /// The nullable backing member is passed rather than the property, so the writer receives
        /// null for an unset field instead of 0.
        /// </summary>
        static WriteHandle[] _PB_MatchTeamInvite_Notify_writers = new WriteHandle[] { 
			delegate(ProtoWriter w, PacketBase p) { PB_MatchTeamInvite_Notify t = (PB_MatchTeamInvite_Notify)p; WriteInt64(1, t._teamid, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_MatchTeamInvite_Notify t = (PB_MatchTeamInvite_Notify)p; WriteInt64(2, t._teamtype, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_MatchTeamInvite_Notify t = (PB_MatchTeamInvite_Notify)p; WriteString(3, t._invitername, w); }};
    }

    // 更换技能通知 (MSG_CHANGESKILL_NOTIFY)
    public class PB_ChangeSkill_Notify: PacketBase
    {
        /// <summary>
        /// Same nullable pattern as the invite notify: null means not set or not received.
        /// </summary>
        private long? _userid;
        private long? _skillid;
        public PB_ChangeSkill_Notify()
        {
        }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_ChangeSkill_Notify_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_ChangeSkill_Notify_writers;
        }
        public long userid
        {
            get { return _userid ?? 0; }
            set { _userid = value; }
        }
        public long skillid
        {
            get { return _skillid ?? 0; }
            set { _skillid = value; }
        }
        /// <summary>
        /// First entry reads userid and second reads skillid, matching writer fields 1 and 2.
        /// </summary>
        static ReadHandle[] _PB_ChangeSkill_Notify_readers = new ReadHandle[] { 
			delegate(ProtoReader r, PacketBase p) { PB_ChangeSkill_Notify t = (PB_ChangeSkill_Notify)p; t._userid = ReadInt64(r); },
			delegate(ProtoReader r, PacketBase p) { PB_ChangeSkill_Notify t = (PB_ChangeSkill_Notify)p; t._skillid = ReadInt64(r); }};
        static WriteHandle[] _PB_ChangeSkill_Notify_writers = new WriteHandle[] { 
			delegate(ProtoWriter w, PacketBase p) { PB_ChangeSkill_Notify t = (PB_ChangeSkill_Notify)p; WriteInt64(1, t._userid, w); },
			delegate(ProtoWriter w, PacketBase p) { PB_ChangeSkill_Notify t = (PB_ChangeSkill_Notify)p; WriteInt64(2, t._skillid, w); }};
    }

    // 已购买的充值项 (MSG_CHARGEITEMS_NOTIFY)
    public class PB_ChargeItemInfo: PacketBase
    {
        /// <summary>
        /// Created up front so the reader can Add directly; a message with no entries keeps an
        /// empty list.
        /// </summary>
        private List<long> _chargeid = new List<long>();
        public PB_ChargeItemInfo()
        {
        }
        protected override ReadHandle[] fieldReadMap()
        {
            return _PB_ChargeItemInfo_readers;
        }
        protected override WriteHandle[] fieldWriteMap()
        {
            return _PB_ChargeItemInfo_writers;
        }
        public List<long> chargeid
        {
            get { return _chargeid; }
            set { _chargeid = value; }
        }
        /// <summary>
        /// A repeated field: each occurrence read appends one value, so duplicates are kept.
        /// </summary>
        static ReadHandle[] _PB_ChargeItemInfo_readers = new ReadHandle[] { 
			delegate(ProtoReader r, PacketBase p) { PB_ChargeItemInfo t = (PB_ChargeItemInfo)p; t._chargeid.Add(ReadInt64(r)); }};
        /// <summary>
        /// Writes one field-1 entry per element in list order; an empty list writes nothing.
        /// </summary>
        static WriteHandle[] _PB_ChargeItemInfo_writers = new WriteHandle[] { 
			delegate(ProtoWriter w, PacketBase p) { PB_ChargeItemInfo t = (PB_ChargeItemInfo)p; foreach(var _val in t._chargeid) { WriteInt64(1, _val, w, false); } }};
    }
}
