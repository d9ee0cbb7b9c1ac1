// 音乐列表的分类按钮 (与 MusicItem.type 比较)
public class MenuToggle
{
    public enum MENU_TOGGLE
    {
        /// <summary>
        /// Zero is MENU_TOGGLE_ALL, so a default-valued MENU_TOGGLE means all.
        /// </summary>
        MENU_TOGGLE_ALL = 0,
        MENU_TOGGLE_CLASSIC = 1,
        MENU_TOGGLE_ELEC = 2,
        MENU_TOGGLE_SCIENT = 3,
    }
}
