/*
 * A Text that strips <a href=name>label</a> tags and raises onHrefClick with the name of the link
 * that was tapped. GetOutputText runs the regex over the raw text, rebuilds the visible string and
 * records each link's character span in it. Both the width estimate and the click mapping work
 * from that rebuilt string and treat every character as fontSize wide.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LinkImageTextSpace
{
}

// 带超链接的文本: <a href=名字>文字</a>, 点击文字时 onHrefClick(名字)
public class LinkImageText : Text, IPointerClickHandler
{
    public class HrefClickEvent : UnityEvent<string> { }

    private class HrefInfo
    {
        public int startIndex;
        public int endIndex;
        public string name;
    }

    /// <summary>
    /// Group 1 is the name, which has no '&gt;', newline or whitespace; group 2 is the label,
    /// matched lazily up to the first &lt;/a&gt;. Singleline lets a label span newlines.
    /// </summary>
    private static readonly Regex s_HrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

    public HrefClickEvent onHrefClick = new HrefClickEvent();

    //去掉标签后的文字和其中的链接位置
    private string GetOutputText(List<HrefInfo> hrefs)
    {
        string output = string.Empty;
        int indexText = 0;
        foreach (Match match in s_HrefRegex.Matches(text))
        {
            output += text.Substring(indexText, match.Index - indexText);
            HrefInfo href = new HrefInfo();
            // Spans are indexes into the stripped output, with the end exclusive: "ab<a
            // href=x>cd</a>e" gives "abcde" and a link over 2..4.
            href.startIndex = output.Length;
            href.name = match.Groups[1].Value;
            output += match.Groups[2].Value;
            href.endIndex = output.Length;
            hrefs.Add(href);
            indexText = match.Index + match.Length;
        }
        return output + text.Substring(indexText);
    }

    //显示出来的文字宽度
    public float getWidthTrue()
    {
        // This is visible characters times fontSize, the same per-character width that
        // OnPointerClick assumes.
        return GetOutputText(new List<HrefInfo>()).Length * fontSize;
    }

    //点击位置的 x 从文字左边算起, 每个字 fontSize 宽
    public void OnPointerClick(PointerEventData eventData)
    {
        List<HrefInfo> hrefs = new List<HrefInfo>();
        GetOutputText(hrefs);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPos);
        // The Max keeps a fontSize of 0 from dividing by zero. For example, a tap 50 units from
        // the left edge with fontSize 20 gives index 2.
        int index = (int)((localPos.x - rectTransform.rect.xMin) / Mathf.Max(1, fontSize));
        foreach (HrefInfo href in hrefs)
        {
            // With exactly one link, a tap anywhere on the text fires it, even outside its span.
            if (hrefs.Count == 1 || (index >= href.startIndex && index < href.endIndex))
            {
                onHrefClick.Invoke(href.name);
                return;
            }
        }
    }
}
