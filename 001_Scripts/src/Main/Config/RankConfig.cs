/*
 * Loads the same "type_rank" table as PlayerLevel, but into RankItem rows with int fields, stored
 * in a static dictionary keyed by id. InitConfigs starts the asynchronous load, lets the callback
 * fill Configs and waits frame by frame for it. GetItem and getRankItemCount reflect the table
 * only after it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
	[System.Serializable]
	public class RankItem {
		public long id;                                 //ID序号
		public long rewardid;                           //段位id
		public int rank;                                //段位
		public int classes;                             //段位阶
		public int star;                                //段位星
		public int timeadd;                             //加时
		public int teamadd;                             //加队友
		public int timereduce;                          //时间减少
		public int teamreduce;                          //队伍减少
		public int num;                                 //结算金币数量
		public string describe;                         //段位描述
		public string icon;                             //段位图标
		public static Dictionary<long,RankItem> Configs = new Dictionary<long, RankItem>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<RankItem>("json", "type_rank", (obj) =>
			{
				RankItem[] array = obj as RankItem[];
				for (int i = 0; i < array.Length; ++i)
				{
					// Indexer assignment, so a duplicate id keeps the last row instead of
					// throwing.
					Configs[array[i].id] = array[i];
				}
				loaded = true;
			});
			while (!loaded)
			{
				yield return null;
			}
		}

		public static RankItem GetItem(long id)
        {
			RankItem item = null;
			// A missing id leaves item null.
			Configs.TryGetValue(id, out item);
			return item;
		}

		public static int getRankItemCount()
        {
			return Configs.Count;
		}
		
	}
}
