/*
 * Converts a protobuf login response into plain model objects. The outer FromPB hands each
 * sub-message to the matching nested class, which copies its fields. Inside this class the nested
 * PackageInfo and ItemBase shadow the Model types with the same names, so packageinfo holds nested
 * ItemBase objects. The nested objects are created along with the response, so FromPB fills
 * existing instances, and list contents are appended rather than replaced.
 */
using System.Collections.Generic;
using PBMessage;

namespace Model
{
	public class LoginResponse
	{
        public long user_id;

        public RoleBaseInfo baseinfo = new RoleBaseInfo();
        public PackageInfo packageinfo = new PackageInfo();
		public SocialInfo socialinfo = new SocialInfo();
        public BattleRoomInfo battleserver = new BattleRoomInfo();

        public class RoleBaseInfo
		{
            public long userid;
            public string name;
            public long lv;
            public long sextype;
            public long useskin;
            public long usehorse;
            public long attentionnum;
            public long fannum;
            public long thumbuptime;
            public long usehand;
            public long isforbiddenattention;
            public long isforbiddenlook;
            public long usemucis;
            public long useclock;

		    /// <summary>
		    /// Requires a non-null message: every field is read without a guard, so a response with
		    /// no baseinfo throws here.
		    /// </summary>
		    public void FromPB(PB_RoleBaseInfo pbmsg)
		    {
                userid = pbmsg.userid;
                name = pbmsg.name;
                lv = pbmsg.lv;
                sextype = pbmsg.sextype;
                useskin = pbmsg.useskin;
                usehorse = pbmsg.usehorse;
                attentionnum = pbmsg.attentionnum;
                fannum = pbmsg.fannum;
                thumbuptime = pbmsg.thumbuptime;
                usehand = pbmsg.usehand;
                isforbiddenattention = pbmsg.isforbiddenattention;
                isforbiddenlook = pbmsg.isforbiddenlook;
                usemucis = pbmsg.usemucis;
                useclock = pbmsg.useclock;
		    }
        }
														
        public class PackageInfo
		{
            public List<ItemBase> iteminfo = new List<ItemBase>();
            public List<long> skins = new List<long>();
            public List<long> horses = new List<long>();
            public List<long> musics = new List<long>();

            /// <summary>
            /// Appends to the existing lists, so calling it twice on the same instance doubles the
            /// items and ids.
            /// </summary>
            public void FromPB(PB_PackageInfo pbmsg)
            {
                if (pbmsg == null)
                    return;
                if (pbmsg.iteminfo != null)
                {
                    for (int i = 0; i < pbmsg.iteminfo.Count; i++)
                    {
                        // Each protobuf item becomes a new nested ItemBase, in the message's
                        // order.
                        ItemBase ib = new ItemBase();
                        ib.FromPB(pbmsg.iteminfo[i]);
                        iteminfo.Add(ib);
                    }
                }
                LoginResponse.FromPB(skins, pbmsg.skins);
                LoginResponse.FromPB(horses, pbmsg.horses);
                LoginResponse.FromPB(musics, pbmsg.musics);
            }
        } 
            
		public class SocialInfo
		{
            public List<long> attentions;
            public List<long> fans;
            public List<long> blacklist;

            public void FromPB(PB_SocialInfo pbmsg)
            {
                if (pbmsg == null)
                    return;
            }
        }

        public class BattleRoomInfo
		{
            public string token;
            public string serveraddr;
            public long battletype;

            /// <summary>
            /// A null message leaves token, serveraddr and battletype at their previous values.
            /// </summary>
            public void FromPB(PB_BattleRoomInfo pbmsg)
            {
                if (pbmsg == null)
                    return;
                    token = pbmsg.token;
                    serveraddr = pbmsg.serveraddr;
                    battletype = pbmsg.battletype;
            }
        }

        public class ItemBase
        {
            /// <summary>
            /// The defaults 1 and 2 remain until FromPB runs.
            /// </summary>
            public long objid = 1;
            public long objnum = 2;

            public void FromPB(PB_ItemBase pbmsg)
            {
                objid = pbmsg.objid;
                objnum = pbmsg.objnum;
            }
        }

		/// <summary>
		/// Appends every element of oldValue to newValue. A null source list is ignored, and
		/// newValue must not be null.
		/// </summary>
		private static void FromPB(List<long> newValue, List<long> oldValue)
		{
			if (oldValue == null)  return;
			foreach(long data in oldValue)
			{
                long item = data;
                newValue.Add(item);
			}
		}

        /// <summary>
        /// Does nothing for a null response. Otherwise each of the four parts receives its own
        /// sub-message.
        /// </summary>
        public void FromPB(PB_Login_Response pbmsg)
        {
            if(pbmsg == null)
                return;

            //最基础的角色个人信息
            baseinfo.FromPB(pbmsg.baseinfo);
            //角色的背包信息
			packageinfo.FromPB(pbmsg.packageinfo);
            //社交信息
			socialinfo.FromPB(pbmsg.socialinfo);
            //对战服务器信息
            battleserver.FromPB(pbmsg.battleserver);
        }
	}
}
