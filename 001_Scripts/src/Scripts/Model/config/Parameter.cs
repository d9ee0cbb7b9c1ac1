/*
 * Loads generic parameter rows from the type_parameter JSON into a dictionary keyed by id, each
 * with a group, two long values and a description. InitConfigs polls once per frame until the
 * loader callback has run. Until the first load completes, GetItem returns null and
 * getParameterCount returns zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [Serializable]
    public class Parameter
    {
        public long id;

        public long group ;

        public long value1;

        public long value2;

        public string des;

        static public Dictionary<long, Parameter> Configs = new Dictionary<long, Parameter>();

        public static IEnumerator InitConfigs()
        {
            var loaded = false;

            Shared.JsonLoader.FromJsonToArrayAsync<Parameter>("json", "type_parameter", (obj) => {
                foreach (var item in obj as Parameter[])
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


        static public Parameter GetItem(long id)
        {
            Parameter Item;
            Configs.TryGetValue(id, out Item);
            return Item;
        }

        public static int getParameterCount()
        {
            return Configs.Count;
        }
    }
}
