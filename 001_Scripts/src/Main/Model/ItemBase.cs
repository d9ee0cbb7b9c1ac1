/*
 * Holds an item id and count copied from a protobuf item by FromPB; until then they keep the
 * defaults 1 and 2.
 */
using PBMessage;

namespace Model
{
	public class ItemBase
	{
        public long objid = 1;
        public long objnum = 2;


        public void FromPB(PB_ItemBase pbmsg)
		{    
            objid = pbmsg.objid;
            objnum = pbmsg.objnum;
		}
	}
}
