/*
 * Loads the "type_rhythm" table into a static dictionary keyed by id and exposes lookup and row
 * count. Both are meaningful only after InitConfigs returns, which happens once the load callback
 * has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
	[System.Serializable]
	public class RhythmItem {
		public long id;                                 //ID序号
		public long percent;                            //概率
		public long gold;                               //金币
		public string rhythm;                           //节奏
		public static Dictionary<long,RhythmItem> Configs = new Dictionary<long, RhythmItem>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<RhythmItem>("json", "type_rhythm", (obj) =>
			{
				RhythmItem[] array = obj as RhythmItem[];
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

		public static RhythmItem GetItem(long id)
        {
			RhythmItem item = null;
			// Unknown ids yield null.
			Configs.TryGetValue(id, out item);
			return item;
		}

		/// <summary>
		/// Counts distinct ids, since a repeated id overwrites the earlier row.
		/// </summary>
		public static int GetItemCount()
        {
			return Configs.Count;
		}
		
	}
}
