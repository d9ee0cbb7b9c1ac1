/*
 * Loads music track definitions from the type_music JSON into a dictionary keyed by id. Each track
 * carries three double values named to match the three speed keys. The MUSIC_SPEED enum picks a
 * speed, and GetSpeedName turns it into the matching text key, falling back to the slow key for
 * values outside the enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [Serializable]
    public class MusicItem
    {
        public long id;

        public string name;

        public string route;

        public int type;

        public string describe;

        public string objecticon;

        public double zhongsu;

        public double kuaisu;

        public double jisu;

        static public Dictionary<long, MusicItem> Configs = new Dictionary<long, MusicItem>();
        public static IEnumerator InitConfigs()
        {
            var loaded = false;

            Shared.JsonLoader.FromJsonToArrayAsync<MusicItem>("json", "type_music", (obj) =>
            {
                foreach (var item in obj as MusicItem[])
                {
                    Configs[item.id] = item;
                }
                loaded = true;
            });

            while (!loaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Returns null for an unknown id, including before InitConfigs has finished.
        /// </summary>
        static public MusicItem GetItem(long id)
        {
            MusicItem Item;
            if (Configs.TryGetValue(id, out Item))
            {
                return Item;
            }
            return null;
        }

        /// <summary>
        /// Values start at 1, so 0, the default for an unset field, is not a member and maps to the
        /// fallback in GetSpeedName.
        /// </summary>
        public enum MUSIC_SPEED
        {
            MUSIC_CLOCK_SLOW = 1,
            MUSIC_CLOCK_MIDDLE = 2,
            MUSIC_CLOCK_QUICK = 3,
        };

        /// <summary>
        /// Each speed maps to the key whose suffix matches one of the double fields: slow to
        /// zhongsu, middle to kuaisu, quick to jisu. For example, (MUSIC_SPEED)5 falls through the
        /// switch and returns speed_zhongsu.
        /// </summary>
        public static string GetSpeedName(MusicItem.MUSIC_SPEED speed)
        {
            switch (speed)
            {
                case MusicItem.MUSIC_SPEED.MUSIC_CLOCK_SLOW:
                    return "speed_zhongsu";
                case MusicItem.MUSIC_SPEED.MUSIC_CLOCK_MIDDLE:
                    return "speed_kuaisu";
                case MusicItem.MUSIC_SPEED.MUSIC_CLOCK_QUICK:
                    return "speed_jisu";
            }
            return "speed_zhongsu";
        }
    }
}
