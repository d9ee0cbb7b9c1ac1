// 事件名 (与广播处使用的字符串相同)
public class EventName
{
    /// <summary>
    /// Each value equals its name, and Messenger matches names exactly, so a broadcast and its
    /// listener must use identical spelling.
    /// </summary>
    public const string EVENT_MUSIC_CHANGE = "EVENT_MUSIC_CHANGE";
    public const string EVENT_WORLD_MESSAGE_GET = "EVENT_WORLD_MESSAGE_GET";
}
