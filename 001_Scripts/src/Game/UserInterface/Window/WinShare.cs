/*
 * Shares the game. The share button passes a fixed title and invitation text with the app page
 * address to the share SDK, then closes the window.
 */
using ShareSDK.Bridge;
using UnityEngine;
using UnityEngine.UI;

// 分享: 把本渠道的游戏页面地址交给分享 SDK
public class WinShare : Window
{
    void Start()
    {
        transform.Find("bg/share").GetComponent<Button>().onClick.AddListener(() =>
        {
            ShareSDKBridge.Share("勇士冲冲冲", "一起来玩勇士冲冲冲!", Main.GetAppPageAddress());
            Destroy(gameObject);
        });
        transform.Find("bg/close").GetComponent<Button>().onClick.AddListener(() => { Destroy(gameObject); });
    }
}
