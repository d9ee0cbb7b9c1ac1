/*
 * Enums shared by network code: connection kinds, event kinds and send result codes.
 */
namespace Net
{
    public enum ClientType
    {
        Gate,
        Battle,
    }

    public enum NetEventType
    {
        Connect,
        Packet,
        Error,
        Close,
    }

    public enum NetRetType
    {
        OK = 0,
        ERR,
        SEND_ERR,
        OBJECT_DISPOSABLE,
    }
}
