/*
 * Defines two tables of integer message IDs that tag the packets passed between clients, servers
 * and GM tools. The IDs are grouped by number range: 100–101 client reports, 501–514 GM calls,
 * 10001–10409 login and battle traffic, 20001–20605 social, shop and chat, 21001–21015 teams, and
 * 30006–30104 battle frames and results, with SVMessageID holding server timer events. Most
 * request/response pairs sit on consecutive numbers, with the request first. Every field is static
 * but neither const nor readonly, so any code can reassign it at run time, and none can be used as
 * a switch case label.
 */
namespace PBMessage
{
    /// <summary>
    /// Server timer and room event IDs are kept apart from PBMessageID. None of the four values 11,
    /// 12, 13 and 50 is also used in PBMessageID.
    /// </summary>
    public static class SVMessageID
    {
        /// <summary>
        /// The three timer-clock IDs take the consecutive values 11 to 13, so a new clock kind
        /// would take 14 to stay in that run.
        /// </summary>
        public static int SV_TIMERCLOCK_ZEOR = 11;
        public static int SV_TIMERCLOCK_WEEK = 12;
        public static int SV_TIMERCLOCK_BATTLESEASON = 13;

        /// <summary>
        /// Room-stop stands apart at 50, which leaves 14 to 49 unused between it and the timer
        /// clocks.
        /// </summary>
        public static int SV_TIMERCLOCK_ROOMSTOP = 50;
    }

    /// <summary>
    /// Every value in this class is distinct, checked across all blocks. Keep it that way when
    /// adding an ID, since two names on one number could not be told apart by the number alone.
    /// </summary>
    public static class PBMessageID
    {
        /// <summary>
        /// Written in hex but equal to decimal 0, this is the only ID below 100 in this class.
        /// </summary>
        public static int MSG_NONE = 0x0000;

        // 客户端 ==》 服务器
        public static int MSG_PING = 100;
        // 上报用户信息
        public static int MSG_USRDATA_REPORT = 101;

        // web登录服务器 ====》 客服端 web小写开头
        /// 目前拿来给机器人做次数限制
        public static int MSG_GM_RNDS_RETURN = 501;

        /// 登录服务器api接口开始
        public static int MSG_GM_LOGIN_REQUEST = 502;

        /// 充值api接口
        public static int MSG_GM_CHARGE_REQUEST = 503;
        /// <summary>
        /// Answers 503. The name differs in casing and wording, but the number still follows the
        /// request-plus-one rule (503 + 1 = 504).
        /// </summary>
        public static int MSG_GM_CHARGECheck_Return = 504;

        /// 请求激活活动码  用户自己输入的 (Request)
        public static int MSG_GM_ACTIVITYCODE_REQUEST = 505;
        /// <summary>
        /// Pairs with the activity-code request 505 by the same plus-one rule.
        /// </summary>
        public static int MSG_GM_ACTIVITYCODE_RETURN = 506;

        /// 只用来测试是否能用激活码看效果(Request)
        public static int MSG_GM_ADDITEM_REQUEST = 507;
        // GM 直接通知客户端通过激活码，请求后端数据
        public static int MSG_GM_ADDITEM_RETURN = 508;

        // GM 请求封禁用户，主要是封禁角色 PB_GM_Seal
        public static int MSG_GM_SEAL_REQUEST = 509;
        /// 封禁成功或者失败
        public static int MSG_GM_SEAL_RETURN = 510;

        //  GM 请求角色信息
        public static int MSG_GM_GETROLE_REQUEST = 511;
        /// <summary>
        /// Reply to the role query 511.
        /// </summary>
        public static int MSG_GM_GETROLE_RETURN = 512;

        // GM 请求封禁喇叭
        public static int MSG_GM_SEAL_HORN_REQUEST = 513;
        /// <summary>
        /// Reply to 513, closing the GM block at 514; the next block starts at 10001.
        /// </summary>
        public static int MSG_GM_SEAL_HORN_RETURN = 514;

        // 登录服务器 <== ==》 客服端 (10001 ~ 15000)
        /// 1.非SDK登录服务器
        public static int MSG_LOGIN_REQUEST = 10001;
        /// <summary>
        /// Reply to 10001. 10003 is a push notice rather than a reply, and no constant sits at
        /// 10005 beside the SDK login request 10004.
        /// </summary>
        public static int MSG_LOGIN_RESPONSE = 10002;
        /// 顶号通知，以通知形式发到客户端
        public static int MSG_LOGIN_OFF_NOTIFY = 10003;

        /// （新）2.SDK登录服务器
        public static int MSG_CHANNELLOGIN_REQUEST = 10004;

        /// （新）11.向登录服务器注册下，准备好开启房间了
        public static int MSG_BATTLESERVER_REGISTER_REQUEST = 10010;
        /// <summary>
        /// Reply to the battle-server register request 10010; no constant here uses 10005 to 10009.
        /// </summary>
        public static int MSG_BATTLESERVER_REGISTER_RESPONSE = 10011;
        /// （新）战斗服务器通知断开
        public static int MSG_BATTLESERVER_EXIT = 10012;

        /// （新）12.房间开始回复
        public static int MSG_BATTLEROOM_START_RESPONSE = 10013;
        /// （新）12.房间关闭回复，告诉房间我怎么关闭自己？告诉自己来关闭
        public static int MSG_BATTLEROOM_STOP_RESPONSE = 10014;
        /// 提前通知战场，两分钟后加compoment
        public static int MSG_BATTLEROOM_IWANTROBOT_REQUEST = 10015;
        /// 通知战场，玩家公会发生申请
        public static int MSG_NEWGUILD_REPORT = 10016;

        /// 【战场协议】
        /// 整包发送（设想是服务器一帧打包一次数据发送给客户端）
        public static int MSG_BATCH_PACK = 10101;
        /// 登出请求（这个是客户端发的）
        public static int MSG_LOGOUT_REQUEST = 10102;
        /// <summary>
        /// Reply to the client logout request 10102. 10101 opens the 101xx battle block with the
        /// per-frame batch packet.
        /// </summary>
        public static int MSG_LOGOUT_RESPONSE = 10103;
        /// （RPC服务器专用）创建战斗
        public static int MSG_BATTLE_CREATE = 10201;
        /// <summary>
        /// Return for battle create 10201, in the 102xx block that runs up to the start and loaded
        /// messages at 10205 and 10206.
        /// </summary>
        public static int MSG_BATTLE_CREATE_RETURN = 10202;
        /// （RPC服务器专用）加入战斗
        public static int MSG_BATTLE_JOIN = 10203;
        /// <summary>
        /// Exit follows join directly at 10204 and has no reply number of its own in this table.
        /// </summary>
        public static int MSG_BATTLE_EXIT = 10204;
        /// （广播）将要开始战斗了
        public static int MSG_BATTLE_START = 10205;
        /// （客户端专用）准备好进入战斗了
        public static int MSG_BATTLE_LOADED = 10206;

        /// 【战斗单位数据同步协议】
        /// （广播）增加一个战斗单位
        public static int MSG_UNIT_ADD = 10301;
        /// 新增消除一个战斗单位，对消除、死亡需要做动画
        public static int MSG_UNIT_DESTROY = 10302;
        /// 属性改变
        public static int MSG_UNIT_ATTR_UPDATE = 10303;
        /// 实质性移动改变
        public static int MSG_UNIT_MOVE = 10304;
        /// 寻路行为
        public static int MSG_UNIT_NAV = 10305;
        /// extra policy 停止
        public static int MSG_UNIT_STOP = 10306;
        /// 收到伤害
        public static int MSG_UNIT_HURT = 10307;
        /// 受到治疗
        public static int MSG_UNIT_HEAL = 10308;
        /// 释放技能
        public static int MSG_UNIT_USESKILL = 10309;
        /// 动画同步
        public static int MSG_UNIT_ANIMATOR_STATE = 10310;
        /// 死亡
        public static int MSG_UNIT_DIE = 10311;
        /// 复活
        public static int MSG_UNIT_REVIVE = 10312;

        /// 【寻路】
        /// （客户端发起的）寻路行为发起
        public static int MSG_NAV_REQUEST = 10401;
        /// <summary>
        /// Reply to 10401. The effect, sound, buff and missile IDs that follow keep counting in the
        /// same 104xx hundred, from 10403 to 10409.
        /// </summary>
        public static int MSG_NAV_RESPONSE = 10402;

        /// 播放EFFECT
        public static int MSG_FIGHT_PLAY_EFFECT = 10403;
        /// <summary>
        /// Sound takes 10404, one above effect 10403; neither forms a request/response pair.
        /// </summary>
        public static int MSG_FIGHT_PLAY_SOUND = 10404;
        /// BUFF增加
        public static int MSG_FIGNT_BUFF_ADD = 10405;
        /// BUFF取消
        public static int MSG_FIGNT_BUFF_REMOVE = 10406;
        /// BUFF更新
        public static int MSG_FIGNT_BUFF_UPDATE = 10407;
        /// 发射子弹
        public static int MSG_FIGNT_MISSILE_ADD = 10408;
        /// 子弹移除
        public static int MSG_FIGNT_MISSILE_REMOVE = 10409;

        // 社会系统
        /// 1.请求加入匹配队列
        public static int MSG_MATCHJOIN_REQUEST = 20001;
        /// <summary>
        /// Reply to 20001, the first ID of the social block.
        /// </summary>
        public static int MSG_MATCHJOIN_RESPONSE = 20002;

        /// 3.请求加载战斗服务器【以后这个加大，什么都可以请求】
        public static int MSG_LOADBATTLESERVER_REQUEST = 20003;
        /// <summary>
        /// Reply to 20003; each pair in 20001–20006 puts the request on the odd number.
        /// </summary>
        public static int MSG_LOADBATTLESERVER_RESPONSE = 20004;
        
        

        /// 5.请求玩家数据
        public static int MSG_ROLEDATA_REQUEST = 20005;
        /// <summary>
        /// Reply to 20005. 20007 to 20009 are unused here, and the notify run resumes at 20010.
        /// </summary>
        public static int MSG_ROLEDATA_RESPONSE = 20006;

        /// （新）8.玩家下线
        public static int MSG_PlAYER_OFFLINE_NOTIFY = 20010;
        /// （新）9.新关注
        public static int MSG_NEW_ATTENTION_NOTIFY = 20011;
        /// （新）9.取消关注
        public static int MSG_UN_ATTENTION_NOTIFY = 20012;
        /// （新）9.新粉丝
        public static int MSG_NEW_FANS_NOTIFY = 20013;
        /// （新）9.失去粉丝
        public static int MSG_DELETE_FANS_NOTIFY = 20014;
        /// （新）9.被拉入黑名单
        public static int MSG_NEWBLACK_NOTIFY = 20015;
        /// （新）9.从黑名单移除
        public static int MSG_UN_BLACK_NOTIFY = 20016;
        /// （新）9.群点赞
        public static int MSG_NEW_THUMBUP_NOTIFY = 20017;

        /// 获取社会数据[公会，好友，ETC]
        public static int MSG_SOCIAL_GETSOCIAL_REQUEST = 20020;
        /// <summary>
        /// Reply to 20020; from here to 20029, requests are even and replies odd.
        /// </summary>
        public static int MSG_SOCIAL_GETSOCIAL_RESPONSE = 20021;
        /// 关注
        public static int MSG_SOCIAL_ATTENTION_REQUEST = 20022;
        /// <summary>
        /// Reply to 20022.
        /// </summary>
        public static int MSG_SOCIAL_ATTENTION_RESPONSE = 20023;
        /// 取消关注
        public static int MSG_SOCIAL_UNATTENTION_REQUEST = 20024;
        /// <summary>
        /// Reply to 20024.
        /// </summary>
        public static int MSG_SOCIAL_UNATTENTION_RESPONSE = 20025;
        /// 拉黑
        public static int MSG_SOCIAL_TOBLACK_REQUEST = 20026;
        /// <summary>
        /// Reply to 20026.
        /// </summary>
        public static int MSG_SOCIAL_TOBLACK_RESPONSE = 20027;
        /// 取消拉黑
        public static int MSG_SOCIAL_UNBLACK_REQUEST = 20028;
        /// <summary>
        /// Reply to 20028.
        /// </summary>
        public static int MSG_SOCIAL_UNBLACK_RESPONSE = 20029;
        /// 返回 屏蔽关注 不给他看 拉黑 的社会数据
        public static int MSG_SOCIAL_CHANGE_NOTIFY = 20030;
        /// 点赞请求
        public static int MSG_SOCIAL_THUMBUP_REQUEST = 20031;
        /// <summary>
        /// Reply to 20031. The change notify at 20030 took an even slot, so from the thumb-up pair
        /// on, the request is odd again.
        /// </summary>
        public static int MSG_SOCIAL_THUMBUP_RESPONSE = 20032;
        /// 点赞通知
        public static int MSG_SOCIAL_THUMBUP_NOTIFY = 20033;

        /// （新）7.查看其他玩家信息
        public static int MSG_GET_OTHERUSERDATA_REQUEST = 20040;


        /// 10.（新）请求创建新的战斗服务器
        public static int MSG_BATTLESERVER_CREATE_REQUEST = 20050;
        /// <summary>
        /// Reply to 20050.
        /// </summary>
        public static int MSG_BATTLESERVER_CREATE_RESPONSE = 20051;
        /// （新）13.进入指定某个战场【今后就只有这个了】
        public static int MSG_BATTLESERVER_JOIN_REQUEST = 20052;
        /// <summary>
        /// Reply to 20052; the join notify follows at 20054.
        /// </summary>
        public static int MSG_BATTLESERVER_JOIN_RESPONSE = 20053;
        /// 有人进来了
        public static int MSG_NEWPLAYER_JOIN_NOTIFY = 20054;

        /// 系统相关
        /// 屏蔽别人点我进度表 的时候不给他关注（社会关系处理）
        public static int MSG_SET_FORBIDDEN_ATTENTION_REQUEST = 20100;
        /// <summary>
        /// Reply to 20100; the settings pairs from 20100 to 20113 all put the request on the even
        /// number.
        /// </summary>
        public static int MSG_SET_FORBIDDEN_ATTENTION_RESPONSE = 20101;

        /// 屏蔽我看别人的信息
        public static int MSG_SET_FORBIDDEN_LOOK_REQUEST = 20102;
        public static int MSG_SET_FORBIDDEN_LOOK_RESPONSE = 20103;

        /// 使用皮肤
        public static int MSG_SET_USEHAND_REQUEST = 20104;
        /// <summary>
        /// Reply to 20104.
        /// </summary>
        public static int MSG_SET_USEHAND_RESPONSE = 20105;

        /// 使用皮肤
        public static int MSG_SET_USESKIN_REQUEST = 20106;
        /// <summary>
        /// Reply to 20106.
        /// </summary>
        public static int MSG_SET_USESKIN_RESPONSE = 20107;

        /// 使用赛马
        public static int MSG_SET_USEHORSE_REQUEST = 20108;
        /// <summary>
        /// Reply to 20108.
        /// </summary>
        public static int MSG_SET_USEHORSE_RESPONSE = 20109;

        /// 使用音乐
        public static int MSG_SET_USEMUSIC_REQUEST = 20110;
        /// <summary>
        /// Reply to 20110.
        /// </summary>
        public static int MSG_SET_USEMUSIC_RESPONSE = 20111;

        /// 使用头像
        public static int MSG_SET_USEICON_REQUEST = 20112;
        /// <summary>
        /// Reply to 20112, closing the settings run; 20114 to 20119 are unused here.
        /// </summary>
        public static int MSG_SET_USEICON_RESPONSE = 20113;

        /// 保存设置
        public static int MSG_SAVESETTING_REQUEST = 20120;
        /// <summary>
        /// Reply to 20120; 20122 to 20125 are unused before the skill-setting pair.
        /// </summary>
        public static int MSG_SAVESETTING_RESPONSE = 20121;

        /// 保存技能设置
        public static int MSG_SAVESKILLSETTING_REQUEST = 20126;
        /// <summary>
        /// Reply to 20126; the skill-change notify takes the next number, 20128.
        /// </summary>
        public static int MSG_SAVESKILLSETTING_RESPONSE = 20127;

        // 技能改变
        public static int MSG_CHANGESKILL_NOTIFY = 20128;

        /// 设置名字
        public static int MSG_SET_NAME_REQUEST = 20150;
        /// <summary>
        /// Reply to 20150.
        /// </summary>
        public static int MSG_SET_NAME_RESPONSE = 20151;


        /// 商店
        public static int MSG_SHOPBUY_REQUEST = 20200;
        /// <summary>
        /// Reply to 20200. Notifies 20202 to 20204 sit between this pair and the exchange pair
        /// 20205/20206.
        /// </summary>
        public static int MSG_SHOPBUY_RESPONSE = 20201;

        /// （新）5.背包更新协议
        public static int MSG_PACKAGE_CHANGE_NOTIFY = 20202;
        /// （新）5.等级变化通知协议
        public static int MSG_LV_CHANGE_NOTIFY = 20203;
        /// （新）5.金币上限变化通知协议
        public static int MSG_GOLDLIMIT_NOTIFY = 20204;

        /// 换金币
        public static int MSG_SHOPEXCHANGE_REQUEST = 20205;
        /// <summary>
        /// Reply to 20205; the notifies after it run unbroken to 20215.
        /// </summary>
        public static int MSG_SHOPEXCHANGE_RESPONSE = 20206;

        /// （新）6.周签更新协议 发给单个客户端的
        public static int MSG_WEEKCARD_NOTIFY = 20207;
        /// （新）20208 收到支付信息后通知客户端做出 相应反馈
        public static int MSG_CHARGEITEMS_NOTIFY = 20208;
        /// 增加皮肤
        public static int MSG_SKIN_ADD_NOTIFY = 20209;
        /// 增加音乐
        public static int MSG_MUSIC_ADD_NOTIFY = 20210;
        /// 激活码兑奖 20211
        public static int MSG_ACTIVITYCODE_REWARD_NOTIFY = 20211;

        /// 开始兑奖
        public static int MSG_USEITEM_REQUEST = 20212;
        /// 开始兑奖的回复
        public static int MSG_USEITEM_RESPONSE = 20213;

        /// 被封禁 的RolePlayer 发给单个客户端
        public static int MSG_SEAL_ROLE_NOTIFY = 20214;
        /// 喇叭 被封禁
        public static int MSG_SEAL_HORN_NOTIFY = 20215;

        /// 获取排行榜信息
        public static int MSG_RANKINFO_REQUEST = 20301;
        /// <summary>
        /// Reply to 20301; the season reward notify skips ahead to 20311.
        /// </summary>
        public static int MSG_RANKINFO_RESPONSE = 20302;
        /// 排名变化 发给发生变化的 PlayerID
        public static int MSG_SEASON_REWARD_NOTIFY = 20311;

        /// （新）3.0点的时候刷新通知
        public static int MSG_ZERO_CLOCK_NOTIFY = 20401;
        /// （新）3.一周时间刷新通知
        public static int MSG_WEEK_CLOCK_NOTIFY = 20402;


        /// 【聊天系统】
        public static int MSG_ADDFRIEND_REQUEST = 20500;
        /// <summary>
        /// Reply to 20500 in the chat block, which runs from 20500 to 20533 with no gaps.
        /// </summary>
        public static int MSG_ADDFRIEND_RESPONSE = 20501;
        /// （新）4.新好友通知
        public static int MSG_ADDFRIEND_NOTIFY = 20502;

        /// <summary>
        /// Friend deletion request; its reply is the next number.
        /// </summary>
        public static int MSG_DELFRIEND_REQUEST = 20503;
        /// <summary>
        /// Reply to 20503.
        /// </summary>
        public static int MSG_DELFRIEND_RESPONSE = 20504;

        /// <summary>
        /// Friend list request, answered by 20506.
        /// </summary>
        public static int MSG_GETFRIENDLIST_REQUEST = 20505;
        public static int MSG_GETFRIENDLIST_RESPONSE = 20506;

        /// <summary>
        /// Chat send request, answered by 20508. 20509 is the separate notify that follows it.
        /// </summary>
        public static int MSG_SENDCHATMESSAGE_REQUEST = 20507;
        public static int MSG_SENDCHATMESSAGE_RESPONSE = 20508;
        /// （新）1.收到聊天通知
        public static int MSG_SENDCHATMESSAGE_NOTIFY = 20509;

        /// 【备注好友名】
        public static int MSG_UPDATE_FRIENDREMARK_REQUEST = 20510;
        /// <summary>
        /// Reply to 20510.
        /// </summary>
        public static int MSG_UPDATE_FRIENDREMARK_RESPONSE = 20511;


        /// 获得黑名单列表
        public static int MSG_GETBLACKLIST_REQUEST = 20512;
        /// <summary>
        /// Reply to 20512.
        /// </summary>
        public static int MSG_GETBLACKLIST_RESPONSE = 20513;

        /// 添加至黑名单
        public static int MSG_ADDBLACKLIST_REQUEST = 20514;
        /// <summary>
        /// Reply to 20514.
        /// </summary>
        public static int MSG_ADDBLACKLIST_RESPONSE = 20515;

        /// 从黑名单中移除
        public static int MSG_DELBLACKLIST_REQUEST = 20516;
        /// <summary>
        /// Reply to 20516.
        /// </summary>
        public static int MSG_DELBLACKLIST_RESPONSE = 20517;

        /// 获得在线好友
        public static int MSG_GETONLINEFRIENDS_REQUEST = 20518;
        /// <summary>
        /// Reply to 20518; the online-state notify follows at 20520.
        /// </summary>
        public static int MSG_GETONLINEFRIENDS_RESPONSE = 20519;

        /// 好友变得上下线通知
        public static int MSG_FRIENDCHANGESTATE_NOTIFY = 20520;

        /// 置顶 屏蔽消息
        public static int MSG_SETTOP_REQUEST = 20521;
        /// <summary>
        /// Reply to 20521.
        /// </summary>
        public static int MSG_SETTOP_RESPONSE = 20522;

        /// 举报 骚扰好友
        public static int MSG_REPORT_REQUEST = 20523;
        /// <summary>
        /// Reply to 20523.
        /// </summary>
        public static int MSG_REPORT_RESPONSE = 20524;



        /// 不中断
        public static int MSG_NOTINTERRUPT_REQUEST = 20525;
        /// <summary>
        /// Reply to 20525.
        /// </summary>
        public static int MSG_NOTINTERRUPT_RESPONSE = 20526;


        ///客户端取断线推送
        public static int MSG_MESSAGENOTIFY_REQUEST = 20527;
        /// <summary>
        /// Reply to 20527.
        /// </summary>
        public static int MSG_MESSAGENOTIFY_RESPONSE = 20528;


        /// 【转赠】
        public static int MSG_ADDGIFT_REQUEST = 20529;
        /// <summary>
        /// Reply to the gift request 20529.
        /// </summary>
        public static int MSG_ADDGIFT_RESPONSE = 20530;
        /// <summary>
        /// Award request, answered by 20532, with 20533 as its notify.
        /// </summary>
        public static int MSG_AWARDPLAYER_REQUEST = 20531;
        public static int MSG_AWARDPLAYER_RESPONSE = 20532;
        public static int MSG_AWARDPLAYER_NOTIFY = 20533;


        /// （新）2.聊天相关-广播信息
        public static int MSG_BROADCAST_MESSAGE_NOTIFY = 20600;

        /// 新增聊天留言 
        public static int MSG_ADD_MESSAGE_REQUEST = 20601;
        /// <summary>
        /// Reply to 20601.
        /// </summary>
        public static int MSG_ADD_MESSAGE_RESPONSE = 20602;

        /// 发送全服信息 
        public static int MSG_SEND_WORLDCHAT_REQUEST = 20603;
        /// <summary>
        /// Reply to 20603; 20605 is the notify for the same world chat.
        /// </summary>
        public static int MSG_SEND_WORLDCHAT_RESPONSE = 20604;
        public static int MSG_SEND_WORLDCHAT_NOTIFY = 20605;

        ///【社交-组队】
        /// 创建房间
        public static int MSG_CREATETEAM_REQUEST = 21001;
        /// <summary>
        /// Reply to 21001. Notifies at 21005, 21008 and 21011 interleave with the pairs, so a
        /// request's parity says nothing here; take the reply as request plus one.
        /// </summary>
        public static int MSG_CREATETEAM_RESPONSE = 21002;
        /// 请求加入队伍
        public static int MSG_JOINTEAM_REQUEST = 21003;
        /// <summary>
        /// Reply to 21003.
        /// </summary>
        public static int MSG_JOINTEAM_RESPONSE = 21004;

        /// 新人加入队伍请求
        public static int MSG_JOINTEAM_Notify = 21005;

        /// 请求离开队伍
        public static int MSG_LEFTTEAM_REQUEST = 21006;
        /// <summary>
        /// Reply to 21006.
        /// </summary>
        public static int MSG_LEFTTEAM_RESPONSE = 21007;

        /// 有人离开队伍
        public static int MSG_LEFTTEAM_Nitify = 21008;

        ///请求邀请好友加入
        public static int MSG_INVITE_REQUEST = 21009;
        /// <summary>
        /// Reply to 21009.
        /// </summary>
        public static int MSG_INVITE_RESPONSE = 21010;

        /// 请求加入好友房
        public static int MSG_INVITE_NOTIFY = 21011;


        ///请求开始匹配（因为队伍已经满员了）
        public static int MSG_BEGINMATCH_REQUEST = 21012;
        /// <summary>
        /// Reply to 21012.
        /// </summary>
        public static int MSG_BEGINMATCH_RESPONSE = 21013;

        ///停止匹配
        public static int MSG_STOPMATCH_REQUEST = 21014;
        /// <summary>
        /// Reply to 21014, the last ID of the team block.
        /// </summary>
        public static int MSG_STOPMATCH_RESPONSE = 21015;

        /// 战场单位移动 
        public static int MSG_BATTLE_CHARACTERMOTION_REQUEST = 30006;
        /// <summary>
        /// Reply to the motion request 30006. The battle block starts here, and no constant uses
        /// 30000 to 30005.
        /// </summary>
        public static int MSG_BATTLE_CHARACTERMOTION_RETURN = 30007;
        //  客户端战局开始请求，倒计时，战局开局 
        public static int MSG_BATTLE_STARTGAMR_REQUEST = 30010;
        /// <summary>
        /// Reply to 30010. The IDs 30012 to 30019 that follow are notifies, apart from the relive
        /// pair 30015/30016.
        /// </summary>
        public static int MSG_BATTLE_STARTGAMR_RESPONSE = 30011;
        //  有人加入战局 
        public static int MSG_BATTLE_PLAYERJOIN_NOTIFY = 30012;
        //  当局开始,通知客户端显示相应UI 如当前队列，下一个方块
        public static int MSG_BATTLE_GAMEREALSTART_NOTIFY = 30013;
        //  当局停止 
        public static int MSG_BATTLE_GAMEREALSTOP_NOTIFY = 30014;
        //  识别复活
        public static int MSG_BATTLE_RELIVE_REQUEST = 30015;
        //  复活响应
        public static int MSG_BATTLE_RELIVE_RESPONSE = 30016;
        //  通知有人复活
        public static int MSG_BATTLE_RELIVE_NOTIFY = 30017;
        //  计时
        public static int MSG_TIMR_NOTIFY = 30018;
        //  分数同步
        public static int MSG_SCORE_SYNC_NOTIFY = 30019;
        ///战局数据 PB_FRAJME_DATA
        public static int MSG_BATTLE_FRAME_DATA = 30050;
        /// 拍指令
        public static int MSG_BATTLE_COMMAND_RHYTHM = 30051;
        ///技能指令
        public static int MSG_BATTLE_COMMAND_SKILL = 30052;
        /// 战局数据[全部]
        public static int MSG_BATTLE_FULL_INFO = 30099;
        ///历史记录转存 
        public static int MSG_BATTLEENG_RESULT = 30100;
        ///战局结算报表
        public static int MSG_BATTLEENG_RESULT_REPORT = 30101;
        /// <summary>
        /// Reply to 30101 but numbered 30104, because 30102 and 30103 belong to the two IDs below.
        /// This is the only pair in the class where the reply is not request plus one, so look
        /// replies up by name.
        /// </summary>
        public static int MSG_BATTLEENG_RESULT_REPORT_RESPONSE = 30104;
        ///战局统计报表(废)
        public static int MSG_BATTLEENG_GROUP_REPORT = 30102;
        ///厌俄下线通知
        public static int MSG_ONGAME_FORCEQUIT_NOTIFY = 30103;
    }
}
