/*
 * Result screen shown after a battle. Start calls show once, which finds the result text fields,
 * clears them, sets a tip about music speed, and binds the back and again buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using PBMessage;
using Battle;
using Model;


/// <summary>
/// 游戏结算页面
/// </summary>
public class WinReportSelfPlay : Window {

    Text rateGradeText;                             //比率等级文本
    Text areaText;                                  //达成变量
    Text endtimeText;                               //时间变量
    Text getAwardText;                              //奖励变量
    Text fromLlegendaryText;                        //传奇关卡奖励
    Text tipsText;                                  //对游戏速度的解释

    // Use this for initialization
    void Start () {
        show();
    }

    public WinReportSelfPlay() {
    }

    private void show() {       
        PB_GameEnd_PlayerInfo player = GameBattle.Instance.gameResult.player;

        rateGradeText = transform.Find("body_rate_bg/body_rate_grade").GetComponent<Text>();
        rateGradeText.text = "";

        areaText = transform.Find("body_settle_bg/body_settle/area/num").GetComponent<Text>();
        areaText.text = "";

        endtimeText = transform.Find("body_settle_bg/body_settle/time_bg/num").GetComponent<Text>();
        endtimeText.text = "";

        getAwardText = transform.Find("body_settle_bg/body_settle/get_award/num").GetComponent<Text>();
        getAwardText.text = "";

        fromLlegendaryText = transform.Find("body_settle_bg/body_settle/get_from_legendary/num").GetComponent<Text>();
        fromLlegendaryText.text = "";

        tipsText = transform.Find("tips").GetComponent<Text>();
        tipsText.text = "TIPS："+ "中速、快速、极速只是说音乐速度，不是人物速度哟！";        

        // Listeners are added without clearing first because show only runs once, from Start.
        transform.Find("btn_back").GetComponent<Button>().onClick.AddListener(delegate { OnClickBack(); });
        transform.Find("btn_again").GetComponent<Button>().onClick.AddListener(delegate { OnClickRePlayGame(); });
    }

    void OnClickBack() {
        // Closes the game through GameBattle before removing this window.
        GameBattle.Instance.GameClose();
        Destroy(gameObject);
    }

    //再来一局
    void OnClickRePlayGame() {
    }

}
