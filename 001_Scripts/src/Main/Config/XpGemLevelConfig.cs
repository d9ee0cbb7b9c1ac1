/*
 * Loads the "type_lvup" table keyed by lv rather than id, and records in maxLevel the highest lv
 * seen during the load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
	[System.Serializable]
	public class XpGemLevel {
		/// <summary>
		/// Starts at 0 and only rises: with levels 1 to 30 loaded it ends as 30.
		/// </summary>
		public static int maxLevel;
		public int id; // 资源ID
		public int lv; // 等级
		public int exp; // 蜡笔熄灭时长
		public int speed; // 飞行器运动速度基础值
		public int lens; // 语音录制范围基础值
		public int deathexp; // 死亡清零比例
		public int death; // 死亡复活时长
		public static Dictionary<int,XpGemLevel> Configs = new Dictionary<int, XpGemLevel>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<XpGemLevel>("json", "type_lvup", (obj) =>
			{
				XpGemLevel[] array = obj as XpGemLevel[];
				for (int i = 0; i < array.Length; ++i)
				{
					Configs[array[i].lv] = array[i];
					if (array[i].lv > maxLevel) maxLevel = array[i].lv;
				}
				loaded = true;
			});
			while (!loaded)
			{
				yield return null;
			}
		}

		/// <summary>
		/// The parameter is matched against lv keys, not against the id field.
		/// </summary>
		public static XpGemLevel GetItem(int id)
        {
			XpGemLevel item = null;
			Configs.TryGetValue(id, out item);
			return item;
		}

		/// <summary>
		/// Counts distinct levels.
		/// </summary>
		public static int GetObjectPicCount()
        {
			return Configs.Count;
		}
		
	}
}
