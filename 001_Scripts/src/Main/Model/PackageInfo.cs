/*
 * Holds the player's inventory: item counts keyed by object id, plus lists of owned skin, horse
 * and music ids. FromPB replaces all of it from a protobuf package, and the GetItemCount overloads
 * read counts from the item dictionary.
 */
using System.Collections.Generic;
using PBMessage;
using Model;
namespace Model
{
    public class PackageInfo
    {
        public Dictionary<long,ItemBase> iteminfo = new Dictionary<long, ItemBase>();
        public List<long> skins = new List<long>();
        public List<long> horses = new List<long>();
        public List<long> musics = new List<long>();

        public void FromPB(PB_PackageInfo pbmsg)
        {
            // Clearing first makes each call a full replacement; even a null message leaves the
            // package empty.
            ClearData();
            if (pbmsg == null)
                return;
            if (pbmsg.iteminfo != null)
            {
                for (int i = 0; i < pbmsg.iteminfo.Count; i++)
                {
                    ItemBase ib = new ItemBase();
                    ib.FromPB(pbmsg.iteminfo[i]);
                    // Dictionary.Add throws ArgumentException if two items share an objid.
                    iteminfo.Add(ib.objid,ib);
                }
            }
            Role.FromPB(skins, pbmsg.skins);
            Role.FromPB(horses, pbmsg.horses);
            Role.FromPB(musics, pbmsg.musics);
            
        }

        public void ClearData()
        {
            iteminfo.Clear();
            skins.Clear();
            horses.Clear();
            musics.Clear();
        }

        /// <summary>
        /// 获得某一个道具的数量
        /// </summary>
        /// <returns>The item count.</returns>
        /// <param name="id">Objid.</param>
        public long GetItemCount(long id)
        {
            // An item that is not held counts as 0.
            if (iteminfo.ContainsKey (id)) {
                ItemBase item = iteminfo[id];
                return item.objnum;
                } else {
                return 0;
            }
        }

        /// <summary>
        /// 获取多个道具的数量
        /// </summary>
        public Dictionary<long,long> GetItemCount(long[] ids)
        {
            // Only held ids appear in the result: ids {5, 7}, with just item 5 held with a count
            // of 3, give {5: 3}. A null array gives an empty dictionary, and a repeated id makes
            // result.Add throw.
            Dictionary<long, long> result = new Dictionary<long, long>();
            if (ids == null)
                return result;
            for (int i = 0; i < ids.Length; i++)
            {
                if (iteminfo.ContainsKey(ids[i]))
                {
                    result.Add(iteminfo[ids[i]].objid, iteminfo[ids[i]].objnum);
                }
			}
			return result;

        }

    }
}
