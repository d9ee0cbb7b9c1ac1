// Stand-in for the Unity engine: UnityEngine.UI components (they keep their state and fire their events; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        internal Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        internal string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;

        // plain metrics: a CJK character is fontSize wide, any other character half of it; a line is 1.2 fontSize high
        float Width(string line) { float w = 0; foreach (var ch in line) w += ch >= 0x2E80 ? fontSize : fontSize * 0.5f; return w; }
        string Plain => System.Text.RegularExpressions.Regex.Replace(m_Text, "<[^>]+>", "");
        /// <summary>
        /// Sizes come from the character-count estimate above, with rich-text tags removed. For
        /// height, each line wraps by the ratio of its width to the box width rather than at word
        /// breaks. Unity instead measures with the font's own glyph metrics.
        /// </summary>
        public virtual float preferredWidth { get { float w = 0; foreach (var l in Plain.Split('\n')) w = Math.Max(w, Width(l)); return w; } }
        public virtual float preferredHeight
        {
            get
            {
                float box = rectTransform.sizeDelta.x; int lines = 0;
                foreach (var l in Plain.Split('\n'))
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && box > 0 ? Math.Max(1, (int)Math.Ceiling(Width(l) / box)) : 1;
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        internal bool Usable => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        internal void Press() { if (Usable) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        [NonSerialized] bool groupResolved;
        internal bool m_IsOn;
        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        // without an explicit group, a Toggle belongs to the ToggleGroup of its nearest ancestor (views cannot link fields)
        public ToggleGroup group
        {
            get
            {
                // A Toggle with no group set stays ungrouped in Unity. This stub instead searches
                // up the ancestors once and caches the result, so later parent changes are not
                // picked up.
                if (m_Group == null && !groupResolved)
                {
                    groupResolved = true;
                    for (var t = transform.parent; t != null && m_Group == null; t = t.parent) m_Group = t.GetComponent<ToggleGroup>();
                }
                return m_Group;
            }
            set { m_Group?.registered.Remove(this); m_Group = value; groupResolved = true; value?.registered.Add(this); }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            var g = group;
            if (!value && g != null && !g.allowSwitchOff && isActiveAndEnabled && !g.AnyOtherOn(this)) return;
            m_IsOn = value;
            if (value && g != null && isActiveAndEnabled) g.TurnOthersOff(this);
            if (notify) m_OnValueChanged.Invoke(value);
        }
        internal void Press()
        {
            if (!Usable) return;
            var g = group;
            if (m_IsOn && g != null && !g.allowSwitchOff) return;
            isOn = !m_IsOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff { get; set; }
        [NonSerialized] internal readonly List<Toggle> registered = new List<Toggle>();
        /// <summary>
        /// Unity's ToggleGroup counts only the toggles registered with it. This stub also counts
        /// every child Toggle, including inactive ones, whose group resolves to this group.
        /// </summary>
        List<Toggle> Members()
        {
            var l = new List<Toggle>();
            foreach (var t in GetComponentsInChildren<Toggle>(true)) if (t.group == this) l.Add(t);
            foreach (var t in registered) if (t && t.group == this && !l.Contains(t)) l.Add(t);
            return l;
        }
        internal bool AnyOtherOn(Toggle except) { foreach (var t in Members()) if (t != except && t.isActiveAndEnabled && t.m_IsOn) return true; return false; }
        internal void TurnOthersOff(Toggle on) { foreach (var t in Members()) if (t != on && t.m_IsOn) { t.m_IsOn = false; t.onValueChanged.Invoke(false); } }
        public bool AnyTogglesOn() { foreach (var t in Members()) if (t.m_IsOn && t.isActiveAndEnabled) return true; return false; }
        public void SetAllTogglesOff()
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in Members()) t.isOn = false;
            allowSwitchOff = keep;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        internal float m_Value, m_Min, m_Max = 1f;
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_Min; set { m_Min = value; Set(m_Value); } }
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }
        void Set(float v)
        {
            v = Mathf.Clamp(v, Math.Min(m_Min, m_Max), Math.Max(m_Min, m_Max));
            if (v == m_Value) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        internal string m_Text = "";
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        internal bool isFocused;
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (value == m_Text) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
        public void ActivateInputField() => isFocused = true;
        internal void EndEdit() { isFocused = false; m_OnEndEdit.Invoke(m_Text); }
    }

    public class ScrollRect : MonoBehaviour { public RectTransform content { get; set; } }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
    }
    public class Outline : Shadow { }
    /// <summary>
    /// These layout components have no behavior in this stub: no child is arranged and nothing is
    /// resized. In Unity, layout groups position their children and ContentSizeFitter resizes its
    /// own RectTransform.
    /// </summary>
    public class GridLayoutGroup : MonoBehaviour { public Vector2 cellSize { get; set; } = new Vector2(100, 100); }
    public class VerticalLayoutGroup : MonoBehaviour { }
    public class ContentSizeFitter : MonoBehaviour { }
}
