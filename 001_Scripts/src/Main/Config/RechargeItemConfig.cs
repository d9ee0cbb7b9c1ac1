/*
 * Loads recharge tiers from the "dynamic_act_charge" table into a static dictionary keyed by id,
 * using the same wait-for-callback coroutine as the other config classes. Lookups return null for
 * unknown ids, and getRankItemCount counts these recharge rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
	[System.Serializable]
	public class RechargeItem {
        public long id;                 //序号
        public long type;               //档位
        public int rmb;                 //费用（元）
        public long diamond;            //获得钻石
        public long reward;             //赠送钻石
        public long limit_reward;       //超额赠送
        public string icon;             //图标
        public string name;             //名称
        public string describe1;        //描述1
        public string describe2;        //描述2
        public string describe3;        //描述3
		public static Dictionary<long,RechargeItem> Configs = new Dictionary<long, RechargeItem>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<RechargeItem>("json", "dynamic_act_charge", (obj) =>
			{
				RechargeItem[] array = obj as RechargeItem[];
				for (int i = 0; i < array.Length; ++i)
				{
					Configs[array[i].id] = array[i];
				}
				loaded = true;
			});
			// Each pass yields one frame; the loop ends once the callback has filled Configs.
			while (!loaded)
			{
				yield return null;
			}
		}

		public static RechargeItem GetItem(long id)
        {
			RechargeItem item = null;
			// An unknown id leaves item null.
			Configs.TryGetValue(id, out item);
			return item;
		}

		public static int getRankItemCount()
        {
			return Configs.Count;
		}
		
	}
}
