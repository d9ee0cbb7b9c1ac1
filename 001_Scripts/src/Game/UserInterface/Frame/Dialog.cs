/*
 * Holds the shared click callback type and shows a popup by activating it.
 */
using UnityEngine;

public class Dialog
{
    public delegate void ClickCallback();

    //显示弹出窗口 (弹出效果只是动画, 这里直接显示)
    public static void ShowDialog(GameObject go, bool popupEffect)
    {
        go.SetActive(true);
    }
}
