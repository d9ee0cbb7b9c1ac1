/*
 * Fills the rhythm summary panel from the game-end result once the window starts. Start caches the
 * transform, reads the result from the battle singleton, wires the next button and calls
 * RhythmLoad. RhythmLoad writes the hit-quality percentages, the max combo with a record badge, a
 * rank sprite and the battle time. NextClick then opens the SelfCountPersonal window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class SelfCountRhy : Window
{
    Transform myTran;

    PBMessage.PB_GameEndInfo result;
    private void Start()
    {
        // Read once in Start, so Battle.GameBattle.Instance.gameResult must already be set when
        // this window starts.
        result = Battle.GameBattle.Instance.gameResult;
        myTran = transform;
        myTran.Find("Mid/btn_next").GetComponent<Button>().onClick.AddListener(NextClick);

        RhythmLoad();
    }

    private void RhythmLoad()
    {
        double sum = Convert.ToDouble(result.player.height0_num
            + result.player.height2_num
            + result.player.height3_num
            + result.player.height4_num);

        // With no counted hits, dividing would give NaN, so every percentage is shown as 0.00%.
        if (sum == 0)
        {
            myTran.Find("Mid/rhythm_count_panel/account_panel/perfect/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/excellent/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/normal/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = "0.00%";
        }
        else
        {
            // Example: height4=6, height3=2, height2=1, height0=1 gives a sum of 10, so perfect is
            // 0.6 and shows "60.00%".
            double perfect = result.player.height4_num / sum;
            double excellent = result.player.height3_num / sum;
            double common = result.player.height2_num / sum;
            double misstep = 1 - perfect - excellent - common;

            myTran.Find("Mid/rhythm_count_panel/account_panel/perfect/number").GetComponent<Text>().text = perfect.ToString("0.00%");
            myTran.Find("Mid/rhythm_count_panel/account_panel/excellent/number").GetComponent<Text>().text = excellent.ToString("0.00%");
            myTran.Find("Mid/rhythm_count_panel/account_panel/normal/number").GetComponent<Text>().text = common.ToString("0.00%");
            // With no height0 hits the miss figure is shown as 0.00% instead of the computed
            // remainder.
            if (result.player.height0_num == 0)
            {
                myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = "0.00%";
            }
            else
            {
                myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = (1 - perfect - excellent - common).ToString("0.00%");
            }
        }
        myTran.Find("Mid/rhythm_count_panel/account_panel/hit/number").GetComponent<Text>().text = result.player.maxhitnum.ToString();
       
        // The record badge shows only when this battle's max combo is strictly above the stored
        // single-mode best.
        if (result.player.maxhitnum > Model.User.Current.CurrentRole.battleInfo.singlehistory.maxnumclick)
        {
            myTran.Find("Mid/rhythm_count_panel/account_panel/hit/record").gameObject.SetActive(true);
        }
        myTran.Find("Mid/rhythm_count_panel/account_panel/rank/Image").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("battleresult",Config.RhythmItem.GetItem( result.player.clickgrade).rhythm);
        // Hours are fixed at "00". For an integer battletime of 125 this gives "00:02:05".
        myTran.Find("Mid/rhythm_count_panel/account_panel/time/number").GetComponent<Text>().text = "00:" + (result.battletime / 60).ToString().PadLeft(2, '0') + ":" + (result.battletime % 60).ToString().PadLeft(2, '0');
    }

    private void NextClick()
    {
        // Clearing the listeners means later clicks do nothing, so only one follow-up window is
        // created.
        myTran.Find("Mid/btn_next").GetComponent<Button>().onClick.RemoveAllListeners();
        WindowManager.CreateWindow("ui", "self_count_2", typeof(SelfCountPersonal), transform, WindowManager.WindowLayer.NormalUI, null);
    }
}
