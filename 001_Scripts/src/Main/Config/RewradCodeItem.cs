/*
 * Loads the "type_present" table into a flat list rather than a dictionary, because rows are found
 * by codetype and several rows can share one. GetItemByType filters that list and needs
 * InitConfigs to have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
    [System.Serializable]
    public class RewradCodeItem {
        public long codetype;                                 //类型
        public long equiptype;                                //礼包类型
        public long objectid;                                 //物品类型
        public long number;                                   //道具个数
        /// <summary>
        /// Rows keep file order; the list is only appended to and is not cleared before a load.
        /// </summary>
        public static List<RewradCodeItem> Configs = new List<RewradCodeItem>();

        public static IEnumerator InitConfigs()
        {
            bool loaded = false;
            JsonLoader.FromJsonToArrayAsync<RewradCodeItem>("json", "type_present", (obj) =>
            {
                RewradCodeItem[] array = obj as RewradCodeItem[];
                for (int i = 0; i < array.Length; ++i)
                {
                        Configs.Add(array[i]);
                }
                loaded = true;
            });
            while (!loaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Linear scan that returns a new list of every row whose codetype equals type, in list
        /// order. An unknown type gives an empty list, never null.
        /// </summary>
        public static List<RewradCodeItem> GetItemByType(long type)
        {
            List<RewradCodeItem> item = new List<RewradCodeItem>();
            foreach(RewradCodeItem codeitem in Configs)
            {
                if(codeitem.codetype == type)
                {
                    item.Add(codeitem);
                }
            }
            return item;
        }

        public static int getRankItemCount()
        {
            return Configs.Count;
        }

    }
}
