/*
 * Checks the hall's graphic settings, button layout and share windows by clicking through them.
 * OpenFromSet opens the settings window and one of its sub-windows. Quality settings, stored
 * preferences and the SDK channel environment variable persist across tests, so tests that change
 * quality or the channel restore them in finally blocks.
 */
using System;
using System.Threading;
using ShareSDK.Bridge;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The hall's settings (graphic settings, button layout) and share windows.
public class SettingsShareTests
{
    static void OpenFromSet(string button, string window)
    {
        // The sub-window button lies inside the settings window, so set must be opened first.
        Player.Execute("click right/set");
        Player.Execute("click bg/" + button);
        Boot.Until(() => GameObject.Find(window) != null);
    }

    /// <summary>
    /// Reads the layout positions that the layout window saves to player preferences.
    /// </summary>
    static float Pref(string key) => PlayerPrefs.GetFloat(key);

    [Fact]
    public void GraphicTogglesSetQualityAndSwitchesShowFpsAndAutoChangeStepsDown()
    {
        try
        {
            Hall.Enter();
            OpenFromSet("graphic", "graphicsettings");
            Assert.Null(GameObject.Find("FPS/Text"));
            foreach (string t in new[] { "toggle_quality/button_low", "toggle_AA/button_4x", "toggle_vsync/button_disable", "toggle_texture/button_half",
                "toggle_shadows/button_high", "toggle_realtime_light", "toggle_realtime_reflection", "toggle_fps" })
                Player.Execute("click " + t);
            Assert.Equal((int)GraphicSettings.Level.Low, QualitySettings.GetQualityLevel());
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
            Assert.False(Battle.GameBattle.Switches["Light"]);
            Assert.False(QualitySettings.realtimeReflectionProbes);
            Boot.Until(() => GameObject.Find("FPS/Text") != null && Hall.Text("FPS/Text").StartsWith("FPS:"));

            // a slow phone (about 14 frames a second): auto change steps the quality down
            Player.Execute("click toggle_quality/button_high");
            Player.Execute("click toggle_auto_change");
            // Sleeping 70 ms per frame gives about 14 frames a second; at most 60 frames, roughly
            // 4.2 seconds, are allowed for auto change to react.
            for (int i = 0; i < 60 && QualitySettings.GetQualityLevel() >= (int)GraphicSettings.Level.High; i++)
            {
                Thread.Sleep(70);
                Player.Frame();
            }
            // Auto change steps down one level, from High to Medium, and the quality toggle
            // follows it.
            Assert.Equal((int)GraphicSettings.Level.Medium, QualitySettings.GetQualityLevel());
            Assert.True(GameObject.Find("toggle_quality/button_medium").GetComponent<UnityEngine.UI.Toggle>().isOn);
        }
        finally
        {
            // Resets global graphic state so later tests do not inherit low quality, the FPS
            // counter or auto change.
            GraphicSettings.EnableAutoChange(false);
            GraphicSettings.EnableFPS(false);
            GraphicSettings.EnableRealtimeLight(true);
            GraphicSettings.SetQuality(GraphicSettings.Level.Medium);
            GraphicSettings.SetVSync(1);
        }
    }

    [Fact]
    public void LayoutDragSavesPositionsKeepsThemOnScreenAndRestoresDefaults()
    {
        Hall.Enter();
        OpenFromSet("layout", "setup");
        Player.Execute("drag leftdown 100 50");
        Player.Execute("drag skillbtn -60 30");
        Player.Execute("click setup/save");
        Assert.Null(GameObject.Find("setup"));
        // The defaults (-394, -151) and (394, -151) plus the drags (100, 50) and (-60, 30) give
        // (-294, -101) and (334, -121).
        Assert.Equal(new[] { -294f, -101f, 334f, -121f }, new[] { Pref("customX"), Pref("customY"), Pref("custom_skillX"), Pref("custom_skillY") });

        Player.Execute("click bg/layout");          // the settings window stays open under the layout
        Boot.Until(() => GameObject.Find("setup") != null);
        Assert.Equal(-294f, Boot.Find("setup/bg/leftdown").localPosition.x);
        Player.Execute("drag leftdown -1000 0");
        // Dragging -1000 from -294 would reach -1294, but the position is held at -590 to keep the
        // control on screen.
        Assert.Equal(-590f, Boot.Find("setup/bg/leftdown").localPosition.x);
        Player.Execute("click setup/restore");
        Player.Execute("click setup/save");
        // Restore returns both controls to their defaults, which are saved again.
        Assert.Equal(new[] { -394f, -151f, 394f, -151f }, new[] { Pref("customX"), Pref("customY"), Pref("custom_skillX"), Pref("custom_skillY") });
    }

    [Fact]
    public void TheCustomLayoutChosenInSettingsReachesABattleAfterANewLogin()
    {
        Hall.Enter("layout1");
        OpenFromSet("layout", "setup");
        Player.Execute("drag leftdown 100 50");
        Player.Execute("click setup/save");
        Player.Execute("click layouts/custom");
        Player.Execute("click set/bg/close");
        Assert.Null(GameObject.Find("set/bg"));

        // The layout seen in battle must therefore come from the login reply, not from local
        // files.
        Hall.Enter("layout1");                      // a new persistent data folder: the choice comes from the login reply
        Player.Execute("click Center/btn_local");
        Boot.Until(() => Battle.GameBattle.Instance != null && Battle.GameBattle.Instance.isGaming, 30);
        Assert.Equal(new Vector3(-294, -101, 0), Boot.Find("uitouchcontrol/direction").localPosition);
    }

    [Fact]
    public void ShareHandsTheChannelsPageToTheShareSdk()
    {
        Environment.SetEnvironmentVariable("GAME_SDK_CHANNEL", "android_yyb");
        try
        {
            Hall.Enter();
            Player.Execute("click right/share");
            Boot.Until(() => GameObject.Find("share/bg/share") != null);
            int shared = ShareSDKBridge.Shared.Count;
            Player.Execute("click share/bg/share");
            // One click hands exactly one page to the share SDK and closes the share window.
            Assert.Equal(shared + 1, ShareSDKBridge.Shared.Count);
            Assert.Equal("http://android.myapp.com/myapp/detail.htm?apkName=com.tencent.tmgp.ysccc", ShareSDKBridge.LastShared.url);
            Assert.Null(GameObject.Find("share/bg"));
        }
        finally
        {
            // Clears the channel so other tests see no SDK channel.
            Environment.SetEnvironmentVariable("GAME_SDK_CHANNEL", null);
        }
    }

    [Fact]
    public void VivoHallHidesTheShareButton()
    {
        Environment.SetEnvironmentVariable("GAME_SDK_CHANNEL", "android_vivo");
        try
        {
            Hall.Enter();
            Assert.NotNull(GameObject.Find("hall/right/set"));
            // With this channel the hall keeps the settings button but has no share button.
            Assert.Null(GameObject.Find("hall/right/share"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SDK_CHANNEL", null);
        }
    }
}
