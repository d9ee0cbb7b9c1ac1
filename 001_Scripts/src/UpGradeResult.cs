/*
 * Shows the rank-change screen after a battle by comparing playerInfo.newlv with
 * Battle.GameBattle.lv_before. Start caches the text and icon nodes, then calls GradeTip for the
 * mode-specific tip and UpGrade for the level name, icon and star slots under body/grade/star. In
 * the star-loss case within the same tier, UpGrade sets starChangeDw, and FixedUpdate then calls
 * StarDown each physics step to fade the lost star. The next button opens a result window chosen
 * by battle type.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;
using System;
public class UpGradeResult : MonoBehaviour
{
    private Transform myTran;
    private Text lv;
    private Text tips;
    private Image lv_image;
    /// <summary>
    /// Game-end data for the local player. It supplies newlv and rank.
    /// </summary>
    private PBMessage.PB_GameEnd_PlayerInfo playerInfo;
    private Transform targetTran;
    private int starNum;
    /// <summary>
    /// Set when a star is lost without leaving the tier. StarDown clears it when the fade finishes.
    /// </summary>
    private bool starChangeDw;
    void Start()
    {
        myTran = transform;
        playerInfo = Battle.GameBattle.Instance.gameResult.player;
        myTran.Find("body/btn_next").GetComponent<Button>().onClick.AddListener(ClickNext);

        lv = myTran.Find("body/body_tittle/body_rate_grade").GetComponent<Text>();
        lv_image = myTran.Find("body/grade/rank").GetComponent<Image>();
        tips = myTran.Find("body/tips").GetComponent<Text>();
        GradeTip();
        UpGrade();
    }
    /// <summary>
    /// Fading runs at FixedUpdate's rate, so its speed follows the physics timestep rather than the
    /// frame rate.
    /// </summary>
    private void FixedUpdate()
    {
        if (starChangeDw)
        {
            StarDown();
        }
    }
    private void UpGrade()
    {
        // Text and icon come from the new level first. The promotion branches below may hide the
        // icon in favour of the effect.
        lv.text = PlayerLevel.GetItem(playerInfo.newlv).describe;
        lv_image.sprite = BundleLoader.LoadAssetSync<Sprite>("playerlevelicon", PlayerLevel.GetItem(playerInfo.newlv).rank.ToString());
        // Rank 8 uses a single star with a "×N" count instead of a row of star slots.
        if (PlayerLevel.GetItem(playerInfo.newlv).rank == 8)
        {
            // Reaching rank 8 from a lower rank hides the plain icon and plays the rank effect,
            // with the new icon swapped in.
            if (PlayerLevel.GetItem(Battle.GameBattle.lv_before).rank < 8)
            {
                lv_image.gameObject.SetActive(false);
                Transform eff = myTran.Find("body/grade/UI_effect_duanwei");
                eff.Find("size/DH_duanwei/01/rank").GetComponent<Image>().sprite =
                    BundleLoader.LoadAssetSync<Sprite>("playerlevelicon", PlayerLevel.GetItem(playerInfo.newlv).rank.ToString());
                eff.gameObject.SetActive(true);
            }

            transform.Find("body/grade/star/star1").gameObject.SetActive(true);
            transform.Find("body/grade/star/star1/star").gameObject.SetActive(true);

             // Moves the star container to a fixed position for the single-star layout.
             transform.Find("body/grade/star").GetComponent<RectTransform>().localPosition = new Vector3(-35f, -88f, 0);
            targetTran = transform.Find("body/grade/star/star1/star");
            GameObject star_num = transform.Find("body/grade/star_num").gameObject;
            star_num.SetActive(true);
            star_num.GetComponent<Text>().text = "×" + PlayerLevel.GetItem(playerInfo.newlv).star;
        }
        else
        {
            #region 段位升级
            if (playerInfo.newlv > Battle.GameBattle.lv_before)
            {
                // Same level name means a star was gained inside the tier.
                if (PlayerLevel.GetItem(playerInfo.newlv).describe == PlayerLevel.GetItem(Battle.GameBattle.lv_before).describe)
                {
                    long tempNum = 0;
                    // Finds the first listjump entry above the previous level's id; the gap to the
                    // entry before it, minus 1, is the slot count. Example: listjump [1,6,11] with
                    // id 7 stops at 11, so 11-6-1 = 4 slots.
                    for (int i = 0; i < PlayerLevel.listjump.Count; i++)
                    {
                        if (PlayerLevel.listjump[i] > PlayerLevel.GetItem(Battle.GameBattle.lv_before).id)
                        {
                            tempNum = PlayerLevel.listjump[i] - PlayerLevel.listjump[i - 1] - 1;
                            break;
                        }
                    }

                    for (int i = 0; i < tempNum; i++)
                    {
                        GameObject star_o = transform.Find("body/grade/star").GetChild(i).gameObject;
                        star_o.SetActive(true);
                        // Slots below the new star count are filled, and the last one plays
                        // UI_effect_star instead of the static star. Example: star=3 fills indices
                        // 0 and 1 statically and animates index 2.
                        if (i < RankItem.GetItem(playerInfo.newlv).star)
                        {
                            if (i == RankItem.GetItem(playerInfo.newlv).star - 1)
                            {
                                star_o.transform.Find("UI_effect_star").gameObject.SetActive(true);
                            }
                            else
                            {
                                star_o.transform.Find("star").gameObject.SetActive(true);
                            }
                        }
                    }
                }
                else if (PlayerLevel.GetItem(playerInfo.newlv).rank > PlayerLevel.GetItem(Battle.GameBattle.lv_before).rank)
                {

                    lv.text = PlayerLevel.GetItem(playerInfo.newlv).describe;

                    lv_image.gameObject.SetActive(false);
                    Transform eff = myTran.Find("body/grade/UI_effect_duanwei");
                    eff.Find("size/DH_duanwei/01/rank").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("playerlevelicon",PlayerLevel.GetItem(playerInfo.newlv).rank.ToString());
                    eff.gameObject.SetActive(true);

                    long tempNum = 0;
                    for (int i = 0; i < PlayerLevel.listjump.Count; i++)
                    {
                        if (PlayerLevel.listjump[i] > PlayerLevel.GetItem(Battle.GameBattle.lv_before).id)
                        {
                            tempNum = PlayerLevel.listjump[i] - PlayerLevel.listjump[i - 1] - 1;
                            break;
                        }
                    }
                    for (int i = 0; i < tempNum; i++)
                    {
                        GameObject star_o = transform.Find("body/grade/star").GetChild(i).gameObject;
                        star_o.SetActive(true);
                    }
                }
                else
                {
                    long tempNum = 0;
                    for (int i = 0; i < PlayerLevel.listjump.Count; i++)
                    {
                        if (PlayerLevel.listjump[i] > PlayerLevel.GetItem(Battle.GameBattle.lv_before).id)
                        {
                            tempNum = PlayerLevel.listjump[i] - PlayerLevel.listjump[i - 1] - 1;
                            break;
                        }
                    }

                    for (int i = 0; i < tempNum; i++)
                    {
                        GameObject star_o = transform.Find("body/grade/star").GetChild(i).gameObject;
                        star_o.SetActive(true);
                    }
                }
            }
            #endregion
            #region 段位跌落
            else if (playerInfo.newlv < Battle.GameBattle.lv_before)
            {
                // On a drop, the slot count comes from the new level's tier.
                long tempNum = 0;
                for (int i = 0; i < PlayerLevel.listjump.Count; i++)
                {
                    if (PlayerLevel.listjump[i] > PlayerLevel.GetItem(playerInfo.newlv).id)
                    {
                        tempNum = PlayerLevel.listjump[i] - PlayerLevel.listjump[i - 1] - 1;
                        break;
                    }
                }
                // Inside the same tier, the stars held before are filled in, and the flag then
                // fades the one now lost.
                if (RankItem.GetItem(playerInfo.newlv).describe == RankItem.GetItem(Battle.GameBattle.lv_before).describe)
                {
                    for (int i = 0; i < tempNum; i++)
                    {
                        GameObject star_o = transform.Find("body/grade/star").GetChild(i).gameObject;
                        star_o.SetActive(true);
                        if (i < RankItem.GetItem(Battle.GameBattle.lv_before).star)
                        {
                            star_o.transform.Find("star").gameObject.SetActive(true);                        
                        }
                    }
                    starChangeDw = true;
                }
                else
                {
                    // Dropping into another tier shows every slot filled.
                    for (int i = 0; i < tempNum; i++)
                    {
                        GameObject star_o = transform.Find("body/grade/star").GetChild(i).gameObject;
                        star_o.SetActive(true);
                        star_o.transform.Find("star").gameObject.SetActive(true);
                    }
                }
            }
            #endregion
            #region 段位保持
            else if (playerInfo.newlv == Battle.GameBattle.lv_before)
            {
                // Unchanged level: slots for the tier, with the first star-count of them filled.
                long tempNum = 0;
                for (int i = 0; i < PlayerLevel.listjump.Count; i++)
                {
                    if (PlayerLevel.listjump[i] > PlayerLevel.GetItem(playerInfo.newlv).id)
                    {
                        tempNum = PlayerLevel.listjump[i] - PlayerLevel.listjump[i - 1] - 1;
                        break;
                    }
                }

                for (int i = 0; i < tempNum; i++)
                {
                    GameObject star_o = transform.Find("body/grade/star").GetChild(i).gameObject;
                    star_o.SetActive(true);
                    if (i < RankItem.GetItem(playerInfo.newlv).star)
                    {
                        star_o.transform.Find("star").gameObject.SetActive(true);
                    }
                }
            }
            #endregion
        }
        

    }


    /// <summary>
    /// Targets the last star held before the battle (old star count minus 1). Each call moves its
    /// colour 5% toward transparent white. Because the alpha test uses the colour read before this
    /// step, starting from alpha 1 it stops after about 90 calls (0.95^90 ≈ 0.01), then snaps to
    /// fully transparent and clears the flag.
    /// </summary>
    private void StarDown()
    {
        int starIndex = (int)PlayerLevel.GetItem(Battle.GameBattle.lv_before).star-1;
        Transform star_tran = myTran.Find("body/grade/star").GetChild(starIndex);
        Color color = star_tran.Find("star").GetComponent<Image>().color;
        star_tran.Find("star").GetComponent< Image>().color = Color.Lerp(color,new Color32(255,255,255,0), 0.05f);
        if (color.a <= 0.01f)
        {
            star_tran.Find("star").GetComponent<Image>().color = new Color32(255, 255, 255, 0);
            starChangeDw = false;
        }
    }
    /// <summary>
    /// The tip uses the previous level's name, the player's rank and one of three endings: star
    /// gained, no star lost, or star lost. Battle types other than Single and Group leave the tip
    /// text unchanged.
    /// </summary>
    private void GradeTip()
    {
        RankItem lv = RankItem.GetItem(Battle.GameBattle.lv_before);
        if (Battle.GameBattle.battleType == Battle.BattleType.Single)
        {
            if (playerInfo.newlv > Battle.GameBattle.lv_before)
            {
                tips.text = "限时模式，" + lv.describe + "段位个人排名第" + playerInfo.rank + "星级+1~~";
            }
            else if (playerInfo.newlv == Battle.GameBattle.lv_before)
            {
                tips.text = "限时模式，" + lv.describe + "段位个人排名第" + playerInfo.rank + "不会损失星级~~";
            }
            else
            {
                tips.text = "限时模式，" + lv.describe + "段位个人排名第" + playerInfo.rank + "星级-1~~";
            }
        }
        else if (Battle.GameBattle.battleType == Battle.BattleType.Group)
        {
            if (playerInfo.newlv > Battle.GameBattle.lv_before)
            {
                tips.text = "团队模式，" + lv.describe + "段位小队排名第" + playerInfo.rank + "星级+1~~";
            }
            else if (playerInfo.newlv == Battle.GameBattle.lv_before)
            {
                tips.text = "团队模式，" + lv.describe + "段位小队排名第" + playerInfo.rank + "不会损失星级~~";
            }
            else
            {
                tips.text = "团队模式，" + lv.describe + "段位小队排名第" + playerInfo.rank + "星级-1~~";
            }
        }
    }
    /// <summary>
    /// Removes its own listener so a second click cannot open another window.
    /// </summary>
    private void ClickNext()
    {
        myTran.Find("body/btn_next").GetComponent<Button>().onClick.RemoveAllListeners();

        // Single and Local go to ResultCountManager, and Group goes to GroupCountManager. Any
        // other type opens nothing.
        if (Battle.GameBattle.battleType == Battle.BattleType.Single || Battle.GameBattle.battleType == Battle.BattleType.Local)
        {
            WindowManager.CreateWindow("ui", "result_count", typeof(ResultCountManager), transform, WindowManager.WindowLayer.NormalUI, null);
        }
        else if (Battle.GameBattle.battleType == Battle.BattleType.Group)
        {
            WindowManager.CreateWindow("ui", "group_count", typeof(GroupCountManager), transform, WindowManager.WindowLayer.NormalUI, null);
        }

    }
}
