/*
 * Shows the end-of-battle result window. Start looks up its labels and fills the rank line by
 * battle type: placement by score, a rhythm rating in guide mode, or team placement. Once
 * GameBattle holds the server result, Update loads it. The score and coin labels then count up
 * over about 100 frames before snapping to exact values. The next button records other players as
 * recent players and opens the upgrade window; in guide mode or without a result it closes the
 * game instead. Replay rebuilds a local battle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Battle;

public class WinIndividualResult : Window {

    public Transform myTran;

    public Text rank;
    public Text score;
    public Text rhythmlevel;
    public Text scorecoin;
    public Text pickcoin;
    public Text rhythmcoin;
    public Text godlikecoin;

    public GameObject groupRank;    //团队排名

    public Button self_btn;

    public GameObject btn_replay;
    public GameObject btn_return;

    /// <summary>
    /// True while the count-up runs; LoadData sets it and Update clears it when the score reaches
    /// its target.
    /// </summary>
    bool isStart;
    /// <summary>
    /// Set once the server result is loaded, so LoadData runs only once.
    /// </summary>
    bool severdata;
    float timer;

    /// <summary>
    /// Running totals for the count-up, each shown rounded to whole numbers.
    /// </summary>
    private float allscoref;
    private float scorecoinf;
    private float pickcoinf;
    private float rhythmcoinf;
    private float godlikecoinf;

    PBMessage.PB_GameEndInfo result;

    // Use this for initialization
    void Start() {
        myTran = transform;
        rank = myTran.Find("body/body_rate_bg/size/DH/body_rate_grade").GetComponent<Text>();
        score = myTran.Find("body/body_settle_bg/body_settle/your_score/num").GetComponent<Text>();
        rhythmlevel = myTran.Find("body/body_settle_bg/body_settle/rhythm/num").GetComponent<Text>();
        scorecoin = myTran.Find("body/body_settle_bg/body_settle/get_ integral/num").GetComponent<Text>();
        pickcoin = myTran.Find("body/body_settle_bg/body_settle/get_ pickup/num").GetComponent<Text>();
        godlikecoin = myTran.Find("body/body_settle_bg/body_settle/godlike/num").GetComponent<Text>();
        rhythmcoin = myTran.Find("body/body_settle_bg/body_settle/get_ rhythm/num").GetComponent<Text>();
        self_btn = myTran.Find("body/btn_self").GetComponent<Button>();
        btn_replay = myTran.Find("body/replay").gameObject;
        btn_return = myTran.Find("body/return").gameObject;
        InitLabelText();
    }

    // Update is called once per frame
    void Update() {
        // Polls each frame until gameResult appears. The frame that loads it returns before any
        // counting happens.
        if (!severdata && GameBattle.Instance.gameResult != null) {
            LoadData();
            severdata = true;
            isStart = true;
            return;
        }

        if (isStart) {
            // Each frame adds 1% of the target, so counting takes about 100 frames. An allscore of
            // 2500 adds 25 per frame.
            allscoref += (float)result.player.allscore / 100;
            score.text = allscoref.ToString("0");

            scorecoinf += (float)result.player.gold_score / 100;
            scorecoin.text = scorecoinf.ToString("0");

            pickcoinf += (float)result.player.gold_pick / 100;
            pickcoin.text = pickcoinf.ToString("0");

            rhythmcoinf += (float)result.player.gold_click / 100;
            rhythmcoin.text = rhythmcoinf.ToString("0");

            godlikecoinf += (float)result.player.gold_godkill / 100;
            godlikecoin.text = godlikecoinf.ToString("0");

            // Only the total score decides the end. When its rounded text reaches allscore, every
            // label is set to its exact value, which also covers coin totals that lag by rounding.
            // An allscore of 0 ends on the first frame.
            if (long.Parse(score.text) >= result.player.allscore) {
                score.text = result.player.allscore.ToString();
                scorecoin.text = result.player.gold_score.ToString();
                pickcoin.text = result.player.gold_pick.ToString();
                rhythmcoin.text = result.player.gold_click.ToString();
                godlikecoin.text = result.player.gold_godkill.ToString();
                isStart = false;
            }
        }
    }
    //初始化ui文本
    void InitLabelText() {
        ExternalCharacter myCh = CharacterManager.p_Singleton.myRole;
        // Single and local battles show the player's placement by score. Guide shows a rhythm
        // rating with a button to details. Group shows the team's placement.
        if (GameBattle.battleType == BattleType.Single || GameBattle.battleType == BattleType.Local) {
            rank.text = RankInList(CharacterManager.p_Singleton.ExCharacters, myCh).ToString();
            myTran.Find("body/body_rate_bg/size/DH/body_rate_grade/rank/body_pattern").GetComponent<Text>().text = "您的排名";
            myTran.Find("body/btn_next").GetComponent<Button>().onClick.AddListener(ClickNext);
        }
        else if (GameBattle.battleType == BattleType.Guide) {
            myTran.Find("body/body_rate_bg/size/DH/body_rate_grade/rank/body_pattern").GetComponent<Text>().text = "节奏评价";
            rank.text = MyRhy(myCh);
            self_btn.gameObject.SetActive(true);
            self_btn.onClick.AddListener(SelfButtonClick);
        }
        else if (GameBattle.battleType == BattleType.Group) {
            rank.text = TeamRank(CharacterManager.p_Singleton.ExCharacters, myCh).ToString();
            myTran.Find("body/body_rate_bg/size/DH/body_rate_grade/rank/body_pattern").GetComponent<Text>().text = "队伍排名";
            myTran.Find("body/btn_next").GetComponent<Button>().onClick.AddListener(ClickNext);
        }
    }

    void LoadData() {
        //分数
        Transform mytrans = myTran.Find("body/body_settle_bg/body_settle");
        // Guide mode gets return and replay buttons and hides the rhythm row. Other modes show the
        // next button, whose listener InitLabelText already added.
        if (GameBattle.battleType == BattleType.Guide) {
            btn_return.SetActive(true);
            btn_return.GetComponent<Button>().onClick.AddListener(ClickNext);
            btn_replay.SetActive(true);
            btn_replay.GetComponent<Button>().onClick.AddListener(ClickRePlay);
            myTran.Find("body/body_settle_bg/body_settle/rhythm").gameObject.SetActive(false);

        } else {
            myTran.Find("body/btn_next").gameObject.SetActive(true);
        }

        // Enables every child of the settlement panel.
        for (int i = 0; i < mytrans.childCount; i++) {
            mytrans.GetChild(i).gameObject.SetActive(true);
        }

        result = Battle.GameBattle.Instance.gameResult;
        // The rhythm grade from the result is turned into display text through the rhythm config.
        rhythmlevel.text = Config.RhythmItem.GetItem(result.player.clickgrade).rhythm;
        isStart = true;
    }
    //返回
    public void ClickNext() {
        // Clears the listeners first so a second press does nothing. lastPlayer is rebuilt from
        // scratch on every accepted call.
        myTran.Find("body/btn_next").GetComponent<Button>().onClick.RemoveAllListeners();
        btn_return.GetComponent<Button>().onClick.RemoveAllListeners();
        Model.User.Current.CurrentRole.lastPlayer.Clear();

        if (GameBattle.Instance.gameResult != null) foreach(PBMessage.PB_GameEnd_RankInfo ch in GameBattle.Instance.gameResult.ranks) {
            // Records only ranks whose roleid is above 1000000 and that are not the current role.
            if(ch.roleid>1000000 && ch.roleid != Model.User.Current.CurrentRole.roleid) {
                Model.Friend friendinfo = new Model.Friend();
                friendinfo.roleid = ch.roleid;
                friendinfo.rolename = ch.name;
                friendinfo.level = (int)ch.newlv;
                friendinfo.head_icon = ch.useicon;
                Model.User.Current.CurrentRole.lastPlayer.Add(friendinfo);
            }
        }
        // Guide mode or a missing result closes the battle. Otherwise the upgrade result window is
        // created under this window.
        if (GameBattle.battleType == BattleType.Guide || GameBattle.Instance.gameResult == null) {
            GameBattle.Instance.GameClose();
        } else
            WindowManager.CreateWindow("ui", "upgradeResult",
                                      typeof(UpGradeResult),
                                      transform);
    }
    //重玩
    void ClickRePlay() {
        // Ends the game, clears the character manager singleton and destroys the battle object
        // immediately. The new local battle is created only after that, so it does not meet the
        // old instance.
        btn_replay.GetComponent<Button>().onClick.RemoveAllListeners();
        GameBattle.Instance.GameEnd();
        CharacterManager.p_Singleton = null;
        Object.DestroyImmediate(GameBattle.Instance.gameObject);
        GameBattle.CreatGame(BattleType.Local, null);
    }

    void SelfButtonClick() {
        WindowManager.CreateWindow("ui", "self_count_1", typeof(SelfCountRhy));
    }
    //改变战绩数据
    public static void ChangeData(int i) {
        var result = Battle.GameBattle.Instance.gameResult;
        long[] data = new long[5];
        data[0] = result.player.allscore;
        data[1] = result.player.score_cube;
        data[2] = result.player.score_kill;
        data[3] = result.player.score_click;
        data[4] = result.player.maxhitnum;
        Model.User.Current.CurrentRole.battleInfo.ChangeData(i, data);
    }
    //计算排名
    int RankInList(List<ExternalCharacter> list, ExternalCharacter cha) {
        // Rank starts at 1. It goes up by one for each other character with a higher score, and
        // for a tied score only when that character comes before cha in the list. Scores [80, 50,
        // 80 (cha), 90] give rank 3: the first 80 ties before cha and 90 is higher.
        int rank = 1;
        bool self = false;
        foreach (var c in list) {
            if (c.roleId == cha.roleId) {
                self = true;
                continue;
            }
            if (c.Score > cha.Score) {
                rank++;
            } else if (c.Score == cha.Score && !self)
                rank++;
        }
        return rank;
    }

    //计算节奏得分
    string MyRhy(ExternalCharacter cha) {
        // Share of the first click level among all clicks, scaled to 10000: 30 of 40 clicks gives
        // 7500. No clicks gives 0.
        int allcount = 0;
        int perfect = 0;
        string s = null;
        foreach (var i in cha.ClickLevelCount) {
            allcount += i;
        }

        if (allcount == 0) {
            perfect = 0;
        } else {
            perfect = (cha.ClickLevelCount[0] * 10000) / allcount;
        }

        // Takes the rhythm of the first config entry, in Configs enumeration order, whose percent
        // is at or below the share. If none matches, null is returned.
        foreach (var k in Config.RhythmItem.Configs) {
            if (perfect >= k.Value.percent) {
                s = k.Value.rhythm;
                break;
            }
        }
        return s;
    }

    //计算队伍排名
    int TeamRank(List<ExternalCharacter> list, ExternalCharacter ch) {
        // Sums scores for group ids 1 to 3 and ignores other ids. self ends as the total of ch's
        // group. Sorting ascending puts the best total at index 2, so rank = 3 - index: totals 40,
        // 90, 60 sort to 40, 60, 90, and the group at 90 ranks 1. Tied totals match the lower
        // index, which is the worse placement.
        int rank = 0;
        float red = 0;
        float blue = 0;
        float yellow = 0;
        float self = 0;
        foreach (var c in list) {
            switch (c.groupid) {
                case 1:
                    red += c.Score;
                    if (c.groupid == ch.groupid) {
                        self = red;
                    }
                    break;
                case 2:
                    blue += c.Score;
                    if (c.groupid == ch.groupid) {
                        self = blue;
                    }
                    break;
                case 3:
                    yellow += c.Score;
                    if (c.groupid == ch.groupid) {
                        self = yellow;
                    }
                    break;
            }
        }
        List<float> groups = new List<float>();
        groups.Add(red);
        groups.Add(blue);
        groups.Add(yellow);
        groups.Sort();
        for (int i = 0; i < groups.Count; i++) {
            if (groups[i] == self) {
                rank = 3 - i;
                break;
            }
        }
        return rank;
    }
}
