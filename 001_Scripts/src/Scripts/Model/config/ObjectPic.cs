/*
 * Loads object definitions from the type_object JSON into a dictionary keyed by id. While loading,
 * it also collects every row of type 14 into headicon and sorts that list by ascending id once all
 * rows are in. GetItem returns null for an unknown id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [Serializable]
    public class ObjectPic
    {
        public long id;

        public int type;

        public string name;

        public string describe;

        public string objecticon;

        public int exp;

        public int proportion;

        public int canuse;

        public int getobj  ;

        public int gettype;

        public int getnum;


        public int screen;
         static public Dictionary<long, ObjectPic> Configs = new Dictionary<long, ObjectPic>();

        /// <summary>
        /// Filled only by InitConfigs, and appended to rather than replaced. Callers get the head
        /// icons in id order; for example, ids 1403, 1401, 1402 come out as 1401, 1402, 1403.
        /// </summary>
        public static List<ObjectPic> headicon = new List<ObjectPic>();

        public static IEnumerator InitConfigs()
        {
            var loaded = false;

            Shared.JsonLoader.FromJsonToArrayAsync<ObjectPic>("json","type_object", (obj) => {
                foreach (var item in obj as ObjectPic[])
                {
                    Configs[item.id] = item;
                    if (item.type == 14) //头像type==14
                    {
                        headicon.Add(item);
                    }
                }
                // Sorting once after the loop, rather than inserting in order, is enough because
                // nothing reads the list until loaded is set.
                headicon.Sort((a, b) => { return a.id.CompareTo(b.id); });
                loaded = true;
            });

            while (!loaded)
            {
                yield return null;
            }
        }

        public static ObjectPic GetItem(long id)// 获取属性值
        {
            ObjectPic Item;
            Configs.TryGetValue(id, out Item);
            return Item;
        }

        public static int GetObjectPicCount()
        {
            return Configs.Count;
        }


    }
}
