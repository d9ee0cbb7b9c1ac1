/*
 * Static sprite arrays shared across the game; they stay null until other code assigns them.
 */
using UnityEngine;

namespace Model
{
    public class IconList
    {
        public static Sprite[] iconlist;
        public static Sprite[] iconsmall;
        public static Sprite[] iconhead;
    }
}
