/*
 * A standalone personal-record panel. On Start it reads the game-end record from the battle
 * singleton, fills four scores with daily-record markers, and builds the kill and killed-by lists
 * from row templates. Its next button destroys the panel. The fill runs once from Start, so the
 * templates it destroys are never needed again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PBMessage;
using Model;

///<summary>
///个人记录面板
///</summary>
public class SelfCountPersonal : MonoBehaviour
{
    /// <summary>
    /// Both are set in Start before RecordUpdata runs, and every lookup below goes through them.
    /// </summary>
    private Transform myTran;
    private PB_GameEndInfo result;

    //计数面板的预设物
    private GameObject mykill_panel;
    private GameObject bekill_panel;

    void Start()
    {
        // Read before RecordUpdata, which uses it at once.
        result = Battle.GameBattle.Instance.gameResult;
        myTran = transform;
        myTran.Find("Mid/btn_next").GetComponent<Button>().onClick.AddListener(NextClick);
        RecordUpdata();
    }

    private void RecordUpdata()
    {
        mykill_panel = myTran.Find("Mid/personal_record_panel/mask/mykill_scoller/mykill_panel/mykill").gameObject;
        bekill_panel = myTran.Find("Mid/personal_record_panel/mask/bekill_scoller/bekill_panel/bekill").gameObject;
        Text[] personalArray = myTran.GetComponentsInChildren<Text>();
        myTran.Find("Mid/personal_record_panel/total_score/Text").GetComponent<Text>().text = result.player.allscore.ToString();
        myTran.Find("Mid/personal_record_panel/volume_score/Text").GetComponent<Text>().text = result.player.score_cube.ToString();
        myTran.Find("Mid/personal_record_panel/hit_score/Text").GetComponent<Text>().text = result.player.score_click.ToString();
        myTran.Find("Mid/personal_record_panel/kill_score/Text").GetComponent<Text>().text = result.player.score_kill.ToString();
        // The marker shows only when the score is strictly greater than the role's stored
        // single-day maximum; ties show nothing.
        if (result.player.allscore > User.Current.CurrentRole.battleInfo.singleday.maxscoreall)
        {
            myTran.Find("Mid/personal_record_panel/total_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_cube > User.Current.CurrentRole.battleInfo.singleday.maxscorerectl)
        {
            myTran.Find("Mid/personal_record_panel/volume_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_click > User.Current.CurrentRole.battleInfo.singleday.maxscoreclickcomb)
        {
            myTran.Find("Mid/personal_record_panel/hit_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_kill > User.Current.CurrentRole.battleInfo.singleday.maxscorekill)
        {
            myTran.Find("Mid/personal_record_panel/kill_score/daily_record").gameObject.SetActive(true);
        }

        GameObject mykill_rank = myTran.Find("Mid/personal_record_panel/mask/mykill_scoller/mykill_panel").gameObject;
        GridLayoutGroup cellSize = mykill_rank.GetComponent<GridLayoutGroup>();
        // Each list is sized to one cell height per entry so its scroll view covers every row; 4
        // entries give 4 cell heights.
        mykill_rank.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize.cellSize.x, cellSize.cellSize.y * result.player.mykill.Count);
        GameObject bekill_rank = myTran.Find("Mid/personal_record_panel/mask/bekill_scoller/bekill_panel").gameObject;
        GridLayoutGroup bekillSize = bekill_rank.GetComponent<GridLayoutGroup>();
        bekill_rank.GetComponent<RectTransform>().sizeDelta = new Vector2(bekillSize.cellSize.x, bekillSize.cellSize.y * result.player.bekill.Count);
        for (int i = 0; i < result.player.mykill.Count; i++)
        {
            // GameObject.Find searches the whole scene for an active object, so an index whose
            // named row already exists is skipped.
            if (GameObject.Find("mykill" + i)) continue;
            GameObject p1 = GameObject.Instantiate(mykill_panel, mykill_rank.transform);
            p1.transform.Find("kill_count/Text").GetComponent<Text>().text = "击杀" + result.player.mykill[i].killnum + "次";
            p1.transform.Find("enemy").GetComponent<Text>().text = result.player.mykill[i].name;
            // Only one head per row is set here: the left head in kill rows and the right head in
            // killed-by rows, both from the current role's own icon.
            p1.transform.Find("leftborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", User.Current.CurrentRole.baseinfo.useicon.ToString());
            p1.transform.SetParent(mykill_rank.transform);
            p1.SetActive(true);
            p1.name = "mykill" + i;
        }
        for (int i = 0; i < result.player.bekill.Count; i++)
        {
            if (GameObject.Find("bekill" + i)) continue;
            GameObject p1 = GameObject.Instantiate(bekill_panel, bekill_rank.transform);
            p1.transform.Find("kill_count/Text").GetComponent<Text>().text = "击杀" + result.player.bekill[i].killnum + "次";
            p1.transform.Find("enemy").GetComponent<Text>().text = result.player.bekill[i].name;
            p1.transform.Find("rightborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", User.Current.CurrentRole.baseinfo.useicon.ToString());
            p1.transform.SetParent(bekill_rank.transform);
            p1.SetActive(true);
            p1.name = "bekill" + i;
        }
        // The templates are destroyed once all rows are cloned; Start calls this method only once.
        Destroy(mykill_panel);
        Destroy(bekill_panel);
    }

    private void NextClick()
    {
        // Listeners are removed before the panel destroys itself, so further clicks before the
        // end-of-frame destroy do nothing.
        myTran.Find("Mid/btn_next").GetComponent<Button>().onClick.RemoveAllListeners();
        Destroy(gameObject);
    }
}
