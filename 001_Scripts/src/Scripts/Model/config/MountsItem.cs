/*
 * Loads mount definitions from the type_mounts JSON into a dictionary keyed by id. InitConfigs
 * yields once per frame until the loader callback sets the flag. GetItem returns null for an
 * unknown id, and getMountsItemCount reports how many distinct ids were loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [Serializable]
    public class MountsItem
    {
        public long id;

        public string name;

        public int type;

        public string describe;

        public string objecticon;

        static public Dictionary<long, MountsItem> Configs = new Dictionary<long, MountsItem>();

        public static IEnumerator InitConfigs()
        {
            var loaded = false;

            Shared.JsonLoader.FromJsonToArrayAsync<MountsItem>("json", "type_mounts", (obj) =>
            {
                foreach (var item in obj as MountsItem[])
                {
                    // A repeated id replaces the earlier row instead of throwing.
                    Configs[item.id] = item;
                }
                loaded = true;
            });

            while (!loaded)
            {
                yield return null;
            }
        }

        public static MountsItem GetItem(long id)
        {
            MountsItem Item;
            Configs.TryGetValue(id, out Item);
            return Item;
        }

        public static int getMountsItemCount()
        {
            return Configs.Count;
        }
    }
}
