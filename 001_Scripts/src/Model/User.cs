/*
 * Holds the logged-in user and its current role in a static slot, and turns server broadcast
 * packets into chat entries. WorldMsg registers its handler on the game client when it is
 * constructed and removes it in Destroy, so Main.gameClient must exist before construction.
 * Packets on channel 2 become MsgStruct entries that are appended to broadcastmsg and broadcast as
 * an event. Packets on channel 1 with message ids 1 to 4 become system ChatMessage entries, stored
 * in the current role's chat map under key 0 and written to file.
 */
using System;

namespace Model
{
    public class User
    {
        /// <summary>
        /// Shared static slot for the active user. Nothing in this class assigns it.
        /// </summary>
        public static User Current;
        public long userId;
        public Role CurrentRole;

        public User(long id)
        {
            userId = id;
        }

        /// <summary>
        /// Only passes the call on to the current role. It does not clear Current or userId.
        /// </summary>
        public void Destroy()
        {
            if (CurrentRole != null)
            {
                CurrentRole.Destroy();
            }
        }
    }
}

/// <summary>
/// One world chat line. roleid holds the sender's userid and head holds the sender's icon id.
/// </summary>
public class MsgStruct
{
    public string name;
    public string msg;
    public long roleid;
    public long head;
    public long time;

    public long lv;
}
public class WorldMsg
{
    /// <summary>
    /// Entries are only ever appended here, never removed.
    /// </summary>
    public System.Collections.Generic.List<MsgStruct> broadcastmsg = new System.Collections.Generic.List<MsgStruct>();
    public WorldMsg()
    {
        Main.gameClient.Handlers.Add((int)PBMessage.PBMessageID.MSG_BROADCAST_MESSAGE_NOTIFY, GetNewWorldMsg);
    }

    public void Destroy()
    {
        // Removes whatever handler is registered under this message id, not only the one this
        // instance added.
        Main.gameClient.Handlers.Remove((int)PBMessage.PBMessageID.MSG_BROADCAST_MESSAGE_NOTIFY);
    }

    void GetNewWorldMsg(Net.NetPacket p)
    {
        // Packets with a nonzero error code are dropped without notice, as are channels other than
        // 1 and 2 and channel-1 message ids other than 1 to 4.
        if (p.errcode == 0)
        {
            PBMessage.PB_MessageInfo rr = p.DecodePB<PBMessage.PB_MessageInfo>();
            if (rr.channel == 2)
            {
                MsgStruct msg = new MsgStruct();
                msg.name = rr.sender.name;
                msg.roleid = rr.sender.userid;
                msg.head = rr.sender.useicon;
                msg.msg = rr.content;
                msg.time = rr.broadcasttime;
                msg.lv = rr.sender.lv;
                broadcastmsg.Add(msg);
                Messenger.Broadcast<MsgStruct>("EVENT_WORLD_MESSAGE_GET", msg);
            }
            else if (rr.channel == 1)
            {
                // All four message ids follow the same steps. Format the config template with the
                // same id. Bump newsysmessage. Add the message to the map under key 0 and announce
                // it. Write it to file. Then fire the flush and red-button events.
                if (rr.msgid == 4)
                {
                    // Template 4 takes the first parameter as its only argument.
                    ChatMessage chat = new ChatMessage(2, DateTime.Now, string.Format(Config.SysMessage.GetItem(4).content, rr.paramlist[0]));
                    Model.User.Current.CurrentRole.newsysmessage++;
                    Model.User.Current.CurrentRole.chatmsg.MsgMap[0L].Add(chat);
                    Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");
                    // A file write failure only shows a 3-second tip. The message stays in memory
                    // and the later events still fire.
                    try
                    {
                        Model.User.Current.CurrentRole.chatmsg.WriteFileMessage(chat, 0L);
                    }
                    catch (System.Exception)
                    {
                        WindowManager.ShowTip("提示", "文件读写错误", 3f);
                    }
                    Messenger.Broadcast<long>("EVENT_FLUSH_MESSAGE", 0L);
                    Messenger.Broadcast("EVENT_CHATREDBUTTON");
                }
                else if (rr.msgid == 1)
                {
                    PBMessage.PB_FriendInfo n = rr.sender;
                    // Template 1 takes the sender's userid and name as arguments 0 and 1.
                    ChatMessage chat = new ChatMessage(2, DateTime.Now,
                        string.Format(Config.SysMessage.GetItem(1).content, n.userid, n.name));
                    Model.User.Current.CurrentRole.newsysmessage++;
                    Model.User.Current.CurrentRole.chatmsg.MsgMap[0L].Add(chat);
                    Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");
                    try
                    {
                        Model.User.Current.CurrentRole.chatmsg.WriteFileMessage(chat, 0L);
                    }
                    catch (System.Exception)
                    {
                        WindowManager.ShowTip("提示", "文件读写错误", 3f);
                    }
                    Messenger.Broadcast<long>("EVENT_FLUSH_MESSAGE", 0L);
                    Messenger.Broadcast("EVENT_CHATREDBUTTON");
                }
                else if (rr.msgid == 2)
                {
                    // Both parameters are parsed as long rank ids and replaced by their rank
                    // descriptions. A non-numeric parameter makes long.Parse throw
                    // FormatException.
                    ChatMessage chat = new ChatMessage(2, DateTime.Now,
                        string.Format(Config.SysMessage.GetItem(2).content, Config.RankItem.GetItem(long.Parse(rr.paramlist[0])).describe, Config.RankItem.GetItem(long.Parse(rr.paramlist[1])).describe));
                    Model.User.Current.CurrentRole.newsysmessage++;
                    Model.User.Current.CurrentRole.chatmsg.MsgMap[0L].Add(chat);
                    Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");
                    try
                    {
                        Model.User.Current.CurrentRole.chatmsg.WriteFileMessage(chat, 0L);
                    }
                    catch (System.Exception)
                    {
                        WindowManager.ShowTip("提示", "文件读写错误", 3f);
                    }
                    Messenger.Broadcast<long>("EVENT_FLUSH_MESSAGE", 0L);
                    Messenger.Broadcast("EVENT_CHATREDBUTTON");
                }
                else if (rr.msgid == 3)
                {
                    // The first parameter is a rank id that is replaced by its description. The
                    // second is inserted as it arrives.
                    ChatMessage chat = new ChatMessage(2, DateTime.Now,
                        string.Format(Config.SysMessage.GetItem(3).content, Config.RankItem.GetItem(long.Parse(rr.paramlist[0])).describe, rr.paramlist[1]));
                    Model.User.Current.CurrentRole.newsysmessage++;
                    Model.User.Current.CurrentRole.chatmsg.MsgMap[0L].Add(chat);
                    Messenger.Broadcast("EVENT_SYSMESSAGE_ADD");
                    try
                    {
                        Model.User.Current.CurrentRole.chatmsg.WriteFileMessage(chat, 0L);
                    }
                    catch (System.Exception)
                    {
                        WindowManager.ShowTip("提示", "文件读写错误", 3f);
                    }
                    Messenger.Broadcast<long>("EVENT_FLUSH_MESSAGE", 0L);
                    Messenger.Broadcast("EVENT_CHATREDBUTTON");
                }
            }
        }
    }
}
