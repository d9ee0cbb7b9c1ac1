/*
 * Wraps one battle participant as a MonoBehaviour and keeps its presentation in step with a
 * separate Character logic object, `ch`. Most property setters copy their value into `ch`.
 * createCharater builds the GameObject, Character, optional skill and manager registrations, then
 * calls initData and InitCharacterModel in that order. Each logic tick, StepOneFrame predicts a
 * local position from the last turn point, direction, speed and elapsed time. Update then eases
 * the transform toward a point ahead of that prediction and hides bodies far from the local
 * player. Bekilled and Relive move the role through death and respawn, with StepOneFrame starting
 * the relive once reliveTime is reached.
 */
using System.Collections;
using System.Collections.Generic;
using Battle;
using UnityEngine;
using PBMessage;
using Config;

public class ExternalCharacter : MonoBehaviour
{
    public Character ch;
    public const string bundlename = "ridecharacter";
    public delegate void CharacterCallBack(Character ch, object parm);

    // 本地属性，表现层。
    public Dictionary<long, int> myKillInfo = new Dictionary<long, int>();
    public Dictionary<long, int> beKillInfo = new Dictionary<long, int>();
    Transform tailAnchor;
    Character.CharacterState curState_;
    public bool KickOutInGroupBattle;
    float speedRatio_ = 1;
    int m_speed;
    public static CameraFollow camerafollow;
    public Skill playerSkill;
    long m_roleid;
    string m_username;
    long m_groupid;//团队战队长id
    public bool m_isSpeedUp;
    float m_xpValue;
    int m_xpLevel = 1;
    public CharacterAI ai;
    public Transform m_BodyObj;
    public Animator animator = null;
    public Transform m_reliveEff = null;
    public GameObject m_trailEff;
    public GameObject m_chongjiboEff;
    public Transform myTran;
    public GameObject m_firstEff = null;
    float m_scoreall = 0;
    float m_scorekill = 0;
    float m_scorerect = 0;
    float m_scoreclick = 0;
    float ScoreRatio_ = 1;
    public int allkillNum = 0;
    public int successiveKill = 0;
    public int successiveKillInTime = 0;
    /// <summary>
    /// Window, in GameBattle.now units, within which consecutive kills count toward the triple,
    /// quadra and penta tallies.
    /// </summary>
    float successiveKillTime = 8000;
    int pickcoin_ = 0;
    public int godkillCount = 0;//神虐
    public int triplekillCount = 0;//三连
    public int quadrakillCount = 0;//四连
    public int pentakillCount = 0;//五连
    public MusicStepInfo lastStep = new MusicStepInfo();

    /// <summary>
    /// Indexed by (int)MusicStepManager.ClickLevelType, so that enum must have at most four values.
    /// </summary>
    public int[] ClickLevelCount = new int[4];

    public int maxClicknum = 0;
    int m_clickcomb = 0;
    public long newlv = 0;
    public long usericon;
    bool isRobot_ = false;
    /// <summary>
    /// Starts at int.MaxValue so a role that was never killed is never relived; Bekilled replaces
    /// it with a real deadline.
    /// </summary>
    public long reliveTime = 2147483647;
    public long reliveCanMoveFrame = 0;

    private float m_lastKillTime = 0;

    public Queue m_chHeightQuene = new Queue();

    /// <summary>
    /// Locally predicted movement state, rebuilt from `ch` by RecoverLocalToActual and by Relive;
    /// StepOneFrame advances posLocal from these.
    /// </summary>
    public float turnTimeLocal;
    public int speedLocal;
    public Vector3Int turnPosLocal;
    public Character.Direction turnDirLocal;
    public long frameLocal;
    /// <summary>
    /// Point 120 position units ahead of posLocal along the heading; Update eases the transform
    /// toward it.
    /// </summary>
    Vector3 followpos;
    public Vector3Int chessPosLocal;
    Vector3Int posLocal_;
    /// <summary>
    /// Indexed by (int)Character.Direction: 0 is +z, 1 is +x, 2 is -z, 3 is -x, matching the
    /// 90-degree-per-index yaw that exeTurn applies.
    /// </summary>
    static public readonly Vector3Int[] DirectionVector = { new Vector3Int(0, 0, 1), new Vector3Int(1, 0, 0), new Vector3Int(0, 0, -1), new Vector3Int(-1, 0, 0) };

    private void Awake()
    {
        myTran = transform;
    }

    public Character.CharacterState curState
    {
        get { return curState_; }
        set
        {
            curState_ = value; ch.curState = curState_;
        }
    }

    public float speedRatio
    {
        get { return speedRatio_; }
        set
        {
            speedRatio_ = value;
            ch.m_speedRatio = speedRatio_;
        }
    }

    public int Speed
    {
        get { return m_speed; }
        set
        {
            // The trail and wave effects are shown only at speed CommandRhythm.levelSpeed[0]; any
            // other speed hides them. If the Trail switch was off, m_trailEff stays null and the
            // trail is never shown.
            if (value == CommandRhythm.levelSpeed[0])
            {
                if (m_trailEff != null && !m_trailEff.activeSelf)
                    m_trailEff.SetActive(true);
                if (m_chongjiboEff != null && !m_chongjiboEff.activeSelf)
                    m_chongjiboEff.SetActive(true);
            }
            else
            {
                if (m_trailEff != null && m_trailEff.activeSelf)
                    m_trailEff.SetActive(false);
                if (m_chongjiboEff != null && m_chongjiboEff.activeSelf)
                    m_chongjiboEff.SetActive(false);
            }
            m_speed = value;
            speedLocal = m_speed;
            ch.Speed = m_speed;
            // m_speed / 100 is integer division, so a speed of 250 sets the animator parameter to
            // 2.
            if (animator && animator.gameObject.activeSelf)
                animator.SetFloat("speed", m_speed / 100);
        }
    }

    public long roleId
    {
        get { return m_roleid; }
        set
        {
            m_roleid = value;
            ch.roleId = m_roleid;
        }
    }

    public string username
    {
        get
        {
            return m_username;
        }
    }

    public long groupid
    {
        // A zero group id falls back to the role's own id, so a role with no group forms its own
        // group.
        get
        {
            if (m_groupid == 0)
                return roleId;
            return m_groupid;
        }
        set
        {
            m_groupid = value;
            ch.groupid = m_groupid;
        }
    }

    public float ScoreRatio
    {
        get { return ScoreRatio_; }
        set
        {
            ScoreRatio_ = value;
            ch.ScoreRatio = ScoreRatio_;
        }
    }

    public int XpLevel
    {
        get { return m_xpLevel; }
        set
        {
            // Only the local player's camera reacts to level changes, zooming by 2% per level; at
            // level 5 the scale is 1.1, times the quicken skill's camera ratio while speeding up.
            if (value != m_xpLevel && roleId == Main.MyUserId)
            {
                if (value > m_xpLevel)
                {
                    Messenger.Broadcast("EVENT_EXPGEM_LEVELUP");
                }
                if (m_isSpeedUp)
                {
                    SkillQuicken skillquicken = playerSkill as SkillQuicken;
                    camerafollow.SacleCameraArea((1 + 0.02f * value) * skillquicken.m_CameraScaleRatio);
                }
                else
                    camerafollow.SacleCameraArea(1 + 0.02f * value);
            }
            m_xpLevel = value;

            // Runs for every role and even when the level is unchanged. Speed bonus is config
            // speed / 10000, so a speed of 2000 gives a ratio of 1.2, multiplied by the quicken
            // skill's ratio while it is active.
            if (m_isSpeedUp)
            {
                SkillQuicken temp = (playerSkill as SkillQuicken);
                speedRatio = (1 + Config.XpGemLevel.Configs[m_xpLevel].speed / 10000f) * temp.m_SpeedAddRatio;
            }
            else
                speedRatio = 1 + Config.XpGemLevel.Configs[m_xpLevel].speed / 10000f;
        }
    }

    public float XpValue
    {
        get { return m_xpValue; }
        set
        {
            m_xpValue = value;
            int maxvalue = Config.XpGemLevel.Configs[Config.XpGemLevel.maxLevel].exp;
            // Value at or above the top level's exp is clamped there and sets max level.
            if (m_xpValue >= maxvalue)
            {
                m_xpValue = maxvalue;
                XpLevel = Config.XpGemLevel.maxLevel;
            }
            else
            {
                // Finds the level whose exp band contains the value. Example: level 2 needs 100
                // and level 3 needs 250, so 180 gives level 2. Configs are keyed by level starting
                // at 1.
                for (int i = 1; i <= Config.XpGemLevel.Configs.Count; ++i)
                {
                    if (m_xpValue >= Config.XpGemLevel.Configs[i].exp
                        && m_xpValue < Config.XpGemLevel.Configs[i + 1].exp)
                    {
                        XpLevel = i;
                    }
                }
            }
        }
    }

    public float Score
    {
        get { return m_scoreall; }
        set
        {
            // The zero test makes the first assignment broadcast even when the new total is also
            // zero.
            if (m_scoreall != value || m_scoreall == 0)
            {
                Messenger.Broadcast("EVENT_SCORE_CHANGE");
                m_scoreall = value;
            }
        }
    }

    public float ScoreKill
    {
        get { return m_scorekill; }
        set
        {
            // Each part setter recomputes the total only when its own part changes, so Score
            // always equals the sum of the three parts.
            if (value != m_scorekill)
            {
                m_scorekill = value;
                Score = ScoreKill + ScoreRect + ScoreClick;
            }
        }
    }

    public float ScoreRect
    {
        get { return m_scorerect; }
        set
        {
            if (value != m_scorerect)
            {
                m_scorerect = value;
                Score = ScoreKill + ScoreRect + ScoreClick;
            }
        }
    }

    public float ScoreClick
    {
        get { return m_scoreclick; }
        set
        {
            if (value != m_scoreclick)
            {
                m_scoreclick = value;
                Score = ScoreKill + ScoreRect + ScoreClick;
            }
        }
    }
    public int pickcoin { get { return pickcoin_; } set { pickcoin_ = value; } }

    public int clickcomb
    {
        get { return m_clickcomb; }
        set
        {
            m_clickcomb = value;
            if (m_clickcomb > maxClicknum)
            { maxClicknum = m_clickcomb; }
        }
    }

    public BattleCube.ColorType cubeColor { get { return ch.cubeColor; } }

    public bool isRobot
    {
        get { return isRobot_; }
        set
        {
            isRobot_ = value;
            // Setting true adds a CharacterAI if needed and leaves it disabled; StepOneFrame
            // enables it on reliveCanMoveFrame. Setting false leaves any AI component in place.
            if (isRobot_)
            {
                ai = gameObject.GetComponent<CharacterAI>();
                if (ai == null)
                    ai = gameObject.AddComponent<CharacterAI>();
                ai.Disable();
            }
        }
    }

    //数据初始化
    public virtual void initData(PB_RoleFightInfo_2 roleinfo)
    {
        // Requires `ch` to exist, because these setters write into it. createCharater assigns it
        // before calling this.
        roleId = roleinfo.userid;
        groupid = roleinfo.groupid;

        // Zero x and z means the server gave no spawn point. A chess position is chosen instead
        // and scaled by 100 into the position units used by ch.pos.
        if (roleinfo.pos.x == 0 && roleinfo.pos.z == 0)
        {
            Vector3Int relivepos;
            if (GameBattle.battleType == BattleType.Group)
            {
                relivepos = GameBattle.Instance.GetInitPos(groupid);
            }
            else
            {
                relivepos = CubesManager.Instance().GetRelivePos(ch);
            }
            roleinfo.pos = JALVAVEL.Tools.Vector3IntToPB(relivepos * 100);
        }
        ch.pos = new Vector3Int(roleinfo.pos.x, roleinfo.pos.y, roleinfo.pos.z);

        posLocal = ch.pos;
        followpos = ch.pos;

        ch.turnPos = ch.pos;

        if (myTran)
        {
            // Position units are hundredths of a transform unit, so pos (1250, 0, 300) places the
            // role at (12.5, 0, 3).
            myTran.localPosition = new Vector3((float)ch.pos.x / 100, (float)ch.pos.y / 100, (float)ch.pos.z / 100);
        }

        if (roleId == Main.MyUserId)
        {
            camerafollow.SyncTarget(new Vector3(roleinfo.pos.x / 100f, roleinfo.pos.y / 100f, roleinfo.pos.z / 100f));
        }

        curState = (Character.CharacterState)roleinfo.state;

        m_username = roleinfo.name;
        newlv = roleinfo.lv;
        usericon = roleinfo.useicon;
        Speed = (int)roleinfo.speed;
        speedLocal = Speed;
        ch.cubeColor = (BattleCube.ColorType)roleinfo.color;

        // Writes the backing fields directly, so the part setters don't each recompute; the single
        // Score assignment then broadcasts once.
        m_scorerect = roleinfo.cubescore;
        m_scorekill = roleinfo.killscore;
        m_scoreclick = roleinfo.clickscore;
        Score = roleinfo.cubescore + roleinfo.clickscore + roleinfo.killscore;

        ch.turnTime = roleinfo.turnTime;
        // exeTurn in InitCharacterModel later overwrites ch.turnDir with roleinfo.direct.
        ch.turnDir = Character.Direction.Down;

        turnPosLocal = ch.turnPos;
        turnDirLocal = ch.turnDir;
        turnTimeLocal = ch.turnTime;

        allkillNum = (int)roleinfo.killallnum;
        successiveKill = (int)roleinfo.killnownum;
        successiveKillInTime = 0;
        pickcoin = (int)roleinfo.pickgold;
        // Any existing kill means first blood has already happened in this battle.
        if (allkillNum > 0)
            GameBattle.Instance.m_isFirstBlood = false;
    }

    //创建角色
    public static ExternalCharacter createCharater(PB_RoleFightInfo_2 roleinfo)
    {

        GameObject role = new GameObject(string.Format("Player-{0}", roleinfo.userid));
        role.transform.SetParent(GameBattle.Instance.transform, false);

        ExternalCharacter ex = role.AddComponent<ExternalCharacter>();
        ex.myTran = role.transform;
        ex.ch = new Character();

        // Only group battles get a skill and keep their cubes on death. Skill id 1, 2 or 3 picks a
        // subclass; any other id keeps a plain Skill.
        if (GameBattle.battleType == BattleType.Group)
        {
            ex.ch.ClearCubesOnDie = false;
            Skill skill = new Skill();
            if (roleinfo.skillid == 1)
            {
                skill = new SkillQuicken();
            }
            else if (roleinfo.skillid == 2)
            {
                skill = new SkillSprint();
            }
            else if (roleinfo.skillid == 3)
            {
                skill = new SkillSolidify();
            }
            skill.Init(ex);
            ex.playerSkill = skill;
        }

        // The local player becomes the manager's myRole and gets the camera follower, which
        // XpLevel and initData rely on.
        if (roleinfo.userid == Main.MyUserId)
        {
            CharacterManager.singleton().myRole = ex;
            CubesManager.Instance().MyRole = ex.ch;
            if (ex.playerSkill != null)
                Messenger.Broadcast("EVENT_SKILL_ICONSHOW");
            role.name = string.Format("LocalPlayer-{0}", roleinfo.userid);
            camerafollow = GameBattle.Instance.MainCamera.gameObject.AddComponent<CameraFollow>();
            camerafollow.target = role.transform;
        }

        CharacterManager.singleton().ExCharacters.Add(ex);
        CubesManager.Instance().Characters.Add(ex.ch);

        // Order matters here. initData sets pos, state, speed and color, and InitCharacterModel
        // then reads all of them. isRobot is set last, after the model exists.
        ex.initData(roleinfo);
        ex.InitCharacterModel(roleinfo);

        if (ex.curState == Character.CharacterState.DEAD)
        {
            if (ex.m_BodyObj)
            {
                ex.m_BodyObj.gameObject.SetActive(false);
            }
        }
        ex.isRobot = roleinfo.isrobot;
        return ex;
    }

    public void exeTurn(Character.Direction turnDir)
    {
        ch.turnDir = turnDir;
        Vector3 eulerAngle = new Vector3(0, 90 * (int)turnDir, 0);
        myTran.localRotation = Quaternion.Euler(eulerAngle);
    }

    public void KillOther(long roleid)//杀死别人
    {
        allkillNum++;
        successiveKill++;

        // Each kill is worth 400 points times the score ratio, so a ratio of 1.5 adds 600.
        ScoreKill += (float)400 * ScoreRatio;

        if (myKillInfo.ContainsKey(roleid))
            myKillInfo[roleid]++;
        else
            myKillInfo.Add(roleid, 1);

        // Resets the timed streak when the gap since the last kill reaches the window. Example:
        // kills at 1000, 5000 and 9000 each fall within 8000 of the previous one, giving 1, 2 and
        // then 3.
        if (GameBattle.now - m_lastKillTime >= successiveKillTime)
        {
            successiveKillInTime = 1;
        }
        else
        {
            successiveKillInTime++;
        }
        m_lastKillTime = GameBattle.now;

        SetKillInfo();
    }

    public void SetKillInfo()
    {
        // The god-kill tally rises on every kill from the seventh successive kill onward, not once
        // per streak.
        if (successiveKill >= 7)
        {
            godkillCount++;
        }

        // A streak is upgraded in place, so it counts once at its highest tier up to five. The
        // fourth kill turns a triple into a quadra and the fifth turns a quadra into a penta;
        // later kills change nothing.
        if (successiveKillInTime == 3)
        {
            triplekillCount++;
        }
        else if (successiveKillInTime == 4)
        {
            triplekillCount--;
            quadrakillCount++;
        }
        else if (successiveKillInTime == 5)
        {
            quadrakillCount--;
            pentakillCount++;
        }
    }

    //被别人杀死
    public void Bekilled(long killerid, bool cleanCubes = true)
    {
        if (beKillInfo.ContainsKey(killerid))
            beKillInfo[killerid]++;
        else
            beKillInfo.Add(killerid, 1);

        // Resets the streak counters, disables robot AI and schedules the relive: 3000 after now
        // normally, or int.MaxValue later in Guide battles, which in effect means no automatic
        // relive. m_BodyObj must already exist, so InitCharacterModel has to have run.
        Messenger.Broadcast<long>("Battle_MainPlayer_NOTRECOVERROUTE", roleId);

        curState = Character.CharacterState.DEAD;
        m_BodyObj.gameObject.SetActive(false);

        lastStep.RestInfo(0, MusicStepManager.ClickLevelType.Click_Common, 0);
        successiveKill = 0;
        successiveKillInTime = 0;

        if (isRobot && ai)
        {
            ai.Disable();
        }

        if (GameBattle.battleType == BattleType.Guide)
        {
            reliveTime = GameBattle.now + 2147483647L;
        }
        else
        {
            reliveTime = GameBattle.now + 3000;
        }
        if (cleanCubes)
        {
            CubesManager.Instance().CleanBeKilledChCubes(ch);
        }
    }

    public void InitCharacterModel(PB_RoleFightInfo_2 roleinfo)
    {
        RoleItem roleitem = RoleItem.GetItem((int)roleinfo.useskin);

        // The SameModel switch forces one fixed asset id for every role instead of the skin's own
        // model.
        string roleItemId = GameBattle.Switches["SameModel"] ? "13000003" : roleitem.id.ToString();

        GameObject tmpBody = Instantiate(BundleLoader.LoadAssetSync<UnityEngine.Object>(bundlename, roleItemId) as GameObject, this.transform);

        m_BodyObj = tmpBody.transform;

        WidgetDictionary widgetdic = tmpBody.GetComponent<WidgetDictionary>();
        tailAnchor = widgetdic.GetGameObject("tailAnchor").transform;

        // Any children already on the tail anchor are removed before the colored trail is
        // attached, so only one trail is present.
        for (int i = tailAnchor.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(tailAnchor.GetChild(i).gameObject);
        }

        // Trail asset chosen by color: (int)cubeColor - 2 + 1, so color value 2 loads
        // Effect_trail_1.
        GameObject.Instantiate(BundleLoader.LoadAssetSync<GameObject>(bundlename, string.Format("Effect_trail_{0}", (int)cubeColor - 2 + 1)), tailAnchor);
        if (!GameBattle.Switches["Trail"])
        {
            tailAnchor.gameObject.SetActive(false);
        }
        else
        {
            m_trailEff = tailAnchor.gameObject;
        }

        m_chongjiboEff = m_BodyObj.Find("Effect_chongjibo").gameObject;

        animator = m_BodyObj.GetComponent<Animator>();
        m_chongjiboEff.SetActive(false);

        // Relive effect created hidden; PlayGoEffect shows it briefly on spawn and relive.
        GameObject revivePrefab = Instantiate(BundleLoader.LoadAssetSync<UnityEngine.Object>(bundlename, "Effect_chongsheng") as GameObject, transform);
        m_reliveEff = revivePrefab.transform;
        revivePrefab.SetActive(false);

        exeTurn((Character.Direction)roleinfo.direct);
        animator.SetFloat("speed", Speed / 100);
        myTran.localPosition = new Vector3(roleinfo.pos.x / 100f, roleinfo.pos.y / 100f, roleinfo.pos.z / 100f);
        if (curState == Character.CharacterState.DEAD)
        {
            m_BodyObj.gameObject.SetActive(false);
        }

        animator.SetBool("running", false);

        int chessposx = CubesManager.getChessPos(roleinfo.pos.x);
        int chessposz = CubesManager.getChessPos(roleinfo.pos.z);

        // Seeds the last run cube from the starting chess cell so cube tracking has a starting
        // point.
        ch.lastRunCube = CubesManager.Instance().GetCube(chessposx, chessposz);

        Messenger.Broadcast<ExternalCharacter>("EVENT_CREATROLE_COMPLETE", this);

        CubesManager.Instance().InitPlayerStartCubes(ch);
        if (roleId == Main.MyUserId)
            CubesManager.Instance().UpdateCubeVisibility(true);

        CubesManager.Instance().ShowWalkWave(ch, tranChessPos);//显示行走波浪
        // A role spawned standing still gets the relive treatment: movement is allowed after 20
        // frames and the appear effect plays.
        if (Speed == 0)
        {
            reliveCanMoveFrame = GameBattle.currentFrame + 20;
            StartCoroutine(PlayGoEffect());
        }
    }

    public Vector3Int tranChessPos
    {
        get
        {
            // Converts the current transform position, not ch.pos, into chess coordinates for the
            // walk wave.
            return new Vector3Int(CubesManager.getChessPos(transform.localPosition.x), CubesManager.getChessPos(transform.localPosition.y), CubesManager.getChessPos(transform.localPosition.z));
        }
    }

    public void ShowFirstMark(bool show = true)
    {
        // The marker is created under the body the first time it is shown and only toggled after
        // that; hiding it before it exists does nothing.
        if (m_firstEff != null)
        {
            m_firstEff.SetActive(show);
        }
        else if (show)
        {
            m_firstEff = Instantiate(BundleLoader.LoadAssetSync<UnityEngine.Object>(bundlename, "Effect_huangguan") as GameObject, m_BodyObj);
            m_firstEff.transform.localPosition = new Vector3(0, 4.5f, 0);
            m_firstEff.SetActive(true);
        }
    }

    //更新连击数
    public void UpdateCombo(int newcomb, MusicStepManager.ClickLevelType level)
    {
        // Going through the clickcomb setter also raises maxClicknum when needed.
        clickcomb = newcomb;
        WinUIBattle winUIBattle = WindowManager.Container.GetComponentInChildren<WinUIBattle>();
        // Score is added on every update, scaled by ScoreRatio. A combo of 50 adds 5 × ratio each
        // time. Combos of 10 or less add nothing.
        float clickscore = CaculateCombScore(clickcomb);

        clickscore *= ScoreRatio;
        ScoreClick += clickscore;

        // The popup shows for combos of five or more and when a combo breaks to zero, and only for
        // the local player outside Guide battles.
        if (clickcomb >= 5 || clickcomb == 0)
        {
            if (roleId == Main.MyUserId && winUIBattle != null && GameBattle.battleType != BattleType.Guide)
            {
                winUIBattle.ShowClickcombScore(clickcomb, ((int)clickscore));
            }
        }

        ClickLevelCount[(int)level]++;
    }

    /// <summary>
    /// Hides the body and shows the relive effect for 0.9 seconds, then shows the body unless the
    /// role died meanwhile, and hides the effect 0.2 seconds later.
    /// </summary>
    IEnumerator PlayGoEffect()
    {
        if (m_BodyObj != null)
        {
            m_BodyObj.gameObject.SetActive(false);
        }

        if (m_reliveEff != null)
        {
            m_reliveEff.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.9f);

        if (m_BodyObj != null && curState != Character.CharacterState.DEAD)
        {
            m_BodyObj.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.2f);

        if (m_reliveEff != null)
        {
            m_reliveEff.gameObject.SetActive(false);
        }
    }

    public bool IsStopMove
    {
        get { return curState == Character.CharacterState.STAND; }
    }

    public void StopMove()
    {
        curState = Character.CharacterState.STAND;
        animator.SetBool("running", false);
        // Snaps the transform to the logic chess position.
        myTran.localPosition = ch.chesspos;
    }

    int CaculateCombScore(int clickNum)
    {
        // Combo points by count: 11 to 39 gives 3, 40 to 69 gives 5, 70 to 99 gives 7, 100 and
        // above gives 9, and anything else gives 0.
        if (clickNum > 10 && clickNum < 40)
            return (3);
        else if (clickNum >= 40 && clickNum < 70)
            return (5);
        else if (clickNum >= 70 && clickNum < 100)
            return (7);
        else if (clickNum >= 100)
            return (9);
        else
            return 0;
    }

    /// <summary>
    /// Restores visibility and IDLE state, moves `ch` to the given chess cell, and rebuilds the
    /// local prediction from the fresh `ch` values. Speed starts at 0.
    /// </summary>
    public void Relive(Vector3Int relivechesspos)
    {
        m_BodyObj.gameObject.SetActive(true);
        curState = Character.CharacterState.IDLE;

        ch.Relive(relivechesspos);
        ch.turnDir = Character.Direction.Down;
        posLocal = ch.pos;
        turnTimeLocal = GameBattle.now;

        turnDirLocal = ch.turnDir;
        turnPosLocal = ch.turnPos;

        Speed = 0;
        speedLocal = 0;
        StartCoroutine(PlayGoEffect());
        if (animator && animator.gameObject.activeSelf)
            animator.SetBool("running", false);
        clickcomb = 0;

        exeTurn(ch.turnDir);

        myTran.localPosition = new Vector3(ch.chesspos.x, 0, ch.chesspos.z);

        // Robot AI is enabled exactly 20 frames later by StepOneFrame.
        reliveCanMoveFrame = GameBattle.currentFrame + 20;

        // Group battles keep the role's cubes, matching ClearCubesOnDie being false there, so
        // start cubes are placed only in other modes.
        if (GameBattle.battleType != BattleType.Group)
            CubesManager.Instance().InitPlayerStartCubes(ch);

        if (roleId == Main.MyUserId)
            CubesManager.Instance().UpdateCubeVisibility(true);

        CubesManager.Instance().ShowWalkWave(ch, tranChessPos);//显示行走波浪
        Messenger.Broadcast<ExternalCharacter>("EVENT_ROLE_RELIVE", this);
    }

    /// <summary>
    /// Drops any local prediction and copies the logic values from `ch` back into the local fields.
    /// </summary>
    public void RecoverLocalToActual()
    {
        speedLocal = Speed;
        turnDirLocal = ch.turnDir;
        turnTimeLocal = ch.turnTime;
        turnPosLocal = ch.turnPos;
        posLocal = ch.pos;
    }

    public Vector3Int posLocal
    {
        get { return posLocal_; }
        set
        {
            posLocal_ = value;
            // Clamps x and z to 0 to 12700 (0 to 127 in transform units) but leaves y alone; for
            // example 13050 becomes 12700. chessPosLocal is recomputed on every set.
            if (posLocal_.x < 0)
            {
                posLocal_.x = 0;
            }
            else if (posLocal_.x > 12700)
            {
                posLocal_.x = 12700;
            }
            if (posLocal_.z < 0)
            {
                posLocal_.z = 0;
            }
            else if (posLocal_.z > 12700)
            {
                posLocal_.z = 12700;
            }
            chessPosLocal.x = CubesManager.getChessPos(posLocal_.x);
            chessPosLocal.y = CubesManager.getChessPos(posLocal_.y);
            chessPosLocal.z = CubesManager.getChessPos(posLocal_.z);
        }
    }

    public void StepOneFrame()
    {
        // A dead role does nothing until reliveTime is reached. It then relives at a fresh
        // position and goes on with the rest of this tick.
        if (curState == Character.CharacterState.DEAD)
        {
            if (GameBattle.now >= reliveTime)
                Relive(CubesManager.Instance().GetRelivePos(ch));
            else
                return;
        }

        // Uses an equality test, so the AI turns on only if this runs on exactly that frame.
        if (isRobot && ai && reliveCanMoveFrame == GameBattle.currentFrame)
            ai.Enable();

        if (playerSkill != null)
            playerSkill.Update(GameBattle.now);

        // Skills still update while idle or standing, but no movement is predicted.
        if (curState == Character.CharacterState.IDLE || curState == Character.CharacterState.STAND)
        {
            return;
        }

        ch.StepOneFrame();

        // Position is computed from the last turn rather than accumulated, so rounding doesn't
        // build up. Example: speed 500 × ratio 1.2 = 600, and 100 elapsed heading +x gives 100 ×
        // 600 / 1000 = 60 units past turnPosLocal.
        int deltaT = (int)(GameBattle.now - turnTimeLocal);
        Vector3Int dirvec = DirectionVector[(int)turnDirLocal];
        Vector3Int offvec = dirvec * deltaT * (int)(speedLocal * speedRatio);
        offvec.x /= 1000;
        offvec.z /= 1000;

        posLocal = turnPosLocal + offvec;

        followpos = posLocal + dirvec * 120;
    }

    private void Update()
    {
        int zonesize = CameraFollow.zonesize;
        if (CharacterManager.singleton().myRole != null)
        {
            // Roles at least zonesize chess cells from the local player on x or z are hidden and
            // skip all further work. With zonesize 20, a gap of 25 hides the role.
            if (Mathf.Abs(ch.chesspos.x - CharacterManager.p_Singleton.myRole.ch.chesspos.x) >= zonesize
                || Mathf.Abs(ch.chesspos.z - CharacterManager.p_Singleton.myRole.ch.chesspos.z) >= zonesize)
            {
                m_BodyObj.gameObject.SetActive(false);
                return;
            }
            else
            {
                if (!m_BodyObj.gameObject.activeSelf && curState_ != Character.CharacterState.DEAD)
                    m_BodyObj.gameObject.SetActive(true);
            }
        }

        // From here on, nothing is done for watchers, outside active play or before the model has
        // loaded.
        if (GameBattle.WATCHER || myTran == null
            || !GameBattle.Instance.isGaming || animator == null)
        {
            return;
        }

        if (animator.gameObject.activeSelf == false || curState == Character.CharacterState.STAND)
        {
            return;
        }
        else if (curState != Character.CharacterState.RUN)
        {
            myTran.localPosition = ch.chesspos;
            if (ch.chesspos != ch.lastRunChessPosLocal)
            {
                CubesManager.Instance().ShowWalkWave(ch, tranChessPos);
                ch.lastRunChessPosLocal = ch.chesspos;
            }
            return;
        }

        // Frame-rate-based easing factor capped at 1. A 0.016 s frame gives 0.16, closing 16% of
        // the remaining gap toward followpos.
        float lerptime = Time.deltaTime / 0.1f;
        if (lerptime > 1)
        {
            lerptime = 1;
        }

        Vector3 targetpos = Vector3.Lerp(myTran.localPosition, new Vector3((float)followpos.x / 100, (float)followpos.y / 100, (float)followpos.z / 100), lerptime);
        bool isstopmove = false;

        // Clamps to the 0 to 127 board and stops the run animation while the role is pressed
        // against an edge.
        if (targetpos.x < 0)
        {
            isstopmove = true;
            targetpos.x = 0;
        }
        if (targetpos.z < 0)
        {
            isstopmove = true;
            targetpos.z = 0;
        }
        if (targetpos.x > 127)
        {
            isstopmove = true;
            targetpos.x = 127;
        }
        if (targetpos.z > 127)
        {
            isstopmove = true;
            targetpos.z = 127;
        }
        if (isstopmove)
        {
            animator.SetBool("running", false);
        }
        else
        {
            animator.SetBool("running", true);
        }

        myTran.localPosition = targetpos;

        Vector3Int tranpos = new Vector3Int(CubesManager.getChessPos(targetpos.x), 0, CubesManager.getChessPos(targetpos.z));
        // The walk wave is shown only when the rounded chess cell changes, so it appears once per
        // cell entered.
        if (tranpos != ch.lastRunChessPosLocal)
        {
            CubesManager.Instance().ShowWalkWave(ch, tranChessPos);
            ch.lastRunChessPosLocal = tranpos;
        }
    }
}
