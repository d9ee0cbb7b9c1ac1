using UnityEngine;
using UnityEngine.UI;

// 设置: 打开画质设置和按键布局
public class WinSet : Window
{
    void Start()
    {
        transform.Find("bg/graphic").GetComponent<Button>().onClick.AddListener(() =>
        {
            WindowManager.CreateWindow("ui", "graphicsettings", typeof(GraphicSettings), transform, WindowManager.WindowLayer.NormalUI);
        });
        transform.Find("bg/layout").GetComponent<Button>().onClick.AddListener(() =>
        {
            WindowManager.CreateWindow("ui", "setup", typeof(SetUp), transform, WindowManager.WindowLayer.NormalUI);
        });
        transform.Find("bg/close").GetComponent<Button>().onClick.AddListener(() => { Destroy(gameObject); });
    }
}
