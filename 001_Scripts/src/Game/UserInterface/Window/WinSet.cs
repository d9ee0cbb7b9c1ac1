/*
 * Keeps settings in PlayerPrefs. The music toggle writes BattleAudioSwitch and pauses or resumes
 * the audio listener at once. The chosen layout index is stored as TogInt and turned into control
 * and skill pad positions only when the window closes.
 */
using Net;
using PBMessage;
using UnityEngine;
using UnityEngine.UI;

// 设置: 背景音乐开关, 按键布局 (默认/左右互换/自定义, 同 WinLogin.SettingChange), 打开画质设置和自定义布局;
// 关闭时保存布局并发给服务器 (20120), 下次登录由 WinLogin.SettingChange 取回
public class WinSet : Window
{
    /// <summary>
    /// The array index is the TogInt value and one less than the btntype sent to the server, so the
    /// order must not change.
    /// </summary>
    static readonly string[] layouts = { "bg/layouts/default", "bg/layouts/mirrored", "bg/layouts/custom" };

    void Start()
    {
        transform.Find("bg/graphic").GetComponent<Button>().onClick.AddListener(() =>
        {
            WindowManager.CreateWindow("ui", "graphicsettings", typeof(GraphicSettings), null, WindowManager.WindowLayer.NormalUI);
        });
        transform.Find("bg/layout").GetComponent<Button>().onClick.AddListener(() =>
        {
            WindowManager.CreateWindow("ui", "setup", typeof(SetUp), null, WindowManager.WindowLayer.NormalUI);
        });
        transform.Find("bg/close").GetComponent<Button>().onClick.AddListener(OnClickClose);

        Toggle music = transform.Find("bg/music").GetComponent<Toggle>();
        music.isOn = PlayerPrefs.GetInt("BattleAudioSwitch", 1) == 1;
        music.onValueChanged.AddListener((on) =>
        {
            PlayerPrefs.SetInt("BattleAudioSwitch", on ? 1 : 0);
            AudioListener.pause = !on;
        });
        // Turns on the toggle for the saved layout, which defaults to index 0 (default layout).
        transform.Find(layouts[PlayerPrefs.GetInt("TogInt", 0)]).GetComponent<Toggle>().isOn = true;
    }

    void OnClickClose()
    {
        int tog = System.Array.FindIndex(layouts, (path) => transform.Find(path).GetComponent<Toggle>().isOn);
        float x = PlayerPrefs.GetFloat("customX", -394), y = PlayerPrefs.GetFloat("customY", -151);
        float skillx = PlayerPrefs.GetFloat("custom_skillX", 394), skilly = PlayerPrefs.GetFloat("custom_skillY", -151);
        PlayerPrefs.SetInt("TogInt", tog);
        // Example: layout 0 puts the control pad at (-394,-151) and the skill pad at (394,-151),
        // and layout 1 swaps the x values. Layout 2 uses the saved custom positions, which default
        // to those of layout 0.
        PlayerPrefs.SetFloat("ConPosX", tog == 0 ? -394 : tog == 1 ? 394 : x);
        PlayerPrefs.SetFloat("ConPosY", tog == 2 ? y : -151);
        PlayerPrefs.SetFloat("SkillPosX", tog == 0 ? 394 : tog == 1 ? -394 : skillx);
        PlayerPrefs.SetFloat("SkillPosY", tog == 2 ? skilly : -151);
        // The saved custom positions are sent whatever layout is chosen, so they survive switching
        // to a preset; btntype is 1-based.
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SAVESETTING_REQUEST, new PB_SettingInfo
        {
            btnx = x,
            btny = y,
            musicswitch = PlayerPrefs.GetInt("BattleAudioSwitch", 1),
            btntype = tog + 1,
            skillx = skillx,
            skilly = skilly,
        }));
        Destroy(gameObject);
    }
}
