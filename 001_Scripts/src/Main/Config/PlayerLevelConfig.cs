/*
 * Loads the "type_rank" table into a static dictionary keyed by id, and collects the ids of rows
 * whose star is zero into a sorted list. InitConfigs is a coroutine that must finish before
 * GetItem, getPlayerLevelCount or listjump give results, because all of them read the static state
 * its load callback fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
    [System.Serializable]
    public class PlayerLevel {
        public long id;                                 //ID序号
        public long rank;                               //段位
        public long classes;                            //段位阶
        public long star;                               //段位星
        public string describe;                         //段位描述
        public string icon;                             //段位图标
        public long num;                                //结算金币数量
        public string describe2;                        //段位描述2
        public string describe3;                        //段位描述3
        public static Dictionary<long, PlayerLevel> Configs = new Dictionary<long, PlayerLevel>();
		/// <summary>
		/// Ids of rows with star 0, ascending: rows 1 (star 0), 2 (star 1) and 5 (star 0) give [1,
		/// 5].
		/// </summary>
		public static List<long> listjump = new List<long>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<PlayerLevel>("json", "type_rank", (obj) =>
			{
				PlayerLevel[] array = obj as PlayerLevel[];
				for (int i = 0; i < array.Length; ++i)
				{
					Configs[array[i].id] = array[i];
                    if(array[i].star == 0)
                    {
                        listjump.Add(array[i].id);
                    }
				}
                listjump.Sort();
				loaded = true;
			});
			// Yields one frame at a time until the loader callback sets loaded.
			while (!loaded)
			{
				yield return null;
			}
		}

		public static PlayerLevel GetItem(long id)
        {
			// TryGetValue leaves item null when the id is not in the table.
			PlayerLevel item = null;
			Configs.TryGetValue(id, out item);
			return item;
		}

		/// <summary>
		/// 获取玩家的等级id=玩家等级数量
		/// </summary>
		/// <returns>The player level count.</returns>
		public static int getPlayerLevelCount()
        {
			return Configs.Count;
		}
    }
}
