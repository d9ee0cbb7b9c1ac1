/*
 * Holds the client-side model of the logged-in player's role and keeps it in step with server
 * pushes. Role.FromPB(PB_Login_Response) seeds the base, package, social and battle data from the
 * login reply. It also turns offline friend adds, season rewards and system messages into chat
 * entries, then fills the friend and blacklist collections. The constructor registers packet
 * handlers and Messenger listeners that later patch this state, and Destroy unregisters them. Most
 * handlers decode a packet, write to User.Current.CurrentRole rather than to this, and broadcast a
 * Messenger event so views can refresh. RoleBaseInfo, SocialInfo and MatchTeamInvite copy their
 * protobuf counterparts, and SocialInfo reverses the guard record list in place, which the login
 * parsing depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Model
{


    /// <summary>
    /// Per-role state store whose public fields are written both by login parsing and by the push
    /// handlers below, so views read the fields directly and use the broadcast events to know when
    /// to re-read them.
    /// </summary>
    public class Role
    {
        public long roleid;
        /// <summary>
        /// First taken from User.Current in the constructor, then replaced by the user_id of the
        /// login reply.
        /// </summary>
        public long user_id;
        public string accesstoken;
        public string name;            //角色名
        public long atta_num;        //关注数量
        public long fans_num;        //粉丝数量
        public long favo_num;        //喜爱数量
        /// <summary>
        /// Written only by ModifyItemNum, as the package count of item 10000007 after each package
        /// change.
        /// </summary>
        public long broadcastnum;    //喇叭数量

        public long lvnow;            //当前等级
        public long lvbest;            //历史最高等级
        public long skinunlock;        //解锁的皮肤
        public long goldlimit;        //每日金币获取上限

        public Sprite headicon;

        // 周卡时长
        public long weekcardtime;

        // 赛季奖励
        public PBMessage.PB_SeasonReward_Info seasonreward;

        /// <summary>
        /// Must run after User.Current is set, because user_id is read from it. Creating the role
        /// also subscribes it to server pushes, so each instance needs a matching Destroy before
        /// another role registers the same message ids.
        /// </summary>
        public Role(long id)
        {
            roleid = id;

            user_id = User.Current.userId;

            // Placeholder display name until login data arrives; it is the numeric id rendered as
            // text.
            name = roleid.ToString();
            // These four collections are created here rather than at declaration; the handlers and
            // hasMessage dereference them without null checks.
            friends = new Dictionary<long, Friend>();
            tempfriends = new Dictionary<long, Friend>();
            chatmsg = new MessageList();
            worldmsg = new WorldMsg();

            // 注册监听玩家数据改变消息 
            listener.AddListener<Net.NetPacket>(PBMessage.PBMessageID.MSG_PACKAGE_CHANGE_NOTIFY.ToString(), OnRoleDataChange);
            // These registrations go through the private Messenger.Listener, keyed by the message
            // id's enum name, so Destroy drops all of them with one RemoveAllListener call. The
            // gameClient handlers that follow are keyed by id and have to be removed one by one.
            listener.AddListener<Net.NetPacket>(PBMessage.PBMessageID.MSG_WEEKCARD_NOTIFY.ToString(), OnRoleZKDataChange);
            listener.AddListener<Net.NetPacket>(PBMessage.PBMessageID.MSG_CHARGEITEMS_NOTIFY.ToString(), OnRoleBuyItemChange);
            listener.AddListener<Net.NetPacket>(PBMessage.PBMessageID.MSG_SKIN_ADD_NOTIFY.ToString(), AddSkinItemChange);
            listener.AddListener<Net.NetPacket>(PBMessage.PBMessageID.MSG_MUSIC_ADD_NOTIFY.ToString(), AddMusicItemChange);

            // 设置 等级变化 消息回调
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_LV_CHANGE_NOTIFY, OnLvChanged);
            // 设置 上限变化 消息回调
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_GOLDLIMIT_NOTIFY, OnGoldLimitChanged);
            //设置 好友状态变化 消息回调
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_FRIENDCHANGESTATE_NOTIFY, OnFriendStateChange);
            //设置 添加好友 消息回调
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SOCIAL_THUMBUP_NOTIFY, OnThumbUpChanged);

            //0点清理today
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_ZERO_CLOCK_NOTIFY, OnClearToday);
            //周一0点清理week
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_WEEK_CLOCK_NOTIFY, OnClearWeek);

            // 赛季奖励获取
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SEASON_REWARD_NOTIFY, OnReward);

            //收到守护赠送
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_AWARDPLAYER_NOTIFY, OnAward);
            // Activity-code rewards are not stored on the role. Each reward entry is mapped to a
            // RewradCodeItem (type, id, count) and the list is shown through a
            // WindowManager.ShowTip coroutine started on Main.Instance.
            Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_ACTIVITYCODE_REWARD_NOTIFY, p => Main.Instance.StartCoroutine(WindowManager.ShowTip(p.DecodePB<PBMessage.PB_ActivityCodeReward_Notify>().rewards.ConvertAll(r => new Config.RewradCodeItem { equiptype = r.objtype, objectid = r.objid, number = r.objnum }))));
        }

        /// <summary>
        /// 销毁角色.
        /// </summary>
        public void Destroy()
        {
            // Releases every Messenger subscription made in the constructor in one call.
            listener.RemoveAllListener();

            // Removes the same nine gameClient handler ids that the constructor added; an id added
            // there but left out here would keep calling into this destroyed role.
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_LV_CHANGE_NOTIFY);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_GOLDLIMIT_NOTIFY);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_FRIENDCHANGESTATE_NOTIFY);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SOCIAL_THUMBUP_NOTIFY);

            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_ZERO_CLOCK_NOTIFY);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_WEEK_CLOCK_NOTIFY);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SEASON_REWARD_NOTIFY);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_AWARDPLAYER_NOTIFY);
            Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_ACTIVITYCODE_REWARD_NOTIFY);

            // The null checks let Destroy run even if chat or world messages were cleared
            // elsewhere.
            if (worldmsg != null)
            {
                worldmsg.Destroy();
            }
            if (chatmsg != null)
            {
                chatmsg.Destroy();
            }
        }

        /// <summary>
        /// Sub-models are created empty at construction and filled in place by FromPB, so
        /// references taken before login stay valid afterwards.
        /// </summary>
        public RoleBaseInfo baseinfo = new RoleBaseInfo();
        public PackageInfo packageinfo = new PackageInfo();
        public SocialInfo socialinfo = new SocialInfo();
        public BattleRoomInfo battleserver = new BattleRoomInfo();
        public BattleInfo battleInfo = new BattleInfo();
        /// <summary>
        /// Copied from socialinfo.blacklist by loadBlacklist; isinblacklist searches it by userid.
        /// </summary>
        public List<PBMessage.PB_OtherPlayerInfo> blacklist = new List<PBMessage.PB_OtherPlayerInfo>();
        /// <summary>
        /// Keyed by friend userid. OnFriendStateChange and hasMessage look up entries here and in
        /// tempfriends independently.
        /// </summary>
        public Dictionary<long, Friend> friends;
        /// <summary>
        /// System messages are kept under MsgMap key 0 by every code path in this class.
        /// </summary>
        public MessageList chatmsg;
        public WorldMsg worldmsg;
        public List<Friend> lastPlayer = new List<Friend>();
        public Dictionary<long, Friend> tempfriends;
        /// <summary>
        /// Unread system message counter: the login parsing, OffLineBeAdd and OnReward raise it,
        /// and hasMessage reports true while it is non-zero.
        /// </summary>
        public int newsysmessage = 0;
        /// <summary>
        /// Guard records received since the last logoff, filled at login and appended by OnAward.
        /// </summary>
        public List<PBMessage.PB_GuardRecord> guardrecordlist = new List<PBMessage.PB_GuardRecord>();

        /// <summary>
        /// Event names broadcast through Messenger. Views subscribe to these strings, so renaming
        /// one breaks the link silently.
        /// </summary>
        public const string MainRoleGoldChange = "MainRoleGoldChange";// 玩家金币改变
        public const string MainRoleIntegralChange = "MainRoleIntegralChange";// 玩家元宝改变
        public const string MainRoleJewelChange = "MainRoleJewelChange";// 玩家宝石改变
        public const string MainRoleZhouKaChange = "MainRoleZhouKaChange";// 周卡状态改变
        public const string MainRoleBuyItemChange = "MainRoleBuyItemChange";// 购买物品状态改变
        public const string MainRoleAddSkinItemChange = "MainRoleAddSkinItemChange";// 增加皮肤状态改变
        public const string MainRoleAddMusicItemChange = "MainRoleAddMusicItemChange";// 增加音乐状态改变

        /// <summary>
        /// Broadcast for every package item except the three currency ids that ModifyItemNum
        /// handles separately. It carries itemid, new count and the difference.
        /// </summary>
        public const string MainRoleItemChange = "MainRoleItemChange";// 玩家物品改变（除金币，元宝，宝石之外）
        Messenger.Listener listener = new Messenger.Listener();

        /// <summary>
        /// Replaces the contents of newValue with those of oldValue while keeping the same list
        /// object. For example, newValue [1,2] and oldValue [5] gives [5]. A null oldValue leaves
        /// newValue empty. Callers pass the kept list first and the incoming list second.
        /// </summary>
        public static void FromPB(List<long> newValue, List<long> oldValue)
        {
            newValue.Clear();

            if (null == oldValue)
                return;

            foreach (var p in oldValue)
            {
                var v = p;
                newValue.Add(v);
            };

        }
        /// <summary>
        /// 服务器设置角色基础数据.
        /// </summary>
        /// <param name="pbmsg">Pbmsg.</param>
        public void FromPB(PBMessage.PB_Login_Response pbmsg)
        {
            // A null reply leaves every field as it was, including the collections built in the
            // constructor.
            if (pbmsg == null)
                return;

            // Fills the role's own weekcardtime; the week-card push handler later updates
            // baseinfo.weekcardtime instead.
            weekcardtime = pbmsg.baseinfo.weekcardtime;

            user_id = pbmsg.user_id;
            accesstoken = pbmsg.accesstoken;
            baseinfo.FromPB(pbmsg.baseinfo);
            packageinfo.FromPB(pbmsg.packageinfo);
            // Must run before the guard record loop below, because SocialInfo.FromPB reverses
            // pbmsg.socialinfo.recordlist in place and the loop reads that same list in its
            // reversed order.
            socialinfo.FromPB(pbmsg.socialinfo);
            battleserver.FromPB(pbmsg.battleserver);
            // 对战信息
            battleInfo.FromPB(pbmsg.battleinfo);
            // Kept so the season reward block further down can turn it into chat messages.
            seasonreward = pbmsg.seasonreward;



            // 守护记录存入玩家数据

            int i = 0;

            // Walks the reversed records from the front and keeps those with largesstime at or
            // after lastlogofftime, stopping at the first older one. For example, reversed times
            // [50,40,30] with a logoff time of 35 take 50 and 40, then break. The later Reverse
            // leaves guardrecordlist as [40,50]. The list is appended to, not cleared first.
            for (; i < pbmsg.socialinfo.recordlist.Count; i++)
            {
                if (pbmsg.socialinfo.recordlist[i].largesstime >= pbmsg.lastlogofftime)
                {
                    guardrecordlist.Add(pbmsg.socialinfo.recordlist[i]);
                    // Sums guard value per record as the gift type's configured guardvalue times
                    // giftnum; OnAward adds to the same total.
                    recordvalue += Config.GiftItem.GetItem(pbmsg.socialinfo.recordlist[i].gifttype).guardvalue * pbmsg.socialinfo.recordlist[i].giftnum;
                }
                else
                {
                    break;
                }
            }
            // 倒序

            guardrecordlist.Reverse();
            // Collects the senders of offline friend-add notices so OffLineBeAdd can turn each one
            // into a system chat entry after the loop.
            var inviteAddFriendList = new List<PBMessage.PB_FriendInfo>();
            // 全部系统消息
            if (pbmsg.messagelist != null)
            {
                if (pbmsg.messagelist.sysmsglist != null)
                {
                    foreach (var p in pbmsg.messagelist.sysmsglist)
                    {
                        // Only two message kinds are acted on: msgid 1 on channel 1 is queued as a
                        // friend add, and msgid 4 becomes a system chat entry at once. Any other
                        // entry is ignored.
                        if (p.msgid == 1 && p.channel == 1)
                        {
                            inviteAddFriendList.Add(p.sender);
                        }
                        else if (p.msgid == 4)
                        {
                            var text = Config.SysMessage.GetItem(4).content;
                            // The configured text for message 4 is formatted with the literal 20.
                            // Unlike the other system entries, this one is not written to the
                            // message file.
                            ChatMessage chatmsg = new ChatMessage(2, DateTime.Now, string.Format(text, 20));
                            User.Current.CurrentRole.newsysmessage++;
                            User.Current.CurrentRole.chatmsg.MsgMap[0].Add(chatmsg);
                            Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");
                        }
                    }
                }
                if (pbmsg.messagelist.hornmsglist != null)
                {
                    foreach (var message in pbmsg.messagelist.hornmsglist)
                    {
                        // Each horn message is flattened into a MsgStruct from its sender's name,
                        // id, icon and level plus its content and time, then appended to the
                        // current role's world broadcast list.
                        MsgStruct msg = new MsgStruct();
                        msg.name = message.sender.name;
                        msg.roleid = message.sender.userid;
                        msg.head = message.sender.useicon;
                        msg.msg = message.content;
                        msg.time = message.broadcasttime;
                        msg.lv = message.sender.lv;
                        User.Current.CurrentRole.worldmsg.broadcastmsg.Add(msg);
                    }
                }
            }
            // 成为好友提示
            OffLineBeAdd(inviteAddFriendList);

            // 赛季奖励
            if (seasonreward != null)
            {

                // Builds the same two system entries that OnReward builds for a live push: one
                // rank change from brforelv to afterlv, and one reward amount taken from
                // seasonreward.objnum.
                PBMessage.PB_ItemBase rewards = seasonreward.seasonreward;

                ChatMessage chatmsgRank = new ChatMessage(2, DateTime.Now, string.Format(Config.SysMessage.GetItem(2).content,
                                                                                        Config.PlayerLevel.GetItem(seasonreward.brforelv).describe,
                                                                                         Config.PlayerLevel.GetItem(seasonreward.afterlv).describe));
                // Timestamped one second later than the rank entry so the two sort in a fixed
                // order.
                ChatMessage chatmsgGold = new ChatMessage(2, DateTime.Now.AddSeconds(1), string.Format(Config.SysMessage.GetItem(3).content,
                                                                                                       Config.PlayerLevel.GetItem(seasonreward.brforelv).describe,
                                                                                           rewards.objnum));
                // Two increments for the two entries added next.
                User.Current.CurrentRole.newsysmessage++;
                User.Current.CurrentRole.newsysmessage++;
                User.Current.CurrentRole.chatmsg.MsgMap[0].Add(chatmsgRank);
                User.Current.CurrentRole.chatmsg.MsgMap[0].Add(chatmsgGold);
                Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");

                // A failed file write only shows a tip; the entries stay in memory and the
                // counters stay raised.
                try
                {
                    User.Current.CurrentRole.chatmsg.WriteFileMessage(chatmsgRank, 0);
                    User.Current.CurrentRole.chatmsg.WriteFileMessage(chatmsgGold, 0);
                }
                catch (Exception)
                {
                    WindowManager.ShowTip("提示", "文件读写错误", 3);
                }
            }

            // Runs last because both loaders read the socialinfo lists filled above.
            // loadFriendlist uses Dictionary.Add, so a second login on the same role with the same
            // friends throws on the duplicate key.
            loadFriendlist();
            loadBlacklist();
        }


        /// <summary>
        /// 服务器修改角色数据.
        /// </summary>
        /// <param name="packet">Packet.</param>
        public void OnRoleDataChange(Net.NetPacket packet)
        {
            // Package pushes carry one item id and its new absolute count, not a delta;
            // ModifyItemNum works out the delta itself.
            var pbmsg = packet.DecodePB<PBMessage.PB_Package_Change_Notify>();

            ModifyItemNum(pbmsg.itemid, pbmsg.itemnum, pbmsg);
        }

        /// <summary>
        /// Applies an absolute count to one item. Three ids go to PlayerInfo.Instance (10000001 to
        /// gold, 10000002 to integral, 10000006 to jewel) and return early without touching
        /// packageinfo. Their events are broadcast only when notify is non-null, so a call with
        /// null updates the value quietly.
        /// </summary>
        public void ModifyItemNum(long itemid, long itemnum, PBMessage.PB_Package_Change_Notify notify)
        {

            if (itemid == 10000001L)
            {
                PlayerInfo.Instance.gold = itemnum;

                if (notify != null)
                {
                    Messenger.Broadcast(MainRoleGoldChange, notify);
                }

                return;
            }

            if (itemid == 10000002L)
            {
                PlayerInfo.Instance.integral = itemnum;

                if (notify != null)
                {
                    Messenger.Broadcast(MainRoleIntegralChange, notify);
                }

                return;
            }

            if (itemid == 10000006L)
            {
                PlayerInfo.Instance.jewel = itemnum;

                if (notify != null)
                {
                    Messenger.Broadcast(MainRoleJewelChange, notify);

                }

                return;
            }

            // Stays 0 for an item seen for the first time, so a new item reported at count 5 is
            // broadcast with a difference of 0, not 5.
            var dif = 0L;

            if (packageinfo.iteminfo.ContainsKey(itemid))
            {
                ItemBase item = packageinfo.iteminfo[itemid];

                // For an existing count of 3 and a new count of 5, dif is 2; a drop from 5 to 3
                // gives -2.
                dif = itemnum - item.objnum;

                item.objnum = itemnum;

                // Refreshed in both branches because the changed item may itself be item 10000007.
                broadcastnum = packageinfo.GetItemCount(10000007L);
            }
            else
            {
                packageinfo.iteminfo.Add(itemid, new ItemBase()
                {
                    objid = itemid,
                    objnum = itemnum
                });

                broadcastnum = packageinfo.GetItemCount(10000007L);
            }

            // Sent for every non-currency item whether or not notify was passed, unlike the three
            // currency events above.
            Messenger.Broadcast(MainRoleItemChange, itemid, itemnum, dif);
        }

        /** 周卡状态修改
         * */
        void OnRoleZKDataChange(Net.NetPacket packet)
        {
            // The new week-card value arrives in PB_Response.userdata and is stored on the current
            // role's baseinfo, then the decoded response is broadcast.
            var pbmsg = packet.DecodePB<PBMessage.PB_Response>();
            User.Current.CurrentRole.baseinfo.weekcardtime = pbmsg.userdata;
            Messenger.Broadcast(MainRoleZhouKaChange, pbmsg);

        }

        /** 购买单个物品的状态修改
         * */
        void OnRoleBuyItemChange(Net.NetPacket packet)
        {
            // The push carries the full charge id list, which replaces the contents of
            // baseinfo.chargeid through the static FromPB. The nested checks skip both the update
            // and the broadcast while no user, role or base info exists.
            var pbmsg = packet.DecodePB<PBMessage.PB_ChargeItemInfo>();

            if (User.Current != null)
                if (User.Current.CurrentRole != null)
                    if (User.Current.CurrentRole.baseinfo != null)
                    {
                        FromPB(User.Current.CurrentRole.baseinfo.chargeid, pbmsg.chargeid);
                        Messenger.Broadcast(MainRoleBuyItemChange, pbmsg);
                    }
        }

        /// <summary>
        /// Linear search for id in info. A null list counts as containing the id, so callers treat
        /// it as already owned.
        /// </summary>
        bool IsHaveItem(long id, List<long> info)
        {
            if (info == null)
                return true;

            for (int i = 0; i < info.Count; i++)
            {
                if (id == info[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a granted skin id to the package skin list. Nothing happens when WinStore.ownItem
        /// already reports ownership or when the skin list is null.
        /// </summary>
        void AddSkinItemChange(Net.NetPacket packet)
        {
            var pbmsg = packet.DecodePB<PBMessage.PB_Response>();

            //检测该物品是否已拥有
            bool ret = WinStore.ownItem(pbmsg.userdata, WinStore.STORE_TYPE.STORE_TYPE_SKIN);

            if (ret == false)
            {
                var skin = User.Current.CurrentRole.packageinfo.skins;

                if (skin != null)
                {
                    // Guards against inserting the same id twice when the list already has it but
                    // ownItem returned false.
                    var IsHave = IsHaveItem(pbmsg.userdata, skin);

                    //如果该物品不在当今数组，则将该物品插入
                    if (IsHave == false)
                    {
                        skin.Add(pbmsg.userdata);
                    }

                    // Broadcast even when the id was already in the list, as long as the list
                    // exists.
                    Messenger.Broadcast(MainRoleAddSkinItemChange, pbmsg);
                }
            }
        }

        /** 增加音乐物品的状态修改
        * */
        void AddMusicItemChange(Net.NetPacket packet)
        {
            // Same flow as AddSkinItemChange, but it checks STORE_TYPE_MUSIC and updates
            // packageinfo.musics.
            var pbmsg = packet.DecodePB<PBMessage.PB_Response>();

            //检测该物品是否已拥有
            bool ret = WinStore.ownItem(pbmsg.userdata, WinStore.STORE_TYPE.STORE_TYPE_MUSIC);

            if (ret == false)
            {
                var music = User.Current.CurrentRole.packageinfo.musics;

                if (music != null)
                {
                    var IsHave = IsHaveItem(pbmsg.userdata, music);

                    //如果该物品不在当今数组，则将该物品插入
                    if (IsHave == false)
                    {
                        music.Add(pbmsg.userdata);
                    }

                    Messenger.Broadcast(MainRoleAddMusicItemChange, pbmsg);
                }
            }
        }

        /// <summary>
        /// Rolelvs the changed.
        /// </summary>
        /// <param name="p">P.</param>
        void OnLvChanged(Net.NetPacket p)
        {
            // The new level arrives in userdata. lvhistory only ratchets upward: with lvhistory 7,
            // a new lv of 5 leaves it at 7 and a new lv of 9 raises it to 9.
            var rolelv = p.DecodePB<PBMessage.PB_Response>();
            User.Current.CurrentRole.baseinfo.lv = rolelv.userdata;

            if (User.Current.CurrentRole.baseinfo.lv > User.Current.CurrentRole.baseinfo.lvhistory)
            {
                User.Current.CurrentRole.baseinfo.lvhistory = User.Current.CurrentRole.baseinfo.lv;
            }
        }

        /// <summary>
        /// 金币上限改变.
        /// </summary>
        /// <param name="p">P.</param>
        void OnGoldLimitChanged(Net.NetPacket p)
        {
            // Overwrites the day's earned gold with the pushed value; no event is broadcast, so
            // views see it on their next read.
            var rolelimit = p.DecodePB<PBMessage.PB_Response>();
            User.Current.CurrentRole.baseinfo.goldtoday = rolelimit.userdata;
        }

        /// <summary>
        /// 好友通知.
        /// </summary>
        /// <param name="p">P.</param>
        void OnThumbUpChanged(Net.NetPacket p)
        {
            // The tip is shown only while inCount is true, but thumbuptime is incremented on every
            // push.
            var resp = p.DecodePB<PBMessage.PB_ThumbUp_Notify>();
            if (inCount)
            {
                WindowManager.ShowTip("AddFriendTip", "玩家 " + resp.name + " 已将你添加为好友！", 1f);
            }
            User.Current.CurrentRole.baseinfo.thumbuptime += 1;
        }
        /// <summary>
        /// Gate for the friend-added tip in OnThumbUpChanged. It starts false and is not assigned
        /// anywhere in this class.
        /// </summary>
        public bool inCount = false;
        /// <summary>
        /// 好友状态改变推送
        /// </summary>
        /// <param name="p">P.</param>
        private void OnFriendStateChange(Net.NetPacket p)
        {
            // Applies one change to the matching entry in friends and, separately, in tempfriends,
            // broadcasting once for each. An id found in both is updated and announced twice. An
            // id found in neither is ignored.
            var resp = p.DecodePB<PBMessage.PB_FriendStateNotify>();
            if (friends.ContainsKey(resp.friendinfo.userid))
            {
                Friend currentfriend = friends[resp.friendinfo.userid];
                // Clears the row's state label for every change type except coming online, so only
                // the status change below can put "in game" or "matching" text back.
                if (resp.changetype != 1 && currentfriend.tran != null)
                {
                    currentfriend.tran.Find("state").GetComponent<Text>().text = string.Empty;
                }
                // changetype 0 sets state 1 and 1 sets state 2 while also refreshing level, icon
                // and name. Type 2 copies the pushed state and labels states 3 and 4. Types 3 to 5
                // copy a single field.
                switch (resp.changetype)
                {
                    case 0:// 设置好友下线 
                        currentfriend.state = 1;
                        break;
                    case 1:// 	设置好友上线
                        currentfriend.state = 2;
                        currentfriend.level = (int)resp.friendinfo.lv;
                        currentfriend.head_icon = resp.friendinfo.useicon;
                        currentfriend.rolename = resp.friendinfo.name;
                        break;
                    case 2:// 	设置好友状态
                        currentfriend.state = resp.friendinfo.state;
                        if (currentfriend.tran != null)
                        {
                            if (currentfriend.state == 3)
                            {
                                currentfriend.tran.Find("state").GetComponent<Text>().text = "游戏中";
                            }
                            if (currentfriend.state == 4)
                            {
                                currentfriend.tran.Find("state").GetComponent<Text>().text = "匹配中";
                            }
                        }
                        break;
                    case 3:// 	设置好友等级
                        currentfriend.level = (int)resp.friendinfo.lv;
                        break;
                    case 4:// 	设置好友头像
                        currentfriend.head_icon = resp.friendinfo.useicon;
                        break;
                    case 5:// 	设置好友名字
                        currentfriend.rolename = resp.friendinfo.name;
                        break;
                    // An unknown changetype is only logged; the state label has already been
                    // cleared and the broadcast below still fires.
                    default:
                        Debug.LogError("好友状态改变参数错误");
                        break;
                };
                // Broadcasts the dictionary entry, which is the same object that was just
                // modified.
                Messenger.Broadcast<Friend>("EVENT_FLUSH_FRIEND_STATE", friends[resp.friendinfo.userid]);

            }

            // Temporary contacts get exactly the same treatment as friends, including the label
            // handling.
            if (tempfriends.ContainsKey(resp.friendinfo.userid))
            {
                Friend tempfriend = tempfriends[resp.friendinfo.userid];
                if (resp.changetype != 1 && tempfriend.tran != null)
                {
                    tempfriend.tran.Find("state").GetComponent<Text>().text = string.Empty;
                }

                switch (resp.changetype)
                {
                    case 0:// 设置好友下线 
                        tempfriend.state = 1;
                        break;
                    case 1:// 	设置好友上线
                        tempfriend.state = 2;
                        tempfriend.level = (int)resp.friendinfo.lv;
                        tempfriend.head_icon = resp.friendinfo.useicon;
                        tempfriend.rolename = resp.friendinfo.name;
                        break;
                    case 2:// 	设置好友状态
                        tempfriend.state = resp.friendinfo.state;
                        if (tempfriend.tran != null)
                        {
                            if (tempfriend.state == 3)
                            {
                                tempfriend.tran.Find("state").GetComponent<Text>().text = "游戏中";
                            }
                            if (tempfriend.state == 4)
                            {
                                tempfriend.tran.Find("state").GetComponent<Text>().text = "匹配中";
                            }
                        }
                        break;
                    case 3:// 	设置好友等级
                        tempfriend.level = (int)resp.friendinfo.lv;
                        break;
                    case 4:// 	设置好友头像
                        tempfriend.head_icon = resp.friendinfo.useicon;
                        break;
                    case 5:// 	设置好友名字
                        tempfriend.rolename = resp.friendinfo.name;
                        break;
                    default:
                        Debug.LogError("好友状态改变参数错误");
                        break;
                }
                Messenger.Broadcast<Friend>("EVENT_FLUSH_FRIEND_STATE", tempfriends[resp.friendinfo.userid]);

            }
        }


        /// <summary>
        /// 离线期间被好友添加，弹出提示.
        /// </summary>
        private void OffLineBeAdd(List<PBMessage.PB_FriendInfo> friends)
        {
            // The parameter hides the friends field, so this loop reads only the offline add list
            // passed from login. Each entry becomes one system message formatted with the sender's
            // id and name, counted, stored under key 0, written to file, and announced.
            foreach (var finfo in friends)
            {
                Debug.Log(Config.SysMessage.GetItem(1).content);
                ChatMessage chatmsg = new ChatMessage(2, System.DateTime.Now, string.Format(Config.SysMessage.GetItem(1).content, finfo.userid, finfo.name));
                User.Current.CurrentRole.newsysmessage++;
                User.Current.CurrentRole.chatmsg.MsgMap[0].Add(chatmsg);
                // A write failure shows a tip and the loop goes on with the next entry.
                try
                {
                    User.Current.CurrentRole.chatmsg.WriteFileMessage(chatmsg, 0);
                }
                catch (Exception)
                {
                    WindowManager.ShowTip("提示", "文件读写错误", 3);
                }
                Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");
            }
            // Sent once after the loop, even when the list was empty.
            Messenger.Broadcast("EVENT_CHATREDBUTTON");
        }

        /// <summary>
        /// 奖励获取成功
        /// </summary>
        /// <param name="pkt">Packer</param>
        void OnReward(Net.NetPacket pkt)
        {
            // Nonzero error codes are ignored, so no entry is created for a failed reward.
            if (pkt.errcode == 0)
            {
                PBMessage.PB_SeasonReward_Info msg = pkt.DecodePB<PBMessage.PB_SeasonReward_Info>();

                PBMessage.PB_ItemBase rewards = msg.seasonreward;

                ChatMessage chatmsgRank = new ChatMessage(2, DateTime.Now, string.Format(Config.SysMessage.GetItem(2).content ,
                                                                                        Config.PlayerLevel.GetItem(msg.brforelv).describe,
                                                                                         Config.PlayerLevel.GetItem(msg.afterlv).describe));
                // The reward entry is timestamped one second after the rank entry, as in the login
                // path.
                ChatMessage chatmsgGold = new ChatMessage(2, DateTime.Now.AddSeconds(1), string.Format(Config.SysMessage.GetItem(3).content,
                                                                                                       Config.PlayerLevel.GetItem(msg.brforelv).describe,
                                                                                           rewards.objnum));
                // Raised by two at once to match the two entries, even though the second entry is
                // added to MsgMap only after the file writes.
                User.Current.CurrentRole.newsysmessage +=2;
                User.Current.CurrentRole.chatmsg.MsgMap[0].Add(chatmsgRank);
                // Both entries are written to file before the gold entry is added to MsgMap; a
                // write failure only shows a tip and both still end up in memory.
                try
                {
                    User.Current.CurrentRole.chatmsg.WriteFileMessage(chatmsgRank, 0);
                    User.Current.CurrentRole.chatmsg.WriteFileMessage(chatmsgGold, 0);
                }
                catch (Exception)
                {
                    WindowManager.ShowTip("提示", "文件读写错误", 3);
                }
                User.Current.CurrentRole.chatmsg.MsgMap[0].Add(chatmsgGold);
                Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");
                Messenger.Broadcast("EVENT_CHATREDBUTTON");
            }
        }

        /// <summary>
        /// 守护通知
        /// </summary>
        /// <param name="pkt"></param>
        void OnAward(Net.NetPacket pkt)
        {
            // Merges one received guard into the guard list, keeps the list sorted by guardvalue
            // from high to low, adds the gain to glamour, and records the gift both in
            // socialinfo.recordlist and in guardrecordlist.
            if(pkt.errcode == 0)
            {
                PBMessage.PB_AwardPlayer_Notify msg = pkt.DecodePB<PBMessage.PB_AwardPlayer_Notify>();
                bool flag = false;
                // For a guard not yet listed, the whole pushed value counts as gained.
                long added = msg.guard.guardvalue;
                for (int i = 0; i < User.Current.CurrentRole.socialinfo.guardlist.Count; i++)
                {
                    if (User.Current.CurrentRole.socialinfo.guardlist[i].id == msg.guard.id)
                    {
                        // For a guard already listed, only the increase counts: a stored 30 and a
                        // pushed 45 add 15. The stored value is then overwritten with 45.
                        added = msg.guard.guardvalue - User.Current.CurrentRole.socialinfo.guardlist[i].guardvalue;
                        User.Current.CurrentRole.socialinfo.guardlist[i].guardvalue = msg.guard.guardvalue;
                        flag = true;
                    }
                }
                // A guard not matched by id is appended, and the sort below puts it in place.
                if (!flag)
                {
                    User.Current.CurrentRole.socialinfo.guardlist.Add(msg.guard);
                }
                // The sorted result replaces the list object, so references to the old guardlist
                // no longer see later changes.
                var list = User.Current.CurrentRole.socialinfo.guardlist.OrderByDescending(x => x.guardvalue);
                User.Current.CurrentRole.socialinfo.guardlist = list.ToList();
                //用于守护耐久实时更新
                User.Current.CurrentRole.baseinfo.glamour += added;

                // At most one guard is added per push, so removing the element at index 50 brings
                // a list of 51 back to 50 and drops the lowest value.
                if (User.Current.CurrentRole.socialinfo.guardlist.Count > 50)
                {
                    User.Current.CurrentRole.socialinfo.guardlist.Remove(User.Current.CurrentRole.socialinfo.guardlist[50]);
                }
                // Reversing, appending and reversing again puts the new record at the front, which
                // keeps recordlist newest first as SocialInfo.FromPB left it.
                User.Current.CurrentRole.socialinfo.recordlist.Reverse();
                User.Current.CurrentRole.socialinfo.recordlist.Add(msg.record);
                User.Current.CurrentRole.socialinfo.recordlist.Reverse();
                // guardrecordlist is oldest first after login, so the new record is appended at
                // its end.
                User.Current.CurrentRole.guardrecordlist.Add(msg.record);
                // Same guard value sum as at login: the gift type's guardvalue times giftnum.
                User.Current.CurrentRole.recordvalue += Config.GiftItem.GetItem(msg.record.gifttype).guardvalue * msg.record.giftnum;
                Messenger.Broadcast("EVENT_REWARDED_GIFT");
            }
        }

        /// <summary>
        /// Builds a Friend per entry of socialinfo.friendlist, casting level, relation, top and
        /// do-not-disturb flags to int. Dictionary.Add throws if a userid is already present, so it
        /// suits a freshly built role only.
        /// </summary>
        public void loadFriendlist()
        {
            foreach (var finfo in socialinfo.friendlist)
            {
                var fri = new Friend();
                fri.rolename = finfo.name;
                fri.roleid = finfo.userid;
                fri.level = (int)finfo.lv;
                fri.head_icon = finfo.useicon;
                fri.intimacy = (int)finfo.relation;
                fri.state = finfo.state;
                // lasttime is turned into text and parsed back with
                // ChatMessage.ConvertStringToDateTime.
                fri.lasttime = ChatMessage.ConvertStringToDateTime(finfo.lasttime.ToString());
                fri.remark = finfo.remark;
                fri.onTop = (int)finfo.istop;
                fri.noDisturbing = (int)finfo.isnotinterrupt;
                friends.Add(fri.roleid, fri);
            }
        }
        /// <summary>
        /// Appends socialinfo.blacklist to blacklist without clearing it first.
        /// </summary>
        public void loadBlacklist()
        {
            foreach (var blist in socialinfo.blacklist)
            {
                blacklist.Add(blist);
            }
        }

        /// <summary>
        /// Registered for the midnight push; it asks battleInfo to clear its daily data through
        /// ClearData(1).
        /// </summary>
        void OnClearToday(Net.NetPacket pkt)
        {
            if (pkt.errcode == 0)
            {
                User.Current.CurrentRole.battleInfo.ClearData(1);
            }
        }
        /// <summary>
        /// Registered for the Monday midnight push; it uses ClearData(2) for the weekly data.
        /// </summary>
        void OnClearWeek(Net.NetPacket pkt)
        {
            if (pkt.errcode == 0)
            {
                User.Current.CurrentRole.battleInfo.ClearData(2);
            }
        }
        /// <summary>
        /// Running total of guard value received, started during login parsing and raised by
        /// OnAward.
        /// </summary>
        public long recordvalue;
        /// <summary>
        /// True when any system message is unread, or when any friend or temporary contact has
        /// unread messages and do-not-disturb is off (noDisturbing 0). Muted contacts never make it
        /// true.
        /// </summary>
        public bool hasMessage()
        {
            if (newsysmessage != 0)
            {
                return true;
            }
            foreach (Friend f in friends.Values)
            {
                if (f.noDisturbing == 0 && f.newmessage != 0)
                {
                    return true;
                }
            }
            foreach (Friend f in tempfriends.Values)
            {
                if (f.noDisturbing == 0 && f.newmessage != 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Linear scan of blacklist by userid that stops at the first match; an empty list gives
        /// false.
        /// </summary>
        public bool isinblacklist(long roleid)
        {
            bool ret = false;

            for (int i = 0; i < blacklist.Count; i++)
            {
                if (blacklist[i].userid == roleid)
                {
                    ret = true;

                    break;
                }
            }

            return ret;
        }
        public void FlushLastPlayer()
        {
        }
    }

    /// <summary>
    /// 基础数据
    /// </summary>
    public class RoleBaseInfo
    {
        public long userid;
        public string name;
        public long lv;
        public long sextype;
        public long useskin;
        public long usehorse;
        public long attentionnum; // 关注数量
        public long fannum; // 粉丝数量
        public long thumbuptime; // 点赞数量
        public long usehand;// hand
        public long isforbiddenattention; // 禁止关注
        public long isforbiddenlook;  // 禁止查看
        public long usemucis;   // 使用的音乐
        public long useclock;  // 使用的信号
        public long goldtoday;	// 今日游戏获取金币
        public long lvhistory;	// 历史段位
        public long useicon;// 头像
        public PBMessage.PB_SettingInfo settingInfo;
        public long skillid; // 被动技能
        public long glamour; // 魅力值
        public long weekcardtime; // 周卡到期时间
        public bool ifcn;// 是否中文版
        /// <summary>
        /// Initialised here and refilled in place by FromPB, so the same list object lasts for the
        /// role's lifetime.
        /// </summary>
        public List<long> chargeid = new List<long>();
        
        public RoleBaseInfo()
        {
        }

        /// <summary>
        /// Copies every base field from the login message. chargeid is refilled through Role.FromPB
        /// instead of being reassigned, and a null chargeid in the message leaves it empty.
        /// </summary>
        public void FromPB(PBMessage.PB_RoleBaseInfo pbmsg)
        {
            userid          = pbmsg.userid;           //玩家id
            name            = pbmsg.name;               //角色名
            lv              = pbmsg.lv;                   //当前等级
            sextype         = pbmsg.sextype;           //性别
            useskin         = pbmsg.useskin;           //使用皮肤
            usehorse        = pbmsg.usehorse;          //使用马
            attentionnum    = pbmsg.attentionnum;     //关注数量
            fannum          = pbmsg.fannum;             //粉丝数量
            thumbuptime     = pbmsg.thumbuptime;      //点赞数量
            usehand = pbmsg.usehand;           //使用拍子id
            isforbiddenattention = pbmsg.isforbiddenattention;  //是否禁止关注
            isforbiddenlook = pbmsg.isforbiddenlook;       //是否禁止查看
            usemucis = pbmsg.usemucis;          //使用的音乐
            useclock = pbmsg.useclock;          //使用的信号
            goldtoday = pbmsg.goldtoday;        //今日游戏获取金币数量
            lvhistory = pbmsg.lvhistory;        //历史最高等级
            useicon = pbmsg.useicon;           //使用的头像
            settingInfo = pbmsg.settinginfo;
            skillid = pbmsg.skillid;          //技能ID
            glamour = pbmsg.glamour; // 魅力值
            weekcardtime = pbmsg.weekcardtime; // 周卡
            ifcn = pbmsg.ifcn;// 是否中文版
            Role.FromPB(chargeid, pbmsg.chargeid);
        }
    }
    /// <summary>
    /// Social lists as received from the server; guardlist and recordlist are later changed in
    /// place by Role.OnAward.
    /// </summary>
    public class SocialInfo
    {
        public List<PBMessage.PB_FriendInfo> friendlist;
        public List<PBMessage.PB_OtherPlayerInfo> blacklist;
        public List<PBMessage.PB_Guard> guardlist;
        public List<PBMessage.PB_GuardRecord> recordlist; //守护记录
        public long guardvalue;    //送出的总守护值

        public SocialInfo()
        {
        }

        /// <summary>
        /// A null message gives four empty lists and zero guard value, so readers can iterate
        /// without null checks. Otherwise the lists are shared with the message object rather than
        /// copied.
        /// </summary>
        public void FromPB(PBMessage.PB_SocialInfo pbmsg)
        {
            if (pbmsg == null)
            {

                friendlist = new List<PBMessage.PB_FriendInfo>();
                blacklist = new List<PBMessage.PB_OtherPlayerInfo>();
                guardlist = new List<PBMessage.PB_Guard>();
                recordlist = new List<PBMessage.PB_GuardRecord>();
                guardvalue = 0;
                return;
            }
            friendlist = pbmsg.friendlist;
            blacklist = pbmsg.blacklist;
            guardlist = pbmsg.guardlist;
            // Reverses the message's own list in place before keeping it. Server order [r1,r2,r3]
            // becomes [r3,r2,r1], and Role's login parsing reads the list in that reversed order.
            pbmsg.recordlist.Reverse();
            recordlist = pbmsg.recordlist;
            guardvalue = pbmsg.guardvalue;
        }
    }

    /// <summary>
    /// One pending team invite plus the view Transform that displays it.
    /// </summary>
    public class MatchTeamInvite
    {
        public long teamid;
        public long teamtype;
        public string invitername;
        public Transform tran;

        /// <summary>
        /// Copies team id, type and inviter name; tran is left as it was.
        /// </summary>
        public void fromPB(PBMessage.PB_MatchTeamInvite_Notify rr)
        {
            teamid = rr.teamid;
            teamtype = rr.teamtype;
            invitername = rr.invitername;
        }

        /// <summary>
        /// Two invites match when team id, team type and inviter name are equal; the name check is
        /// ordinal string equality.
        /// </summary>
        public bool IsInviteSame(PBMessage.PB_MatchTeamInvite_Notify match)
        {
            // A null notify or a null name on either side logs an error and counts as no match.
            if (match == null || invitername == null || match.invitername == null )
            {
                Debug.LogError("match or invitername or match.invitername is null !");
                return false;
            }

            if (teamid == match.teamid && teamtype == match.teamtype && invitername.Equals(match.invitername))
            {
                return true;
            }

            return false;
        }
    }
}
