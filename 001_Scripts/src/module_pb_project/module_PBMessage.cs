/*
 * Defines message types that convert their fields to protocol-buffer fields and back through
 * ProtoBuf's ProtoReader and ProtoWriter. Each class inherits from PacketBase and supplies two
 * static tables of lambdas, one entry per field: fieldReadMap gives the readers that store a
 * decoded value into the instance, and fieldWriteMap gives the writers that emit a field under an
 * explicit number. Readers are listed in the same order as the writers' field numbers 1, 2, 3 and
 * so on, so a class's two tables must be edited together. Scalars sit in nullable backing fields
 * whose getters fall back to zero, repeated fields are lists, and nested messages are other
 * PacketBase types read through ReadSubItem and written through WriteSubItem.
 */
using System.Collections.Generic;
using ProtoBuf;
/*
**************************
  * Code Generate 
**************************
*/
namespace PBMessage
{  
/// <summary>
/// Holds four repeated fields: item records as nested PB_ItemBase messages (field 1) and three
/// lists of 64-bit values (fields 2 to 4).
/// </summary>
public class PB_PackageInfo : PacketBase{
/// <summary>
/// Starts as an empty list so the readers can append without a null check, and the writers emit
/// nothing for a list that stays empty.
/// </summary>
private List<PB_ItemBase> _iteminfo=new List<PB_ItemBase>();
private List<long> _skins=new List<long>();
private List<long> _horses=new List<long>();
private List<long> _musics=new List<long>();
public PB_PackageInfo():
base(){
}
/// <summary>
/// Hands PacketBase the shared static reader table rather than building one per instance.
/// </summary>
protected override ReadHandle[] fieldReadMap()
{
return _PB_PackageInfo_readers;
}
/// <summary>
/// Each reader handles one occurrence of its field and appends to the list. If skins arrives as
/// [10, 20], the skins reader runs twice and the list ends up holding 10 then 20, in wire order.
/// Because the readers append rather than replace, decoding into an instance whose lists already
/// hold items adds to those items. The table is static and shared by all instances, and the cast to
/// PB_PackageInfo limits it to this class.
/// </summary>
private static ReadHandle[] _PB_PackageInfo_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_PackageInfo)p)._iteminfo.Add((PB_ItemBase)(new PB_ItemBase()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_PackageInfo)p)._skins.Add(ReadInt64(r));},
(ProtoReader r,PacketBase p)=>{((PB_PackageInfo)p)._horses.Add(ReadInt64(r));},
(ProtoReader r,PacketBase p)=>{((PB_PackageInfo)p)._musics.Add(ReadInt64(r));},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_PackageInfo_writers;
}
/// <summary>
/// A repeated field is written as one field entry per element, all under the same number, so skins
/// [10, 20] produces field 2 twice. The final false passed to WriteInt64 here differs from the true
/// used for single nullable values in the other classes.
/// </summary>
private static WriteHandle[] _PB_PackageInfo_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{for(int i = 0;i<((PB_PackageInfo)p)._iteminfo.Count;++i){WriteSubItem(((PB_PackageInfo)p)._iteminfo[i],1,w);}},
(ProtoWriter w,PacketBase p)=>{for(int i = 0;i<((PB_PackageInfo)p)._skins.Count;++i){WriteInt64(2,((PB_PackageInfo)p)._skins[i],w,false);}},
(ProtoWriter w,PacketBase p)=>{for(int i = 0;i<((PB_PackageInfo)p)._horses.Count;++i){WriteInt64(3,((PB_PackageInfo)p)._horses[i],w,false);}},
(ProtoWriter w,PacketBase p)=>{for(int i = 0;i<((PB_PackageInfo)p)._musics.Count;++i){WriteInt64(4,((PB_PackageInfo)p)._musics[i],w,false);}},

};
/// <summary>
/// Static factory that returns a fresh instance with empty lists, in the same way as the
/// CreatePacket methods of the other classes.
/// </summary>
public static PacketBase CreatePacket()
{
return new PB_PackageInfo();
}
/// <summary>
/// The setter stores the caller's list object itself, so later changes to that list show up in what
/// gets written.
/// </summary>
public List<PB_ItemBase> iteminfo
{
get{return _iteminfo;}
set{_iteminfo= value;}
}
public List<long> skins
{
get{return _skins;}
set{_skins= value;}
}
public List<long> horses
{
get{return _horses;}
set{_horses= value;}
}
public List<long> musics
{
get{return _musics;}
set{_musics= value;}
}

}

/// <summary>
/// Five optional 64-bit values, fields 1 to 5, used as the nested message type inside
/// PB_BattleInfo.
/// </summary>
public class PB_BattleSingleInfo : PacketBase{
/// <summary>
/// Null means the field was never read or set. The getter hides this by returning 0, so through the
/// property an unset score and a score of 0 look the same.
/// </summary>
private long? _maxscoreall;
private long? _maxscorerectl;
private long? _maxscorekill;
private long? _maxscoreclickcomb;
private long? _maxnumclick;
public PB_BattleSingleInfo():
base(){
}
protected override ReadHandle[] fieldReadMap()
{
return _PB_BattleSingleInfo_readers;
}
/// <summary>
/// Each reader assigns rather than appends, so if a field occurs more than once in the input, the
/// last value read wins.
/// </summary>
private static ReadHandle[] _PB_BattleSingleInfo_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_BattleSingleInfo)p)._maxscoreall=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_BattleSingleInfo)p)._maxscorerectl=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_BattleSingleInfo)p)._maxscorekill=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_BattleSingleInfo)p)._maxscoreclickcomb=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_BattleSingleInfo)p)._maxnumclick=ReadInt64(r);},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_BattleSingleInfo_writers;
}
/// <summary>
/// Each writer hands the nullable field and the flag true to WriteInt64. For example, if only
/// maxscorekill is set to 7, writer three passes 7 under field 3 and the other four writers pass
/// null.
/// </summary>
private static WriteHandle[] _PB_BattleSingleInfo_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{WriteInt64(1,((PB_BattleSingleInfo)p)._maxscoreall,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(2,((PB_BattleSingleInfo)p)._maxscorerectl,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(3,((PB_BattleSingleInfo)p)._maxscorekill,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(4,((PB_BattleSingleInfo)p)._maxscoreclickcomb,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(5,((PB_BattleSingleInfo)p)._maxnumclick,w,true);},

};
public static PacketBase CreatePacket()
{
return new PB_BattleSingleInfo();
}
/// <summary>
/// Setting the property stores a non-null value, even when that value is 0, so the writer then
/// receives a value instead of null.
/// </summary>
public long maxscoreall
{
get{return _maxscoreall.GetValueOrDefault();}
set{_maxscoreall= value;}
}
public long maxscorerectl
{
get{return _maxscorerectl.GetValueOrDefault();}
set{_maxscorerectl= value;}
}
public long maxscorekill
{
get{return _maxscorekill.GetValueOrDefault();}
set{_maxscorekill= value;}
}
public long maxscoreclickcomb
{
get{return _maxscoreclickcomb.GetValueOrDefault();}
set{_maxscoreclickcomb= value;}
}
public long maxnumclick
{
get{return _maxnumclick.GetValueOrDefault();}
set{_maxnumclick= value;}
}

}

/// <summary>
/// Groups nine nested PB_BattleSingleInfo messages, fields 1 to 9, in three sets (self, single,
/// group), each split into day, week and history.
/// </summary>
public class PB_BattleInfo : PacketBase{
/// <summary>
/// Stays null until it is set or read from the wire. The getters return it as it is, so callers
/// must check for null before reading the scores.
/// </summary>
private PB_BattleSingleInfo _selfday= null;
private PB_BattleSingleInfo _selfweek= null;
private PB_BattleSingleInfo _selfhistory= null;
private PB_BattleSingleInfo _singleday= null;
private PB_BattleSingleInfo _singleweek= null;
private PB_BattleSingleInfo _singlehistory= null;
private PB_BattleSingleInfo _groupday= null;
private PB_BattleSingleInfo _groupweek= null;
private PB_BattleSingleInfo _grouphistory= null;
public PB_BattleInfo():
base(){
}
protected override ReadHandle[] fieldReadMap()
{
return _PB_BattleInfo_readers;
}
/// <summary>
/// Each reader builds a new PB_BattleSingleInfo, fills it from the sub-message with ReadSubItem,
/// casts the result back and assigns it through the property setter. If a field appears twice, the
/// later copy is kept.
/// </summary>
private static ReadHandle[] _PB_BattleInfo_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).selfday=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).selfweek=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).selfhistory=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).singleday=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).singleweek=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).singlehistory=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).groupday=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).groupweek=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},
(ProtoReader r,PacketBase p)=>{((PB_BattleInfo)p).grouphistory=((PB_BattleSingleInfo)(new PB_BattleSingleInfo()).ReadSubItem(r));},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_BattleInfo_writers;
}
/// <summary>
/// The writers read the private fields directly and pass them to WriteSubItem with their field
/// numbers, including fields that were never set and are still null.
/// </summary>
private static WriteHandle[] _PB_BattleInfo_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._selfday,1,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._selfweek,2,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._selfhistory,3,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._singleday,4,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._singleweek,5,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._singlehistory,6,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._groupday,7,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._groupweek,8,w);},
(ProtoWriter w,PacketBase p)=>{WriteSubItem(((PB_BattleInfo)p)._grouphistory,9,w);},

};
public static PacketBase CreatePacket()
{
return new PB_BattleInfo();
}
public PB_BattleSingleInfo selfday
{
get{return _selfday;}
set{_selfday= value;}
}
public PB_BattleSingleInfo selfweek
{
get{return _selfweek;}
set{_selfweek= value;}
}
public PB_BattleSingleInfo selfhistory
{
get{return _selfhistory;}
set{_selfhistory= value;}
}
public PB_BattleSingleInfo singleday
{
get{return _singleday;}
set{_singleday= value;}
}
public PB_BattleSingleInfo singleweek
{
get{return _singleweek;}
set{_singleweek= value;}
}
public PB_BattleSingleInfo singlehistory
{
get{return _singlehistory;}
set{_singlehistory= value;}
}
public PB_BattleSingleInfo groupday
{
get{return _groupday;}
set{_groupday= value;}
}
public PB_BattleSingleInfo groupweek
{
get{return _groupweek;}
set{_groupweek= value;}
}
public PB_BattleSingleInfo grouphistory
{
get{return _grouphistory;}
set{_grouphistory= value;}
}

}

/// <summary>
/// Request carrying two optional 64-bit values: action as field 1 and targetrole as field 2.
/// </summary>
public class PB_SocialAction_Request : PacketBase{
private long? _action;
private long? _targetrole;
public PB_SocialAction_Request():
base(){
}
protected override ReadHandle[] fieldReadMap()
{
return _PB_SocialAction_Request_readers;
}
private static ReadHandle[] _PB_SocialAction_Request_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_SocialAction_Request)p)._action=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialAction_Request)p)._targetrole=ReadInt64(r);},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_SocialAction_Request_writers;
}
private static WriteHandle[] _PB_SocialAction_Request_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{WriteInt64(1,((PB_SocialAction_Request)p)._action,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(2,((PB_SocialAction_Request)p)._targetrole,w,true);},

};
public static PacketBase CreatePacket()
{
return new PB_SocialAction_Request();
}
/// <summary>
/// Returns 0 when no action was set or read.
/// </summary>
public long action
{
get{return _action.GetValueOrDefault();}
set{_action= value;}
}
public long targetrole
{
get{return _targetrole.GetValueOrDefault();}
set{_targetrole= value;}
}

}

/// <summary>
/// Response that shares fields 1 and 2 with the request and adds three counts as fields 3 to 5. The
/// two classes are separate types, so a change to one's field numbers is not carried over to the
/// other.
/// </summary>
public class PB_SocialAction_Response : PacketBase{
private long? _action;
private long? _targetrole;
private long? _attentionnum;
private long? _fansnum;
private long? _blacknum;
public PB_SocialAction_Response():
base(){
}
protected override ReadHandle[] fieldReadMap()
{
return _PB_SocialAction_Response_readers;
}
/// <summary>
/// The order here must keep attentionnum, fansnum and blacknum at positions three to five, so they
/// match the writers' field numbers 3, 4 and 5.
/// </summary>
private static ReadHandle[] _PB_SocialAction_Response_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_SocialAction_Response)p)._action=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialAction_Response)p)._targetrole=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialAction_Response)p)._attentionnum=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialAction_Response)p)._fansnum=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialAction_Response)p)._blacknum=ReadInt64(r);},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_SocialAction_Response_writers;
}
private static WriteHandle[] _PB_SocialAction_Response_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{WriteInt64(1,((PB_SocialAction_Response)p)._action,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(2,((PB_SocialAction_Response)p)._targetrole,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(3,((PB_SocialAction_Response)p)._attentionnum,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(4,((PB_SocialAction_Response)p)._fansnum,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(5,((PB_SocialAction_Response)p)._blacknum,w,true);},

};
public static PacketBase CreatePacket()
{
return new PB_SocialAction_Response();
}
public long action
{
get{return _action.GetValueOrDefault();}
set{_action= value;}
}
public long targetrole
{
get{return _targetrole.GetValueOrDefault();}
set{_targetrole= value;}
}
public long attentionnum
{
get{return _attentionnum.GetValueOrDefault();}
set{_attentionnum= value;}
}
public long fansnum
{
get{return _fansnum.GetValueOrDefault();}
set{_fansnum= value;}
}
public long blacknum
{
get{return _blacknum.GetValueOrDefault();}
set{_blacknum= value;}
}

}

/// <summary>
/// Mixes one string field (field 2) with five optional 64-bit fields (field 1 and fields 3 to 6).
/// </summary>
public class PB_SocialRoleBaseInfo : PacketBase{
private long? _userid;
/// <summary>
/// Strings have no nullable wrapper, so null is the unset state, and the getter returns it
/// unchanged rather than an empty string.
/// </summary>
private string _name;
private long? _useskin;
private long? _lv;
private long? _marktime;
private long? _onlinestate;
public PB_SocialRoleBaseInfo():
base(){
}
protected override ReadHandle[] fieldReadMap()
{
return _PB_SocialRoleBaseInfo_readers;
}
/// <summary>
/// ReadString fills field 2 while the other readers use ReadInt64. A reader's kind must match the
/// writer at the same position in the writer table.
/// </summary>
private static ReadHandle[] _PB_SocialRoleBaseInfo_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_SocialRoleBaseInfo)p)._userid=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialRoleBaseInfo)p)._name=ReadString(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialRoleBaseInfo)p)._useskin=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialRoleBaseInfo)p)._lv=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialRoleBaseInfo)p)._marktime=ReadInt64(r);},
(ProtoReader r,PacketBase p)=>{((PB_SocialRoleBaseInfo)p)._onlinestate=ReadInt64(r);},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_SocialRoleBaseInfo_writers;
}
/// <summary>
/// WriteString gets the same true flag as the 64-bit writers.
/// </summary>
private static WriteHandle[] _PB_SocialRoleBaseInfo_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{WriteInt64(1,((PB_SocialRoleBaseInfo)p)._userid,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteString(2,((PB_SocialRoleBaseInfo)p)._name,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(3,((PB_SocialRoleBaseInfo)p)._useskin,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(4,((PB_SocialRoleBaseInfo)p)._lv,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(5,((PB_SocialRoleBaseInfo)p)._marktime,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(6,((PB_SocialRoleBaseInfo)p)._onlinestate,w,true);},

};
public static PacketBase CreatePacket()
{
return new PB_SocialRoleBaseInfo();
}
public long userid
{
get{return _userid.GetValueOrDefault();}
set{_userid= value;}
}
public string name
{
get{return _name;}
set{_name= value;}
}
public long useskin
{
get{return _useskin.GetValueOrDefault();}
set{_useskin= value;}
}
public long lv
{
get{return _lv.GetValueOrDefault();}
set{_lv= value;}
}
public long marktime
{
get{return _marktime.GetValueOrDefault();}
set{_marktime= value;}
}
public long onlinestate
{
get{return _onlinestate.GetValueOrDefault();}
set{_onlinestate= value;}
}

}

/// <summary>
/// Two string fields, 1 and 2, followed by one optional 64-bit field, 3.
/// </summary>
public class PB_BattleRoomInfo : PacketBase{
private string _token;
private string _serveraddr;
private long? _battletype;
public PB_BattleRoomInfo():
base(){
}
protected override ReadHandle[] fieldReadMap()
{
return _PB_BattleRoomInfo_readers;
}
/// <summary>
/// Both strings and the battletype are overwritten on each read, so a field that is repeated keeps
/// its last value.
/// </summary>
private static ReadHandle[] _PB_BattleRoomInfo_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_BattleRoomInfo)p)._token=ReadString(r);},
(ProtoReader r,PacketBase p)=>{((PB_BattleRoomInfo)p)._serveraddr=ReadString(r);},
(ProtoReader r,PacketBase p)=>{((PB_BattleRoomInfo)p)._battletype=ReadInt64(r);},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_BattleRoomInfo_writers;
}
private static WriteHandle[] _PB_BattleRoomInfo_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{WriteString(1,((PB_BattleRoomInfo)p)._token,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteString(2,((PB_BattleRoomInfo)p)._serveraddr,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt64(3,((PB_BattleRoomInfo)p)._battletype,w,true);},

};
public static PacketBase CreatePacket()
{
return new PB_BattleRoomInfo();
}
public string token
{
get{return _token;}
set{_token= value;}
}
public string serveraddr
{
get{return _serveraddr;}
set{_serveraddr= value;}
}
public long battletype
{
get{return _battletype.GetValueOrDefault();}
set{_battletype= value;}
}

}

/// <summary>
/// Request with two strings (fields 1 and 2) and an optional 32-bit value (field 3). Field 3 is the
/// only field in these classes that is read and written as Int32.
/// </summary>
public class PB_Login_Request : PacketBase{
private string _account;
private string _passwd;
/// <summary>
/// Declared as int? rather than long?, which matches ReadInt32 and WriteInt32 below. Switching it
/// to 64 bits would mean changing the reader, the writer and the property together.
/// </summary>
private int? _battleversion;
public PB_Login_Request():
base(){
}
protected override ReadHandle[] fieldReadMap()
{
return _PB_Login_Request_readers;
}
/// <summary>
/// The third reader stores the ReadInt32 result in the nullable int, so an absent field 3 leaves it
/// null.
/// </summary>
private static ReadHandle[] _PB_Login_Request_readers =new ReadHandle[]{
(ProtoReader r,PacketBase p)=>{((PB_Login_Request)p)._account=ReadString(r);},
(ProtoReader r,PacketBase p)=>{((PB_Login_Request)p)._passwd=ReadString(r);},
(ProtoReader r,PacketBase p)=>{((PB_Login_Request)p)._battleversion=ReadInt32(r);},

};
protected override WriteHandle[] fieldWriteMap()
{
return _PB_Login_Request_writers;
}
private static WriteHandle[] _PB_Login_Request_writers =new WriteHandle[]{
(ProtoWriter w,PacketBase p)=>{WriteString(1,((PB_Login_Request)p)._account,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteString(2,((PB_Login_Request)p)._passwd,w,true);},
(ProtoWriter w,PacketBase p)=>{WriteInt32(3,((PB_Login_Request)p)._battleversion,w,true);},

};
public static PacketBase CreatePacket()
{
return new PB_Login_Request();
}
public string account
{
get{return _account;}
set{_account= value;}
}
public string passwd
{
get{return _passwd;}
set{_passwd= value;}
}
/// <summary>
/// Returns 0 when field 3 was absent.
/// </summary>
public int battleversion
{
get{return _battleversion.GetValueOrDefault();}
set{_battleversion= value;}
}

}

}
