/*
 * Loads skill data from the "type_skillinfo" table into SkillInfos, a static dictionary keyed by
 * the int id, and looks entries up by that id once InitConfigs has completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
	[System.Serializable]
	public class SkillInfo {
		public int id;                                 //纸飞机ID
		public long cooltime;                          //技能CD
		public string detailinfo;                         //技能描述
		public static Dictionary<int,SkillInfo> SkillInfos = new Dictionary<int, SkillInfo>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<SkillInfo>("json", "type_skillinfo", (obj) =>
			{
				SkillInfo[] array = obj as SkillInfo[];
				for (int i = 0; i < array.Length; ++i)
				{
					// A duplicate id keeps the last row.
					SkillInfos[array[i].id] = array[i];
				}

				loaded = true;
			});
			while (!loaded)
			{
				yield return null;
			}
		}

		public static SkillInfo GetItem(int id)
        {
			SkillInfo item = null;
			// Unknown ids give null.
			SkillInfos.TryGetValue(id, out item);
			return item;
		}		
	}
}
