/*
 * Handles battle input. The direction pad, tap area and skill button each get a pointer-down
 * trigger. Released W, S, D, A keys and Space (group battles only) map to the same actions.
 * Direction inputs pass a time throttle, are sent to MusicStepManager and flash an arrow effect
 * for 0.25 s. Skill presses queue commands into GameBattle's current-frame command list. Messenger
 * events show or hide the controls at game start, on the player's death and revival, set the skill
 * icon and update the cooldown label. Pad and skill positions are read from PlayerPrefs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Character;

public class WintouchControl : Window {
    private Transform myTran;

    /// <summary>
    /// Arrow effects for each direction; only one is shown at a time, tracked by currshowTran.
    /// </summary>
    private Transform effect_arrowup;
    private Transform effect_arrowdown;
    private Transform effect_arrowright;
    private Transform effect_arrowleft;

    public Canvas canvas;
    public RectTransform myRectTran;

    public Transform skillCoolBgTran;

    public Transform skillCoolTimeTran;
    /// <summary>
    /// Events registered in Start; all are removed in OnDestroy.
    /// </summary>
    Messenger.Listener listener = new Messenger.Listener();
    // Use this for initialization

    float clickTime = 0;

    /// <summary>
    /// Minimum gap since the last accepted input when the same direction repeats or the last input
    /// was the tap area. ClickDirlimitTime applies when the direction changes. Neither is set in
    /// this class.
    /// </summary>
    float ClicklimitTime;
    float ClickDirlimitTime;
    /// <summary>
    /// NULL means no direction yet or the last accepted input was the tap area; either way the next
    /// direction uses ClicklimitTime.
    /// </summary>
    Direction lastDir = Direction.NULL;

    /// <summary>
    /// Arrow effect currently visible; closeClickEff clears it.
    /// </summary>
    Transform currshowTran;

    /// <summary>
    /// Handle of the pending closeClickEff, so a newer press can cancel it.
    /// </summary>
    Coroutine coroutineCloseClickEff;
    void Awake() {
    }
    void Start() {

        myTran = transform;

        // Controls stay hidden until EVENT_GAME_START arrives.
        ShowControlUI(false);

        // The pad's localPosition serves as its centre in ClickDirection.
        myRectTran = myTran.Find("direction").transform as RectTransform;

        //记录当前显示的操作特效
        Transform arrowtran = myTran.Find("direction/Effect_arrow");
        effect_arrowdown = arrowtran.Find("arrowdown");
        effect_arrowup = arrowtran.Find("arrowup");
        effect_arrowright = arrowtran.Find("arrowright");
        effect_arrowleft = arrowtran.Find("arrowleft");
        effect_arrowdown.gameObject.SetActive(false);
        effect_arrowup.gameObject.SetActive(false);
        effect_arrowright.gameObject.SetActive(false);
        effect_arrowleft.gameObject.SetActive(false);

        //场地点击
        AddPressCallBack(myTran.Find("Button").gameObject, new UnityEngine.Events.UnityAction<BaseEventData>(ClickGameArea));
        //方向
        AddPressCallBack(myTran.Find("direction").gameObject, new UnityEngine.Events.UnityAction<BaseEventData>(ClickDirection));
        //技能
        AddPressCallBack(myTran.Find("skillbtn").gameObject, new UnityEngine.Events.UnityAction<BaseEventData>(ClickSkill));
        //UI进行位置记录
        skillCoolBgTran = myTran.Find("skillbtn/cooling");
        skillCoolTimeTran = myTran.Find("skillbtn/cooling/cooltime");

        // Pad and skill button positions come from PlayerPrefs, defaulting to (-394, -175, 0) and
        // (442, -200, 0).
        myTran.Find("direction").GetComponent<RectTransform>().localPosition = new Vector3(PlayerPrefs.GetFloat("ConPosX", -394), PlayerPrefs.GetFloat("ConPosY", -175), PlayerPrefs.GetFloat("ConPosZ", 0));
        myTran.Find("skillbtn").GetComponent<RectTransform>().localPosition = new Vector3(PlayerPrefs.GetFloat("SkillPosX", 442), PlayerPrefs.GetFloat("SkillPosY",-200), PlayerPrefs.GetFloat("SkillPosZ", 0));
        //UI的RECT 
        canvas = myTran.parent.parent.GetComponent<Canvas>();

        // Start has already cached the effect and cooldown transforms, so handlers that use them
        // run after these lookups.
        listener.AddListener("EVENT_GAME_START", GameStart);
        listener.AddListener<PBMessage.PB_BattleKillOthers_Response>("EVENT_ROLE_KILLED", RoleBeKilled);
        listener.AddListener<ExternalCharacter>("EVENT_ROLE_RELIVE", RoleRelive);

        listener.AddListener("EVENT_SKILL_ICONSHOW", ShowSkill);
        listener.AddListener<int>("EVENT_SKILL_COOLLEFT", UpdateSkillCoolTime);
    }

    void ShowSkill() {
        // Icon name is built from the skill id: skill 3 loads "icon_skill3" from the battleui
        // bundle. Each loaded asset is assigned to the button, so the last one wins.
        string iconName = string.Format("icon_skill{0}", Battle.CharacterManager.singleton().myRole.playerSkill.skillid);
        string[] path = { iconName };
        StartCoroutine(BundleLoader.LoadAssetsAsync("battleui", path, (assets) => {
            foreach (var i in assets) {
                Sprite sp = i.Value as Sprite;
                myTran.Find("skillbtn").GetComponent<Image>().sprite = sp;
            }
        }, typeof(Sprite)));
    }

    /// <summary>
    /// Reuses or adds an EventTrigger and replaces its whole trigger list with a single PointerDown
    /// entry, so earlier entries on that object are dropped. Actions fire on press, not release.
    /// </summary>
    void AddPressCallBack(GameObject Btn, UnityEngine.Events.UnityAction<BaseEventData> callback) {
        //add event
        UnityEngine.EventSystems.EventTrigger EventTrigger_ClickBtn = Btn.GetComponent<UnityEngine.EventSystems.EventTrigger>();

        if (EventTrigger_ClickBtn == null) {
            EventTrigger_ClickBtn = Btn.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }

        EventTrigger_ClickBtn.triggers = new System.Collections.Generic.List<UnityEngine.EventSystems.EventTrigger.Entry>();

        UnityEngine.EventSystems.EventTrigger.Entry OnPointerDown = new UnityEngine.EventSystems.EventTrigger.Entry();
        OnPointerDown.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
        OnPointerDown.callback = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();

        OnPointerDown.callback.AddListener(callback);
        EventTrigger_ClickBtn.triggers.Add(OnPointerDown);
    }

    void Update() {
		// Ignores all input while loading is partway, strictly between 0 and 1.
		if (UILoading.value > 0 && UILoading.value<1)
			return;
        // The else-if chain allows at most one action per frame, in the order W, S, D, A, then
        // Space. Directions fire on key release, Space on key press.
        if (Input.GetKeyUp(KeyCode.W)) {
            ClickUp();
        }
        else
        if (Input.GetKeyUp(KeyCode.S)) {
            ClickDown();
        }
        else
        if (Input.GetKeyUp(KeyCode.D)) {
            ClickRight();
        }
        else
        if (Input.GetKeyUp(KeyCode.A)) {
            ClickLeft();
        }
        else
        if (Input.GetKeyDown(KeyCode.Space) && Battle.GameBattle.battleType == Battle.BattleType.Group) {
            ClickSprintSkill();
        }
    }
    
    //  点击冲刺技能

    public void ClickSprintSkill()
    {
        // Sprint always sends skill 2 and bypasses the cooldown display and the STAND check used
        // by ClickSkill.
        Battle.CommandSkill info = new Battle.CommandSkill(Main.MyUserId);
        info.skill = 2;
        Battle.GameBattle.Instance.myRoleCurFrameCommands.Add(info);
    }
    /// <summary>
    /// 是否显示控件
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowControlUI(bool isShow = true) {
        // Guide mode hides all three controls whatever isShow is. Otherwise the skill button is
        // only touched when the role has a skill, so without one it keeps its current state.
        if (Battle.GameBattle.battleType == Battle.BattleType.Guide) {
            myTran.Find("direction").gameObject.SetActive(false);
            myTran.Find("Button").gameObject.SetActive(false);
            myTran.Find("skillbtn").gameObject.SetActive(false);
        } else {
            myTran.Find("direction").gameObject.SetActive(isShow);
            myTran.Find("Button").gameObject.SetActive(isShow);
            if (Battle.CharacterManager.singleton().myRole != null && Battle.CharacterManager.singleton().myRole.playerSkill != null)
                myTran.Find("skillbtn").gameObject.SetActive(isShow);
        }
    }

    //游戏开始展示ui
    void GameStart() {
        ShowControlUI(true);
    }
    //角色被击杀隐藏ui
    void RoleBeKilled(PBMessage.PB_BattleKillOthers_Response pbmesg) {
        // Only the local player's death hides the controls; other kills are ignored.
        if (pbmesg.bekilledid == Main.MyUserId) {
            ShowControlUI(false);
        }
    }
    //角色复活
    void RoleRelive(ExternalCharacter ch) {
        if (ch.roleId == Main.MyUserId) {
            ShowControlUI(true);
        }
    }
    //技能cd
    void UpdateSkillCoolTime(int lefttine) {
        // Shows the seconds left. At 0 the ready animation hides the cooling overlay and flashes
        // the skill effect for 0.5 s.
        skillCoolTimeTran.GetComponent<Text>().text = lefttine.ToString();
        if (lefttine == 0) {
            StartCoroutine(ShowSkillReadyAni());
        }
    }
    IEnumerator ShowSkillReadyAni() {
        skillCoolBgTran.gameObject.SetActive(false);
        myTran.Find("skillbtn/UI_effect_skill").gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        myTran.Find("skillbtn/UI_effect_skill").gameObject.SetActive(false);
    }
    /// <summary>
    /// Unregisters every Messenger handler added in Start so none fire on a destroyed window.
    /// </summary>
    void OnDestroy() {
        listener.RemoveAllListener();
    }
    //点击技能
    public void ClickSkill(BaseEventData arg) {
        // The command is built first but dropped while the role is in STAND. When queued, the
        // cooling overlay is shown with coolTime / 1000: 5000 shows 5.
        long skillid = Battle.CharacterManager.singleton().myRole.playerSkill.skillid;
        Battle.CommandSkill info = new Battle.CommandSkill(Main.MyUserId);
        info.skill = skillid;
        if (Battle.CharacterManager.singleton().myRole.curState == Character.CharacterState.STAND) {
            return;
        }
        Battle.GameBattle.Instance.myRoleCurFrameCommands.Add(info);
        skillCoolBgTran.gameObject.SetActive(true);
        skillCoolTimeTran.GetComponent<Text>().text = (Battle.CharacterManager.singleton().myRole.playerSkill.coolTime / 1000).ToString();
    }

    //场地特效
    public void ClickGameArea(BaseEventData arg) {
        // Tap area presses only use ClicklimitTime and show no arrow. They reset lastDir, so the
        // next direction uses the same-direction limit.
        if (Time.time - clickTime > ClicklimitTime) {
            Battle.MusicStepManager.Instance().PlayerClick(Direction.NULL);
            clickTime = Time.time;
            lastDir = Direction.NULL;
        }
    }

    //点击方向转换
    public void ClickDirection(BaseEventData arg) {
        Vector2 localPoint;
        // Uses the current mouse position, not the event data, converted to canvas space and
        // offset by the pad centre. The larger of |x| and |y| picks the direction: (10, 30) is up,
        // (-40, 20) is left. Exact diagonals and the centre match no branch and do nothing.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out localPoint)) {
            //check
            Vector2 checkPos = new Vector2(localPoint.x - myRectTran.localPosition.x, localPoint.y - myRectTran.localPosition.y);

            //up
            if (checkPos.y > 0 && checkPos.y > Mathf.Abs(checkPos.x)) {
                ClickUp();
            }
            else
            //down
            if (checkPos.y < 0 && (-checkPos.y) > Mathf.Abs(checkPos.x)) {
                ClickDown();
            }
            else
            //left
            if (checkPos.x < 0 && Mathf.Abs(checkPos.y) < (-checkPos.x)) {
                ClickLeft();
            }
            else
            //right
            if (checkPos.x > 0 && Mathf.Abs(checkPos.y) < checkPos.x) {
                ClickRight();
            }
        }
    }
    //上
    public void ClickUp() {
        // A change from another direction uses ClickDirlimitTime; repeating Up or coming after the
        // tap area uses ClicklimitTime.
        float limitTime = 0;
        if (lastDir != Direction.Up && lastDir != Direction.NULL) {
            limitTime = ClickDirlimitTime;
        }
        else {
            limitTime = ClicklimitTime;
        }

        // When accepted, stops the previous arrow and its pending close, shows this arrow,
        // notifies the music step manager, records time and direction, and schedules the arrow to
        // close.
        if (Time.time - clickTime > limitTime) {
            StopEffIEnumerator();

            effect_arrowup.gameObject.SetActive(true);
            Battle.MusicStepManager.Instance().PlayerClick(Direction.Up);
            currshowTran = effect_arrowup;
            clickTime = Time.time;
            lastDir = Direction.Up;

            coroutineCloseClickEff = StartCoroutine(closeClickEff());
        }
    }
    //下
    public void ClickDown() {
        float limitTime = 0;
        if (lastDir != Direction.Down && lastDir != Direction.NULL) {
            limitTime = ClickDirlimitTime;
        }
        else {
            limitTime = ClicklimitTime;
        }

        // Unlike the other directions, Down hides the current arrow even when the press is then
        // rejected by the throttle.
        if (currshowTran != null) {
            currshowTran.gameObject.SetActive(false);
        }

        if (Time.time - clickTime > limitTime) {
            StopEffIEnumerator();

            effect_arrowdown.gameObject.SetActive(true);
            Battle.MusicStepManager.Instance().PlayerClick(Direction.Down);
            currshowTran = effect_arrowdown;
            clickTime = Time.time;
            lastDir = Direction.Down;

            coroutineCloseClickEff = StartCoroutine(closeClickEff());
        }
    }
    //右
    public void ClickRight() {
        // Same throttle and effect steps as ClickUp, for Right.
        float limitTime = 0;
        if (lastDir != Direction.Right && lastDir != Direction.NULL) {
            limitTime = ClickDirlimitTime;
        }
        else {
            limitTime = ClicklimitTime;
        }
        if (Time.time - clickTime > limitTime) {
            StopEffIEnumerator();

            effect_arrowright.gameObject.SetActive(true);
            Battle.MusicStepManager.Instance().PlayerClick(Direction.Right);
            currshowTran = effect_arrowright;
            clickTime = Time.time;
            lastDir = Direction.Right;

            coroutineCloseClickEff = StartCoroutine(closeClickEff());
        }
    }
    //左
    public void ClickLeft() {
        // Same throttle and effect steps as ClickUp, for Left.
        float limitTime = 0;
        if (lastDir != Direction.Left && lastDir != Direction.NULL) {
            limitTime = ClickDirlimitTime;
        }
        else {
            limitTime = ClicklimitTime;
        }

        if (Time.time - clickTime > limitTime) {
            StopEffIEnumerator();

            effect_arrowleft.gameObject.SetActive(true);
            Battle.MusicStepManager.Instance().PlayerClick(Direction.Left);
            currshowTran = effect_arrowleft;
            clickTime = Time.time;
            lastDir = Direction.Left;

            coroutineCloseClickEff = StartCoroutine(closeClickEff());
        }
    }

    //停止生效中的效果
    void StopEffIEnumerator() {
        // Hides the visible arrow and stops its pending close, so the old timer cannot turn off
        // the new arrow early. currshowTran is not cleared here; the callers overwrite it.
        if (currshowTran != null) {
            currshowTran.gameObject.SetActive(false);
        }
        if (coroutineCloseClickEff != null) {
            StopCoroutine(coroutineCloseClickEff);
        }
    }

    //关闭点击效果
    IEnumerator closeClickEff() {
        // After 0.25 s hides whichever arrow is current at that moment.
        yield return new WaitForSeconds(0.25f);

        if (currshowTran != null) {
            currshowTran.gameObject.SetActive(false);
            currshowTran = null;
        }
    }
}
