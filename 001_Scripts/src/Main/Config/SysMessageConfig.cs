/*
 * Loads the "type_message" table into a static dictionary keyed by the upper-case ID field and
 * returns the entry for an id, or null when there is none. InitConfigs waits frame by frame until
 * the callback has filled the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;
namespace Config {
	[System.Serializable]
	public class SysMessage {
		public long ID;                                 //系统消息ID
        public string content;                                 //系统消息
		public static Dictionary<long,SysMessage> Configs = new Dictionary<long, SysMessage>();

		public static IEnumerator InitConfigs()
        {
			bool loaded = false;
			JsonLoader.FromJsonToArrayAsync<SysMessage>("json", "type_message", (obj) =>
			{
				SysMessage[] array = obj as SysMessage[];
				for (int i = 0; i < array.Length; ++i)
				{
					Configs[array[i].ID] = array[i];
				}
				loaded = true;
			});
			while (!loaded)
			{
				yield return null;
			}
		}

		public static SysMessage GetItem(long id)
        {
			SysMessage item = null;
			Configs.TryGetValue(id, out item);
			return item;
		}
	}
}
