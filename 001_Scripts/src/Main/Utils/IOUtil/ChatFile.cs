/*
 * Stores chat messages in one binary file as a sequence of records: conversation id, message type,
 * timestamp, UTF-8 byte length and then the bytes. WriteFile appends one record per call. ReadFile
 * parses records until a read fails and groups them by conversation id, and Clear truncates the
 * file.
 */
using System;
using System.IO;
using JALVAVEL;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Model;

public class ChatFile
{
    string FileName;
    public ChatFile(string FileName)
    {
        this.FileName = FileName;
    }
    public void WriteFile(ChatMessage msg,long chatid)
    {
        if (msg == null) return;
        // FileMode.Append creates the file if it is missing and writes at its end, so each call
        // adds exactly one record.
        var fs = new FileStream(FileName, FileMode.Append);
        var file = new BinaryWriter(fs);
        file.Write(chatid);
        file.Write(msg.type);
        file.Write(ChatMessage.DateTimeToUnixTimestamp(msg.time));
        // The prefix is the byte count, not the character count, so ReadFile knows how many bytes
        // to take: "你好" is 2 characters but 6 bytes.
        file.Write(Encoding.UTF8.GetByteCount(msg.msg));
        file.Write(Encoding.UTF8.GetBytes(msg.msg));
        file.Close();
        fs.Close();
        fs.Dispose();
    }
    public Dictionary<long,List<ChatMessage>> ReadFile()
    {
        //获取消息
        Dictionary<long, List<ChatMessage>> chatmessage = new Dictionary<long, List<ChatMessage>>();
        // OpenOrCreate makes a missing file read as an empty dictionary.
        var fs = new FileStream(FileName, FileMode.OpenOrCreate);
        var file = new BinaryReader(fs);
        try
        {
            // The loop ends by exception: at end of file ReadInt64 throws EndOfStreamException,
            // which the catch swallows, and every record read before that is kept.
            while (true)
            {
                long chatid = file.ReadInt64();
                int type = file.ReadInt32();
                DateTime time = ChatMessage.ConvertStringToDateTime(file.ReadInt64().ToString());
                int length = file.ReadInt32();
                string msg = Encoding.UTF8.GetString(file.ReadBytes(length));
                ChatMessage tempchat = new ChatMessage(type,time,msg);
                if (chatmessage.ContainsKey(chatid))
                {
                    chatmessage[chatid].Add(tempchat);
                }
                else
                {
                    List<ChatMessage> templist = new List<ChatMessage>();
                    chatmessage.Add(chatid,templist);
                    chatmessage[chatid].Add(tempchat);
                }
            }
        }
        catch (Exception)
        {

        }
        file.Close();
        fs.Close();
        fs.Dispose();
        return chatmessage;
    }
    public void Clear()
    {
        // FileMode.Create truncates an existing file to zero length or creates an empty one.
        var fs = new FileStream(FileName, FileMode.Create);
        fs.Close();
    }
}
