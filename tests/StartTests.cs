/*
 * Boots the game from the start and waits for the updater window's version text, checking that the
 * launcher object is gone and that the screen dump names the updater.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheUpdateWindowWithItsVersion()
    {
        Boot.Start();
        Boot.Until(() => Updater.Instance != null && Updater.Instance.GetComponent<WidgetDictionary>().GetComponent<Text>("txt_version").text != "");
        Assert.Null(GameObject.Find("launcher"));
        Assert.Equal("游戏版本：1.0.0   资源版本：1.0.0", Updater.Instance.GetComponent<WidgetDictionary>().GetComponent<Text>("txt_version").text);
        Assert.Contains("updater", UnityEngine.Host.Player.Execute("screen"));
    }
}
