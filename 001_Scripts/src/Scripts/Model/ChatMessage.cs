/*
 * Stores one chat line with its type, time and text. Two static helpers convert between a
 * seconds-based timestamp and a DateTime measured from the 1970 epoch in local time.
 */
using System;

public class ChatMessage
{
    public int type;
    public DateTime time;
    public string msg;
    public ChatMessage(int type,DateTime time,string msg)
    {
        this.type = type;
        this.time = time;
        this.msg = msg;
    }
    public static DateTime ConvertStringToDateTime(string timeStamp)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Appending seven zeros turns seconds into 100-nanosecond ticks; for example, "60" becomes
        // 600000000 ticks, one minute after the local epoch.
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }
    public static long DateTimeToUnixTimestamp(DateTime dateTime)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        return (int)(dateTime - dtStart).TotalSeconds;
    }
}
