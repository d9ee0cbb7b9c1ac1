/*
 * Maps server error codes to tip text loaded from the error_code JSON table. InitConfigs is a
 * coroutine that finishes once the loader callback has filled Configs. GetString falls back to a
 * fixed unknown-error text for any code not in the table, which includes every code before the
 * first load completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [Serializable]
    public class ErrorMessage
    {
        public long ErrorCode;

        public string textTip;

        static public Dictionary<long, ErrorMessage> Configs = new Dictionary<long, ErrorMessage>();

        public static IEnumerator InitConfigs()
        {
            var loaded = false;

            Shared.JsonLoader.FromJsonToArrayAsync<ErrorMessage>("json","error_code", (obj) => {
                foreach (var item in obj as ErrorMessage[])
                {
                    // A repeated code replaces the earlier row's text rather than throwing.
                    Configs[item.ErrorCode] = item;
                }
                loaded = true;
            });

            while (!loaded)
            {
                yield return null;
            }
        }

        public static string GetString(long ErrorCode)
        {
            ErrorMessage item;
            if (Configs.TryGetValue(ErrorCode, out item))
            {
                return item.textTip;
            }
            return "未知错误";
        }
    }
}
