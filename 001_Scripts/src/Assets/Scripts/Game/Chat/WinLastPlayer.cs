/*
 * Fills a list of recently met players from the current role's lastPlayer collection by cloning a
 * hidden template row for each entry, or shows the not_have placeholder when the collection is
 * empty. Each row's check button opens a WinPop for that player's roleid.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinLastPlayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
        transform.Find("close").GetComponent<Button>().onClick.AddListener(OnClickClose);
        // With an empty collection, the placeholder is shown, the list is hidden and no rows are
        // cloned.
        if (Model.User.Current.CurrentRole.lastPlayer.Count == 0)
        {
            transform.Find("not_have").gameObject.SetActive(true);
            transform.Find("list_mask").gameObject.SetActive(false);
            return;
        }
        
        transform.Find("not_have").gameObject.SetActive(false);
        transform.Find("list_mask").gameObject.SetActive(true);
        // The template row stays inactive; each clone is parented beside it with
        // worldPositionStays false, so it takes the layout's local placement, and it is activated
        // last.
        GameObject item = transform.Find("list_mask/list/temp").gameObject;
        foreach (Model.Friend f in Model.User.Current.CurrentRole.lastPlayer)
        {
            GameObject o = Object.Instantiate(item);
            o.transform.Find("name").GetComponent<Text>().text = f.rolename;
            // The sprite index is head_icon modulo 14000000 minus one; for example, 14000003 gives
            // index 2, and the result must fall inside iconhead.
            o.transform.Find("head_bg/head").GetComponent<Image>().sprite = Model.IconList.iconhead[f.head_icon % 14000000 - 1];
            o.transform.Find("contact_grade/grade_tag").GetComponent<Text>().text = Config.PlayerLevel.GetItem(f.level).describe;
            // rank is used 1-based, so rank 1 picks iconsmall[0].
            o.transform.Find("contact_grade/grade_icon").GetComponent<Image>().sprite = Model.IconList.iconsmall[Config.PlayerLevel.GetItem(f.level).rank - 1];
            o.transform.Find("contact_grade/grade_stars/grade_star").gameObject.SetActive(true);
            o.transform.Find("contact_grade/grade_stars/Text").gameObject.SetActive(true);
            o.transform.Find("contact_grade/grade_stars/Text").GetComponent<Text>().text = "×" + Config.PlayerLevel.GetItem(f.level).star;
            o.transform.SetParent(item.transform.parent, false);
            // The lambda captures the foreach variable f, and since C# 5 each iteration has its
            // own f, so each button opens its own player.
            o.transform.Find("check").GetComponent<Button>().onClick.AddListener(() => { OnClickCheck(f.roleid); });
            o.SetActive(true);
        }
    }
    private void OnClickCheck(long roleid)
    {
        // The popup is created with no parent, and roleid is set in the creation callback before
        // WinPop.Start reads it.
        WindowManager.CreateWindow("ui", "popwindow", typeof(WinPop), null, WindowManager.WindowLayer.NormalUI, (obj) =>
        {
            WinPop item = obj as WinPop;
            item.roleid = roleid;
        });
    }
	private void OnClickClose()
    {
        Destroy(gameObject);
    }
}
