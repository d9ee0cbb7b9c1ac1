/*
 * Shows one loading screen driven by a static progress value. The most recently awakened instance
 * registers itself. Each set of value moves its Slider child, and the screen hides once value
 * reaches 1 or more. A value set before any instance exists is stored, but it is overwritten by
 * Show's reset.
 */
using UnityEngine;
using UnityEngine.UI;

// 加载界面: value 到 1 时隐藏
public class UILoading : MonoBehaviour
{
    private static UILoading Instance;
    private static float _value;

    public static float value
    {
        get { return _value; }
        set
        {
            _value = value;
            if (Instance)
                Instance.Refresh();
        }
    }

    void Awake()
    {
        Instance = this;
        Show();
    }

    public void Show()
    {
        _value = 0;
        gameObject.SetActive(true);
        Refresh();
    }

    private void Refresh()
    {
        Transform slider = transform.Find("Slider");
        if (slider && slider.GetComponent<Slider>())
            slider.GetComponent<Slider>().value = _value;
        if (_value >= 1)
            gameObject.SetActive(false);
    }
}
