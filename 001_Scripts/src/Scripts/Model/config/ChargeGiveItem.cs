/*
 * Loads the purchase-and-bonus table from the type_exchange JSON into a static dictionary keyed by
 * ID, and resolves a bonus item's display data by its type. InitConfigs is a coroutine that yields
 * each frame until the loader callback has filled the table, so it should run to completion before
 * GetItem or GetGiveItemInfo is used. GetGiveItemInfo reads the MusicItem, RoleItem, GiftItem,
 * ObjectPic and MountsItem tables, so those must be loaded too.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using PBMessage;

namespace Config
{
    [Serializable]
    public class ChargeGiveItem
    {
        public long ID;  //" : 1 ,   购买物品字典值 

        public long type1; //" : 11 ,   购买物品类型 

        public long objectid; //" : 1 , 购买物品index 

        public long number; // : 21 , 购买物品数量

        public long cost_id; //" : 10 ,   支付前置物品id

        public long price; // : 100 ,   支付数量

        public long type2; // : 11 , 赠送物品类型

        public long give; // : 11 , 赠送物品index 

        public long number2; //" : 0 , 赠送物品数量

        /// <summary>
        /// Rows are stored by index assignment, so a later row with a repeated ID replaces the
        /// earlier one instead of throwing.
        /// </summary>
        static public Dictionary<long, ChargeGiveItem> Configs = new Dictionary<long, ChargeGiveItem>();
        public static IEnumerator InitConfigs()
        {
            var loaded = false;

            // The callback sets loaded, the flag the loop below polls each frame. The coroutine
            // ends only once this callback has run.
            Shared.JsonLoader.FromJsonToArrayAsync<ChargeGiveItem>("json", "type_exchange", (obj) =>
            {
                foreach (var item in obj as ChargeGiveItem[])
                {
                    Configs[item.ID] = item;
                }
                loaded = true;
            });

            while (!loaded)
            {
                yield return null;
            }
        }
        public ChargeGiveItem()
        {
        }
        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        static public ChargeGiveItem GetItem(long id)
        {
            ChargeGiveItem Item;
            Configs.TryGetValue(id, out Item);
            return Item;
        }

        /// <summary>
        /// Returns a three-slot array chosen by type: 11 music, 13 role, 15 gift, 10 and 14 object
        /// picture, 12 mount. The slots hold the name, an empty string, and an id or icon string;
        /// music leaves the third slot empty. Any other type returns null, and so does type 11 when
        /// the music id is not found. Type 15 looks the gift up by its objectid, not its ID. For
        /// example, type 15 with a gift whose icon is 7 gives {name, "", "7"}.
        /// </summary>
        public static string[] GetGiveItemInfo(long id, long type)
        {
            string[] str = null;
            if (type == 11)
            {
                MusicItem item = MusicItem.GetItem(id);
                if (item != null)
                {
                    str = new string[3];
                    str[0] = item.name;
                    str[1] = "";
                    str[2] = "";
                }
            }
            else if (type == 13)
            {
                RoleItem item = RoleItem.GetItem(id);
                str = new string[3];
                str[0] = item.name;
                str[1] = "";
                str[2] = "" + item.id;
            }
            else if (type == 15)
            {
                GiftItem item = GiftItem.GetItem(id);
                str = new string[3];
                str[0] = item.name;
                str[1] = "";
                str[2] = "" + item.icon;
                
            }
            else if (type == 10)
            {
                ObjectPic item = ObjectPic.GetItem(id);
                str = new string[3];
                str[0] = item.name;
                str[1] = "";
                str[2] = "" + item.objecticon;
            }
            else if (type == 12)
            {
                MountsItem item = MountsItem.GetItem(id);
                str = new string[3];
                str[0] = item.name;
                str[1] = "";
                str[2] = "" + item.id;
            }
            else if (type == 14)
            {
                ObjectPic item = ObjectPic.GetItem(id);
                str = new string[3];
                str[0] = item.name;
                str[1] = "";
                str[2] = "" + item.objecticon;
            }

            return str;
        }

        public static int getRankItemCount()
        {
            return Configs.Count;
        }
    }
}
