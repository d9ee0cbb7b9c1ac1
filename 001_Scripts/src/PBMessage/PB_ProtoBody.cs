/*
 * Defines two protobuf message classes built on PacketBase: a per-role fight snapshot and a
 * kill-tally entry. Each class supplies a static array of reader delegates and one of writer
 * delegates through the fieldReadMap and fieldWriteMap overrides. Each delegate casts the
 * PacketBase it is given to its own class and moves one field between the wire and a private
 * backing field. Optional scalars are kept as nullable fields, so a value never decoded or set
 * stays null, and its public property reports it as zero.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace PBMessage
{
	/// <summary>
	/// Fight-state message with 30 wire fields. Nested messages (position, turn position, cubes)
	/// are decoded by building a fresh PB_IntVector3 or PB_CubeInfo and calling its ReadSubItem.
	/// </summary>
	public class PB_RoleFightInfo_2 : PacketBase
  {
    /// <summary>
    /// Fields declared with plain types (userid, useskin, state, isrobot, skillid) have no null
    /// state, so they read as the type's default until decoded or set.
    /// </summary>
    private long _userid;
    private string _name;
    /// <summary>
    /// Nullable backing field: null means field 3 was never decoded or assigned. Once either
    /// happens it stays non-null, because the setter always stores a value.
    /// </summary>
    private long? _lv;
    private long? _sextype;
    private long _useskin;
    private long? _usehorse;
    /// <summary>
    /// Nested message reference. It stays null until field 7 is decoded or pos is assigned, and the
    /// getter returns it as is with no zero fallback.
    /// </summary>
    private PB_IntVector3 _pos;
    private int? _groupid;
    private int? _color;
    private int? _speed;
    private int? _direct;
    private long? _killallnum;
    private long? _killnownum;
    private long? _killoncenum;
    private long? _killscore;
    private long? _cubescore;
    private long? _clickscore;
    private long? _pickgold;
    private PB_CubeInfo _movestartcube;
    /// <summary>
    /// Starts as an empty list so the field-20 reader can append without a null check. The reader
    /// never clears it, so decoding into an instance that already holds cubes keeps the old ones
    /// and adds the new ones after them.
    /// </summary>
    private List<PB_CubeInfo> _walkcube = new List<PB_CubeInfo>();
    private long? _seizedcubenum;
    private int _state;
    private PB_IntVector3 _turnPos;
    private long? _turnTime;
    private int? _maxclickcomb;
    private int? _nowclickcomb;
    private long? _joinframe;
    private long? _useicon;
    private bool _isrobot;
    private long _skillid;
    public PB_RoleFightInfo_2()
    {
    }

    /// <summary>
    /// Hands PacketBase the shared static reader table. The same array instance is returned for
    /// every object of this class.
    /// </summary>
    protected override PacketBase.ReadHandle[] fieldReadMap()
    {
      return _PB_RoleFightInfo_2_readers;
    }

    /// <summary>
    /// Hands PacketBase the shared static writer table, which lines up entry for entry with the
    /// reader table.
    /// </summary>
    protected override PacketBase.WriteHandle[] fieldWriteMap()
    {
      return _PB_RoleFightInfo_2_writers;
    }

    /// <summary>
    /// Entry i here decodes the same field that writer entry i encodes, so both arrays must keep
    /// one order, and a new field needs an entry in each at the same position. Nullable targets get
    /// a cast so a decoded zero is stored as 0 rather than null. For example, a decoded lv of 0
    /// sets _lv to 0, which differs internally from an absent field 3 that leaves _lv null.
    /// </summary>
    private static PacketBase.ReadHandle[] _PB_RoleFightInfo_2_readers = new PacketBase.ReadHandle[]{ delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._userid = ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._name = ReadString(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._lv = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._sextype = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._useskin = ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._usehorse = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p).pos = (PB_IntVector3)new global::PBMessage.PB_IntVector3().ReadSubItem(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._groupid = (int?)ReadInt32(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._color = (int?)ReadInt32(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._speed = (int?)ReadInt32(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._direct = (int?)ReadInt32(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._killallnum = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._killnownum = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._killoncenum = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._killscore = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._cubescore = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._clickscore = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._pickgold = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p).movestartcube = (PB_CubeInfo)new global::PBMessage.PB_CubeInfo().ReadSubItem(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._walkcube.Add((PB_CubeInfo)new global::PBMessage.PB_CubeInfo().ReadSubItem(r));return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._seizedcubenum = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._state = ReadInt32(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p).turnPos = (PB_IntVector3)new global::PBMessage.PB_IntVector3().ReadSubItem(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._turnTime = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._maxclickcomb = (int?)ReadInt32(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._nowclickcomb = (int?)ReadInt32(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._joinframe = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._useicon = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._isrobot = ReadBoolean(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_RoleFightInfo_2)p)._skillid = ReadInt64(r);return;}
};
    /// <summary>
    /// Writers emit field numbers 1 to 30 in array order. The trailing bool is true for every field
    /// held as nullable or string and false for the plain long, int and bool fields. Nested
    /// messages go through WriteSubItem with their field number, and the walkcube entry writes one
    /// field-20 item per list element, in list order.
    /// </summary>
    private static PacketBase.WriteHandle[] _PB_RoleFightInfo_2_writers = new PacketBase.WriteHandle[]{ delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(1,((PB_RoleFightInfo_2)p)._userid,w,false);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteString(2,((PB_RoleFightInfo_2)p)._name,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(3,((PB_RoleFightInfo_2)p)._lv,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(4,((PB_RoleFightInfo_2)p)._sextype,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(5,((PB_RoleFightInfo_2)p)._useskin,w,false);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(6,((PB_RoleFightInfo_2)p)._usehorse,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteSubItem(((PB_RoleFightInfo_2)p)._pos,7,w);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt32(8,((PB_RoleFightInfo_2)p)._groupid,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt32(9,((PB_RoleFightInfo_2)p)._color,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt32(10,((PB_RoleFightInfo_2)p)._speed,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt32(11,((PB_RoleFightInfo_2)p)._direct,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(12,((PB_RoleFightInfo_2)p)._killallnum,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(13,((PB_RoleFightInfo_2)p)._killnownum,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(14,((PB_RoleFightInfo_2)p)._killoncenum,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(15,((PB_RoleFightInfo_2)p)._killscore,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(16,((PB_RoleFightInfo_2)p)._cubescore,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(17,((PB_RoleFightInfo_2)p)._clickscore,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(18,((PB_RoleFightInfo_2)p)._pickgold,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteSubItem(((PB_RoleFightInfo_2)p)._movestartcube,19,w);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {for(int i=0;i < ((PB_RoleFightInfo_2)p)._walkcube.Count;i++) {WriteSubItem(((PB_RoleFightInfo_2)p)._walkcube[i],20,w);}return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(21,((PB_RoleFightInfo_2)p)._seizedcubenum,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt32(22,((PB_RoleFightInfo_2)p)._state,w,false);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteSubItem(((PB_RoleFightInfo_2)p)._turnPos,23,w);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(24,((PB_RoleFightInfo_2)p)._turnTime,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt32(25,((PB_RoleFightInfo_2)p)._maxclickcomb,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt32(26,((PB_RoleFightInfo_2)p)._nowclickcomb,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(27,((PB_RoleFightInfo_2)p)._joinframe,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(28,((PB_RoleFightInfo_2)p)._useicon,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteBoolean(29,((PB_RoleFightInfo_2)p)._isrobot,w,false);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(30,((PB_RoleFightInfo_2)p)._skillid,w,false);return;}
};
    /// <summary>
    /// Static factory returning a new empty instance, with all nullable fields null and walkcube an
    /// empty list.
    /// </summary>
    public static PacketBase CreatePacket()
    {
      return new PB_RoleFightInfo_2();
    }

    public long userid
    {
      get { return this._userid; }
      set { this._userid = value; }
    }

    public string name
    {
      get { return this._name; }
      set { this._name = value; }
    }

    /// <summary>
    /// Getters for nullable fields map null to zero. An lv that was never received therefore reads
    /// 0, the same as an lv explicitly sent as 0.
    /// </summary>
    public long lv
    {
      get { long? ret = this._lv;if(ret==null){return 0L;} return (long)ret; }
      // Setting the property always stores a non-null value, so it cannot be returned to the unset
      // state through this property.
      set { this._lv = (long?)value; }
    }

    public long sextype
    {
      get { long? ret = this._sextype;if(ret==null){return 0L;} return (long)ret; }
      set { this._sextype = (long?)value; }
    }

    public long useskin
    {
      get { return this._useskin; }
      set { this._useskin = value; }
    }

    public long usehorse
    {
      get { long? ret = this._usehorse;if(ret==null){return 0L;} return (long)ret; }
      set { this._usehorse = (long?)value; }
    }

    /// <summary>
    /// Field 7's reader assigns through this setter rather than the backing field. The effect is
    /// the same, since the setter is a plain assignment.
    /// </summary>
    public PB_IntVector3 pos
    {
      get { return this._pos; }
      set { this._pos = value; }
    }

    public int groupid
    {
      get { int? ret = this._groupid;if(ret==null){return 0;} return (int)ret; }
      set { this._groupid = (int?)value; }
    }

    public int color
    {
      get { int? ret = this._color;if(ret==null){return 0;} return (int)ret; }
      set { this._color = (int?)value; }
    }

    public int speed
    {
      get { int? ret = this._speed;if(ret==null){return 0;} return (int)ret; }
      set { this._speed = (int?)value; }
    }

    public int direct
    {
      get { int? ret = this._direct;if(ret==null){return 0;} return (int)ret; }
      set { this._direct = (int?)value; }
    }

    public long killallnum
    {
      get { long? ret = this._killallnum;if(ret==null){return 0L;} return (long)ret; }
      set { this._killallnum = (long?)value; }
    }

    public long killnownum
    {
      get { long? ret = this._killnownum;if(ret==null){return 0L;} return (long)ret; }
      set { this._killnownum = (long?)value; }
    }

    public long killoncenum
    {
      get { long? ret = this._killoncenum;if(ret==null){return 0L;} return (long)ret; }
      set { this._killoncenum = (long?)value; }
    }

    public long killscore
    {
      get { long? ret = this._killscore;if(ret==null){return 0L;} return (long)ret; }
      set { this._killscore = (long?)value; }
    }

    public long cubescore
    {
      get { long? ret = this._cubescore;if(ret==null){return 0L;} return (long)ret; }
      set { this._cubescore = (long?)value; }
    }

    public long clickscore
    {
      get { long? ret = this._clickscore;if(ret==null){return 0L;} return (long)ret; }
      set { this._clickscore = (long?)value; }
    }

    public long pickgold
    {
      get { long? ret = this._pickgold;if(ret==null){return 0L;} return (long)ret; }
      set { this._pickgold = (long?)value; }
    }

    public PB_CubeInfo movestartcube
    {
      get { return this._movestartcube; }
      set { this._movestartcube = value; }
    }

    /// <summary>
    /// The list is exposed by reference, so callers that add to or remove from it change what field
    /// 20 will write. Both the field-20 reader and writer use the current list directly, so it must
    /// be non-null when this packet is read or written.
    /// </summary>
    public List<PB_CubeInfo> walkcube
    {
      get { return this._walkcube; }
      set { this._walkcube = value; }
    }

    public long seizedcubenum
    {
      get { long? ret = this._seizedcubenum;if(ret==null){return 0L;} return (long)ret; }
      set { this._seizedcubenum = (long?)value; }
    }

    /// <summary>
    /// Plain int with no nullable wrapper, so its writer gets false as the trailing flag, like
    /// userid and skillid.
    /// </summary>
    public int state
    {
      get { return this._state; }
      set { this._state = value; }
    }

    /// <summary>
    /// Second PB_IntVector3 slot, decoded from and written as field 23, kept separate from pos
    /// (field 7).
    /// </summary>
    public PB_IntVector3 turnPos
    {
      get { return this._turnPos; }
      set { this._turnPos = value; }
    }

    public long turnTime
    {
      get { long? ret = this._turnTime;if(ret==null){return 0L;} return (long)ret; }
      set { this._turnTime = (long?)value; }
    }

    public int maxclickcomb
    {
      get { int? ret = this._maxclickcomb;if(ret==null){return 0;} return (int)ret; }
      set { this._maxclickcomb = (int?)value; }
    }

    public int nowclickcomb
    {
      get { int? ret = this._nowclickcomb;if(ret==null){return 0;} return (int)ret; }
      set { this._nowclickcomb = (int?)value; }
    }

    public long joinframe
    {
      get { long? ret = this._joinframe;if(ret==null){return 0L;} return (long)ret; }
      set { this._joinframe = (long?)value; }
    }

    public long useicon
    {
      get { long? ret = this._useicon;if(ret==null){return 0L;} return (long)ret; }
      set { this._useicon = (long?)value; }
    }

    /// <summary>
    /// Plain bool. It reads false until field 29 is decoded or it is set, and its writer passes
    /// false as the trailing flag.
    /// </summary>
    public bool isrobot
    {
      get { return this._isrobot; }
      set { this._isrobot = value; }
    }

    /// <summary>
    /// Last slot, field 30, matching the final entry of both delegate arrays.
    /// </summary>
    public long skillid
    {
      get { return this._skillid; }
      set { this._skillid = value; }
    }


}



	/// <summary>
	/// Kill-tally message with four fields, all held as nullable or string, so each writer passes
	/// true as the trailing flag.
	/// </summary>
	public class PB_KillInfo : PacketBase
  {
    /// <summary>
    /// Null until field 1 is decoded or roleid is assigned. The roleid getter then turns null into
    /// 0.
    /// </summary>
    private long? _roleid;
    private string _name;
    private long? _useicon;
    private long? _killnum;
    public PB_KillInfo()
    {
    }

    /// <summary>
    /// Returns the shared static reader array for this message, in the same order as the writers.
    /// </summary>
    protected override PacketBase.ReadHandle[] fieldReadMap()
    {
      return _PB_KillInfo_readers;
    }

    protected override PacketBase.WriteHandle[] fieldWriteMap()
    {
      return _PB_KillInfo_writers;
    }

    /// <summary>
    /// Reader order roleid, name, useicon, killnum matches writer fields 1 to 4. The casts store a
    /// decoded zero as a non-null 0.
    /// </summary>
    private static PacketBase.ReadHandle[] _PB_KillInfo_readers = new PacketBase.ReadHandle[]{ delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_KillInfo)p)._roleid = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_KillInfo)p)._name = ReadString(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_KillInfo)p)._useicon = (long?)ReadInt64(r);return;},
   delegate(ProtoBuf.ProtoReader r,PacketBase p) {((PB_KillInfo)p)._killnum = (long?)ReadInt64(r);return;}
};
    /// <summary>
    /// Writes fields 1 to 4 in order. The name string is passed as held, including null when it was
    /// never set.
    /// </summary>
    private static PacketBase.WriteHandle[] _PB_KillInfo_writers = new PacketBase.WriteHandle[]{ delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(1,((PB_KillInfo)p)._roleid,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteString(2,((PB_KillInfo)p)._name,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(3,((PB_KillInfo)p)._useicon,w,true);return;},
   delegate(ProtoBuf.ProtoWriter w,PacketBase p) {WriteInt64(4,((PB_KillInfo)p)._killnum,w,true);return;}
};
    /// <summary>
    /// Static factory returning a new PB_KillInfo with every field unset.
    /// </summary>
    public static PacketBase CreatePacket()
    {
      return new PB_KillInfo();
    }

    public long roleid
    {
      get { long? ret = this._roleid;if(ret==null){return 0L;} return (long)ret; }
      set { this._roleid = (long?)value; }
    }

    /// <summary>
    /// String field with no fallback: it stays null, not empty, when field 2 was never decoded or
    /// set.
    /// </summary>
    public string name
    {
      get { return this._name; }
      set { this._name = value; }
    }

    public long useicon
    {
      get { long? ret = this._useicon;if(ret==null){return 0L;} return (long)ret; }
      set { this._useicon = (long?)value; }
    }

    /// <summary>
    /// Returns 0 when field 4 is absent, so callers cannot tell a missing tally from a tally of
    /// zero through this property.
    /// </summary>
    public long killnum
    {
      get { long? ret = this._killnum;if(ret==null){return 0L;} return (long)ret; }
      set { this._killnum = (long?)value; }
    }


}
}
