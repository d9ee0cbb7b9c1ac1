/*
 * Loads gift definitions from the type_gift JSON into a dictionary keyed by ID and offers two
 * lookups. GetItem scans every entry for a matching objectid and returns the first hit, while
 * GetItemByid is a direct key lookup by ID. Both return null on a miss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [Serializable]
    public class GiftItem
    {
        public long ID ;

        public long objectid;

        public int icon;

        public int glamour;

        public int guardvalue;         
        
        public string name;

        static public Dictionary<long, GiftItem> Configs = new Dictionary<long, GiftItem>();
        public static IEnumerator InitConfigs()
        {
            var loaded = false;

            Shared.JsonLoader.FromJsonToArrayAsync<GiftItem>("json", "type_gift", (obj) =>
            {
                foreach (var item in obj as GiftItem[])
                {
                    // A repeated ID replaces the earlier row instead of throwing.
                    Configs[item.ID] = item;
                }
                loaded = true;
            });

            while (!loaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs in time linear in the table size. If several gifts share an objectid, the one
        /// returned depends on the dictionary's enumeration order.
        /// </summary>
        static public GiftItem GetItem(long useid)
        {
            foreach (KeyValuePair<long, GiftItem> pair in Configs)
            {
                if (pair.Value.objectid == useid)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        static public GiftItem GetItemByid(long id)
        {
            GiftItem Item;
            Configs.TryGetValue(id, out Item);
            return Item;
        }

        public static int getGiftItemCount()
        {
            return Configs.Count;
        }
    }
}
