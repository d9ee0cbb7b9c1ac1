/*
 * Loads a fixed list of sound-effect clips from the soundeffect bundle into a name-keyed cache and
 * hands them out by name. InitConfigs only starts one coroutine per clip, so GetItem returns null
 * for a clip whose load has not finished yet, did not yield an AudioClip, or is not in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    public class AudioItem
    {
        public AudioItem()
        {
        }
        static Dictionary<string , AudioClip> Configs = new Dictionary<string, AudioClip>();
        static string [] AudioName = new string[] {"btn" , "kill_1" , "kill_3","kill_4" , "kill_5" , "kill_6" , "kill_7" ,"1_kill" , "2_kill" , "3_kill" , "4_kill" , "5_kill"};
        static public void InitConfigs()
        {
            // Clearing first drops the clips cached by an earlier run before the new loads start
            // adding.
            Configs.Clear();

            foreach (string name in AudioName)
            {
                Main.Instance.StartCoroutine(BundleLoader.LoadAssetAsync("soundeffect", name, delegate (UnityEngine.Object getobj) {

                        AudioClip audio = getobj as AudioClip;
                  
                    // Only loaded objects that cast to AudioClip are cached; anything else is
                    // dropped.
                    if (audio)
                    {
                        Configs.Add(name, audio);
                    }
                }, null));
            }
        }
        static public AudioClip GetItem(string audioname)
        {
            AudioClip Item;
            Configs.TryGetValue(audioname, out Item);
            return Item;
        }
    }
}
