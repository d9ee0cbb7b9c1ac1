/*
 * Opens message boxes directly once WindowManager is up and clicks their buttons, checking that
 * each click runs the callback set by SetButtonMessage and that the box is gone afterwards.
 */
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class MessageBoxTests
{
    [Fact]
    public void ButtonsCallTheirCallbackAndCloseTheBox()
    {
        Boot.Start();
        Boot.Until(() => WindowManager.Inited);

        string clicked = null;
        MessageBox box = MessageBox.ShowMessageBox("提示", "是否购买该商品吗？", MessageBox.ButtonType.MB_OKCANCEL);
        box.SetButtonMessage(MessageBox.ButtonID.IDOK, () => clicked = "ok");
        box.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, () => clicked = "cancel");
        Player.Execute("click MessageBox/btn_cancel");
        Assert.Equal("cancel", clicked);
        Assert.True(box == null);

        MessageBox only = MessageBox.ShowMessageBox("提示", 0, MessageBox.ButtonType.MB_OKONLY);
        // One frame lets the OK-only box build before the screen dump is searched for a cancel
        // button.
        Player.Frame();
        Assert.DoesNotContain("btn_cancel", Player.Execute("screen"));
        only.SetButtonMessage(MessageBox.ButtonID.IDOK, () => clicked = "ok");
        Player.Execute("click MessageBox/btn_ok");
        Assert.Equal("ok", clicked);
        Assert.True(only == null);
    }
}
