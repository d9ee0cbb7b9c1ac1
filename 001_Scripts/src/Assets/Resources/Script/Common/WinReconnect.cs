/*
 * Shows a network-error reconnect tip; setReconnectCount rewrites it with the attempt number,
 * which needs Start to have found the text first.
 */
using UnityEngine;
using UnityEngine.UI;
class WinReconnect : MWindow
{
    private Transform myTran;
    private Text reconnectTip;
    private int reconnectCount = 1;
    void Start()
    {
        myTran = transform;
        reconnectTip = myTran.Find("txt_Tip").GetComponent<Text>();
        reconnectTip.text = string.Format("网络错误，正在尝试连接");
    }

    public void setReconnectCount(int num)
    {
        reconnectCount = num;
        reconnectTip.text = string.Format("网络错误，正在尝试第{0}次连接", reconnectCount);
    }
}
