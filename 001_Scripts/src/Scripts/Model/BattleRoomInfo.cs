/*
 * Holds the battle room details the server sends: the token other players in the room see you by,
 * the server address and the battle type. FromPB copies all three fields and ignores a null
 * message.
 */
using PBMessage;

namespace Model
{
    public class BattleRoomInfo
    {
        public string token;
        public string serveraddr;
        public long battletype;
        /*
BattleRoomInfo
{ 
   token = 	// 该房间其它玩家查看你的标识串
   serveraddr = ""	// 服务器IP
   battletype = 	// 对战类型（1：个人对战，2：群对战）
}
         */
        public BattleRoomInfo()
        {
        }

        public void FromPB(PB_BattleRoomInfo pbmsg)
        {
            if (pbmsg == null)
            {
                return;
            }
            token = pbmsg.token;
            serveraddr = pbmsg.serveraddr;
            battletype = pbmsg.battletype;
        }
    }
}
