/*
 * Loads the "type_role" table into a static dictionary keyed by id, using a coroutine that yields
 * each frame until the asynchronous loader's callback has stored every row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
	[System.Serializable]
	public class RoleItem {
		public long id;                                 //ID序号
		public string name;                             //纸飞机名称
		public int type;                                //纸飞机类型
		public string describe;                         //描述
		public string objecticon;                       //图标
		public static Dictionary<long,RoleItem> Configs = new Dictionary<long, RoleItem>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<RoleItem>("json", "type_role", (obj) =>
			{
				RoleItem[] array = obj as RoleItem[];
				for (int i = 0; i < array.Length; ++i)
				{
					// A later row with a repeated id overwrites the earlier one.
					Configs[array[i].id] = array[i];
				}
				loaded = true;
			});
			while (!loaded)
			{
				yield return null;
			}
		}

		public static RoleItem GetItem(long id)
        {
			RoleItem item = null;
			// Returns null for an id not in the table.
			Configs.TryGetValue(id, out item);
			return item;
		}

		public static int getRoleItemCount()
        {
			return Configs.Count;
		}
		
	}
}
