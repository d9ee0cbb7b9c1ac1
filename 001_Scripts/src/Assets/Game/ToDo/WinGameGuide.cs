/*
 * Runs the scripted tutorial battle as a step machine over a fixed list of Guide entries. Start
 * waits for the local character, builds the list and binds the UI buttons; Update then loads each
 * new entry whenever guideStepIndex changes and sets up message, tip, touch, camera or enemy
 * presentation by the entry's type. Steps advance through OnClickGuideStepNext, which is called by
 * taps on the message panel, by delayed callbacks, or by PlayerOperate when the local character
 * reaches the step's target cube. That arrival is reported through the EVENT_MYROLE_MOVEOVER_CUBE
 * listener, which also drives scripted enemies through two waypoints by issuing rhythm commands.
 */
using Battle;
using Net;
using PBMessage;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinGameGuide : MonoBehaviour
{
    /// <summary>
    /// Kind of a guide step; Update chooses the UI setup and the way the step ends from this value.
    /// </summary>
    public enum GUIDE_TYPE : int
    {
        SHOW_MESSAGE = 0,
        SHOW_MESSAGE_BTN,
        SHOW_TIPS,
        SHOW_TOUCH_UP,
        SHOW_TOUCH_DOWN,
        SHOW_TOUCH_LEFT,
        SHOW_TOUCH_RIGHT,
        MOVE_CAMERA,
        CREATE_ENEMY,
    }

    public static Vector3Int MyCharacterPos = new Vector3Int(2000, 0, 2000);

    private Button msg_ui;
    private Transform msg_tip_ui;
    private Text msg_text;
    private Transform msg_ui_pic_camera;
    private Transform msg_ui_btn_group;
    private Button return_guide_btn;
    private Animator msg_ui_show_role;
    private Transform UI_effect_zhiying_yidong;
    private Transform UI_effect_zhiying_quandi;
    private Transform UI_effect_zhiying_sharen;
    private Transform touch_control;
    private Button upBtn;
    private Button downBtn;
    private Button leftBtn;
    private Button rightBtn;
    private Transform upBtn_hui;
    private Transform downBtn_hui;
    private Transform leftBtn_hui;
    private Transform rightBtn_hui;
    private Transform hand;
    private Transform touch_guide;
    private Transform rhythm_guide;
    private Transform move_sign;
    private int rhythm_num;
    private int rhythm_num_max;

    /// <summary>
    /// Index into gameGuideList of the current step; only OnClickGuideStepNext increments it, and
    /// the run is over once it reaches guideStepCount.
    /// </summary>
    private int guideStepIndex;
    private int guideStepCount;
    /// <summary>
    /// Last index Update has set up; starting at -1 makes the first Update after the list is filled
    /// load step 0.
    /// </summary>
    private int saveGuideStepIndex = -1;
    /// <summary>
    /// Position of the next character of CurrGuide.description to reveal in the typewriter effect.
    /// </summary>
    private int textindex;

    private List<Guide> gameGuideList = new List<Guide>();
    private WintouchControl wintouch;
    private ExternalCharacter MyCharacter;
    private Transform mainGame;
    private Camera MainCamera;
    private CameraFollow MainCameraFollow;
    private WinBattleRhythm battle_rhythm;
    private Messenger.Listener listener = new Messenger.Listener();
    private int CurrId;
    private GUIDE_TYPE CurrType;
    private Guide CurrGuide;

    /// <summary>
    /// True while the typewriter is inside a coloured run, so new characters are inserted before
    /// the closing tag already written.
    /// </summary>
    private bool iscolor;
    /// <summary>
    /// Index in msg_text.text where the next coloured character is inserted, just before the
    /// trailing "&lt;/color&gt;".
    /// </summary>
    private int colortextindex;
    /// <summary>
    /// Real time of the last revealed character; ShowMsgBox reveals at most one character per 0.03
    /// seconds.
    /// </summary>
    private float starttime;

    private float targetFieldOfViewValue = 30.0f;
    private Vector3 targetRotation = new Vector3(45, 0, 0);
    private Vector3 targetOfsetPos = Vector3.zero;
    /// <summary>
    /// Per-frame increment of the camera blend factor; it stays 0 until step 13, so MoveCamera only
    /// eases the field of view before then.
    /// </summary>
    private float LerpMoveValue;
    private float currLerpMoveValue;
    private Vector3 targetPos = Vector3.zero;
    private float targetSpeed = 0.5f;

    /// <summary>
    /// First waypoint of the current scripted enemy; movepos1 is the second.
    /// </summary>
    private Vector3Int movepos;
    private Vector3Int movepos1;
    /// <summary>
    /// Role id of the current scripted enemy; CreateEnemy overwrites this start value with 100, 101
    /// or 102.
    /// </summary>
    private long enemyuserid = 1000000;

    /// <summary>
    /// Scripted enemy progress: 0 created, 1 walking to movepos, 2 walking to movepos1, 3 stopped.
    /// </summary>
    private int movestate;
    private ExternalCharacter enemyCharacter;

    bool IsRhythmDone
    {
        // True when at least half of the recorded beats were hits, e.g. 3 of 6 gives 6 >= 6; with
        // no beats recorded, 0 >= 0 is also true.
        get { return rhythm_num * 2 >= rhythm_num_max; }
    }

    bool IsGuideEnd
    {
        // Also true before Start fills the list, because both counts are 0 then, so Update does
        // nothing until setup is complete.
        get { return guideStepIndex >= guideStepCount; }
    }

    IEnumerator Start()
    {
        // Reports entry into the tutorial battle through the analytics event.
        ApiRequest.SendEvent("EnterBattleGuide", "进入新手引导战斗");
        WinWorldTips tips = WindowManager.Container.Find(WindowManager.WindowLayer.NormalUI + "").GetComponentInChildren<WinWorldTips>();
        if (tips != null)
        {
            Destroy(tips.gameObject);
        }

        RegisterReturnEvent();

        // The normal touch control's children are hidden so only this panel's buttons show, but
        // presses are still forwarded to wintouch to move the character.
        wintouch= WindowManager.Container.GetComponentInChildren<WintouchControl>();
        for (int i=0; i < wintouch.transform.childCount;i++)
        {
            Transform child = wintouch.transform.GetChild(i);
            if (child) child.gameObject.SetActive(false);
        }
        
        battle_rhythm = WindowManager.Container.Find("NormalUI").GetComponentInChildren<WinBattleRhythm>();

        MyCharacter = CharacterManager.singleton().GetCharacterByID(Main.MyUserId) as ExternalCharacter;
        // The local character may not exist yet when the battle starts, so this waits one frame at
        // a time until the character manager returns it.
        while (MyCharacter == null)
        {
            yield return 0;
            MyCharacter = CharacterManager.singleton().GetCharacterByID(Main.MyUserId) as ExternalCharacter;
        }
        mainGame = Main.Instance.transform.Find("MainGame");
        MainCamera = mainGame.Find("Battle/Main Camera").GetComponent<Camera>();
        MainCameraFollow = MainCamera.transform.GetComponent<CameraFollow>();

        // Ids run 1 to 33 in list order, and the rest of the class branches on these ids, so
        // inserting or reordering entries changes which step each id-specific branch affects.
        gameGuideList.Add(new Guide() { id = 1, type = GUIDE_TYPE.SHOW_MESSAGE, description = "HELLO！欢迎>w<~这里是<color=#00ffff>勇士冲冲冲</color>的世界~先让我来给你介绍一下游戏的玩法吧~" });//新手引导
        gameGuideList.Add(new Guide() { id = 2, type = GUIDE_TYPE.SHOW_TIPS, description = "怎么跟着节奏移动？" });//移动
        gameGuideList.Add(new Guide() { id = 3, type = GUIDE_TYPE.SHOW_MESSAGE, description = "聪明的你肯定知道，<color=#00ffff>点击虚拟方向键</color>就可以控制人物移动（方向键的位置在<color=#00ffff>设置</color>中是可以调整的哦），但是，重 点来啦--" });
        gameGuideList.Add(new Guide() { id = 4, type = GUIDE_TYPE.SHOW_MESSAGE, description = "听到音乐了吗？<color=#00ffff>注意音乐的节拍哦~</color>要跟随节拍点击虚拟方向键，<color=#00ffff>命中节拍</color>才可以加速移动！来试试吧！" });
        gameGuideList.Add(new Guide() { id = 5, type = GUIDE_TYPE.SHOW_TOUCH_UP, movepos = new Vector3Int(20, 0, 55) });//节奏引导
        // Entries with savedescription hold two format strings split by '|', the first used when
        // IsRhythmDone holds; {0} receives the total beats and {1} the hits.
        gameGuideList.Add(new Guide() { id = 6, type = GUIDE_TYPE.SHOW_MESSAGE, savedescription = "真棒~<color=#00ffff>{0}</color>个节奏命中了<color=#00ffff>{1}</color>次|要加油哦...<color=#00ffff>{0}</color>个节奏点你命中了 <color=#00ffff>{1}</color>次" });
        gameGuideList.Add(new Guide() { id = 7, type = GUIDE_TYPE.SHOW_MESSAGE, savedescription = "现在向右吧~GOGOGO~|要注意听音乐节拍或看节拍提示器来点击哦，每次命中节拍都会<color=#00ffff>加速移动！</color>" });
        gameGuideList.Add(new Guide() { id = 8, type = GUIDE_TYPE.SHOW_TOUCH_RIGHT, movepos = new Vector3Int(63, 0, 55) });
        gameGuideList.Add(new Guide() { id = 9, type = GUIDE_TYPE.SHOW_MESSAGE, savedescription = "真棒~<color=#00ffff>{0}</color>个节奏命中了<color=#00ffff>{1}</color>次 |要加油哦...<color=#00ffff>{0}</color>个节奏点你命中了 <color=#00ffff>{1}</color>次" });
        gameGuideList.Add(new Guide() { id = 10, type = GUIDE_TYPE.SHOW_MESSAGE, savedescription = "厉害哦~这么简单一定难不倒你，那我就告诉你下一招啦！|要注意听音乐节拍或看节拍提示器来点击哦，每次命中节拍都会<color=#00ffff>加速移动！ </color>" });
        gameGuideList.Add(new Guide() { id = 11, type = GUIDE_TYPE.SHOW_TIPS, description = "怎么圈地？" });//圈地
        gameGuideList.Add(new Guide() { id = 12, type = GUIDE_TYPE.SHOW_MESSAGE, description = "<color=#00ffff>回到领地去吧</color>~这样就能将圈到的地变成自己的领地！" });
        gameGuideList.Add(new Guide() { id = 13, type = GUIDE_TYPE.MOVE_CAMERA, movepos = new Vector3Int(63, 0, 20) });
        gameGuideList.Add(new Guide() { id = 14, type = GUIDE_TYPE.SHOW_TOUCH_DOWN, movepos = new Vector3Int(63, 0, 20) });
        gameGuideList.Add(new Guide() { id = 15, type = GUIDE_TYPE.SHOW_MESSAGE, description = "就是这样~每当<color=#00ffff>轨迹线回到领地</color>，圈到的地就是自己的领地了！" });
        gameGuideList.Add(new Guide() { id = 16, type = GUIDE_TYPE.MOVE_CAMERA, movepos = new Vector3Int(63, 0, 20) });
        gameGuideList.Add(new Guide() { id = 17, type = GUIDE_TYPE.SHOW_MESSAGE, description = "还有还有，<color=#00ffff>别人的领地</color>也是可以圈过来的！试试吧！向右走~" });
        // Enemy steps give a spawn position plus two waypoints the enemy walks in order.
        gameGuideList.Add(new Guide() { id = 18, type = GUIDE_TYPE.CREATE_ENEMY, createenemypos = new Vector3Int(7200, 0, 2000), movepos = new Vector3Int(100, 0, 20), movepos1 = new Vector3Int(116, 0, 80) });
        gameGuideList.Add(new Guide() { id = 19, type = GUIDE_TYPE.SHOW_TOUCH_RIGHT, movepos = new Vector3Int(72, 0, 20) });
        gameGuideList.Add(new Guide() { id = 20, type = GUIDE_TYPE.SHOW_MESSAGE, description = "好~向上！" });
        gameGuideList.Add(new Guide() { id = 21, type = GUIDE_TYPE.SHOW_TOUCH_UP, movepos = new Vector3Int(72, 0, 32) });
        gameGuideList.Add(new Guide() { id = 22, type = GUIDE_TYPE.SHOW_MESSAGE, description = "现在你肯定知道怎么回到领地了~回去吧~" });
        gameGuideList.Add(new Guide() { id = 23, type = GUIDE_TYPE.SHOW_TOUCH_LEFT, movepos = new Vector3Int(63, 0, 32) });
        gameGuideList.Add(new Guide() { id = 24, type = GUIDE_TYPE.SHOW_MESSAGE, description = "真棒~现在你已经会圈地了，那我要教你最后的大招啦--" });
        gameGuideList.Add(new Guide() { id = 25, type = GUIDE_TYPE.SHOW_TIPS, description = "怎么击杀敌人？" });
        gameGuideList.Add(new Guide() { id = 26, type = GUIDE_TYPE.CREATE_ENEMY, createenemypos = new Vector3Int(7200, 0, 4000), movepos = new Vector3Int(55, 0, 40), movepos1 = new Vector3Int(55, 0, 10) });
        gameGuideList.Add(new Guide() { id = 27, type = GUIDE_TYPE.SHOW_MESSAGE, description = "看到了吗？敌人离开领地就会拉出<color=#00ffff>一条轨迹线</color>，快快快，咱们撞过去！" });
        gameGuideList.Add(new Guide() { id = 28, type = GUIDE_TYPE.SHOW_TOUCH_UP, movepos = new Vector3Int(63, 0, 46) });
        gameGuideList.Add(new Guide() { id = 29, type = GUIDE_TYPE.SHOW_MESSAGE, description = "哈哈！<color=#00ffff>撞到轨迹线</color>就能击败敌人啦！也要<color=#00ffff>小心自己的轨迹线</color>被撞到哦" });
        gameGuideList.Add(new Guide() { id = 30, type = GUIDE_TYPE.CREATE_ENEMY, createenemypos = new Vector3Int(7200, 0, 5400), movepos = new Vector3Int(72, 0, 10), movepos1 = new Vector3Int(72, 0, 1) });
        gameGuideList.Add(new Guide() { id = 31, type = GUIDE_TYPE.SHOW_MESSAGE, description = "快看！把那边出现的小子也干掉吧！" });
        gameGuideList.Add(new Guide() { id = 32, type = GUIDE_TYPE.SHOW_TOUCH_RIGHT, movepos = new Vector3Int(78, 0, 46) });
        gameGuideList.Add(new Guide() { id = 33, type = GUIDE_TYPE.SHOW_MESSAGE_BTN, description = "NICE~好啦，<color=#00ffff>马上去游戏吧~</color>如果还不明白可以点击重来一次哦~" });
        // Set only after the list is full, which is what lets Update start handling steps.
        guideStepCount = gameGuideList.Count;

        msg_ui = transform.Find("msg_ui").GetComponent<Button>();
        msg_ui.onClick.RemoveAllListeners();
        msg_ui.onClick.AddListener(OnClickGuideStepNext);
        msg_ui_btn_group = msg_ui.transform.Find("bg/btn");
        msg_text = msg_ui.transform.Find("bg/Text").GetComponent<Text>();
        msg_ui_pic_camera = msg_ui.transform.Find("bg/pic/Camera");
        msg_ui_pic_camera.name = "msg_ui_pic_camera";
        // The preview camera is detached from this UI hierarchy, so OnDestroy must destroy it
        // explicitly.
        msg_ui_pic_camera.parent = null;
        msg_ui_pic_camera.localScale = Vector3.one * 0.155f;
        msg_ui_show_role = msg_ui_pic_camera.Find("show_role").GetComponent<Animator>();
        msg_ui_show_role.Play("yindao");
        msg_tip_ui = transform.Find("msg_tip_ui");
        UI_effect_zhiying_yidong = msg_tip_ui.Find("UI_effect_zhiying_yidong");
        UI_effect_zhiying_quandi = msg_tip_ui.Find("UI_effect_zhiying_quandi");
        UI_effect_zhiying_sharen = msg_tip_ui.Find("UI_effect_zhiying_sharen");
        return_guide_btn = transform.Find("return_guide").GetComponent<Button>();
        return_guide_btn.onClick.RemoveAllListeners();
        return_guide_btn.onClick.AddListener(ReturnGuide);
        // Restart and start-game buttons sit inside msg_ui_btn_group, which Update shows only for
        // the final SHOW_MESSAGE_BTN step.
        Button restart_guide_btn = msg_ui_btn_group.Find("restart_guide").GetComponent<Button>();
        restart_guide_btn.onClick.RemoveAllListeners();
        restart_guide_btn.onClick.AddListener(RestartGuide);
        Button start_game_btn = msg_ui_btn_group.Find("start_game").GetComponent<Button>();
        start_game_btn.onClick.RemoveAllListeners();
        start_game_btn.onClick.AddListener(StartGame);
        touch_control = transform.Find("touch_control");
        upBtn = touch_control.Find("up_panel/up").GetComponent<Button>();
        upBtn.onClick.RemoveAllListeners();
        upBtn.onClick.AddListener(ClickUp);
        // Each direction button has a _hui transform that SetTouchBtnVisible shows whenever the
        // button itself is hidden.
        upBtn_hui = touch_control.Find("up_panel/up_hui");
        downBtn = touch_control.Find("down_panel/down").GetComponent<Button>();
        downBtn.onClick.RemoveAllListeners();
        downBtn.onClick.AddListener(ClickDown);
        downBtn_hui = touch_control.Find("down_panel/down_hui");
        leftBtn = touch_control.Find("left_panel/left").GetComponent<Button>();
        leftBtn.onClick.RemoveAllListeners();
        leftBtn.onClick.AddListener(ClickLeft);
        leftBtn_hui = touch_control.Find("left_panel/left_hui");
        rightBtn = touch_control.Find("right_panel/right").GetComponent<Button>();
        rightBtn.onClick.RemoveAllListeners();
        rightBtn.onClick.AddListener(ClickRight);
        rightBtn_hui = touch_control.Find("right_panel/right_hui");
        hand = touch_control.Find("hand");
        touch_guide = touch_control.Find("touch_guide");
        rhythm_guide = transform.Find("rhythm_guide");
        move_sign = transform.Find("move_sign");
    }

    void RegisterReturnEvent()
    {
        // Fires whenever a role moves onto a cube; PlayerMovePos sorts the event into the local
        // player or the current scripted enemy.
        listener.AddListener<long, Vector3Int>("EVENT_MYROLE_MOVEOVER_CUBE", PlayerMovePos);
    }

    void UnRegisterReturnEvent()
    {
        listener.RemoveAllListener();
    }

    /// <summary>
    /// A role id can match both checks only if the two characters share an id; otherwise one route
    /// is taken, and events from other roles are ignored.
    /// </summary>
    public void PlayerMovePos(long roleid, Vector3Int cubepos)
    {     
        if (roleid == MyCharacter.ch.roleId)
        {
            PlayerOperate(cubepos);
        }
        // The enemy check is skipped until CreateEnemy has produced an enemy whose Unity object
        // still exists.
        if (enemyCharacter && roleid == enemyCharacter.ch.roleId)
        {
            MoveEnemy(cubepos);
        }
    }

    /// <summary>
    /// Destroys the detached preview camera, which is outside this hierarchy, and removes the
    /// cube-move listener so it no longer calls into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (msg_ui_pic_camera)
        {
            Destroy(msg_ui_pic_camera.gameObject);
        }

        UnRegisterReturnEvent();
    }

    /// <summary>
    /// At step 5 the rhythm counters are reset if the character is standing still, so the hit count
    /// covers only the run that this press starts.
    /// </summary>
    void ClickUp()
    {
        if (MyCharacter.IsStopMove && CurrId == 5)
        {
            InitRhythmData();
        }
        if (!IsGuideEnd && CurrType == GUIDE_TYPE.SHOW_TOUCH_UP)
        {
            // Only the move steps that expect an upward move pass the press through; the state is
            // set to IDLE before the forwarded click, and the pointing hand is hidden once the
            // player acts.
            if (CurrId == 5 || CurrId == 21 || CurrId ==28)
            {
                MyCharacter.curState = Character.CharacterState.IDLE;
                hand.gameObject.SetActive(false);
                wintouch.ClickUp();
            }
        }
    }

    /// <summary>
    /// Down is accepted only at step 14.
    /// </summary>
    void ClickDown()
    {
        if (!IsGuideEnd && CurrType == GUIDE_TYPE.SHOW_TOUCH_DOWN && CurrId == 14)
        {
            MyCharacter.curState = Character.CharacterState.IDLE;
            hand.gameObject.SetActive(false);
            wintouch.ClickDown();
        }
    }

    /// <summary>
    /// Mirrors ClickUp for the right-move steps, resetting the rhythm counters at step 8 before
    /// that run begins.
    /// </summary>
    void ClickRight()
    {
        if (MyCharacter.IsStopMove && CurrId == 8)
        {
            InitRhythmData();
        }
        if (!IsGuideEnd && CurrType == GUIDE_TYPE.SHOW_TOUCH_RIGHT)
        {
            if (CurrId == 8 || CurrId == 19 || CurrId == 32)
            {
                MyCharacter.curState = Character.CharacterState.IDLE;
                hand.gameObject.SetActive(false);
                wintouch.ClickRight();
            }
        }
    }

    /// <summary>
    /// Left is accepted only at step 23.
    /// </summary>
    void ClickLeft()
    {
        if (!IsGuideEnd && CurrType == GUIDE_TYPE.SHOW_TOUCH_LEFT && CurrId == 23)
        {
            MyCharacter.curState = Character.CharacterState.IDLE;
            hand.gameObject.SetActive(false);
            wintouch.ClickLeft();
        }
    }

    /// <summary>
    /// A tap while a message is still typing completes it at once, converting the '*' and '$'
    /// markers back to colour tags, and does not advance.
    /// </summary>
    void OnClickGuideStepNext()
    {        
        if ((CurrType == GUIDE_TYPE.SHOW_MESSAGE || CurrType == GUIDE_TYPE.SHOW_MESSAGE_BTN) && CurrGuide != null && textindex < CurrGuide.description.Length)
        {
            textindex = CurrGuide.description.Length;
            string text = CurrGuide.description.Replace("*", "<color=#00ffff>");
            text = text.Replace("$", "</color>");
            msg_text.text = text;
            return;
        }
        // Every other call advances one step, except once the index has passed the last entry
        // while the button message is current, so extra taps then have no effect.
        if (!(IsGuideEnd && CurrType == GUIDE_TYPE.SHOW_MESSAGE_BTN))
        {
            guideStepIndex++;
        }
    }

    /// <summary>
    /// Leaves the tutorial: reports the interruption event and the tutorial report packet, then
    /// closes the battle.
    /// </summary>
    void ReturnGuide()
    {
        ApiRequest.SendEvent("InterruptBattleGuide", "跳出新手引导战斗");
        Destroy(gameObject);
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_NEWGUILD_REPORT, new PB_Request()));
        if (GameBattle.Instance)
        {
            //主动退出游戏
            GameBattle.Instance.GameClose();
        }
        else
        {
            Debug.LogError("错误 GameBattle 为 null");
        }
    }

    /// <summary>
    /// Rebuilds the tutorial from scratch: the battle is ended, the character manager singleton
    /// cleared and the battle object destroyed immediately, so a new Guide battle can be created in
    /// the same frame.
    /// </summary>
    void RestartGuide()
    {
        Destroy(gameObject);

        GameBattle.Instance.GameEnd();

        CharacterManager.p_Singleton = null;
        DestroyImmediate(GameBattle.Instance.gameObject);
        GameBattle.CreatGame(BattleType.Guide);
    }

    /// <summary>
    /// Completes the tutorial with the finish event and the same report packet, then ends the local
    /// battle.
    /// </summary>
    void StartGame()
    {
        //通关战斗
        ApiRequest.SendEvent("FinishBattleGuide", "完成新手引导战斗");
        Destroy(gameObject);
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_NEWGUILD_REPORT, new PB_Request()));
        GameBattle.Instance.LocalGameEnd();
    }

    /// <summary>
    /// Typewriter effect, called every frame: it reveals one character of the description per call,
    /// but only if 0.03 seconds of real time have passed since the last one.
    /// </summary>
    void ShowMsgBox()
    {
        if ((CurrType == GUIDE_TYPE.SHOW_MESSAGE || CurrType == GUIDE_TYPE.SHOW_MESSAGE_BTN) && CurrGuide != null && textindex < CurrGuide.description.Length)
        {
            float  endtime = Time.realtimeSinceStartup;
            if (endtime - starttime < 0.03f)
            {
                return;
            }
            starttime = endtime;
            // '*' marks the start of a coloured run; the marker is skipped and the next character
            // is written inside a colour tag whose closing tag is appended at once, so the rich
            // text always stays balanced.
            if (CurrGuide.description[textindex] == '*')
            {
                iscolor = true;
                textindex++;
                if (textindex < CurrGuide.description.Length)
                {
                    string subtext = msg_text.text + "<color=#00ffff>" + CurrGuide.description[textindex];
                    // Recorded before the closing tag is added, so this points to the spot where
                    // later coloured characters go. For example, text "ab" becomes
                    // "ab<color=#00ffff>c" with index 18, then "</color>" follows.
                    colortextindex = subtext.Length;
                    msg_text.text = subtext + "</color>";
                }
            }
            else if (CurrGuide.description[textindex] == '$')
            {
                iscolor = false;
                colortextindex = 0;
                textindex++;
                if (textindex < CurrGuide.description.Length)
                {
                    msg_text.text = msg_text.text + CurrGuide.description[textindex];
                }
            }
            else if (iscolor)
            {
                if (textindex < CurrGuide.description.Length)
                {
                    // Inserting at colortextindex keeps each new character before "</color>";
                    // appending happens only if the index already sits at the end.
                    if (colortextindex < msg_text.text.Length)
                    {
                        msg_text.text = msg_text.text.Insert(colortextindex, "" + CurrGuide.description[textindex]);
                    }
                    else
                    {
                        msg_text.text += CurrGuide.description[textindex];
                    }                   
                    colortextindex += 1;
                }             
            }
            else if (!iscolor)
            {
                msg_text.text = msg_text.text + CurrGuide.description[textindex];
            }
            // Also steps past the character handled in the '*' and '$' branches, so those branches
            // consume two description characters per call.
            textindex++;
        }
    }

    /// <summary>
    /// Runs 1.5 seconds after a SHOW_TIPS step starts, hiding the banner and advancing.
    /// </summary>
    void ShowTipEnd()
    {
        msg_tip_ui.gameObject.SetActive(false);
        OnClickGuideStepNext();
    }

    /// <summary>
    /// Clears the per-level click counters on the character as well as the captured totals, so
    /// steps 6 and 9 report only the run that just finished.
    /// </summary>
    void InitRhythmData()
    {
        rhythm_num = 0;
        rhythm_num_max = 0;
        for (int i = 0; i < MyCharacter.ClickLevelCount.Length; i++)
        {
            MyCharacter.ClickLevelCount[i] = 0;
        }
    }

    /// <summary>
    /// Total recorded beats over all click levels.
    /// </summary>
    int RhythmAllNum()
    {
        int num = 0;
        for (int i = 0; i < MyCharacter.ClickLevelCount.Length; i++)
        {
            num += MyCharacter.ClickLevelCount[i];
        }
        return num;
    }

    /// <summary>
    /// Hits are the sum of the first three click levels; any later level is counted only in
    /// RhythmAllNum.
    /// </summary>
    int RhythmEffectiveNum()
    {
        return MyCharacter.ClickLevelCount[0] + MyCharacter.ClickLevelCount[1] + MyCharacter.ClickLevelCount[2];
    }

    /// <summary>
    /// Arrival needs an exact match of all three cell coordinates.
    /// </summary>
    bool IsMoveEnd(Vector3Int characterpos, Vector3Int endpos)
    {
        if (characterpos == endpos)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows or hides every child of the battle rhythm window; tip banners hide it, and the other
    /// step types show it again.
    /// </summary>
    void OpenBattleRhythm(bool isopen)
    {
        for (int i = 0; i < battle_rhythm.transform.childCount; i++)
        {
            Transform child = battle_rhythm.transform.GetChild(i);
            if (child) child.gameObject.SetActive(isopen);
        }
    }

    /// <summary>
    /// Places the target marker at the given cell under the character's parent, so it shares the
    /// character's coordinate space.
    /// </summary>
    void CreateMoveSign(Vector3 vo)
    {
        move_sign.gameObject.SetActive(true);
        move_sign.parent = MyCharacter.transform.parent;
        move_sign.localScale = Vector3.one;
        BattleCube cube = CubesManager.Instance().GetCube((int)vo.x,(int)vo.z);
        // Raises the marker to sit on top of the cell: Ground 0, Brush 0.1, Height0 0.2, Height1
        // 0.6, Height2 1.0, Height3 1.5, and any other height 1.9.
        vo.y += cube.height == BattleCube.HeightType.Ground ? 0: (cube.height == BattleCube.HeightType.Brush ? 0.1f : (cube.height == BattleCube.HeightType.Height0 ? 0.2f: (cube.height == BattleCube.HeightType.Height1 ? 0.6f : (cube.height == BattleCube.HeightType.Height2 ? 1.0f : (cube.height == BattleCube.HeightType.Height3 ? 1.5f : 1.9f)))));
        move_sign.localPosition = vo;
    }

    /// <summary>
    /// Sets camera targets for the two camera steps: step 13 pulls back and tilts down, step 16
    /// restores the starting view.
    /// </summary>
    void InitCameraData()
    {
        if (CurrId == 13)
        {
            targetFieldOfViewValue = 60.0f;
            targetRotation = new Vector3(70, 0, 0);
            targetOfsetPos = new Vector3(0, 0, 18.5f);
            targetPos = Vector3.zero;
            // With targetSpeed 0.5 this is 1/120, so the blend factor reaches 1 after 120 frames;
            // the field of view, also changing 0.5 per frame, needs 60 frames to go from 30 to 60.
            LerpMoveValue = 1f / (60 / targetSpeed);
            currLerpMoveValue = 0f;
        }
        else if (CurrId == 16)
        {
            targetFieldOfViewValue = 30.0f;
            targetRotation = new Vector3(45,0,0);
            targetOfsetPos = Vector3.zero;
            // LerpMoveValue is kept from step 13, so the return blend also takes 120 frames.
            currLerpMoveValue = 0f;
        }
    }

    void MoveCamera()
    {
        float ofvalue = MainCamera.fieldOfView;
        // Each frame lerps from the current value toward the target by a growing fraction, so the
        // move eases out and reaches the target exactly when the factor reaches 1.
        if(!(LerpMoveValue == 0) && currLerpMoveValue < 1f)
        {
            currLerpMoveValue += LerpMoveValue;
            targetPos = Vector3.Lerp(targetPos, targetOfsetPos, currLerpMoveValue);
            MainCameraFollow.SetOffsetTargetLoalPos(targetPos);
            MainCamera.transform.localEulerAngles = Vector3.Lerp(MainCamera.transform.localEulerAngles, targetRotation, currLerpMoveValue);
        }
        // Field of view moves by targetSpeed per frame and is clamped so it lands exactly on the
        // target without oscillating.
        if (ofvalue < targetFieldOfViewValue)
        {
            MainCamera.fieldOfView += targetSpeed;
            if (MainCamera.fieldOfView > targetFieldOfViewValue)
            {
                MainCamera.fieldOfView = targetFieldOfViewValue;
            }
        }
        else if (ofvalue > targetFieldOfViewValue)
        {
            MainCamera.fieldOfView -= targetSpeed;
            if (MainCamera.fieldOfView < targetFieldOfViewValue)
            {
                MainCamera.fieldOfView = targetFieldOfViewValue;
            }
        }
    }

    /// <summary>
    /// Returns a direction code for the first axis that differs, x before z: 2 for a target at
    /// lower x, 3 for higher x, 1 for lower z, 0 for higher z, and -1 when the cells are equal. For
    /// example, (100,0,20) toward (116,0,80) gives 3.
    /// </summary>
    int ReturnCharacterDirection(Vector3Int characterpos, Vector3Int targepos)
    {
        if (characterpos.x > targepos.x)
        {
            return 2;
        }
        if (characterpos.x < targepos.x)
        {
            return 3;
        }
        if (characterpos.z > targepos.z)
        {
            return 1;
        }
        if (characterpos.z < targepos.z)
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Issues a one-step, Excellent-level rhythm command for the scripted enemy, scheduled for the
    /// next battle frame; code -1 issues nothing.
    /// </summary>
    void BeginMoveEnemy(int direction)
    {
        if (direction == -1)
        {
            return;
        }
        CommandRhythm comRhythm = new CommandRhythm(enemyuserid);
        // Maps the codes of ReturnCharacterDirection: 0 Up, 1 Down, 2 Left, any other code Right.
        comRhythm.dir = direction == 0 ? Character.Direction.Up : (direction == 1 ? Character.Direction.Down : (direction == 2 ? Character.Direction.Left : Character.Direction.Right));
        comRhythm.level = Battle.MusicStepManager.ClickLevelType.Click_Excellent;
        comRhythm.stepCount = 1;
        comRhythm.CreatClickCube = true;
        comRhythm.comframe = GameBattle.currentFrame + 1;
        comRhythm.rolePos = CharacterManager.singleton().GetCharacterByID(enemyuserid).posLocal;
        GameBattle.AddCommand(comRhythm);
    }

    /// <summary>
    /// Runs on every cube the enemy enters; reaching the first waypoint turns it toward the second,
    /// and reaching the second stops it and ends its script.
    /// </summary>
    void MoveEnemy(Vector3Int chesspos)
    {
        if (enemyCharacter && enemyCharacter.m_BodyObj != null && enemyCharacter.m_BodyObj.gameObject.activeSelf)
        {
            if (movestate == 1 && IsMoveEnd(chesspos, movepos))
            {
                movestate = 2;
                BeginMoveEnemy(ReturnCharacterDirection(chesspos, movepos1));
            }
            else if (movestate == 2 && IsMoveEnd(chesspos, movepos1))
            {
                movestate = 3;
                if (!enemyCharacter.IsStopMove)
                {
                    enemyCharacter.StopMove();
                }
            }
        }
    }

    /// <summary>
    /// Called every Update; it starts the enemy toward its first waypoint once its body is active,
    /// and runs once per enemy because movestate leaves 0.
    /// </summary>
    void InitEnemyMove()
    {
        if (movestate == 0 && enemyCharacter && enemyCharacter.ch != null && enemyCharacter.m_BodyObj != null && enemyCharacter.m_BodyObj.gameObject.activeSelf)
        {
            movestate = 1;
            BeginMoveEnemy(ReturnCharacterDirection(enemyCharacter.ch.chesspos, movepos));
        }
    }

    /// <summary>
    /// Spawns the scripted enemy for steps 18, 26 and 30; other ids get the values used for 30. It
    /// copies the waypoints and resets movestate so InitEnemyMove starts it on a later frame.
    /// </summary>
    void CreateEnemy()
    {
        enemyuserid = CurrId == 18 ? 100 : ( CurrId == 26 ? 101 : 102);
        movepos = CurrGuide.movepos;
        movepos1 = CurrGuide.movepos1;
        movestate = 0;
        CharacterManager.singleton().CreateGuildEnemy(CurrGuide.createenemypos, enemyuserid, (BattleCube.ColorType)(CurrId == 18 ? 3 : (CurrId == 26 ? 4 : 5)));
        enemyCharacter = CharacterManager.singleton().GetCharacterByID(enemyuserid) as ExternalCharacter;
    }

    /// <summary>
    /// Ends a move step when the local character arrives at the step's target cell; arrivals
    /// elsewhere, or during other steps, are ignored.
    /// </summary>
    void PlayerOperate(Vector3Int chesspos)
    {
        if (!IsGuideEnd)//自己移动
        {
            switch (CurrId)
            {
                case 19:
                case 21:
                case 23:
                case 5:
                case 8:
                case 14:
                case 28:
                case 32:
                    if (CurrGuide != null && IsMoveEnd(chesspos, CurrGuide.movepos) )
                    {
                        // The beat counts for the two rhythm runs are captured here, before the
                        // next message step formats them into its text.
                        if (CurrId == 5 || CurrId == 8)
                        {
                            rhythm_num = RhythmEffectiveNum();
                            rhythm_num_max = RhythmAllNum();
                        }
                        if (!MyCharacter.IsStopMove)
                        {
                            MyCharacter.StopMove();
                        }
                        
                        move_sign.gameObject.SetActive(false);
                        // All four buttons are shown in their _hui form while the panel stays
                        // visible, so nothing can be pressed until the next move step.
                        SetTouchBtnVisible(false, false, false, false, true);
                        OnClickGuideStepNext();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Shows each direction button or its _hui counterpart; with isshowtouch false the whole panel
    /// is hidden and the flags are ignored.
    /// </summary>
    void SetTouchBtnVisible(bool isup, bool isdown, bool isleft, bool isright, bool isshowtouch = true)
    {
        if (!isshowtouch)
        {
            touch_control.gameObject.SetActive(false);
            return;
        }
        touch_control.gameObject.SetActive(true);
        upBtn.gameObject.SetActive(isup);
        upBtn_hui.gameObject.SetActive(!isup);
        downBtn.gameObject.SetActive(isdown);
        downBtn_hui.gameObject.SetActive(!isdown);
        leftBtn.gameObject.SetActive(isleft);
        leftBtn_hui.gameObject.SetActive(!isleft);
        rightBtn.gameObject.SetActive(isright);
        rightBtn_hui.gameObject.SetActive(!isright);
    }

    /// <summary>
    /// Chooses which of the three tip effects is visible for a SHOW_TIPS step.
    /// </summary>
    void SetMsgTipTextVisible(bool ismove, bool isenclosure, bool iskilling)
    {
        UI_effect_zhiying_yidong.gameObject.SetActive(ismove);
        UI_effect_zhiying_quandi.gameObject.SetActive(isenclosure);
        UI_effect_zhiying_sharen.gameObject.SetActive(iskilling);
    }

    /// <summary>
    /// Sets up a move step: messages are hidden, only the needed direction stays pressable, the
    /// hand is put on that button's panel, and the marker is placed at the target cell.
    /// </summary>
    void InitMoveData()
    {
        msg_ui.gameObject.SetActive(false);
        msg_tip_ui.gameObject.SetActive(false);
        // Every touch type below overrides this, leaving one direction enabled.
        SetTouchBtnVisible(true, true, true, true, true);
        Vector3 handpos = Vector3.zero;
        if (CurrType == GUIDE_TYPE.SHOW_TOUCH_UP)
        {
            SetTouchBtnVisible(true, false, false, false, true);
            handpos = upBtn.transform.parent.localPosition;
        }
        else if (CurrType == GUIDE_TYPE.SHOW_TOUCH_DOWN)
        {
            SetTouchBtnVisible(false, true, false, false, true);
            handpos = downBtn.transform.parent.localPosition;
        }
        else if (CurrType == GUIDE_TYPE.SHOW_TOUCH_LEFT)
        {
            SetTouchBtnVisible(false, false, true, false, true);
            handpos = leftBtn.transform.parent.localPosition;
        }
        else if (CurrType == GUIDE_TYPE.SHOW_TOUCH_RIGHT)
        {
            SetTouchBtnVisible(false, false, false, true, true);
            handpos = rightBtn.transform.parent.localPosition;
        }
        hand.gameObject.SetActive(true);
        hand.localPosition = handpos;
        CreateMoveSign(CurrGuide.movepos);
    }

    /// <summary>
    /// Runs a callback after a delay in scaled game time; Unity stops the coroutine if this object
    /// is destroyed first, so the callback is then skipped.
    /// </summary>
    void DelayCall(Action call, float delay)
    {
        StartCoroutine(DelayCallIE(call,delay));
    }

    IEnumerator DelayCallIE(Action call, float delay)
    {
        yield return new WaitForSeconds(delay);
        call();
    }

    /// <summary>
    /// The setup block runs once per step, when guideStepIndex differs from the last set-up index;
    /// the typewriter, camera easing and enemy start run every frame until the guide ends.
    /// </summary>
    void Update()
    {
        if (!IsGuideEnd)
        {
            if (!wintouch || !MyCharacter)
            {
                Debug.LogError("错误 wintouch或MyCharacter 为 null !!!");
                return;
            }
            if (saveGuideStepIndex != guideStepIndex)//步骤有变动
            {
                saveGuideStepIndex = guideStepIndex;
                CurrGuide = gameGuideList[guideStepIndex];
                CurrType = CurrGuide.type;
                CurrId = CurrGuide.id;
                // The rhythm hint possibly shown by step 7 is hidden again when its move step 8
                // begins, and any hint left from step 10 is hidden at step 11.
                if (CurrId == 8 || CurrId == 11)
                {
                    if (rhythm_guide.gameObject.activeSelf)
                    {
                        rhythm_guide.gameObject.SetActive(false);
                    }
                }
                switch (CurrType)
                {
                    case GUIDE_TYPE.SHOW_MESSAGE:
                    case GUIDE_TYPE.SHOW_MESSAGE_BTN:
                        // Typewriter state is reset so the new message is revealed from its first
                        // character.
                        iscolor = false;
                        colortextindex = 0;
                        textindex = 0;
                        msg_ui.gameObject.SetActive(true);
                        msg_tip_ui.gameObject.SetActive(false);
                        if (CurrType == GUIDE_TYPE.SHOW_MESSAGE)
                        {
                            msg_ui_btn_group.gameObject.SetActive(false);
                        }
                        else
                        {
                            msg_ui_btn_group.gameObject.SetActive(true);
                        }
                        return_guide_btn.gameObject.SetActive(true);
                        OpenBattleRhythm(true);
                        msg_text.text = string.Empty;
                        // Steps 1, 3 and 4 show all four direction buttons while the controls are
                        // being explained; other messages show every button in its _hui form.
                        if (CurrId == 1 || CurrId == 3 || CurrId == 4)
                        {
                            SetTouchBtnVisible(true, true, true, true, true);
                        }
                        else
                        {
                            SetTouchBtnVisible(false, false, false, false, true);
                        }
                        if (CurrId == 3)
                        {
                            touch_guide.gameObject.SetActive(true);
                            hand.gameObject.SetActive(false);
                        }
                        else if (CurrId == 4)
                        {
                            touch_guide.gameObject.SetActive(false);
                        }
                        switch (CurrId)
                        {
                            case 6:
                            case 7:
                            case 9:
                            case 10:
                                // The result text is rebuilt from savedescription each time the
                                // step is set up, using the beat counts captured when the
                                // preceding move step ended.
                                string[] descs = CurrGuide.savedescription.Split('|');
                                if (IsRhythmDone)
                                {
                                    CurrGuide.description = string.Format(descs[0], rhythm_num_max, rhythm_num);
                                }
                                else
                                {
                                    CurrGuide.description = string.Format(descs[1], rhythm_num_max, rhythm_num);
                                    // When the player hit fewer than half the beats, steps 7 and
                                    // 10 also show the rhythm hint before the next move.
                                    if (CurrId == 7 || CurrId == 10)
                                    {
                                        rhythm_guide.gameObject.SetActive(true);
                                    }
                                }
                                break;
                        }
                        // Colour tags are collapsed to single-character markers so ShowMsgBox can
                        // reveal the text one character at a time while keeping the tags intact.
                        CurrGuide.description = CurrGuide.description.Replace("<color=#00ffff>", "*");
                        CurrGuide.description = CurrGuide.description.Replace("</color>", "$");
                        break;
                    case GUIDE_TYPE.SHOW_TIPS:
                        textindex = 0;
                        msg_ui.gameObject.SetActive(false);
                        msg_tip_ui.gameObject.SetActive(true);
                        if (CurrId == 2)
                        {
                            SetMsgTipTextVisible(true, false, false);
                        }
                        else if (CurrId == 11)
                        {
                            SetMsgTipTextVisible(false, true, false);
                        }
                        else if (CurrId == 25)
                        {
                            SetMsgTipTextVisible(false, false, true);
                        }
                        SetTouchBtnVisible(false, false, false, false, false);
                        return_guide_btn.gameObject.SetActive(false);
                        OpenBattleRhythm(false);
                        // Tips advance on their own after 1.5 seconds; the message panel is
                        // hidden, so there is nothing to tap.
                        DelayCall(ShowTipEnd, 1.5f);
                        break;
                    case GUIDE_TYPE.SHOW_TOUCH_UP:
                    case GUIDE_TYPE.SHOW_TOUCH_DOWN:
                    case GUIDE_TYPE.SHOW_TOUCH_LEFT:
                    case GUIDE_TYPE.SHOW_TOUCH_RIGHT:
                        InitMoveData();
                        break;
                    case GUIDE_TYPE.MOVE_CAMERA:
                        msg_ui.gameObject.SetActive(false);
                        msg_tip_ui.gameObject.SetActive(false);
                        SetTouchBtnVisible(false, false, false, false, true);
                        return_guide_btn.gameObject.SetActive(true);
                        OpenBattleRhythm(true);
                        InitCameraData();
                        // Camera steps advance after 1 second, while the easing set by
                        // InitCameraData continues in MoveCamera.
                        DelayCall(OnClickGuideStepNext, 1f);
                        break;
                    case GUIDE_TYPE.CREATE_ENEMY:
                        msg_ui.gameObject.SetActive(false);
                        msg_tip_ui.gameObject.SetActive(false);
                        SetTouchBtnVisible(false, false, false, false, true);
                        return_guide_btn.gameObject.SetActive(true);
                        OpenBattleRhythm(true);
                        CreateEnemy();
                        // The next step starts half a second after the enemy is spawned, while
                        // InitEnemyMove starts the enemy once its body is active.
                        DelayCall(OnClickGuideStepNext, 0.5f);
                        break;
                    default:
                        return_guide_btn.gameObject.SetActive(true);
                        break;
                }
            }
            ShowMsgBox();
            MoveCamera();
            InitEnemyMove();
        }
    }
}
