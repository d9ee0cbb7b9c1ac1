/*
 * Loads store entries from the "type_store" table into a static dictionary keyed by shop id;
 * storetype uses WinStore's STORE_TYPE through the static using. An entry can be found directly by
 * shop id, or by a linear scan on the goods id it sells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
using static WinStore;

namespace Config {
    [System.Serializable]
    public class ShopItem {
        // 商店ID
        public long id;
        // 商品类型
        public STORE_TYPE storetype;
        // 商品ID
        public long objectid;
        // 价格类型
        public long cost_id;
        // 价格
        public int price;
        // 备注
        public string remarks;

        public static Dictionary<long, ShopItem> Configs = new Dictionary<long, ShopItem>();

        public static IEnumerator InitConfigs()
        {
            bool loaded = false;
            JsonLoader.FromJsonToArrayAsync<ShopItem>("json", "type_store", (obj) =>
            {
                ShopItem[] array = obj as ShopItem[];
                for (int i = 0; i < array.Length; ++i)
                {
                    Configs[array[i].id] = array[i];
                }
                loaded = true;
            });
            while (!loaded)
            {
                yield return null;
            }
        }

        public static ShopItem GetItem(long id)
        {
            // No initializer is needed, because TryGetValue always assigns the out value and sets
            // it to null on a miss.
            ShopItem item;
            Configs.TryGetValue(id, out item);
            return item;
        }

        /// <summary>
        /// Returns the first entry whose objectid matches, in the dictionary's enumeration order,
        /// or null. If several entries sell the same object, only one of them is returned.
        /// </summary>
        public static ShopItem GetItemToObjId(long obj_id)
        {
            foreach (var item in Configs.Values)
            {
                if (obj_id == item.objectid)
                {
                    return item;
                }
            }
            return null;
        }

        public static int getShopItemCount()
        {
            return Configs.Count;
        }
    }
}
