/*
 * Drives the in-battle rhythm feedback overlay. Awake publishes the instance through m_Instance.
 * Start caches and hides the effect nodes and the center panel, then subscribes to messenger
 * events: game start and the local player's relive show the panel, and the local player's death
 * hides it. SetShowRhythmText shows one judgment effect, which a one-second coroutine hides.
 * setBattleRhythm and EndBattleRhythm toggle the looping effect, and OnDestroy drops the
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PBMessage;

public class WinBattleRhythm : Window {


    /// <summary>
    /// Points to the most recently awakened instance.
    /// </summary>
    public static WinBattleRhythm m_Instance = null;

    private float battleRhythmTime = 0;
    private delegate void battleRhythmResult(BattleRhythmResult result);
    private battleRhythmResult battleRhythmResultHandle;

    int Index = 0;
    int SaveIndex = 0;
    private float rhythmEndCount = 0;
    public Transform myTran;

    public Transform eff_missStep;
    public Transform eff_Perfect;
    public Transform eff_Excellent;
    public Transform eff_Common;
    public Transform eff_click;
    /// <summary>
    /// The judgment effect currently shown; CloseClickEff hides it.
    /// </summary>
    Transform currshowEff;

    Coroutine coroutineCloseClickEff;



    Messenger.Listener listener = new Messenger.Listener();
    void Awake()
    {
        m_Instance = this;
    }

    void Start()
    {
        myTran = transform;
        // Needs myTran, so it must run after the line above.
        ShowStepAni(false);
        eff_missStep = myTran.Find("center/UI_effect_shiwu");
        eff_Perfect = myTran.Find("center/UI_effect_perfect");
        eff_Excellent = myTran.Find("center/UI_effect_youxiu");
        eff_Common = myTran.Find("center/UI_effect_yiban");
        eff_click = myTran.Find("center/UI_effect_dianji");

        eff_missStep.gameObject.SetActive(false);
        eff_Perfect.gameObject.SetActive(false);
        eff_Excellent.gameObject.SetActive(false);
        eff_Common.gameObject.SetActive(false);
        eff_click.gameObject.SetActive(false);

        // The panel is hidden or shown only when the event's id matches Main.MyUserId.
        listener.AddListener<PB_BattleKillOthers_Response>("EVENT_ROLE_KILLED", RoleBeKilled);
        listener.AddListener<ExternalCharacter>("EVENT_ROLE_RELIVE", RoleRelive);
        listener.AddListener("EVENT_GAME_START", GameStart);

    }
    private void ShowStepAni(bool isShow = true)
    {
        myTran.Find("center").gameObject.SetActive(isShow);
    }
    private void GameStart()
    {
        ShowStepAni(true);
    }
    private void RoleRelive(ExternalCharacter ch)
    {
        if (ch.roleId == Main.MyUserId)
        {
            ShowStepAni(true);
        }
    }
    private void RoleBeKilled(PB_BattleKillOthers_Response pbmesg)
    {
        if (pbmesg.bekilledid == Main.MyUserId)
        {
            ShowStepAni(false);
        }
    }
    public void setBattleRhythm(float time)
    {
        battleRhythmTime = time;

        myTran.Find("center/UI_effect_shandong_loop").gameObject.SetActive(true);
    }
    public void SetShowRhythmText(Battle.MusicStepManager.ClickLevelType clickType)
    {
        // Hides the previous effect and stops its pending close, so an older timer cannot hide the
        // new effect early.
        if (currshowEff != null)
        {
            currshowEff.gameObject.SetActive(false);
            if (eff_click != null && eff_click.gameObject.activeSelf)
            {
                eff_click.gameObject.SetActive(false);
            }
            if (coroutineCloseClickEff != null)
            {
                StopCoroutine(coroutineCloseClickEff);
            }
           
        }
        switch (clickType)
        {                   
            case Battle.MusicStepManager.ClickLevelType.Click_Perfect:
                currshowEff = eff_Perfect;
                break;
            case Battle.MusicStepManager.ClickLevelType.Click_Excellent:
                currshowEff = eff_Excellent;
                break;
            case Battle.MusicStepManager.ClickLevelType.Click_Common:
                currshowEff = eff_Common;
                break;
            case Battle.MusicStepManager.ClickLevelType.Click_Misstep:
                currshowEff = eff_missStep;
                break;
        }

        // An unmatched type leaves currshowEff as it was. On a first call that is null, so nothing
        // shows; later calls re-show the previous effect.
        if (currshowEff == null)
        {
            return;
        }

        // A miss shows its effect without the click burst.
        if (clickType != Battle.MusicStepManager.ClickLevelType.Click_Misstep)
        {
            eff_click.gameObject.SetActive(true);
        }
        currshowEff.gameObject.SetActive(true);
         coroutineCloseClickEff = StartCoroutine(CloseClickEff());
    }
    /// <summary>
    /// Hides whichever effect is current after one second, plus the click burst.
    /// </summary>
    IEnumerator CloseClickEff()
    {
        yield return new WaitForSeconds(1.0f);
        if (currshowEff != null)
        {
            currshowEff.gameObject.SetActive(false);
        }
        if (eff_click != null)
        {
            eff_click.gameObject.SetActive(false);
        }
    }
    public void EndBattleRhythm()
    {
        myTran.Find("center/UI_effect_shandong_loop").gameObject.SetActive(false);

    }
    /// <summary>
    /// Unsubscribes so the messenger no longer calls into this destroyed window.
    /// </summary>
    void OnDestroy()
    {
        listener.RemoveAllListener();
    }
}
