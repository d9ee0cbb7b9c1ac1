/*
 * Styles a text box. InitData hands in the background image, text and root object, and the
 * chainable setters then change the background sprite, size, text layout and z layer. InitData
 * must run before the other methods, because they use those references directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetWindowTyle : MonoBehaviour {
    private Image bg;
    private Text text;
    private GameObject newobj;
    private float destroyTime = 0;
    Vector2 defwh = new Vector2(500, 300);
    /// <summary>
    /// none leaves the background unchanged.
    /// </summary>
    public enum WindowBgTyle {
        none,
        BOX1
    }

    // Use this for initialization
    void Start() {

    }
    public void InitData(Image bg, Text text,GameObject newobj, float destroyTime) {
        this.bg = bg;
        this.text = text;
        this.newobj = newobj;
        this.destroyTime = destroyTime;
    }

    /// <summary>
    /// Writes the layer into the local z of the RectTransform; x and y stay the same.
    /// </summary>
    public void SetLayer(int layer) {
        Vector3 vector = this.gameObject.GetComponent<RectTransform>().localPosition;
        vector.z = layer;
        this.gameObject.GetComponent<RectTransform>().localPosition = vector;
    }

    public SetWindowTyle SetText(string txt) {
        text.text = txt;
        return this;
    }
    /// <summary>
    /// BOX1 borrows the sprite of the "savebg/box1" child under newobj. If that sprite is null, the
    /// background is left alone; otherwise it is also resized to the default 500×300.
    /// </summary>
    public SetWindowTyle SetWindowBg(SetWindowTyle.WindowBgTyle type) {
        if (type == WindowBgTyle.none) return this;
        Sprite sprite = null;
        if (type == WindowBgTyle.BOX1) {
            sprite = this.newobj.transform.Find("savebg/box1").GetComponent<Image>().sprite;
        }
        if (sprite) SetWindowBg(sprite);
        return this;
    }
    public SetWindowTyle SetWindowBg(Sprite sprite) {
        bg.sprite = sprite;
        SetWindowBgWH(defwh);
        return this;
    }
    public SetWindowTyle SetWindowBglocalPosition(Vector3 vector3) {
        bg.transform.localPosition = vector3;
        return this;
    }
    /// <summary>
    /// The layout components are turned off so they do not override the fixed size. The text keeps
    /// a 10-unit margin on each side, so 500×300 gives 480×280, and the text style is reset to its
    /// defaults.
    /// </summary>
    public SetWindowTyle SetWindowBgWH(Vector2 vector2) {
        //宽度固定后 这2个都要去除
        ContentSizeFitter csf = bg.GetComponent<ContentSizeFitter>();
        if (csf) {
            csf.enabled = false;
        }
        VerticalLayoutGroup vlg = bg.GetComponent<VerticalLayoutGroup>();
        if (vlg) {
            vlg.enabled = false;
        }
        bg.rectTransform.localPosition = Vector3.zero;
        bg.rectTransform.sizeDelta = vector2;
        text.rectTransform.localPosition = Vector3.zero;
        text.rectTransform.sizeDelta = new Vector2(vector2.x-20, vector2.y-20);
        SetWindowTextTyle();
        return this;
    }
    public SetWindowTyle SetWindowTextTyle(TextAnchor textAnchor = TextAnchor.MiddleCenter, int fontsize = 20) {
        text.alignment = textAnchor;

        text.horizontalOverflow = HorizontalWrapMode.Wrap;
        // Text wraps horizontally and is cut off vertically, so long text does not grow past the
        // box.
        text.verticalOverflow = VerticalWrapMode.Truncate;
        return this;
    }

    /// <summary>
    /// Destroys newobj only when destroyTime is zero or less; with a positive destroyTime the call
    /// returns without doing anything.
    /// </summary>
    public void CloseWindow() {
        if (destroyTime > 0) {
            return;
        }
        if (newobj) {
            GameObject.Destroy(newobj);
        }
    }
}
