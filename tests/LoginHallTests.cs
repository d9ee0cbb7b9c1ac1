/*
 * Drives the login flow and the hall with Player.Execute commands as a player would, then checks
 * the scene, PlayerPrefs, files in the persistent data folder, and what WebHosts and ChannelSDK
 * recorded. Hall chains the steps: Boot.Start boots with a fresh folder, ToLoginForm closes the
 * notice, LogIn types and clicks, and Reached waits for the hall. Each step waits with Boot.Until
 * for the screen the next one needs, so they only work in that order. Tests that change WebHosts
 * settings, an environment variable or Updater.cachedVersion restore them in finally, because
 * every test shares one process.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Servers;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

// Boot → notice closed → login form → the hall, as a player does it.
static class Hall
{
    /// <summary>
    /// Null before WindowManager.Container exists, and null again once no WinHall is left under it;
    /// the kick and reconnect tests use this to see that the hall has closed.
    /// </summary>
    public static WinHall Current => WindowManager.Container == null ? null : WindowManager.Container.GetComponentInChildren<WinHall>();

    /// <summary>
    /// Needs a booted game that shows the notice. Where the notice never appears, as when its API
    /// is offline, this wait times out, so those tests wait for the form themselves.
    /// </summary>
    public static void ToLoginForm()
    {
        Boot.Until(() => GameObject.Find("gameBBS") != null);
        Player.Execute("click gameBBS/background/top/close");
        Boot.Until(() => GameObject.Find("login_record/frame") != null);
    }

    /// <summary>
    /// Returns without waiting; callers wait for the tip, message box or hall that the answer
    /// brings.
    /// </summary>
    public static void LogIn(string account, string password)
    {
        Player.Execute("type InputName " + account);
        Player.Execute("type InputPass " + password);
        Player.Execute("click frame/login");
    }

    /// <summary>
    /// Requires both the window with its diamond text and the SceneHall object, so the hall's UI
    /// and its scene are both up before a test reads them.
    /// </summary>
    public static void Reached() => Boot.Until(() => Current != null && Current.diamondText != null && GameObject.Find("SceneHall") != null);

    public static WinHall Enter(string account = "player01", string password = "123456")
    {
        Boot.Start();
        ToLoginForm();
        LogIn(account, password);
        Reached();
        return Current;
    }

    /// <summary>
    /// Reads a UI Text at a scene path; callers wait for the object first, as Box does.
    /// </summary>
    public static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    public static string Box(string title)
    {
        // A box with another title keeps this waiting until Boot.Until times out, so each call
        // names the box it expects.
        Boot.Until(() => GameObject.Find("MessageBox/title") != null && Text("MessageBox/title") == title);
        return Text("MessageBox/message");
    }
}

public class LoginHallTests
{
    [Fact]
    public void LoginShowsTheHallWithNameLevelMoneyAndDiamond()
    {
        Hall.Enter("seed_xinghe", "123456");
        // The level sprite and the bottom buttons can arrive after the hall itself, so they get
        // their own wait.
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
        Assert.Null(GameObject.Find("loading"));
    }

    [Fact]
    public void NewerResourcesAreDownloadedAndCheckedThenLoginFollows()
    {
        // Set before Boot.Start so the updater finds a newer resource version while booting;
        // ResetSettings in finally restores the default.
        WebHosts.ResVersion = "1.0.1";
        try
        {
            string data = Boot.Start();
            Assert.Contains("(1.0.1)", Hall.Box("资源更新"));
            Player.Execute("click MessageBox/btn_ok");
            Boot.Until(() => GameObject.Find("gameBBS") != null);
            // Each downloaded file must match the MD5 that the version JSON lists for its path.
            var files = WebHosts.VersionJson()["files"].ToDictionary(f => (string)f["path"], f => (string)f["hash"]);
            Assert.Equal(files["res/patch.txt"], WebHosts.Md5(File.ReadAllBytes(Path.Combine(data, "res/patch.txt"))));
            Assert.Equal(files["sound.paomaqu"], WebHosts.Md5(File.ReadAllBytes(Path.Combine(data, "sound.paomaqu"))));
            Assert.False(File.Exists(Path.Combine(data, "sound.xingkong")));
            // Updater.cachedVersion is static and would carry over into the next test, so finally
            // resets it to null.
            Assert.Equal("1.0.1", Updater.cachedVersion.resVersion);
        }
        finally { WebHosts.ResetSettings(); Updater.cachedVersion = null; }   // a new process would start without it
    }

    [Fact]
    public void UnreachableUpdateHostShowsTheFailureAndGoesOn()
    {
        WebHosts.UpdateOffline = true;
        try
        {
            Boot.Start();
            Hall.Box("检查更新失败");
            Player.Execute("click MessageBox/btn_cancel");
            Boot.Until(() => GameObject.Find("gameBBS") != null);
        }
        finally { WebHosts.ResetSettings(); }
    }

    [Fact]
    public void NewerAppOkDownloadsThePackageForTheSdkAndCancelQuits()
    {
        WebHosts.AppVersion = "1.1.0";
        try
        {
            string data = Boot.Start();
            Assert.Contains("(1.1.0)", Hall.Box("有新版本"));
            Player.Execute("click MessageBox/btn_ok");
            // The package is saved in the persistent folder and its path is handed to the SDK. The
            // wait ends when the SDK's last recorded call is the install of that path.
            string apk = Path.Combine(data, "talrito.apk");
            Boot.Until(() => ChannelSDK.Calls.LastOrDefault() == "Install " + apk);
            Assert.True(new FileInfo(apk).Length > 0);

            // A second boot with a fresh folder shows the same box, and its cancel asks the player
            // to quit.
            Boot.Start();
            Hall.Box("有新版本");
            Player.Execute("click MessageBox/btn_cancel");
            Assert.True(Player.QuitRequested);
        }
        finally { WebHosts.ResetSettings(); }
    }

    [Fact]
    public void NoticeShowsOnTheFirstStartOfTheDayAndItsFailureShowsOneTip()
    {
        string data = Boot.Start();
        Boot.Until(() => GameObject.Find("gameBBS") != null);
        Assert.Equal(new[] { "开服公告", "活动说明", "文明公约" },
            GameObject.Find("btns").GetComponentsInChildren<Toggle>().Select(t => t.transform.Find("title").GetComponent<Text>().text));
        Assert.StartsWith("欢迎来到跑马圈地！", Hall.Text("content_bg/content"));
        Player.Execute("click gameBBS/background/top/close");
        Boot.Until(() => GameObject.Find("login_record/frame") != null);

        // Booting again in the same folder, without Boot.Start, keeps what the first run saved
        // there. The notice is skipped and no tip shows.
        GameLauncher.Program.Boot(data);
        Boot.Until(() => GameObject.Find("login_record/frame") != null);
        Assert.Null(GameObject.Find("tipPanel"));

        WebHosts.NoticeApiOffline = true;
        try
        {
            // A fresh folder would show the notice, but with its API offline only the failure tip
            // comes. Counting every tipPanel under the container checks that exactly one appears.
            Boot.Start();
            Boot.Until(() => GameObject.Find("login_record/frame") != null);
            Assert.Equal(new[] { "公告获取失败" }, WindowManager.Container.GetComponentsInChildren<Transform>().Where(t => t.name == "tipPanel")
                .Select(t => t.GetComponentInChildren<Text>().text));
            Assert.Null(GameObject.Find("gameBBS"));
        }
        finally { WebHosts.ResetSettings(); }
    }

    [Fact]
    public void BadAccountsAreRefusedAndGoodOnesAreSavedListedChosenAndDeleted()
    {
        string data = Boot.Start();
        Hall.ToLoginForm();
        Hall.LogIn("save 01", "123456");
        Assert.Equal("账号密码不合法，不可有 + , - ,空格 符号", Hall.Text("tipPanel/bg/Text"));
        // 3.1 seconds of game time pass between the attempts, so the tip read next belongs to the
        // second attempt.
        Player.Run(3.1f);
        Hall.LogIn("save", "123456");
        Assert.Equal("账号密码长度不能低于5个字符", Hall.Text("tipPanel/bg/Text"));
        Hall.LogIn("save01", "123456");
        Hall.Reached();
        // Saved accounts are stored as account-password followed by +, which is why those signs
        // and the space are refused above.
        Assert.Equal("save01-123456+", PlayerPrefs.GetString("SaveNameData"));

        // Rebooting in the same folder keeps PlayerPrefs, so the saved account is listed.
        GameLauncher.Program.Boot(data);
        Boot.Until(() => GameObject.Find("login_record/frame") != null);
        Player.Execute("click InputNameButton");
        Assert.Equal("save01", Hall.Text("Content/save01/Text"));
        Player.Execute("click Content/save01");
        Assert.Equal("save01", GameObject.Find("InputName").GetComponent<InputField>().text);
        Assert.Equal("123456", GameObject.Find("InputPass").GetComponent<InputField>().text);
        Player.Execute("click InputNameButton");
        // Deleting the only entry removes its list row and leaves the stored string empty.
        Player.Execute("click save01/del");
        Assert.Null(GameObject.Find("Content/save01"));
        Assert.Equal("", PlayerPrefs.GetString("SaveNameData"));
    }

    [Fact]
    public void ChannelSdkSignInGoesStraightToTheHall()
    {
        // Set before boot so the game takes the SDK sign-in, and cleared in finally for later
        // tests.
        Environment.SetEnvironmentVariable("GAME_SDK_LOGIN", "1");
        try
        {
            Boot.Start();
            Boot.Until(() => GameObject.Find("gameBBS") != null);
            Player.Execute("click gameBBS/background/top/close");
            Hall.Reached();
            // The nickname is the channel, then _sdk-, then the OS user name; channel test with
            // user tester gives test_sdk-tester.
            Assert.Equal(ChannelSDK.Channel + "_sdk-" + Environment.UserName, Hall.Text("personal information/txt_nickname"));
            // Inactive objects are searched too, so this shows the login form was never built, not
            // merely hidden.
            Assert.False(WindowManager.Container.GetComponentsInChildren<Transform>(true).Any(t => t.name == "login_record"));
        }
        finally { Environment.SetEnvironmentVariable("GAME_SDK_LOGIN", null); }
    }

    [Fact]
    public void KickBanAndLoginErrorsEndAtTheLoginForm()
    {
        Hall.Enter("kick01");
        // Another client logs into the same account while this game is in the hall.
        using (var other = new PlayerClient())
            other.Login("kick01", "123456");
        Assert.Equal("您的账号已在其他地方登录", Hall.Box("提示"));
        Player.Execute("click MessageBox/btn_ok");
        // Waits for the form, no hall and no loading screen, so the next login starts from a
        // settled form.
        Boot.Until(() => GameObject.Find("login_record/frame") != null && Hall.Current == null && GameObject.Find("loading") == null);

        Hall.LogIn("seed_lanxin", "654321");
        Boot.Until(() => GameObject.Find("tipPanel") != null);
        Assert.Equal("账号或密码错误", Hall.Text("tipPanel/bg/Text"));

        Hall.LogIn("seed_banned", "123456");
        // The ban end comes from role 100005's SealTime in Unix seconds, shown in local time as
        // yyyy/MM/dd HH:mm:ss.
        var seal = DateTimeOffset.FromUnixTimeSeconds(StandIns.Game.Roles[100005].SealTime).LocalDateTime;
        Assert.Equal("使用外挂，破坏游戏平衡,封号结束时间" + seal.ToString("yyyy/MM/dd HH:mm:ss"), Hall.Box("提示"));
        Player.Execute("click MessageBox/btn_ok");
        // After OK and one second of play, the form is still there and no hall has opened.
        Player.Run(1);
        Assert.NotNull(GameObject.Find("login_record/frame"));
        Assert.Null(Hall.Current);
    }

    [Fact]
    public void LostConnectionReconnectsWithItsCountAndAfterTwentyFailuresReturnsToLogin()
    {
        Hall.Enter("recon01");
        long id = Main.MyUserId;
        var game = StandIns.Game;
        try
        {
            // The first session is kept so the wait below can tell that a new one replaced it.
            var first = game.Roles[id].Session;
            game.Drop(id);
            Player.Execute("click btn_single");
            Boot.Until(() => game.Roles[id].Session != null && game.Roles[id].Session != first);
            Player.Run(1);
            Assert.Null(GameObject.Find("WinReConnect"));
            Assert.NotNull(Hall.Current);

            // While StandIns.Game refuses, the reconnect window shows its attempt count until the
            // game gives up.
            game.Refuse(true);
            game.Drop(id);
            Player.Execute("click btn_single");
            Boot.Until(() => GameObject.Find("WinReConnect/txt_Tip") != null && Regex.IsMatch(Hall.Text("WinReConnect/txt_Tip"), "正在尝试第[1-9]次连接"));
            // Runs unpaced while waiting up to 600 seconds for the box; pacing comes back right
            // after, and again in finally.
            Player.Paced = false;
            Boot.Until(() => GameObject.Find("MessageBox") != null, 600);
            Player.Paced = true;
            Assert.Equal("与服务器断开连接！", Hall.Box("提示"));
            Assert.Null(GameObject.Find("WinReConnect"));
            // Accepting connections again before OK, and again in finally, leaves the server
            // usable for the login form and for later tests.
            game.Refuse(false);
            Player.Execute("click MessageBox/btn_ok");
            Boot.Until(() => GameObject.Find("login_record/frame") != null && Hall.Current == null);
        }
        finally
        {
            Player.Paced = true;
            game.Refuse(false);
        }
    }

    [Fact]
    public void TheHallShowsThePingToTheServer()
    {
        Hall.Enter("ping01");
        Player.Run(3.5f);
        Assert.Matches("^[0-9]+ms$", Hall.Text("wifi/txt_ping"));
        Assert.NotNull(GameObject.Find("wifi/wifi_good"));
        Assert.Null(GameObject.Find("wifi/wifi_not"));
    }

    [Fact]
    public void LoginAndHallOpenersSendTheirEventsToTheApiHost()
    {
        // Cleared first so only this test's events are checked.
        WebHosts.ClearRecords();
        Hall.Enter("event01");
        Player.Execute("click btn_single");
        string user = Main.MyUserId.ToString();
        Boot.Until(() => WebHosts.Events.Any(e => e["event_key"] == "ClickSingleMode"));
        var events = WebHosts.Events;
        Assert.Contains(events, e => e["event_key"] == "EnterUpdater");
        Assert.Contains(events, e => e["event_key"] == "SendLogin");
        Assert.Contains(events, e => e["event_key"] == "RecvLogin");
        Assert.Contains(events, e => e["event_key"] == "ClickSingleMode" && e["user_id"] == user && e["device_id"] != "");
    }

    [Fact]
    public void EscapeAsksTheSdkToExit()
    {
        Boot.Start();
        Boot.Until(() => WindowManager.Inited);
        Player.Execute("key Escape");
        // The exact string the SDK records for the exit call, trailing space included.
        Assert.Equal("sdkExit ", ChannelSDK.Calls.Last());
        Assert.True(Player.QuitRequested);
    }
}
