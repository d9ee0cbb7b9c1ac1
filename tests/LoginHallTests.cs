using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

// Boot → notice closed → login form → the hall, as a player does it.
static class Hall
{
    public static WinHall Current => WindowManager.Container == null ? null : WindowManager.Container.GetComponentInChildren<WinHall>();

    public static void ToLoginForm()
    {
        Boot.Until(() => GameObject.Find("gameBBS") != null);
        Player.Execute("click gameBBS/background/top/close");
        Boot.Until(() => GameObject.Find("login_record/frame") != null);
    }

    public static void LogIn(string account, string password)
    {
        Player.Execute("type InputName " + account);
        Player.Execute("type InputPass " + password);
        Player.Execute("click frame/login");
    }

    public static WinHall Enter(string account = "player01", string password = "123456")
    {
        Boot.Start();
        ToLoginForm();
        LogIn(account, password);
        Boot.Until(() => Current != null && Current.diamondText != null && GameObject.Find("SceneHall") != null);
        return Current;
    }

    public static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
}

public class LoginHallTests
{
    [Fact]
    public void LoginShowsTheHallWithNameLevelMoneyAndDiamond()
    {
        Hall.Enter("seed_xinghe", "123456");
        Boot.Until(() => GameObject.Find("hall/Bottom/background/Music") != null && GameObject.Find("hall/Bottom/background/Skin") != null
            && GameObject.Find("grade/level").GetComponent<Image>().sprite != null);
        Assert.Equal("星河漫步", Hall.Text("personal information/txt_nickname"));
        Assert.Equal("永恒钻石", Hall.Text("personal information/grade/name"));
        Assert.Equal("5_1", GameObject.Find("grade/level").GetComponent<Image>().sprite.name);
        Assert.Equal("14000004", GameObject.Find("personal information/frame/pic").GetComponent<Image>().sprite.name);
        Assert.NotNull(GameObject.Find("grade/star/star1/star"));
        Assert.Null(GameObject.Find("grade/star/star2/star"));
        Assert.Equal("18000", Hall.Text("money/number/Text"));
        Assert.Equal("60", Hall.Text("diamond/num"));
        Assert.Null(GameObject.Find("login_record"));
        Assert.False(GameObject.Find("loading") != null);
    }
}
