/*
 * Keeps the player's chat history in memory as a list of ChatMessage per conversation id, mirrored
 * in a per-user binary file through ChatFile. The constructor loads the file, guarantees a list
 * for id 0 and registers OnNewMessage for the chat-notify packet; Destroy removes that handler.
 * Incoming and sent messages are both appended to the map and to the file. ClearMessage rewrites
 * the whole file from the map so the two stay in step.
 */
using System.Collections.Generic;
using System.IO;
using PBMessage;
using UnityEngine;
using Net;
using JALVAVEL;
using Model;

public class MessageList
{
    /// <summary>
    /// Maps conversation id to messages in arrival order; id 0 holds messages whose sender id is 0.
    /// </summary>
    public Dictionary<long, List<ChatMessage>> MsgMap;
    private ChatFile chatfile;
    Messenger.Listener listener = new Messenger.Listener();
    // 构造,初始化消息列表,从本地读取消息
    public MessageList()
    {
        // The path joins "/Chat" and the user id with no separator, giving each user a separate
        // file; User.Current must already be set.
        chatfile = new ChatFile(UnityEngine.Application.persistentDataPath + "/Chat" + User.Current.userId);
        MsgMap = chatfile.ReadFile();
        if (!MsgMap.ContainsKey(0))
        {
            List<ChatMessage> temp = new List<ChatMessage>();
            MsgMap.Add(0, temp);
        }
        LoadMessage();
    }
    public Dictionary<long, List<ChatMessage>> getMessage()
    {
        // Rebuilds the map from the chat file when it has been set to null.
        if (MsgMap == null)
        {
            MsgMap = chatfile.ReadFile();
            string filepath = Path.Combine(Application.persistentDataPath, "message.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(filepath));
            File.WriteAllText(filepath, "{json}");
        }
        return MsgMap;
    }
    private void LoadMessage()
    {
        register();
    }

    public void register()
    {
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SENDCHATMESSAGE_NOTIFY, OnNewMessage);

    }

    public void Destroy()
    {
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SENDCHATMESSAGE_NOTIFY);
    }

    /// <summary>
    /// Runs for each chat-notify packet. Packets with a non-zero errcode are dropped without
    /// touching any state.
    /// </summary>
    private void OnNewMessage(NetPacket packet)
    {
        Logger.Log("newMessage");
        if (packet.errcode != 0)
        {
            return;
        }
        PBMessage.PB_FriendMessage_Response senderinfo = packet.DecodePB<PB_FriendMessage_Response>();
        if (!MsgMap.ContainsKey(senderinfo.senderInfo.userid))
        {
            List<ChatMessage> temp = new List<ChatMessage>();
            MsgMap.Add(senderinfo.senderInfo.userid, temp);
        }
        // Unknown non-zero senders become temporary friends built from the sender info, so the
        // tempfriends lookup in the else branch below always finds them.
        if (senderinfo.senderInfo.userid != 0 && !User.Current.CurrentRole.friends.ContainsKey(senderinfo.senderInfo.userid) && !User.Current.CurrentRole.tempfriends.ContainsKey(senderinfo.senderInfo.userid))
        {
            Friend newFriend = new Friend();
            newFriend.rolename = senderinfo.senderInfo.name;
            newFriend.roleid = senderinfo.senderInfo.userid;
            newFriend.level = (int)senderinfo.senderInfo.lv;
            newFriend.head_icon = senderinfo.senderInfo.useicon;
            newFriend.intimacy = (int)senderinfo.senderInfo.relation;
            newFriend.state = senderinfo.senderInfo.state;
            newFriend.lasttime = ChatMessage.ConvertStringToDateTime(senderinfo.senderInfo.lasttime.ToString());
            newFriend.remark = senderinfo.senderInfo.remark;
            User.Current.CurrentRole.tempfriends.Add(senderinfo.senderInfo.userid, newFriend);
        }
        ChatMessage msg;
        // Sender id 0 produces a message of type 2 and updates no friend. Any other sender
        // produces type 1 and raises that friend's unread count and last time.
        if (senderinfo.senderInfo.userid == 0)
        {
            msg = new ChatMessage(2, ChatMessage.ConvertStringToDateTime(senderinfo.senderInfo.lasttime.ToString()), senderinfo.message);
        }
        else
        {
            msg = new ChatMessage(1, ChatMessage.ConvertStringToDateTime(senderinfo.senderInfo.lasttime.ToString()), senderinfo.message);
            if (User.Current.CurrentRole.friends.ContainsKey(senderinfo.senderInfo.userid))
            {
                User.Current.CurrentRole.friends[senderinfo.senderInfo.userid].newmessage++;
                User.Current.CurrentRole.friends[senderinfo.senderInfo.userid].lasttime = ChatMessage.ConvertStringToDateTime(senderinfo.senderInfo.lasttime.ToString());
            }
            else
            {
                User.Current.CurrentRole.tempfriends[senderinfo.senderInfo.userid].newmessage++;
                User.Current.CurrentRole.tempfriends[senderinfo.senderInfo.userid].lasttime = ChatMessage.ConvertStringToDateTime(senderinfo.senderInfo.lasttime.ToString());
            }
        }
        // The map and the file are updated before the two events are broadcast;
        // EVENT_FLUSH_MESSAGE carries the sender id.
        MsgMap[senderinfo.senderInfo.userid].Add(msg);
        chatfile.WriteFile(msg, senderinfo.senderInfo.userid);
        Messenger.Broadcast("EVENT_FLUSH_MESSAGE",senderinfo.senderInfo.userid);
        Messenger.Broadcast("EVENT_CHATREDBUTTON");
    }

    /// <summary>
    /// Records an outgoing message under the recipient id, creating the list if needed, and appends
    /// it to the file. Unlike incoming messages, it broadcasts nothing and changes no friend
    /// counters.
    /// </summary>
    public void HasPostMessage(long msgto, ChatMessage msg)
    {
        if (!MsgMap.ContainsKey(msgto))
        {
            List<ChatMessage> temp = new List<ChatMessage>();
            MsgMap.Add(msgto, temp);
        }
        MsgMap[msgto].Add(msg);
        chatfile.WriteFile(msg, msgto);
    }

    /// <summary>
    /// Empties one conversation in memory but keeps its key, then truncates the file and writes
    /// back every remaining message, so the file again matches MsgMap. An unknown roleid still
    /// triggers the rewrite.
    /// </summary>
    public void ClearMessage(long roleid)
    {
        if(MsgMap.ContainsKey(roleid))
        {
            MsgMap[roleid].Clear();
        }
        chatfile.Clear();
        foreach(long key in MsgMap.Keys)
        {
            List<ChatMessage> list = MsgMap[key];
            foreach(ChatMessage msg in list)
            {
                chatfile.WriteFile(msg,key);
            }
        }
       
    }

    /// <summary>
    /// Appends to the file only; MsgMap is not changed.
    /// </summary>
    public void WriteFileMessage(ChatMessage msg,long roleid)
    {
        chatfile.WriteFile(msg,roleid);
    }
}
