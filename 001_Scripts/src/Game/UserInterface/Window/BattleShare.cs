/*
 * Shares a finished battle. The share button reads the local player's rank and total score from
 * the current battle result, sends them with the app page address to the share SDK, then closes
 * the window.
 */
using ShareSDK.Bridge;
using UnityEngine;
using UnityEngine.UI;

// 战斗结果分享: 把本局的名次和得分交给分享 SDK
public class BattleShare : Window
{
    void Start()
    {
        transform.Find("bg/share").GetComponent<Button>().onClick.AddListener(() =>
        {
            PBMessage.PB_GameEnd_PlayerInfo player = Battle.GameBattle.Instance.gameResult.player;
            ShareSDKBridge.Share("勇士冲冲冲", string.Format("我在勇士冲冲冲里获得第{0}名, 得分{1}!", player.rank, player.allscore), Main.GetAppPageAddress());
            Destroy(gameObject);
        });
        transform.Find("bg/close").GetComponent<Button>().onClick.AddListener(() => { Destroy(gameObject); });
    }
}
