/*
 * Runs the in-battle HUD window. Awake and Start look up widgets under the "offset" child, fill
 * the sprite and colour tables, and subscribe to battle events through a Messenger listener.
 * Several long-lived coroutines then poll shared battle state from CharacterManager and GameBattle
 * to refresh the clock, leaderboard, edge pointers, kill-voice queue and name tags. Start must
 * finish before events and loops run, because handlers index into the tables, digit templates and
 * rank rows it builds. Begin drives the leaderboard: it rebuilds a snapshot of all characters,
 * sorts it by the mode's metric, animates the local player's row toward its new slot and redraws.
 * OnDestroy stops the loops and drops every event handler.
 */
using Battle;
using PBMessage;
using Config;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Almost every widget is found by hierarchy path at runtime, so renaming or moving a child in the
/// prefab makes the matching Find return null and the following call throw.
/// </summary>
public class WinUIBattle : Window
{
    private Text getGoldNumText;
    private Text enclosureSizeNumText;
    private Text killNumText;
    private Text nameText;
    private Text winningProbabilityText;
    private Text gametime;
    /// <summary>
    /// Root of every Find path in this class; Awake sets it from the "offset" child, so Start and
    /// every handler depend on Awake having run first.
    /// </summary>
    private Transform myTran;
    private Transform killtipTran;

    private float starttime;

    private Transform killScoreObj;//击杀分数
    private Transform combScoreObj;//连击分数
    private Transform newcubesScoreObj;//新占领分数

    private Transform addsymbolTran;
    private Transform scoresymbolTran;
    /// <summary>
    /// Six leaderboard rows: indices 0 to 4 are ranked slots, and the last one (index 5) is the
    /// local player's own row.
    /// </summary>
    private Transform[] battleRankTran;
    private Transform[] playerPointTran;
    /// <summary>
    /// Resting local positions of the five ranked rows, captured in Start. BeginMove lerps rows
    /// toward these and ShowBattleRank snaps them back.
    /// </summary>
    private Vector3[] battleRankPos;
    /// <summary>
    /// Taken from the player row's initial sprite and reused as the grey background for empty or
    /// reset rows.
    /// </summary>
    private Sprite battleRankBgGray;
    /// <summary>
    /// Highest row index that ranked entries fill: 4 in free-for-all (five rows) and 2 in group
    /// mode (three team rows).
    /// </summary>
    private int battleRankMaxIndex = 0;//显示的排行榜最大的下标号

    /// <summary>
    /// Denominator for the seized-cube percentage. 0x4000 is 16384, so 4096 seized cubes shows as
    /// 4096 / 16384 * 100 = 25.00%.
    /// </summary>
    public const int CHECKALL = 0x4000;

    /// <summary>
    /// Leaderboard snapshot rebuilt by GetCharacterDatas. In group mode each entry stands for a
    /// whole team, with the other members held in its GroupCharacterDatas.
    /// </summary>
    private List<CharacterData> CharacterDatas = new List<CharacterData>();
    /// <summary>
    /// Small digit templates filled in Start in order 0 to 9, so the list index equals the digit;
    /// ShowScore and ShowNum index it by digit value.
    /// </summary>
    public List<GameObject> scorenumObjects = new List<GameObject>();
    /// <summary>
    /// Large digit templates, also indexed by digit, used by StartCountDown.
    /// </summary>
    public List<GameObject> timenumObjects = new List<GameObject>();
    /// <summary>
    /// Filled asynchronously by LoadKillSprite and keyed by asset name. ShowKillTip and
    /// GetKillSprByKillNum index it directly, so the bundle must be loaded before the first kill
    /// tip is shown.
    /// </summary>
    private Dictionary<string, Sprite> killTips = new Dictionary<string, Sprite>();
    /// <summary>
    /// Arrow sprites keyed zhishi_N and loaded asynchronously. Pointer code checks ContainsKey
    /// first, so an arrow keeps its old sprite until the load completes.
    /// </summary>
    private Dictionary<string, Sprite> pointerColorSpr = new Dictionary<string, Sprite>();
    /// <summary>
    /// Owns every subscription made in Start, so OnDestroy can remove all of them in one call.
    /// </summary>
    private Messenger.Listener listener = new Messenger.Listener();
    /// <summary>
    /// Pool of name tags shown above characters. CreateRoleName reuses an entry whose isUsing is
    /// false before instantiating a new one.
    /// </summary>
    public List<RoleNameDate> rolenamelist = new List<RoleNameDate>();
    private GameObject rolenametemplate;
    public Transform canvas;
    /// <summary>
    /// Role id that currently wears the first-place mark; 0 means nobody has been marked yet.
    /// </summary>
    public long m_firstRankRoleid = 0;//玩家是否为流星模式做标记

    /// <summary>
    /// Per-colour leaderboard styling: row background and number outline for free-for-all, progress
    /// fill and outline for group teams. The group tables only hold Color3, Color6 and Color8.
    /// </summary>
    public Dictionary<Battle.BattleCube.ColorType, Sprite> BattleRankBgSprites = new Dictionary<Battle.BattleCube.ColorType, Sprite>();
    public Dictionary<Battle.BattleCube.ColorType, Color> BattleRankNumTextOutlines = new Dictionary<Battle.BattleCube.ColorType, Color>();
    public Dictionary<Battle.BattleCube.ColorType, Sprite> BattleRankGroupprogress = new Dictionary<Battle.BattleCube.ColorType, Sprite>();
    public Dictionary<Battle.BattleCube.ColorType, Color> BattleRankGroupNumTextOutlines = new Dictionary<Battle.BattleCube.ColorType, Color>();
    private Transform coinmove;
    /// <summary>
    /// Coin count shown on screen. It trails the role's real pickcoin and is raised by one as each
    /// flying coin lands.
    /// </summary>
    private int uipickCoin;
    private AudioSource KillAudio;
    /// <summary>
    /// Kill-voice queue whose first element is the clip currently playing. KillAudioPlayIE removes
    /// that head when playback stops and starts the next one.
    /// </summary>
    private List<string> KillAudioNameList = new List<string>();
    private Coroutine Coroutine_KillAudioPlayIE;
    /// <summary>
    /// Loop condition for KillAudioPlayIE; OnDestroy clears it.
    /// </summary>
    private bool isRunKillAudioPlay = true;

    /// <summary>
    /// Handle of the running level-up animation, kept so a new level-up can stop it and restart
    /// cleanly.
    /// </summary>
    private Coroutine explevelUpCourou;

    #region Monobehavour

    /// <summary>
    /// Runs before Start, so myTran is ready when Start does its lookups. The HUD stays hidden
    /// until GameStart or the local player's relive shows it.
    /// </summary>
    private void Awake()
    {

        this.myTran = transform.Find("offset");

        // The WinNetDelay.CreateWIFI widget is only attached under Top for battle types other than
        // Local and Guide.
        if (GameBattle.battleType != BattleType.Local && GameBattle.battleType != BattleType.Guide)
        {
            WinNetDelay.CreateWIFI(GameBattle.server, this.myTran.Find("Top"), new Vector3(180, -30, 0), "battle_wifi", false);
        }
        SetMainUiVisible(false);
    }

    /// <summary>
    /// Binds widgets, fills the lookup tables, subscribes to events and starts the background
    /// loops. The order matters: HideAllRank needs battleRankTran and battleRankMaxIndex, and
    /// SortRankList starts Begin, which reads both.
    /// </summary>
    private void Start()
    {
        starttime = Time.realtimeSinceStartup;
        UIBattleData uiBattleData = UIBattleData.GetUIBattleData();
        this.getGoldNumText = this.myTran.Find("Top/getgold/num").GetComponent<Text>();
        this.enclosureSizeNumText = this.myTran.Find("Top/enclosure_size/num").GetComponent<Text>();
        this.enclosureSizeNumText.text = "0%";
        this.killNumText = this.myTran.Find("Top/kill_num/num").GetComponent<Text>();
        this.gametime = this.myTran.Find("Top/game_time/num").GetComponent<Text>();
        this.nameText = this.myTran.Find("right/self_score_max/bg/name").GetComponent<Text>();

        this.winningProbabilityText = this.myTran.Find("right/self_score_max/bg/num").GetComponent<Text>();
        this.killtipTran = this.myTran.Find("Top/killtip");
        this.killScoreObj = this.myTran.Find("killScore");
        this.combScoreObj = this.myTran.Find("combScore");
        this.newcubesScoreObj = this.myTran.Find("seizedcubeScore");
        this.rolenametemplate = this.myTran.Find("rolenames/templete").gameObject;

        #region 初始化排行榜数据
        // Free-for-all row backgrounds for each of the nine cube colours, copied from sample
        // images under save_img.
        BattleRankBgSprites.Clear();
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color1, myTran.Find("right/rank/save_img/1").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color2, myTran.Find("right/rank/save_img/2").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color3, myTran.Find("right/rank/save_img/3").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color4, myTran.Find("right/rank/save_img/4").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color5, myTran.Find("right/rank/save_img/5").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color6, myTran.Find("right/rank/save_img/6").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color7, myTran.Find("right/rank/save_img/7").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color8, myTran.Find("right/rank/save_img/8").GetComponent<Image>().sprite);
        BattleRankBgSprites.Add(Battle.BattleCube.ColorType.Color9, myTran.Find("right/rank/save_img/9").GetComponent<Image>().sprite);
        // Outline colours for the rank number text, one per cube colour and matched to the
        // background sprites above.
        BattleRankNumTextOutlines.Clear();
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color1, new Color(126f / 255f, 120f / 255f, 231f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color2, new Color(250f / 255f, 111f / 255f, 189f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color3, new Color(205f / 255f, 154f / 255f, 21f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color4, new Color(101f / 255f, 189f / 255f, 28f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color5, new Color(208f / 255f, 111f / 255f, 75f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color6, new Color(77f / 255f, 177f / 255f, 210f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color7, new Color(75f / 255f, 167f / 255f, 119f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color8, new Color(215f / 255f, 91f / 255f, 211f / 255f));
        BattleRankNumTextOutlines.Add(Battle.BattleCube.ColorType.Color9, new Color(199f / 255f, 138f / 255f, 29f / 255f));

        // Only three team colours are configured for group mode. A team with any other colour
        // would miss in these dictionaries when SetBattleRankUIBg looks it up.
        BattleRankGroupprogress.Clear();
        BattleRankGroupprogress.Add(Battle.BattleCube.ColorType.Color3, myTran.Find("right/rank/save_img/p_3").GetComponent<Image>().sprite);
        BattleRankGroupprogress.Add(Battle.BattleCube.ColorType.Color6, myTran.Find("right/rank/save_img/p_6").GetComponent<Image>().sprite);
        BattleRankGroupprogress.Add(Battle.BattleCube.ColorType.Color8, myTran.Find("right/rank/save_img/p_8").GetComponent<Image>().sprite);
        BattleRankGroupNumTextOutlines.Clear();
        BattleRankGroupNumTextOutlines.Add(Battle.BattleCube.ColorType.Color3, new Color(247f / 255f, 153f / 255f, 4f / 255f));
        BattleRankGroupNumTextOutlines.Add(Battle.BattleCube.ColorType.Color6, new Color(43f / 255f, 140f / 255f, 244f / 255f));
        BattleRankGroupNumTextOutlines.Add(Battle.BattleCube.ColorType.Color8, new Color(202f / 255f, 92f / 255f, 60f / 255f));
        #endregion

        // The canvas sits three levels above offset. Its RectTransform size sets coin start and
        // pointer edge positions, and its worldCamera is used to project name tags.
        canvas = this.myTran.parent.parent.parent;

        // Five ranked slots followed by the player's own row; the order of this array is the row
        // index used everywhere else.
        this.battleRankTran = new Transform[6] {
            myTran.Find("right/rank/table/1"),
            myTran.Find("right/rank/table/2"),
            myTran.Find("right/rank/table/3"),
            myTran.Find("right/rank/table/4"),
            myTran.Find("right/rank/table/5"),
            myTran.Find("right/rank/table/6")
        };

        // The player row's sprite at start doubles as the "empty row" background.
        this.battleRankBgGray = this.battleRankTran[this.battleRankTran.Length - 1].GetComponent<Image>().sprite;

        // Only the five ranked rows get a rest position; the player row is placed separately.
        this.battleRankPos = new Vector3[5];
        for (int i = 0; i < this.battleRankTran.Length - 1; i++)
        {
            this.battleRankPos[i] = new Vector3(this.battleRankTran[i].localPosition.x, this.battleRankTran[i].localPosition.y, this.battleRankTran[i].localPosition.z);
        }

        // Group mode shows three team rows, and HideAllRank later moves the player row into the
        // fourth slot. The player row's table effect is switched off.
        if (GameBattle.battleType == BattleType.Group)
        {
            this.battleRankMaxIndex = 2;
            this.battleRankTran[this.battleRankTran.Length - 1].Find("UI_effect_table").gameObject.SetActive(false);
        }
        else
        {
            // battleRankPos.Length - 1 = 4, so all five ranked rows take entries.
            this.battleRankMaxIndex = battleRankPos.Length - 1;
        }

        #region 点击关闭按钮
        // A missing close button is logged rather than thrown, so the rest of Start still runs.
        try
        {
            this.myTran.Find("right/close").GetComponent<Button>().onClick.AddListener(OnClickClose);
        }
        catch (Exception exce)
        {
            JALVAVEL.Logger.LogErrorFormat("!!!WinUIBattle start error:{0}", exce);
        }
        #endregion

        #region 初始化预制件
        // Ten templates of each size, added in digit order. For example, scorenumObjects[7] is the
        // small 7 and timenumObjects[7] is the large 7.
        for (int num = 0; num < 10; num++)
        {
            GameObject gob = myTran.Find("template/UI_effect_" + num).gameObject;
            this.scorenumObjects.Add(gob);
            GameObject goo = myTran.Find("template/UI_effect_big_" + num).gameObject;
            this.timenumObjects.Add(goo);
        }
        #endregion

        #region 添加指引箭头
        // Three arrow slots. Arrow i points at the i-th of the top three players, or at the i-th
        // teammate in group mode.
        this.playerPointTran = new Transform[3];
        this.playerPointTran[0] = myTran.Find("rolepoint/firstPlayer").transform;
        this.playerPointTran[1] = myTran.Find("rolepoint/secondPlayer").transform;
        this.playerPointTran[2] = myTran.Find("rolepoint/thirdPlayer").transform;

        #endregion

        // Plus sign and score suffix templates that ShowScore clones around each number.
        this.addsymbolTran = myTran.Find("template/UI_effect_+");
        this.scoresymbolTran = myTran.Find("template/UI_effect_fen");

        this.coinmove = myTran.Find("Top/getgold/coinmove");

        // Both loads finish later through their callbacks, so the sprite tables can still be empty
        // when the first events arrive.
        LoadKillSprite();
        LoadPointerSprite();
        // Blanks every row before any leaderboard data exists.
        HideAllRank();

        listener.AddListener("EVENT_GAME_START", GameStart);

        // EVENT_ROLE_RELIVE gets two handlers below: one gives the revived role a name tag again,
        // and the other reshows the HUD when the revived role is the local player.
        listener.AddListener<ExternalCharacter>("EVENT_CREATROLE_COMPLETE", CreatRoleCompleted);
        listener.AddListener<PB_BattleKillOthers_Response>("EVENT_ROLE_KILLED", ShowKillTip);
        listener.AddListener("EVENT_SCOREDOUBLE_NOTIFY", ShowDoubleScoreTip);
        listener.AddListener<ExternalCharacter>("EVENT_ROLE_RELIVE", CreateRoleName);
        listener.AddListener("EVENT_REFRESH_PLAYERINFO", RefreshPlayerInfo);
        listener.AddListener<ExternalCharacter>("EVENT_ROLE_RELIVE", RoleRelive);
        listener.AddListener("EVENT_PICKCOIN_MOVE", PickCoinMove);
        listener.AddListener("EVENT_EXPGEM_LEVELUP",expLevelUp);
        InitUIByBattletype();
        InitAudioEffect();
        // The handle is kept so OnDestroy can stop the voice loop.
        Coroutine_KillAudioPlayIE = StartCoroutine(KillAudioPlayIE());
        SortRankList();

    }
    #region 播放击杀语音
    /// <summary>
    /// Reuses an AudioSource already on this object or adds one. Looping and play-on-awake are
    /// turned off so each kill voice plays once, only on demand.
    /// </summary>
    private void InitAudioEffect()
    {
        KillAudio = this.gameObject.GetComponent<AudioSource>();
        if (!KillAudio)
        {
            KillAudio = this.gameObject.AddComponent<AudioSource>();
        }
        KillAudio.loop = false;
        KillAudio.playOnAwake = false;
    }
    /// <summary>
    /// Plays at once only when the source is idle and the queue is empty. The name is still queued
    /// so that the queue head matches the clip in flight. Otherwise the name is appended and
    /// KillAudioPlayIE plays it later. If the immediate lookup finds no clip, the name is dropped.
    /// </summary>
    void KillAudioPlay(string audioname)
    {
        if (KillAudio.isPlaying == false && KillAudioNameList.Count <= 0)
        {
            AudioClip clip = Config.AudioItem.GetItem("" + audioname);
            if (clip)
            {
                KillAudio.clip = clip;
                KillAudio.Play();
                KillAudioNameList.Add(audioname);
            }
        }
        else
        {
            KillAudioNameList.Add(audioname);
        }
    }
    /// <summary>
    /// Polls every frame. When the source stops, the finished head is removed, then names are tried
    /// in order until one resolves to a clip; names without a clip are discarded. Example: with
    /// queue [a, b] and a playing, when a ends it is removed, b starts and stays as the new head.
    /// </summary>
    IEnumerator KillAudioPlayIE()
    {
        while (isRunKillAudioPlay)
        {
            if (KillAudio.isPlaying == false)
            {
                if (KillAudioNameList.Count > 0)
                {
                    // Removes the name of the clip that just finished.
                    KillAudioNameList.RemoveAt(0);
                }
                if (KillAudioNameList.Count > 0)
                {
                    AudioClip clip = null;
                    while (clip == null && KillAudioNameList.Count > 0)
                    {
                        clip = Config.AudioItem.GetItem(KillAudioNameList[0]);
                        if (clip != null)
                        {
                            KillAudio.clip = clip;
                            KillAudio.Play();
                        }
                        else
                        {
                            KillAudioNameList.RemoveAt(0);
                        }
                        // Yields once per lookup attempt, so a run of names without clips is
                        // drained over several frames.
                        yield return null;
                    }
                }
            }
            yield return null;
        }
        yield return null;
    }
    #endregion
    /// <summary>
    /// Only the local player's relive reshows the HUD, and only when the UI switch is on.
    /// </summary>
    private void RoleRelive(ExternalCharacter ch) {
        if (ch.roleId == Main.MyUserId && GameBattle.Switches["UI"])
        {
            SetMainUiVisible(true);
        }
    }

    /// <summary>
    /// If an earlier animation is still running, it is stopped and both effects are hidden, so a
    /// quick second level-up restarts from the first stage instead of overlapping.
    /// </summary>
    private void expLevelUp() {
        if (explevelUpCourou!=null)
        {
            StopCoroutine(explevelUpCourou);
            myTran.Find("expLevel/UI_effect_levelup").gameObject.SetActive(false);
            myTran.Find("expLevel/UI_effect_speed_up").gameObject.SetActive(false);
        }
        explevelUpCourou=StartCoroutine(expGemLevelUpAni());
    }

    /// <summary>
    /// Two stages of one second each, level-up and then speed-up. The expLevel container itself
    /// stays active afterwards.
    /// </summary>
    IEnumerator expGemLevelUpAni()
    {
        myTran.Find("expLevel").gameObject.SetActive(true);
        myTran.Find("expLevel/UI_effect_levelup").gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        myTran.Find("expLevel/UI_effect_levelup").gameObject.SetActive(false);
        myTran.Find("expLevel/UI_effect_speed_up").gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        myTran.Find("expLevel/UI_effect_speed_up").gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the first inactive child under coinmove as the flying coin, and clones cointemplate
    /// only when every child is active. The start point is (width/2 - 90, -height/2) of the canvas
    /// size; on a 1920x1080 canvas that is (870, -540).
    /// </summary>
    void PickCoinMove()
    {
        if (coinmove == null)
        {
            return;
        }
        Vector2 winsize = canvas.GetComponent<RectTransform>().sizeDelta;
        GameObject uicoin = null;
        for (int i = 0; i < coinmove.childCount; i++)
        {
            if (coinmove.GetChild(i).gameObject.activeSelf == false)
            {
                uicoin = coinmove.GetChild(i).gameObject;
                break;
            }
        }
        if (uicoin == null)
        {
            uicoin = GameObject.Instantiate(coinmove.Find("cointemplate").gameObject, coinmove);
            uicoin.name = "coin";
        }
        RectTransform rect= uicoin.transform as RectTransform;
        rect.anchoredPosition = new Vector2(winsize.x/2-90,-winsize.y/2);
        uicoin.SetActive(true);
        StartCoroutine(CoinMoveAnimation(uicoin,1.0f));
    }
    /// <summary>
    /// Lerps from the start point to anchored (0,0) with t = elapsed / time. Once t passes 1, the
    /// coin is hidden and so returned to the pool, and the shown coin count is raised by one. With
    /// time 1.0 at 60 fps, this takes about 60 frames.
    /// </summary>
    IEnumerator CoinMoveAnimation(GameObject coin ,float time)
    {
        float totalTime = 0;
        RectTransform tran = coin.transform as RectTransform;
        Vector2 startPos = tran.anchoredPosition;
        Vector2 desPos = Vector2.zero;
        while (true)
        {
            totalTime += Time.deltaTime;
            float scale = totalTime / time;
            if (scale > 1)
            {
                coin.SetActive(false);
                break;
            }
            tran.anchoredPosition=Vector2.Lerp(startPos ,desPos,scale);
            // Waits for the end of each frame, so the position updates once per rendered frame.
            yield return new WaitForEndOfFrame();
        }
        UiAddCoinCount();
    }

    /// <summary>
    /// Raises the count by one only while it is below the role's pickcoin, so landing coins never
    /// push it past the real value. RefreshPlayerInfo can also jump it straight to that value.
    /// </summary>
    void UiAddCoinCount()
    {
        if (uipickCoin < CharacterManager.singleton().myRole.pickcoin)
        {
            uipickCoin++;
            getGoldNumText.text = uipickCoin.ToString();
        }
    }

    /// <summary>
    /// Requests 21 sprites from the killtips bundle. The callback stores them under their asset
    /// names, which ShowKillTip and GetKillSprByKillNum rebuild as keys. Dictionary.Add throws on a
    /// repeated key, so the callback must run only once.
    /// </summary>
    void LoadKillSprite()
    {
        string[] killsprlist = new string[21] {"1_kill","2_kill","3_kill","4_kill","5_kill",
            "kill_1","kill_3","kill_4","kill_5","kill_6","kill_7",
            "ace","bg_killtip1","bg_killtip2","bg_killtip3","bg_killtip4","bg_killtip5","bg_killtip6",
            "bg_killtip7","bg_killtip8","bg_killtip9"};
        StartCoroutine(BundleLoader.LoadAssetsAsync("killtips", killsprlist, (assets) =>
        {

            foreach (var item in assets)
            {
                Sprite spr = item.Value as Sprite;
                killTips.Add(item.Key, spr);
            }

        }, typeof(Sprite)));
    }

    /// <summary>
    /// Arrow sprites zhishi_1 to zhishi_9, looked up in the pointer loops with an index of
    /// cubeColor - 1.
    /// </summary>
    void LoadPointerSprite()
    {
        string[] pointerlist = new string[9] { "zhishi_1", "zhishi_2", "zhishi_3", "zhishi_4", "zhishi_5", "zhishi_6", "zhishi_7", "zhishi_8", "zhishi_9"};
        StartCoroutine(BundleLoader.LoadAssetsAsync("battleui", pointerlist, (assets) =>
        {
            foreach (var item in assets) {
                Sprite s = item.Value as Sprite;
                pointerColorSpr.Add(item.Key, s);
            }
        },typeof(Sprite)));
    }

    /// <summary>
    /// The close button only shows in Local battles, matching OnClickClose, which only acts in
    /// Local mode.
    /// </summary>
    private void InitUIByBattletype() {
        if (GameBattle.battleType == BattleType.Local)
        {
            this.myTran.Find("right/close").gameObject.SetActive(true);
        }
        else {
            this.myTran.Find("right/close").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ends the battle only in Local mode; in every other mode the click does nothing.
    /// </summary>
    private void OnClickClose() {
        if (GameBattle.battleType == BattleType.Local)
        {
            GameBattle.Instance.LocalGameEnd();
        }
    }

    /// <summary>
    /// Does nothing when the UI switch is off. Otherwise it shows the HUD, starts the clock, hides
    /// the start countdown if it is still up, and starts one arrow loop. In group mode that loop
    /// tracks teammates, with all three labels set to the teammate text; in other modes it tracks
    /// the top three players.
    /// </summary>
    private void GameStart()
    {
        if (GameBattle.Switches["UI"] == false)
        {
            return;
        }
        SetMainUiVisible(true);
        StartCoroutine(UpdateTime());
        if (myTran.Find("begin_tips").gameObject.activeSelf)
        {
            myTran.Find("begin_tips").gameObject.SetActive(false);
        }
        if (GameBattle.battleType == BattleType.Group)
        {
            for (int i = 1; i <= 3; i++) {

                myTran.Find(string.Format("rolepoint/Text{0}",i)).GetComponent<Text>().text = "队友";
            }
            StartCoroutine(ShowPlayerPointer());
        }
        else {
            StartCoroutine(ShowRankPoniter());
        }
    }
    #region 排行榜移动
    /// <summary>
    /// Target row of the local player, or of their team, from the latest sort; -1 when they are not
    /// found.
    /// </summary>
    private int rank = -1;//用来设定当前排名
    // 当前进度
    public float per = 1f;
    // 无限循环
    private bool isRunBegin = true;

    /// <summary>
    /// Row where the player was last drawn. Begin compares it with rank to decide between animating
    /// and snapping.
    /// </summary>
    public int myCharacterCurrRank = -1;

    Coroutine Coroutine_Begin;
    /// <summary>
    /// True while a fresh sort is waiting to be animated. It stops Begin from sorting again in the
    /// middle of a move.
    /// </summary>
    private bool isMoveEnd = false;

    /// <summary>
    /// Starts the leaderboard loop and keeps its handle for OnDestroy.
    /// </summary>
    private void SortRankList() {
        Coroutine_Begin = StartCoroutine(Begin());

    }
    #endregion
    /// <summary>
    /// A newly created role gets a name tag at once.
    /// </summary>
    private void CreatRoleCompleted(ExternalCharacter ch) {
        CreateRoleName(ch);
    }

    /// <summary>
    /// Frees the first in-use tag that belongs to the killed role so the pool can reuse it. The
    /// role gets a tag again through CreateRoleName on relive.
    /// </summary>
    private void RoleBeKilled (PB_BattleKillOthers_Response pmsg)
    {
        for (int i = 0; i < this.rolenamelist.Count; i++)
        {
            if (this.rolenamelist[i].isUsing && this.rolenamelist[i].ch.roleId == pmsg.bekilledid)
            {
                this.rolenamelist[i].CleanName();
                return;
            }
        }
    }

    /// <summary>
    /// Skipped when the HUD switch is off. Reuses the first free pooled entry; if none is free, it
    /// clones the template under rolenames and adds the new entry to the pool.
    /// </summary>
    private void CreateRoleName(ExternalCharacter ch)
    {
        if (GameBattle.Switches["HUD"] == false)
        {
            return;
        }
        for (int i = 0; i < rolenamelist.Count; i++)
        {
            if (rolenamelist[i].isUsing == false)
            {
                rolenamelist[i].SetName(ch);
                return;
            }
        }

        GameObject go = Instantiate(rolenametemplate, myTran.Find("rolenames"));
        RoleNameDate ss = new RoleNameDate(ch, go);
        rolenamelist.Add(ss);
    }

    /// <summary>
    /// Resets every row to the grey background with empty text. In group mode rows 3 and 4 are
    /// hidden, names are hidden and the number text is widened to 266x30. The player row moves to
    /// slot 3 (battleRankMaxIndex + 1), loses its icon and background image, and gets left-aligned
    /// text. In free-for-all the fill bars of the ranked rows are hidden.
    /// </summary>
    void HideAllRank()
    {
        if (battleRankTran == null)
            return;

        for (int i = 0; i < this.battleRankTran.Length; i++)
        {
            // 如果是组队模式,显示6个自身玩家,只显示前三名,和第6个自身玩家排名
            if (GameBattle.battleType == BattleType.Group)
            {
                if (i > battleRankMaxIndex && i < this.battleRankTran.Length - 1)
                {
                    this.battleRankTran[i].gameObject.SetActive(false);
                }
                else {
                    Text numText = null;
                    numText = this.battleRankTran[i].Find("num").GetComponent<Text>();
                    this.battleRankTran[i].Find("name").gameObject.SetActive(false);
                    numText.rectTransform.sizeDelta = new Vector2(266, 30);
                    numText.rectTransform.localPosition = new Vector3(0, 1.6f);
                    if (i == this.battleRankTran.Length - 1)//玩家排名
                    {
                        Transform bgTran = this.battleRankTran[i].Find("bg");
                        bgTran.gameObject.SetActive(true);
                        this.battleRankTran[i].Find("icon").gameObject.SetActive(false);
                        this.battleRankTran[i].localPosition = this.battleRankTran[battleRankMaxIndex + 1].localPosition;
                        this.battleRankTran[i].GetComponent<Image>().enabled = false;
                        // 组队的就靠左
                        numText.alignment = TextAnchor.MiddleLeft;
                    }
                    else {
                        this.battleRankTran[i].Find("fill").gameObject.SetActive(true);
                        numText.alignment = TextAnchor.MiddleCenter;
                    }
                }
            }
            else if (GameBattle.battleType != BattleType.Group && i <= battleRankMaxIndex)
            {

                Transform groupTran = this.battleRankTran[i].Find("fill");
                if (groupTran)
                {
                    groupTran.gameObject.SetActive(false);
                }
            }


            // Runs for every row, hidden or not, and passes no character, so every text is
            // cleared.
            this.battleRankTran[i].GetComponent<Image>().sprite = this.battleRankBgGray;
            setBattleRankUIInfo(this.battleRankTran[i], null, 0,true);
        }
    }
    /// <summary>
    /// Total score over all teams. Each entry's getGroupScoreall already includes its teammates, so
    /// for teams with 300 and 100 points this returns 400 and the bars read 0.75 and 0.25. Returns
    /// 0 outside group mode, where the bars are not used.
    /// </summary>
    private float GroupTempAllScoreall()
    {

        if (GameBattle.battleType == BattleType.Group)
        {
            float count = 0;
            foreach (CharacterData character in CharacterDatas) {
                count += character.getGroupScoreall();
            }
            return count;
        }
        return 0;
    }
    /// <summary>
    /// Redraws the board from CharacterDatas in its last sorted order. Slots past the entry count
    /// are greyed and cleared; filled slots snap to their rest position and get colour and text.
    /// The player row then shows rank + 1, so a rank of -1 reads 0.
    /// </summary>
    void ShowBattleRank()
    {
        if (battleRankTran == null)
            return;
        float allGroupScoreall =  GroupTempAllScoreall();
        // Example: with three entries and a maximum index of 4, rows 3 and 4 are cleared.
        if (CharacterDatas.Count <= this.battleRankMaxIndex)
        {
            

            for (int i = CharacterDatas.Count; i <= this.battleRankMaxIndex; i++)
            {
                this.battleRankTran[i].GetComponent<Image>().sprite = this.battleRankBgGray;
                setBattleRankUIInfo(this.battleRankTran[i], null, allGroupScoreall, true);
            }

        }

        for (int i = 0; i < CharacterDatas.Count; i++)
        {
            if (i <= this.battleRankMaxIndex)
            {
                this.battleRankTran[i].localPosition = battleRankPos[i];
                SetBattleRankUIBg(this.battleRankTran[i], CharacterDatas[i]);
                setBattleRankUIInfo(this.battleRankTran[i], CharacterDatas[i], allGroupScoreall);
            }
            else {
                break;
            }
        }

        Transform playerRank = this.battleRankTran[this.battleRankTran.Length - 1];
        playerRank.gameObject.SetActive(true);
        // Built from the live local character rather than from the list entry. In group mode
        // IsSelf makes the row show only the player's own score, since this fresh entry has no
        // teammates folded in.
        CharacterData playerCharacter = new CharacterData();
        playerCharacter.SetPB(CharacterManager.singleton().GetCharacterByID(Main.MyUserId));
        if (playerRank)
        {
            playerRank.Find("icon/rank").GetComponent<Text>().text = (rank+1).ToString();
        }

        setBattleRankUIInfo(playerRank, playerCharacter, allGroupScoreall, false, true);
    }

    /// <summary>
    /// In free-for-all, sets the row background and number outline from the entry's cube colour. In
    /// group mode it tints the progress fill and outline from the group tables instead. The
    /// dictionary indexers throw if the colour is missing.
    /// </summary>
    private void SetBattleRankUIBg(Transform tran, CharacterData character)
    {
        if (tran == null || character == null)
            return;
        if (GameBattle.battleType != BattleType.Group)
        {
            tran.GetComponent<Image>().sprite = this.BattleRankBgSprites[character.cubeColor];
            (tran.Find("num").GetComponent<Outline>() as Shadow).effectColor = BattleRankNumTextOutlines[character.cubeColor];
        }
        else
        {
            tran.Find("fill/progress").GetComponent<Image>().sprite = this.BattleRankGroupprogress[character.cubeColor];
            (tran.Find("num").GetComponent<Outline>() as Shadow).effectColor = BattleRankGroupNumTextOutlines[character.cubeColor];
        }
    }

    /// <summary>
    /// Writes the name and number text for one row. With isNullInfo both are cleared, and the group
    /// player row shows the score label with 0. Otherwise the number depends on the mode: Local
    /// shows a seized percentage, the group player row its own integer score, group team rows the
    /// team total or the out label, and other modes the integer score.
    /// </summary>
    void setBattleRankUIInfo(Transform tran, CharacterData character, float allGroupScoreall, bool isNullInfo = false,bool IsSelf = false)
    {
        if (tran == null)
            return;
        if (isNullInfo)
        {
            tran.Find("name").GetComponent<Text>().text = string.Empty;
            tran.Find("num").GetComponent<Text>().text = string.Empty;
            if (GameBattle.battleType == BattleType.Group && IsSelf)
            {
                tran.Find("num").GetComponent<Text>().text = "我的积分:  " + "0";
            }
            return;
        }
        if (character == null)
            return;
        tran.Find("name").GetComponent<Text>().text = string.Empty + character.username;            
            if (GameBattle.battleType == BattleType.Local)
            {
                // Example: 8192 seized cubes gives 8192 / 16384 * 100 = 50.00%.
                tran.Find("num").GetComponent<Text>().text = string.Empty + (character.m_seizedCubesCount / (float)CHECKALL * 100).ToString("0.00") + "%";
            }
            else if (GameBattle.battleType == BattleType.Group && IsSelf)
            {
                tran.Find("num").GetComponent<Text>().text = "我的积分:  " + (int)character.m_scoreall;
            }
            else if (GameBattle.battleType == BattleType.Group)
            {
                Slider slider = tran.GetComponent<Slider>();
                // A team that is out shows the out label and an empty bar, whatever its score.
                if (character.KickOutInGroupBattle)
                {
                    tran.Find("num").GetComponent<Text>().text = "已经出局";
                    if (slider)
                    {
                        slider.value = 0;
                    }
                }
                else {
                    float allScroeall = character.getGroupScoreall();
                    tran.Find("num").GetComponent<Text>().text = string.Empty+(int)allScroeall;
                    if (slider)
                    {
                        // The bar is the team's share of all team score, for example 150 / 600 =
                        // 0.25. A zero total gives 0 instead of dividing by zero.
                        slider.value = allGroupScoreall == 0 ? 0 : allScroeall / allGroupScoreall;
                    }
                }
            }
            else
            {
                tran.Find("num").GetComponent<Text>().text = string.Empty + (int)character.m_scoreall;
            }
    }

    /// <summary>
    /// Rebuilds the snapshot from CharacterManager.ExCharacters and leaves it empty when that list
    /// is null. In group mode the list is sorted by groupid so teammates sit next to each other,
    /// then each run is folded into its first member. Example: groups [1, 1, 2] become two entries,
    /// and the first one holds one teammate.
    /// </summary>
    public void GetCharacterDatas()
    {
        this.CharacterDatas.Clear();

        List<ExternalCharacter> chs = CharacterManager.singleton().ExCharacters;

        if (chs != null)
        {
            for (int i = 0; i < chs.Count; i++)
            {
                CharacterData c = new CharacterData();
                c.SetPB(chs[i]);

                this.CharacterDatas.Add(c);
            }

            if (GameBattle.battleType == BattleType.Group)
            {
                this.CharacterDatas.Sort(delegate (CharacterData x, CharacterData y)
                {
                    return x.groupid.CompareTo(y.groupid);
                });
                CharacterData temp = null;
                for (int i = 0; i < this.CharacterDatas.Count; i++)
                {
                    if (temp == null)
                    {
                        temp = this.CharacterDatas[i];
                    }
                    else
                    {
                        // A later member of the same team moves into the first member's dictionary
                        // and is removed. The i-- keeps the element that shifts into index i from
                        // being skipped.
                        if (temp.groupid == this.CharacterDatas[i].groupid)
                        {
                            temp.GroupCharacterDatas.Add(this.CharacterDatas[i].role.roleId, this.CharacterDatas[i]);
                            this.CharacterDatas.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            temp = this.CharacterDatas[i];
                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// Snapshot of one character's leaderboard values, taken by SetPB. In group mode the first
    /// member of a team also stands for the team, with the other members keyed by role id in
    /// GroupCharacterDatas.
    /// </summary>
    class CharacterData
    {
        public string username = string.Empty;
        public float m_scoreall;
        public int m_seizedCubesCount;
        public ExternalCharacter role;
        public Battle.BattleCube.ColorType cubeColor;
        public bool KickOutInGroupBattle = false;
        public long groupid;

        public Dictionary<long, CharacterData> GroupCharacterDatas = new Dictionary<long, CharacterData>();

        public CharacterData() { }

        /// <summary>
        /// A null character leaves every default in place: empty name, zero scores and a null role.
        /// </summary>
        public void SetPB(ExternalCharacter character)
        {
            if (character == null)
                return;
            username = character.username;
            m_scoreall = character.Score;
            m_seizedCubesCount = character.ch.SeizedCubes().Count;
            role = character;
            cubeColor = character.cubeColor;
            this.KickOutInGroupBattle = character.KickOutInGroupBattle;
            this.groupid = character.groupid;
        }
        /// <summary>
        /// Own score plus every folded teammate's score; for an entry with no teammates it is just
        /// m_scoreall.
        /// </summary>
        public float getGroupScoreall() {
            float count = m_scoreall;
            foreach (CharacterData c in this.GroupCharacterDatas.Values) {
                count += c.m_scoreall;
            }
            return count;
        }
        /// <summary>
        /// True when the id belongs to this entry's role or to any folded teammate, which lets a
        /// team member find their team's row.
        /// </summary>
        public bool IsGroupRoleId(long id)
        {
            if (this.role.roleId == id)
            {
                return true;
            }
            foreach (CharacterData c in this.GroupCharacterDatas.Values)
            {
                if (c.role.roleId == id)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Sorts by score, highest first, by negating the ascending comparison. Begin uses it for every
    /// mode except Local.
    /// </summary>
    static Comparison<CharacterData> scoreallCompare = delegate (CharacterData x, CharacterData y)
    {

        return -x.m_scoreall.CompareTo(y.m_scoreall);
    };
    /// <summary>
    /// Sorts by seized cube count, highest first; Begin uses it for Local mode.
    /// </summary>
    static Comparison<CharacterData> seiisCompare = delegate (CharacterData x, CharacterData y)
    {
        return -x.m_seizedCubesCount.CompareTo(y.m_seizedCubesCount);
    };

    /// <summary>
    /// Leaderboard loop. Each cycle waits half a second, plus the animation frames when a move
    /// plays. When idle and no sort is pending, it rebuilds and sorts the data, moves the
    /// first-place mark, and computes rank. myCharacterRank sorts the list again with its own mode
    /// comparator, and that final order is what ShowBattleRank draws. Then per steps by 0.1 each
    /// frame until the row has been moved or snapped and redrawn.
    /// </summary>
    IEnumerator Begin()
    {

        while (this.isRunBegin)
        {


            if (this.per >= 1)
            {

                if (isMoveEnd == false)
                {
                    GetCharacterDatas();
                    if (GameBattle.battleType == BattleType.Local)
                    {
                        this.CharacterDatas.Sort(seiisCompare);
                    }
                    else
                    {
                        this.CharacterDatas.Sort(scoreallCompare);
                    }

                    // The mark only moves when the leader changes. The old holder is unmarked if
                    // it still exists. The new id is stored only when the leader has a body, so a
                    // leader without one is tried again next cycle.
                    if (CharacterDatas.Count > 0 && CharacterDatas[0].role.roleId != m_firstRankRoleid)
                    {
                        if (m_firstRankRoleid != 0)
                        {
                            ExternalCharacter old = CharacterManager.singleton().GetCharacterByID(m_firstRankRoleid);
                            if (old != null)
                            {
                                old.ShowFirstMark(false);
                            }
                        }
                        ExternalCharacter one = CharacterManager.singleton().GetCharacterByID(CharacterDatas[0].role.roleId);
                        if(one != null && one.m_BodyObj != null)
                        {
                            m_firstRankRoleid = CharacterDatas[0].role.roleId;
                            one.ShowFirstMark(true);
                        }
                    }


                    this.rank = myCharacterRank();
                    this.per = 0;
                    isMoveEnd = true;
                }
            }
            while (this.per < 1)
            {
                this.per += 0.1f;
                // Snaps without animation on the first draw, when the player is missing, when the
                // row is unchanged, or when either the old or the new row lies outside the visible
                // slots.
                if (this.myCharacterCurrRank == -1 || myCharacterCurrRank > battleRankMaxIndex || this.myCharacterCurrRank == this.rank || rank == -1 || rank > battleRankMaxIndex)
                {
                    this.myCharacterCurrRank = this.rank;
                    ShowBattleRank();
                    this.per = 1f;
                    isMoveEnd = false;
                }
                else
                {
                    if (this.myCharacterCurrRank < this.rank)
                    {
                        this.playUpMoveAnima();
                    }
                    else
                    {
                        this.playUpMoveAnima();
                    }
                    this.BeginMove(this.rank);
                    // After about ten 0.1 steps the move is done. The row index is updated and a
                    // full redraw puts every row back on its rest position.
                    if (this.per >= 1f)
                    {
                        this.myCharacterCurrRank = this.rank;
                        this.ShowBattleRank();
                        isMoveEnd = false;
                    }
                }
                // Yields one frame per 0.1 step.
                yield return 0;
            }
            yield return new WaitForSeconds(0.5f);
        }

    }

    /// <summary>
    /// Pulse scale for the moving row. It grows as 1 + per / 2, reaching 1.25 at per 0.5, then
    /// shrinks as 1.25 - (per - 0.5) / 2, and is set to exactly 1 at per 1. Example: per 0.3 gives
    /// 1.15 and per 0.8 gives 1.1.
    /// </summary>
    public void playUpMoveAnima()
    {
        if (this.myCharacterCurrRank == -1 || this.myCharacterCurrRank >= this.battleRankPos.Length)
            return;
        // 移动一半
        if (this.per <= 0.5f)
        {
            this.battleRankTran[this.myCharacterCurrRank].localScale = Vector3.one * (1 + this.per / 2);
        } // 后一半相反
        else if (per > 0.5f)
        {
            this.battleRankTran[this.myCharacterCurrRank].localScale = Vector3.one * (1.25f - (this.per - 0.5f) / 2);
            if (this.per >= 1)
            {
                this.battleRankTran[this.myCharacterCurrRank].localScale = Vector3.one;
            }
        }
    }

    public void UnPlayUpMoveAnima()
    {
        // Returns the current row to normal scale; it has the same guard as the animation methods.
        if (this.myCharacterCurrRank == -1 || this.myCharacterCurrRank >= this.battleRankPos.Length)
            return;
        this.battleRankTran[this.myCharacterCurrRank].localScale = Vector3.one * 1;
    }
    // 移动
    public void BeginMove(int endRankIndex)
    {
        // The moving row eases toward its target slot while the rows in between shift one slot the
        // other way. Each step lerps from the current position by per, so the rows speed up toward
        // the end. Moving from row 1 to row 3 sends rows 2 and 3 to slots 1 and 2; moving from 3
        // to 1 sends rows 2 and 1 to slots 3 and 2.
        if (this.myCharacterCurrRank == -1 || this.myCharacterCurrRank >= this.battleRankPos.Length)
            return;
        this.battleRankTran[this.myCharacterCurrRank].localPosition = Vector3.Lerp(this.battleRankTran[this.myCharacterCurrRank].localPosition, this.battleRankPos[endRankIndex], this.per);

        if (this.myCharacterCurrRank < endRankIndex)
        {
            int start = this.myCharacterCurrRank + 1;
            for (int i = start; i < endRankIndex + 1; i++)
            {
                this.battleRankTran[i].localPosition = Vector3.Lerp(this.battleRankTran[i].localPosition, this.battleRankPos[this.myCharacterCurrRank + (i - start)], this.per);
            }

        }
        else if (this.myCharacterCurrRank > endRankIndex)
        {
            int start = this.myCharacterCurrRank - 1;
            for (int i = start; i >= endRankIndex; i--)
            {
                this.battleRankTran[i].localPosition = Vector3.Lerp(this.battleRankTran[i].localPosition, this.battleRankPos[this.myCharacterCurrRank + (i - start)], this.per);
            }
        }
    }

    /// <summary>
    /// Returns the index of the local player's entry after sorting, or -1 when the local character
    /// does not exist. Local mode sorts by seized cubes, Single by score, and every other mode by
    /// team total. In group mode a member matches the entry of their team.
    /// </summary>
    public int myCharacterRank()
    {


        if (CharacterManager.singleton().GetCharacterByID(Main.MyUserId) == null)
        {
            return -1;
        }
        if (this.CharacterDatas != null)
        {
            if (GameBattle.battleType == BattleType.Local)
            {
                this.CharacterDatas.Sort(delegate (CharacterData a, CharacterData b)
                {
                    return -a.m_seizedCubesCount.CompareTo(b.m_seizedCubesCount);
                });
            }
            else if (GameBattle.battleType == BattleType.Single)
            {
                this.CharacterDatas.Sort(delegate (CharacterData a, CharacterData b)
                {
                    return -a.m_scoreall.CompareTo(b.m_scoreall);
                });
            }
            else
            {
                this.CharacterDatas.Sort(delegate (CharacterData a, CharacterData b)
                {
                    return -a.getGroupScoreall().CompareTo(b.getGroupScoreall());
                });
            }
            for (int i = 0; i < this.CharacterDatas.Count; i++)
            {

                if (this.CharacterDatas[i].role.roleId == Main.MyUserId)
                {
                    return i;
                }
                else if (GameBattle.battleType == BattleType.Group && this.CharacterDatas[i].IsGroupRoleId(Main.MyUserId))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Copies coins, seized percentage and kill count from the local character. It also syncs
    /// uipickCoin, so coins still flying cannot add on top of the real count.
    /// </summary>
    public void RefreshPlayerInfo()
    {
        var r = CharacterManager.singleton().GetCharacterByID(Main.MyUserId);
        if (r == null)
        {
            return;
        }
        this.getGoldNumText.text = r.pickcoin.ToString();
        uipickCoin = r.pickcoin;
        // Same percentage as the leaderboard: seized cubes over CHECKALL, shown with two decimals.
        float per = r.ch.SeizedCubes().Count / (float)CHECKALL * 100;
        this.enclosureSizeNumText.text = per.ToString("0.00")+ "%";
        this.killNumText.text = r.allkillNum.ToString();
    }


    /// <summary>
    /// Clock loop started by GameStart, ticking every 0.2 s. Local and Guide show elapsed time from
    /// GameBattle.now divided by 1000. Other modes show the server's time left and raise warnings
    /// at exactly 120 and 30 seconds, plus the large countdown under 10. Formatting example: 125
    /// seconds shows as 2:05.
    /// </summary>
    IEnumerator UpdateTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            int time = 0;
            if (GameBattle.battleType == BattleType.Local || GameBattle.battleType == BattleType.Guide)
            {
                time = (int)(GameBattle.now / 1000f);
            }
            else
            {
                time = GameBattle.Instance.m_gamelefttime;

                // An exact match is needed, but the value holds for several 0.2 s polls. The
                // activeSelf check keeps the tip from starting again on each of them.
                if (time == 120)
                {
                    if (!myTran.Find("lefttime_tip").gameObject.activeSelf)
                    {
                        myTran.Find("lefttime_tip").gameObject.SetActive(true);

                        myTran.Find("lefttime_tip/timeTip").GetComponent<Text>().text = "离游戏结束还有<color=#FFCB36FF>2</color>分钟";
                        // The two-minute tip hides once 112 seconds or fewer are left, about 8
                        // seconds after it appears.
                        StartCoroutine(CloseTimeTips(112));
                    }
                }
                else if (time == 30)
                {
                    if (!myTran.Find("lefttime_tip").gameObject.activeSelf)
                    {
                        myTran.Find("lefttime_tip").gameObject.SetActive(true);
                        myTran.Find("lefttime_tip/timeTip").GetComponent<Text>().text = "离游戏结束还有<color=#FFCB36FF>30</color>秒！";
                        // The thirty-second tip hides in the same way, once 22 seconds or fewer
                        // are left.
                        StartCoroutine(CloseTimeTips(22));
                    }
                }
                else if (time < 10 && time > 0)
                {
                    if (!myTran.Find("end_tips").gameObject.activeSelf)
                    {
                        this.myTran.Find("end_tips").gameObject.SetActive(true);
                        // The large countdown starts from the current value, for example 9, and
                        // counts down once per second on its own.
                        StartCoroutine(StartCountDown(time, myTran.Find("end_tips/count_down"), Vector3.one));
                    }
                }

            }
            int Minute = time / 60;
            int Second = time % 60;
            this.gametime.text = Minute.ToString() + ":" + Second.ToString().PadLeft(2, '0');
        }

    }

    /// <summary>
    /// Checks the left time at the end of each frame and hides the tip as soon as it falls to the
    /// threshold or below.
    /// </summary>
    IEnumerator CloseTimeTips(int time)
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (GameBattle.Instance.m_gamelefttime <= time)
            {
                myTran.Find("lefttime_tip").gameObject.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the start panel with a large-digit countdown; lefttime must be a whole number below 10
    /// for the digit templates to exist.
    /// </summary>
    public void ShowGameStart(float lefttime)
    {
        this.myTran.Find("begin_tips").gameObject.SetActive(true);
        StartCoroutine(StartCountDown(lefttime, this.myTran.Find("begin_tips/count_down"), Vector3.one));
    }

    Coroutine reliveCoroutine;
    /// <summary>
    /// Hides the HUD, shows who killed the player, and clears any combo display still running.
    /// Outside Local it restarts the relive countdown, stopping any earlier one so that two counts
    /// never overlap.
    /// </summary>
    public void ShowRoleRelive(int relivetime, string killername)
    {
        SetMainUiVisible(false);
        this.myTran.Find("relive_tips").gameObject.SetActive(true);
        this.myTran.Find("relive_tips/killinfo").GetComponent<Text>().text = string.Format("您被{0}击杀！",killername);

        var effobj = this.combScoreObj.Find("UI_effect_lianji");
        if (effobj.gameObject.activeSelf)
        {
            effobj.gameObject.SetActive(false);
            CleanChildTran(combScoreObj.Find("ClickNum"));
        }
        if (reliveCoroutine != null)
        {
            StopCoroutine(reliveCoroutine);
        }
        
        if (GameBattle.battleType != BattleType.Local)
        {
            // 单机模式没有倒数
            reliveCoroutine = StartCoroutine(StartCountDown(relivetime, this.myTran.Find("relive_tips/count_down"), Vector3.one));
        }
    }

    IEnumerator HideStartTip()
    {
        yield return new WaitForSeconds(1);
        myTran.Find("begin_tips").gameObject.SetActive(false);
    }
    /// <summary>
    /// A clicknum of 0, or a dead local role, hides the combo effect and destroys its digits.
    /// Otherwise the effect is shown, old digits are cleared, and the count is drawn at 0.3 scale,
    /// followed by a plus-score group when addscore is positive.
    /// </summary>
    public void ShowClickcombScore(int clicknum, int addscore)
    {
        var combobj = this.combScoreObj.Find("UI_effect_lianji");
        if (clicknum == 0 || CharacterManager.singleton().myRole.curState == Character.CharacterState.DEAD)
        {
            if (combobj.gameObject.activeSelf)
            {
                combobj.gameObject.SetActive(false);
                CleanChildTran(combScoreObj.Find("ClickNum"));
            }
        }
        else
        {
            if (!combobj.gameObject.activeSelf)
            {
                combobj.gameObject.SetActive(true);
            }
            else
            {
                CleanChildTran(combScoreObj.Find("ClickNum"));
            }
            
            ShowNum(clicknum, 0.3f, combobj.localPosition, combScoreObj.Find("ClickNum"));
            if (addscore > 0) { 
                ShowScore(addscore, 0.3f, combobj.localPosition, combScoreObj.Find("ClickNum"));
            }
        }
    }


    Coroutine coroutineShowKillTip;
    Coroutine coroutineCloseKillEff;
    Coroutine coroutineCloseRectEff;
    /// <summary>
    /// Reuses the end_tips panel for the double-score effect; ShowDoubleScoreTip(Transform) hides
    /// the panel again when it finishes.
    /// </summary>
    public void ShowDoubleScoreTip()
    {
        myTran.Find("end_tips").gameObject.SetActive(true);
        StartCoroutine(ShowDoubleScoreTip(myTran.Find("end_tips")));
        
    }
    // 显示击杀对战
    Queue killInfoQueue = new Queue();
    /// <summary>
    /// Every kill is queued. A kill by the local player refreshes stats and shows the kill score
    /// for one second. If the local player died, the relive panel opens with a fixed 3-second
    /// count. The victim's name tag is freed.
    /// </summary>
    public void ShowKillTip(PB_BattleKillOthers_Response killInfo)
    {
        killInfoQueue.Enqueue(killInfo);
        
        if (killInfo.killerid == Main.MyUserId)
        {
            RefreshPlayerInfo();
            ShowKillScore((int)killInfo.killscore, 1f);
        }
        if (killInfo.bekilledid == Main.MyUserId)
        {
            ShowRoleRelive(3, CharacterManager.singleton().GetCharacterByID(killInfo.killerid).username);
        }
        RoleBeKilled(killInfo);
        // Only one display coroutine runs at a time. While the loading screen is partway through,
        // the queue is cleared instead of starting it.
        if (this.coroutineShowKillTip == null)
        {
            if (UILoading.value > 0 && UILoading.value < 1)
            {
                //在登入界面被杀时 清空登入界面被杀信息
                killInfoQueue.Clear();
                return;
            }
           coroutineShowKillTip = StartCoroutine(ShowKillTip());
        }
        
    }

    /// <summary>
    /// Shows queued kills one at a time. Banner backgrounds use bg_killtip with the colour index
    /// minus one, and the banner sprite and voice name come from the kill counts. A tip stays 2 s,
    /// or 1 s while more than one kill is still waiting. Clearing the handle at the end lets the
    /// next kill start the loop again.
    /// </summary>
    IEnumerator ShowKillTip() {
        while (killInfoQueue.Count>0)
        {
            PB_BattleKillOthers_Response killInfo =( PB_BattleKillOthers_Response)killInfoQueue.Dequeue();
            ExternalCharacter killer = CharacterManager.singleton().GetCharacterByID(killInfo.killerid);
            ExternalCharacter bekiller = CharacterManager.singleton().GetCharacterByID(killInfo.bekilledid);
            this.killtipTran.Find("DH/killer_wy/bg_killer").GetComponent<Image>().sprite = killTips[string.Format("bg_killtip{0}", (int)killer.cubeColor - 1)];
            this.killtipTran.Find("DH/killer_wy/bg_killer/killer").GetComponent<Text>().text = killer.username;
            this.killtipTran.Find("DH/enemy_wy/bg_enemy").GetComponent<Image>().sprite = killTips[string.Format("bg_killtip{0}", (int)bekiller.cubeColor - 1)];
            this.killtipTran.Find("DH/enemy_wy/bg_enemy/enemy").GetComponent<Text>().text = bekiller.username;
            this.killtipTran.Find("DH/font_wy/bg_font/font").GetComponent<Image>().sprite = GetKillSprByKillNum((int)killInfo.killnownum, (int)killInfo.killoncenum,killInfo.isfirstblood);
            KillAudioPlay(GetKillStrByKillNum((int)killInfo.killnownum, (int)killInfo.killoncenum, killInfo.isfirstblood));
            this.killtipTran.gameObject.SetActive(true);
            float delayTime = 2;
            if (killInfoQueue.Count > 1)
            {
                delayTime = 1f;
            }
            yield return new WaitForSeconds(delayTime);
            this.killtipTran.gameObject.SetActive(false);
        }
        this.coroutineShowKillTip = null;
    }
    /// <summary>
    /// Stops the previous close timer and clears its digits first, so quick claims do not stack.
    /// The score digits are skipped in Local mode, and the effect hides after one second.
    /// </summary>
    public void ShowRectCubeScore(int score)
    {
        CleanRectScore();
        Transform gettilesTran = this.newcubesScoreObj.Find("UI_effect_xinlingdi");
        gettilesTran.gameObject.SetActive(true);
        if (GameBattle.battleType != BattleType.Local)
        {
            ShowScore(score, 0.5f,gettilesTran.localPosition, this.newcubesScoreObj.Find("Score"));
        }
        this.coroutineCloseRectEff = StartCoroutine(CloseRectEff(1));
    }

    /// <summary>
    /// First blood gives kill_1. A single kill on a streak of 3 or more gives kill_N, capped at 7.
    /// Anything else gives N_kill from the number killed at once. Example: a streak of 9 with one
    /// kill gives kill_7; two kills at once give 2_kill.
    /// </summary>
    string GetKillStrByKillNum(int nowkillnum, int killoncenum ,bool fristblood)
    {
        if (fristblood == true)
        {
            return "kill_1";
        }
        if (killoncenum == 1 && nowkillnum >= 3)
        {
            if (nowkillnum > 7)
            {
                nowkillnum = 7;
            }
            return string.Format("kill_{0}", nowkillnum);
        }
        else
        {
            return string.Format("{0}_kill", killoncenum);
        }
    }
    /// <summary>
    /// Same rules as the voice name, except that the at-once count is also capped at 5, the highest
    /// of the loaded 1_kill to 5_kill sprites. Example: seven kills at once give 5_kill.
    /// </summary>
    Sprite GetKillSprByKillNum(int nowkillnum,int killoncenum, bool fristblood)
    {
        if (fristblood == true)
        {
            return this.killTips["kill_1"];
        }
        if (killoncenum == 1 && nowkillnum >= 3)
        {
            if (nowkillnum > 7)
            {
                nowkillnum = 7;
            }
            return this.killTips[string.Format("kill_{0}", nowkillnum)];
        }
        else
        {            
            if (killoncenum > 5)
            {
                killoncenum = 5;
            }
            return this.killTips[string.Format("{0}_kill", killoncenum)];
        }
        
    }

    /// <summary>
    /// Shows one large digit per second from timevalue down to 1. It reuses a child named
    /// UI_effect_big_N or clones timenumObjects[N], so timevalue must be a whole number below 10.
    /// When the count ends, or when the local player is out of a group battle during a relive
    /// count, the whole panel holding parentTran is hidden.
    /// </summary>
    IEnumerator StartCountDown(float timevalue, Transform parentTran, Vector3 scale)
    {
        while (timevalue > 0)
        {
            // 组队模式中出局不倒数显示计数;
            if (parentTran.parent.name.Equals("relive_tips") && CharacterManager.singleton().GetCharacterByID(Main.MyUserId).KickOutInGroupBattle)
            {
                parentTran.parent.gameObject.SetActive(false);
                break;
            }
            Transform tran = parentTran.Find("UI_effect_big_" + timevalue);
            if (tran != null)
            {
                tran.gameObject.SetActive(true);
            }
            else {
                GameObject go = GameObject.Instantiate<GameObject>(timenumObjects[(int)timevalue]);
                go.name = string.Format("UI_effect_big_{0}", (int)timevalue);
                tran = go.transform;
                tran.SetParent(parentTran, false);
                tran.localScale = scale;
                go.SetActive(true);
            }
            yield return new WaitForSeconds(1);
            tran.gameObject.SetActive(false);
            timevalue--;
        }
        parentTran.parent.gameObject.SetActive(false);
    }


    /// <summary>
    /// Cancels any pending close and clears old digits, then shows the kill effect. Outside Local
    /// it draws the plus score at half scale. Everything hides after lastTime seconds; kills pass
    /// 1.
    /// </summary>
    public void ShowKillScore(int score, float lastTime = 4)
    {
        CleanKillScore();
        var eff_obj = this.killScoreObj.Find("UI_effect_jisha");
        eff_obj.gameObject.SetActive(true);
        if (GameBattle.battleType != BattleType.Local)
        {
            ShowScore(score, 0.5f, eff_obj.localPosition, this.killScoreObj.Find("Score"));
        }
        this.coroutineCloseKillEff = StartCoroutine(CloseKillEff(lastTime));
    }
    /// <summary>
    /// Stops the pending close timer so it cannot hide the effect of a newer kill, then destroys
    /// the old digits.
    /// </summary>
    public void CleanKillScore()
    {
        if (this.coroutineCloseKillEff != null)
        {
            StopCoroutine(coroutineCloseKillEff);
        }
        CleanChildTran(killScoreObj.Find("Score"));
    }

    /// <summary>
    /// Same as CleanKillScore, for the new-territory effect.
    /// </summary>
    public void CleanRectScore()
    {
        if (this.coroutineCloseRectEff != null)
        {
            StopCoroutine(coroutineCloseRectEff);
        }
        CleanChildTran(newcubesScoreObj.Find("Score"));
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount does not change during the loop
    /// and every child gets removed.
    /// </summary>
    void CleanChildTran(Transform tran)
    {
        for (int i = 0; i < tran.childCount; i++)
        {
            GameObject.Destroy(tran.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Splits the score into digits, most significant first: 407 becomes 4, 0, 7, and 0 becomes a
    /// single 0. It then adds under parent a plus sign, one digit object per digit and the score
    /// suffix, scaling each RectTransform's size by scale. An inactive child already named after
    /// the digit is reused instead of cloned.
    /// </summary>
    void ShowScore(int score, float scale, Vector3 posttion, Transform parent)
    {
        List<int> nums = new List<int>();
        if (score == 0)
        {
            nums.Insert(0, score);
        }
        while (score > 0)
        {
            int num = score % 10;
            nums.Insert(0, num);
            score = score / 10;
        }

        Transform t1 = GameObject.Instantiate<Transform>(addsymbolTran, parent);
        t1.name = "add";
        t1.gameObject.SetActive(true);
        RectTransform r1 = t1 as RectTransform;
        r1.sizeDelta = r1.sizeDelta * scale;

        for (int i = 0; i < nums.Count; i++)
        {
            Transform trans = parent.Find(nums[i].ToString());
            if (trans != null && trans.gameObject.activeSelf == false)
            {
                trans.gameObject.SetActive(true);
            }
            else
            {
                trans = GameObject.Instantiate<Transform>(scorenumObjects[nums[i]].transform, parent);
                trans.name = nums[i].ToString();
                trans.gameObject.SetActive(true);
            }
            RectTransform r = trans as RectTransform;
            r.sizeDelta = r.sizeDelta * scale;
        }


        Transform t = GameObject.Instantiate<Transform>(scoresymbolTran, parent);
        t.name = "scoresymbol";
        t.gameObject.SetActive(true);
        RectTransform r0 = t as RectTransform;
        r0.sizeDelta = r0.sizeDelta * scale;
    }
    /// <summary>
    /// Same digit split as ShowScore but without sign or suffix; a score of 0 draws nothing.
    /// </summary>
    void ShowNum(int score, float scale, Vector3 posttion, Transform parent)
    {
        List<int> nums = new List<int>();
        while (score > 0)
        {
            int num = score % 10;
            nums.Insert(0, num);
            score = score / 10;
        }


        for (int i = 0; i < nums.Count; i++)
        {
            Transform trans = parent.Find(nums[i].ToString());
            if (trans != null && trans.gameObject.activeSelf == false)
            {
                trans.gameObject.SetActive(true);
            }
            else
            {
                trans = GameObject.Instantiate<Transform>(scorenumObjects[nums[i]].transform, parent);
                trans.name = nums[i].ToString();
                trans.gameObject.SetActive(true);
            }
            RectTransform r = trans as RectTransform;
            r.sizeDelta = r.sizeDelta * scale;
        }

    }

    
    /// <summary>
    /// In Guide mode show is ignored: Top stays active with its own image turned off, every child
    /// except killtip is hidden, and right is hidden, so only kill tips appear. Other modes toggle
    /// Top, right, left and rolepoint together.
    /// </summary>
    private void SetMainUiVisible(bool show = true)
    {
        if (GameBattle.battleType == BattleType.Guide)
        {
            Transform top = myTran.Find("Top");
            top.gameObject.SetActive(true);
            top.GetComponent<Image>().enabled = false;
            for (int i = 0; i < top.childCount; i++)
            {
                Transform x = top.GetChild(i);
                if (x)
                {
                    if (x.name.Equals("killtip"))
                    {
                        continue;
                    }
                    x.gameObject.SetActive(false);
                }
            }

            myTran.Find("right").gameObject.SetActive(false);
        }
        else
        {
            myTran.Find("Top").gameObject.SetActive(show);
            myTran.Find("right").gameObject.SetActive(show);
            myTran.Find("left").gameObject.SetActive(show);
            myTran.Find("rolepoint").gameObject.SetActive(show);
        }

    }

    /// <summary>
    /// After the delay, hides the kill effect and destroys its digits; CleanKillScore can stop it
    /// before that happens.
    /// </summary>
    private IEnumerator CloseKillEff(float time)
    {
        yield return new WaitForSeconds(time);
        this.killScoreObj.Find("UI_effect_jisha").gameObject.SetActive(false);
        for (int i = 0; i < this.killScoreObj.Find("Score").childCount; i++)
        {
            GameObject.Destroy(this.killScoreObj.Find("Score").GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Same close step for the new-territory effect and its digits.
    /// </summary>
    private IEnumerator CloseRectEff(float time)
    {
        yield return new WaitForSeconds(time);
        this.newcubesScoreObj.Find("UI_effect_xinlingdi").gameObject.SetActive(false);
        for (int i = 0; i < this.newcubesScoreObj.Find("Score").childCount; i++)
        {
            GameObject.Destroy(this.newcubesScoreObj.Find("Score").GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Plays two one-second stages, the 60s effect and then the score effect, then hides the whole
    /// end_tips panel. yield return 1 waits a single frame between the stages.
    /// </summary>
    IEnumerator ShowDoubleScoreTip(Transform tran)
    {
        tran.Find("Effect_60s").gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        tran.Find("Effect_60s").gameObject.SetActive(false);
        
        yield return 1;
        
        tran.Find("Effect_defen").gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        tran.Find("Effect_defen").gameObject.SetActive(false);
        tran.gameObject.SetActive(false);
    }

    /// <summary>
    /// Teammates of the local player. The first pointer tick fills the list while it is empty.
    /// </summary>
    private List<ExternalCharacter> GroupPlayer = new List<ExternalCharacter>();

    // 显示队伍角色的指向
    IEnumerator ShowPlayerPointer()
    {
        // Every 1.5 s, for up to three teammates: a living teammate more than 18 units away gets
        // an edge arrow tinted with the local player's colour and pointing along the x/z offset.
        // Otherwise that arrow and its label are hidden.
        while (true)
        {
            yield return new WaitForSeconds(1.5f);
            ExternalCharacter owner = CharacterManager.singleton().GetCharacterByID(Main.MyUserId);
            if (this.GroupPlayer.Count == 0)
            {
                for (int i = 0; i < CharacterManager.singleton().ExCharacters.Count; i++)
                {
                    if (CharacterManager.singleton().ExCharacters[i].groupid == owner.groupid && CharacterManager.singleton().ExCharacters[i].roleId != Main.MyUserId)
                    {
                        this.GroupPlayer.Add(CharacterManager.singleton().ExCharacters[i]);
                    }
                }
            }

            // Capped at three because only three arrow slots exist.
            int count = this.GroupPlayer.Count >= 3 ? 3 : this.GroupPlayer.Count;
            for (int i = 0; i < count; i++)
            {
                if (this.GroupPlayer[i].curState != Character.CharacterState.DEAD)
                {
                    float magnitude = (this.GroupPlayer[i].myTran.localPosition - owner.myTran.localPosition).magnitude;
                    if (magnitude > 18f)
                    {
                        string colorname = string.Format("zhishi_{0}", (int)owner.cubeColor - 1);
                        if (pointerColorSpr.ContainsKey(colorname))
                        {
                            this.playerPointTran[i].Find("point").GetComponent<Image>().sprite = pointerColorSpr[colorname];
                        }
                        Vector2 dir = new Vector2(this.GroupPlayer[i].myTran.localPosition.x - owner.myTran.localPosition.x,
                            this.GroupPlayer[i].myTran.localPosition.z - owner.myTran.localPosition.z);

                        SetPointerPos(i, dir, this.playerPointTran[i]);
                        continue;
                    }
                }

                this.playerPointTran[i].gameObject.SetActive(false);
                this.playerPointTran[i].parent.Find("Text" + (i + 1)).gameObject.SetActive(false);
            }
        }
    }

    // 显示玩家排行榜的指向
    IEnumerator ShowRankPoniter()
    {
        // Every 1.5 s, for the top three of the last sorted CharacterDatas: every entry except the
        // local player gets an arrow in that player's colour, with no distance check. The slot
        // matching the local player's own entry is hidden.
        while (true)
        {
            yield return new WaitForSeconds(1.5f);
            if (CharacterDatas.Count > 0)
            {
                int count = CharacterDatas.Count >= 3 ? 3 : CharacterDatas.Count;
                for (int i = 0; i < count; i++)
                {
                    if (CharacterDatas[i].role.roleId != Main.MyUserId)
                    {
                        string colorname = string.Format("zhishi_{0}", (int)CharacterDatas[i].role.cubeColor - 1);
                        if (pointerColorSpr.ContainsKey(colorname))
                        {
                            this.playerPointTran[i].Find("point").GetComponent<Image>().sprite = pointerColorSpr[colorname];
                        }
                        // 获取玩家自身的坐标
                        ExternalCharacter owner = CharacterManager.singleton().GetCharacterByID(Main.MyUserId);
                        Vector2 dir = new Vector2(CharacterDatas[i].role.myTran.localPosition.x - owner.myTran.localPosition.x,
                            CharacterDatas[i].role.myTran.localPosition.z - owner.myTran.localPosition.z);

                        SetPointerPos(i, dir, this.playerPointTran[i]);
                        continue;
                    }

                    this.playerPointTran[i].gameObject.SetActive(false);
                    this.playerPointTran[i].parent.Find("Text" + (i + 1)).gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Canvas size, read on first use and then cached. The edge positions below assume an origin at
    /// the bottom-left of this size.
    /// </summary>
    Vector2 PointerSize = Vector2.zero;
    /// <summary>
    /// Arrow margins from the canvas edges: x right, y top, z left, w bottom.
    /// </summary>
    Vector4 Pointeroffset = new Vector4(30, 80, 30, 30);
    /// <summary>
    /// Label margins in the same order, larger than the arrow margins so labels sit further inside.
    /// </summary>
    Vector4 fontOffset = new Vector4(80, 110, 80, 60);

    /// <summary>
    /// Rotates the arrow by -angle, where angle is measured from (0,-1) to dir. Exact angles go to
    /// an edge midpoint: 0 to the bottom, 90 to the right, ±180 to the top and -90 to the left.
    /// Other angles go through a quadrant branch. The branch uses tan to find where the line from
    /// the centre meets the inset rectangle, using the top or bottom edge when the hit fits inside
    /// its half-width and a side edge otherwise.
    /// </summary>
    void SetPointerPos(int rank, Vector2 dir, Transform tran)
    {
        if (PointerSize == Vector2.zero) { PointerSize = canvas.GetComponent<RectTransform>().sizeDelta; }
        float angle = JALVAVEL.Tools.Vector2Angle(new Vector2(0, -1), dir);
        tran.Find("point").GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, -angle);
        RectTransform numTran = tran.parent.Find("Text" + (rank + 1)).GetComponent<RectTransform>();
        // 决定位置
        if (angle == 0)
        {
            // 处理箭头坐标
            tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x / 2, Pointeroffset.w);
            // 处理字坐标
            numTran.localPosition = new Vector3(30, 0, 0);
        }
        else if (angle == 90)
        {
            tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x - Pointeroffset.x, PointerSize.y / 2);
            numTran.localPosition = new Vector3(30, 0, 0);
        }
        else if (angle == 180 || angle == -180)
        {
            tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x / 2, PointerSize.y - Pointeroffset.y);
            numTran.localPosition = new Vector3(0, -30, 0);
        }
        else if (angle == -90)
        {
            tran.GetComponent<RectTransform>().localPosition = new Vector3(Pointeroffset.z, PointerSize.y / 2);
            numTran.localPosition = new Vector3(-30, 0, 0);
        }
        //计算一二三四相位置
        else if (angle > -90 && angle < 0)
        {
            // Example on a 1280x720 canvas at angle -45: y = 360 - 30 = 330, x = 640 - 30 = 610,
            // tan = 1, so x1 = 330 < 610 and the arrow lands at (970, 30).
            float y = PointerSize.y / 2 - Pointeroffset.w;
            float x = PointerSize.x / 2 - Pointeroffset.x;
            // Degrees to radians; -angle is positive in this quadrant, so tan stays positive.
            float tan = Mathf.Tan(-angle / 360f * 2f * Mathf.PI);
            float x1 = y * tan;
            if (x1 < x)
            {
                tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x / 2 + x1, Pointeroffset.w);
                numTran.localPosition = new Vector3(PointerSize.x / 2 + (PointerSize.y / 2 - fontOffset.w) * tan, fontOffset.w);
            }
            else
            {
                float y1 = x / tan;
                tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x - Pointeroffset.x, PointerSize.y / 2 - y1);
                numTran.localPosition = new Vector3(PointerSize.x - fontOffset.x, PointerSize.y / 2 - (PointerSize.x / 2 - fontOffset.x) / tan);
            }
        }
        else if (angle < -90 && angle > -180)
        {
            float x = PointerSize.x / 2 - Pointeroffset.x;
            float y = PointerSize.y / 2 - Pointeroffset.y;
            // Adding PI folds the angle into a first-quadrant value so tan stays positive here as
            // well.
            float tan = Mathf.Tan(Mathf.PI + angle / 360f * 2f * Mathf.PI);
            float y1 = y * tan;
            if (y1 < x)
            {
                tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x / 2 + y1, PointerSize.y - Pointeroffset.y);
                numTran.localPosition = new Vector3(PointerSize.x / 2 + (PointerSize.y / 2 - fontOffset.y) * tan, PointerSize.y - fontOffset.y);
            }
            else
            {
                float x1 = x / tan;                
                tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x - Pointeroffset.x, PointerSize.y / 2 + x1);
                numTran.localPosition = new Vector3(PointerSize.x - fontOffset.x, PointerSize.y / 2 + (PointerSize.x / 2 - fontOffset.x) / tan);
            }
        }
        else if (angle < 180 && angle > 90)
        {
            float x = PointerSize.x / 2 - Pointeroffset.z;
            float y = PointerSize.y / 2 - Pointeroffset.y;
            float tan = Mathf.Tan(Mathf.PI - angle / 360f * 2f * Mathf.PI);
            float y1 = y * tan;
            if (y1 < x)
            {
                tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x / 2 - y1, PointerSize.y - Pointeroffset.y);
                numTran.localPosition = new Vector3(PointerSize.x / 2 - (PointerSize.y / 2 - fontOffset.y) * tan, PointerSize.y - fontOffset.y);
            }
            else
            {
                float x1 = x / tan;
                tran.GetComponent<RectTransform>().localPosition = new Vector3(Pointeroffset.z, PointerSize.y / 2 + x1);
                numTran.localPosition = new Vector3(fontOffset.z, PointerSize.y / 2 + (PointerSize.x / 2 - fontOffset.z) / tan);
            }
        }
        else if (angle > 0 && angle < 90)
        {
            float x = PointerSize.x / 2 - Pointeroffset.z;
            float y = PointerSize.y / 2 - Pointeroffset.w;
            float tan = Mathf.Tan(angle / 360f * 2f * Mathf.PI);
            float x1 = y * tan;
            if (x1 < x)
            {
                tran.GetComponent<RectTransform>().localPosition = new Vector3(PointerSize.x / 2 - x1, Pointeroffset.w);
                numTran.localPosition = new Vector3(PointerSize.x / 2 - (PointerSize.y / 2 - fontOffset.w) * tan, fontOffset.w);
            }
            else
            {
                float y1 = x / tan;
                tran.GetComponent<RectTransform>().localPosition = new Vector3(Pointeroffset.z, PointerSize.y / 2 - y1);
                numTran.localPosition = new Vector3(fontOffset.z, PointerSize.y / 2 - (PointerSize.x / 2 - fontOffset.z) / tan);
            }
        }

        // Labels and arrows hidden by the pointer loops are shown again whenever a position is
        // set.
        numTran.gameObject.SetActive(true);
        tran.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs after every Update, so tags follow bodies that have already moved this frame. An in-use
    /// tag is hidden while its body is missing or inactive. Otherwise it goes to the body's HUD
    /// anchor, projected through the main camera into canvas space, and is scaled by 1 / (1 +
    /// CameraFollow.m_areaScale); for example, 0.5 gives about 0.667.
    /// </summary>
    private void LateUpdate()
    {
        if (GameBattle.Switches["HUD"] == false)
        {
            return;
        }
        if (this.rolenamelist.Count < 1)
        {
            return;
        }

        for (int i = 0; i < this.rolenamelist.Count; i++)
        {
            if (this.rolenamelist[i].isUsing == false)
                continue;

            GameObject go = this.rolenamelist[i].nameObj;
            if (this.rolenamelist[i].ch.m_BodyObj == null || this.rolenamelist[i].ch.m_BodyObj.gameObject.activeSelf == false)
            {
                go.SetActive(false);
                continue;
            }

            Vector2 vector;
            var pos = this.rolenamelist[i].ch.m_BodyObj.Find("HUD").position;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas.transform as RectTransform, GameBattle.Instance.MainCamera.WorldToScreenPoint(pos), canvas.GetComponent<Canvas>().worldCamera, out vector);

            RectTransform rrt = this.rolenamelist[i].nameObj.transform as RectTransform;
            rrt.anchoredPosition = vector;
            rrt.localScale = Vector3.one /( (1+CameraFollow.m_areaScale));

            // Updates the exp slider only when XpValue differs from the value it last showed.
            if (this.rolenamelist[i].m_lastExpValue != this.rolenamelist[i].ch.XpValue)
            {
                this.rolenamelist[i].SetExpSlider();
            }
            if (!go.activeSelf)
            {
                go.SetActive(true);
                // setExpPos runs on GameBattle.Instance, so its lifetime follows that object
                // rather than this window.
                GameBattle.Instance.StartCoroutine(this.rolenamelist[i].setExpPos());
            }
        }
    }

    /// <summary>
    /// Clears both loop flags and stops both loop coroutines, then removes every event handler so
    /// no callback reaches the destroyed window.
    /// </summary>
    private void OnDestroy()
    {
        isRunBegin = false;
        isRunKillAudioPlay = false;
        if (Coroutine_KillAudioPlayIE != null)
        {
            StopCoroutine(Coroutine_KillAudioPlayIE);
        }
        if (Coroutine_Begin != null)
        {
            StopCoroutine(Coroutine_Begin);
        }
        listener.RemoveAllListener();
    }
    #endregion
}
