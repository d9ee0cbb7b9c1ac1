/*
 * Builds the end-of-match screen for a team battle from the result stored on GameBattle.Instance.
 * SortTeam splits the ranked players into up to three teams by group id. GroupChange then lists
 * one team's members with their share of the team score, and the personal-record and rhythm panels
 * are filled the first time their tabs are opened. Start wires every button, marks the current
 * role as being on this screen, and registers two network response handlers that OnDestroy removes
 * again. The friend and thumb-up buttons send a request and grey themselves out, and the friends
 * and dianzan lists remember those ids so rebuilt team rows stay greyed.
 */
using Battle;
using Model;
using PBMessage;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GroupCountManager : MonoBehaviour {
    /// <summary>
    /// Scene references looked up by path in Start, except mykill_panel and bekill_panel, which
    /// RecordUpdata finds and later destroys. The *_yes objects are selection markers switched on
    /// for the current tab or the current team.
    /// </summary>
    GameObject player_panel, grid, mykill_panel, bekill_panel, group_rank_panel, personal_record_panel, rhythem_count_panel, rank_yes, record_yes, rhy_yes,
        first_yes, second_yes, third_yes;
    /// <summary>
    /// Shows the elimination message when the selected team's total score is zero, and is cleared
    /// otherwise.
    /// </summary>
    Text outTeam;

    /// <summary>
    /// Guards so RecordUpdata and RhythmUpData run at most once. RecordUpdata destroys the row
    /// templates it clones, so a second run would find nothing to clone.
    /// </summary>
    bool record_Updata;
    bool rhythm_Updata;

    /// <summary>
    /// Scratch list for one team: it holds the rounded percentages of every row except the last, so
    /// the last row can take the remainder. It is cleared after the last row.
    /// </summary>
    List<int> teamscore = new List<int>();  //各队贡献
    /// <summary>
    /// Ids thumbed-up or sent a friend request on this screen. GroupChange checks them when it
    /// rebuilds rows, so switching teams keeps those buttons disabled.
    /// </summary>
    List<long> dianzan = new List<long>();  //点赞
    List<long> friends = new List<long>();  //加好友
    /// <summary>
    /// Filled by SortTeam in the order of result.ranks. RankGroup uses the rank of each list's
    /// first entry as that team's rank.
    /// </summary>
    List<PB_GameEnd_RankInfo> group_1 = new List<PB_GameEnd_RankInfo>();  //1队成员
    List<PB_GameEnd_RankInfo> group_2 = new List<PB_GameEnd_RankInfo>();//2队成员
    List<PB_GameEnd_RankInfo> group_3 = new List<PB_GameEnd_RankInfo>();//3队成员

    public Transform myTran;

    PB_GameEndInfo result;
    // Use this for initialization
    void Start() {
        // Reset to false in OnDestroy.
        User.Current.CurrentRole.inCount = true;
        myTran = this.transform;
        // Every fill method reads this result, so it must be set before SortTeam and GroupChange
        // run below.
        result = GameBattle.Instance.gameResult;

        // Left-side tab markers, switched by the three tab click handlers.
        rank_yes = myTran.Find("Left/stat/ToggleGroup/rank/yes").gameObject;
        record_yes = myTran.Find("Left/stat/ToggleGroup/personal_record/yes").gameObject;
        rhy_yes = myTran.Find("Left/stat/ToggleGroup/rhythm_count/yes").gameObject;

        // Team selection markers, switched by RankGroup.
        first_yes = myTran.Find("Mid/team_rank_panel/rank/first_group/yes").gameObject;
        second_yes = myTran.Find("Mid/team_rank_panel/rank/second_group/yes").gameObject;
        third_yes = myTran.Find("Mid/team_rank_panel/rank/third_group/yes").gameObject;

        group_rank_panel = myTran.Find("Mid/team_rank_panel").gameObject;
        personal_record_panel = myTran.Find("Mid/personal_record_panel").gameObject;
        rhythem_count_panel = myTran.Find("Mid/rhythm_count_panel").gameObject;

        // Template row that lives inside grid. GroupChange clones it and skips it when clearing,
        // because it keeps the exact name "player".
        player_panel = myTran.Find("Mid/team_rank_panel/mask_list/rank_panel/player").gameObject;
        grid = myTran.Find("Mid/team_rank_panel/mask_list/rank_panel").gameObject;
        outTeam = myTran.Find("Mid/team_rank_panel/out_team").GetComponent<Text>();
        myTran.Find("Mid/share").GetComponent<Button>().onClick.AddListener(Share);
        myTran.Find("Left/stat/ToggleGroup/rank").GetComponent<Button>().onClick.AddListener(TeamOnClick);
        myTran.Find("Left/stat/ToggleGroup/personal_record").GetComponent<Button>().onClick.AddListener(PersonalRecordOnClick);
        myTran.Find("Left/stat/ToggleGroup/rhythm_count").GetComponent<Button>().onClick.AddListener(RhythmCountOnClick);
        myTran.Find("Mid/return").GetComponent<Button>().onClick.AddListener(Return);

        // The team buttons pass a team rank (1 to 3), not a group id, because RankGroup matches on
        // the rank field.
        Button first = myTran.Find("Mid/team_rank_panel/rank/first_group").GetComponent<Button>();
        first.onClick.AddListener(() => { GroupChange(1); });
        Button second = myTran.Find("Mid/team_rank_panel/rank/second_group").GetComponent<Button>();
        second.onClick.AddListener(() => { GroupChange(2); });
        Button third = myTran.Find("Mid/team_rank_panel/rank/third_group").GetComponent<Button>();
        third.onClick.AddListener(() => { GroupChange(3); });

        // Order matters: SortTeam must fill the team lists before GroupChange reads them. The
        // screen opens on the team whose rank equals result.player.rank.
        SortTeam();
        GroupChange((int)result.player.rank);
        ChangeMoney();

        // These handlers live only as long as this component, because OnDestroy removes both ids.
        Main.gameClient.Handlers.Add(PBMessageID.MSG_ADDFRIEND_RESPONSE, AddFriendListenser);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SOCIAL_THUMBUP_RESPONSE, DianZanListenser);
    }
    void TeamOnClick() {
        rank_yes.SetActive(true);
        record_yes.SetActive(false);
        rhy_yes.SetActive(false);
        SwitchPanels(group_rank_panel);
    }
    void PersonalRecordOnClick() {
        rank_yes.SetActive(false);
        record_yes.SetActive(true);
        rhy_yes.SetActive(false);
        SwitchPanels(personal_record_panel);
        // Builds the record panel on the first click only; later clicks just switch panels.
        if (!record_Updata) {
            RecordUpdata();
            record_Updata = true;
        }
    }
    void RhythmCountOnClick() {
        rank_yes.SetActive(false);
        record_yes.SetActive(false);
        rhy_yes.SetActive(true);
        SwitchPanels(rhythem_count_panel);
        // Builds the rhythm panel on the first click only.
        if (!rhythm_Updata) {
            RhythmUpData();
            rhythm_Updata = true;
        }
    }
    /// <summary>
    /// Activates only the panel equal to go and hides the other two.
    /// </summary>
    void SwitchPanels(GameObject go) {
        group_rank_panel.SetActive(group_rank_panel == go);
        personal_record_panel.SetActive(personal_record_panel == go);
        rhythem_count_panel.SetActive(rhythem_count_panel == go);

    }
    /// <summary>
    /// Collects the members of the team with the given rank, removes the rows built for the
    /// previous team, then clones one row per member in list order. Each row shows the member's
    /// position, score, contribution and icons.
    /// </summary>
    void GroupChange(int grouprank) {
        List<PB_GameEnd_RankInfo> list = new List<PB_GameEnd_RankInfo>();
        RankGroup(grouprank, ref list);

        // Clears the earlier clones, which are named player0, player1 and so on. Only the
        // template, named exactly "player", is kept.
        for (int i = 0; i < grid.transform.childCount; i++) {
            if (grid.transform.GetChild(i).name == "player") {
                continue;
            } else {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
        // A team whose members' scores sum to zero is shown as eliminated and gets no rows. The
        // elimination check also covers a rank with no matching team.
        if (TeamAddScore(list) == 0) {
            outTeam.text = "该队伍已被淘汰";
            return;
        }
        outTeam.text = string.Empty;

        GridLayoutGroup spacing = grid.GetComponent<GridLayoutGroup>();

        for (int i = 0; i < list.Count; i++) {
            GameObject player = Instantiate(player_panel, grid.transform);
            player.transform.Find("name").GetComponent<Text>().text = list[i].name;//名字
            player.transform.Find("rank/Text").GetComponent<Text>().text = (i + 1).ToString();//name+/rank/text
            player.transform.Find("record").GetComponent<Text>().text = (list[i].allscore).ToString();//记录
            double total_add = (double)TeamAddScore(list);
            // The slider shows the member's share of the team total as a value from 0 to 1.
            player.transform.Find("devote").GetComponent<Slider>().value = ((float)list[i].allscore / (float)total_add);//进度

            // All rows but the last show their share rounded to two decimals and multiplied by
            // 100. The last row shows 100 minus the others, so the shown figures add up to 100.
            // Example: scores 2, 1, 1 with total 4 give 50% and 25%, and the last row gets 100 -
            // 75 = 25%.
            if (i != list.Count - 1) {
                int score = (int)(System.Math.Round((double)list[i].allscore / total_add, 2) * 100);
                player.transform.Find("devote/Text").GetComponent<Text>().text = score + "%";
                teamscore.Add(score);
            } else {
                int score = 100;
                for (int j = 0; j < teamscore.Count; j++) {
                    score -= teamscore[j];
                }
                player.transform.Find("devote/Text").GetComponent<Text>().text = score + "%";
                teamscore.Clear();
            }

            //头像
            player.transform.Find("border/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", list[i].useicon.ToString());
            //玩家自己
            if (list[i].roleid == result.player.roleid) {
                // The viewer's own row shows the myrank marker and hides the friend and thumb-up
                // buttons.
                player.transform.Find("myrank").gameObject.SetActive(true);
                player.transform.Find("power").gameObject.SetActive(false);
                player.transform.Find("commend").gameObject.SetActive(false);
            }

            // The badge sprite comes from the rank config entry for the member's newlv.
            player.transform.Find("badge").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("playerlevelicon", Config.RankItem.GetItem(list[i].newlv).rank.ToString());//段位
            // The values are copied into locals so each listener captures this row's id and name.
            // A lambda using list[i] would read the shared loop variable i after the loop had
            // moved on.
            long roleid = list[i].roleid;
            string name = list[i].name;
            Button fribtn = player.transform.Find("power").GetComponent<Button>();
            // A member who is already a friend, or was sent a request on this screen, gets a
            // disabled, grey button. The listener below is still added, but a disabled button does
            // not fire it.
            if (User.Current.CurrentRole.friends.ContainsKey(roleid) || friends.Contains(roleid)) {
                fribtn.enabled = false;
                fribtn.gameObject.GetComponent<Image>().color = new Color32(101, 101, 101, 255);
            }
            fribtn.onClick.AddListener(() => { AddFriendOnClick(roleid, fribtn, name); });
            Button zanbtn = player.transform.Find("commend").GetComponent<Button>();
            // Same greying for members already thumbed-up on this screen.
            for (int j = 0; j < dianzan.Count; j++) {
                if (dianzan[j] == roleid) {
                    zanbtn.enabled = false;
                    zanbtn.gameObject.GetComponent<Image>().color = new Color32(101, 101, 101, 255);
                }
            }
            zanbtn.onClick.AddListener(() => { DianZanOnClick(roleid, zanbtn, name); });

            player.transform.SetParent(grid.transform);
            // The name is unique per index and differs from "player", so the clearing loop
            // destroys this row on the next team change.
            player.name = "player" + i;
            player.SetActive(true);

            // The first three rows get a rank icon (icon_rank1 to icon_rank3). The first row also
            // gets its own corner sprite and outline colour.
            if (i < 3) {
                GameObject ranktop = player.transform.Find("rank1").gameObject;
                ranktop.GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("rankicon", "icon_rank" + (i + 1));//头顶排名
                ranktop.SetActive(true);
            }
            if (i == 0) {
                player.transform.Find("rank").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("battleresult", "jiaobiao2");
                player.transform.Find("rank/Text").GetComponent<Outline>().effectColor = new Color32(229, 144, 9, 255);
            }

        }
        // Sizes the grid to one cell height per member so the scroll area fits the list. The width
        // is the cell width.
        grid.GetComponent<RectTransform>().sizeDelta = new Vector2(spacing.cellSize.x, spacing.cellSize.y * list.Count);
    }
    /// <summary>
    /// Appends to list the members of every non-empty team whose first entry has rank i, and
    /// highlights the marker for i. If more than one team shares that rank, their members are
    /// concatenated; if none does, the list stays empty.
    /// </summary>
    void RankGroup(int i, ref List<PB_GameEnd_RankInfo> list) {
        if (group_1.Count != 0 && group_1[0].rank == i) {
            foreach (PB_GameEnd_RankInfo item in group_1) {
                list.Add(item);
            }
        }
        if (group_2.Count != 0 && group_2[0].rank == i) {
            foreach (PB_GameEnd_RankInfo item in group_2) {
                list.Add(item);
            }
        }
        if (group_3.Count != 0 && group_3[0].rank == i) {
            foreach (PB_GameEnd_RankInfo item in group_3) {
                list.Add(item);
            }
        }

        first_yes.SetActive(i == 1);
        second_yes.SetActive(i == 2);
        third_yes.SetActive(i == 3);
    }
    /// <summary>
    /// Puts each ranked player into the list for group id 1, 2 or 3. Entries with any other group
    /// id are dropped.
    /// </summary>
    void SortTeam() {
        foreach (PB_GameEnd_RankInfo item in result.ranks) {
            switch ((int)item.groupid) {
                case 1:
                    group_1.Add(item);
                    break;
                case 2:
                    group_2.Add(item);
                    break;
                case 3:
                    group_3.Add(item);
                    break;
            }
        }
    }
    /// <summary>
    /// Sums allscore in a long and then narrows it to int. GroupChange treats a result of zero as
    /// an eliminated team.
    /// </summary>
    int TeamAddScore(List<PB_GameEnd_RankInfo> list) {
        long teamadd = 0;
        foreach (PB_GameEnd_RankInfo item in list) {
            teamadd += item.allscore;
        }
        return (int)teamadd;
    }
    /// <summary>
    /// Fills the four score fields, shows a daily-record badge for each score strictly above the
    /// stored daily maximum, then builds the "my kills" and "killed by" lists from result.player.
    /// </summary>
    void RecordUpdata() {
        mykill_panel = myTran.Find("Mid/personal_record_panel/mask/mykill_scoller/mykill_panel/mykill").gameObject;
        bekill_panel = myTran.Find("Mid/personal_record_panel/mask/bekill_scoller/bekill_panel/bekill").gameObject;
        Text[] zbjhUi = myTran.GetComponentsInChildren<Text>();//战报加好右上角
        myTran.Find("Mid/personal_record_panel/total_score/Text").GetComponent<Text>().text = result.player.allscore.ToString();  //总分
        myTran.Find("Mid/personal_record_panel/volume_score/Text").GetComponent<Text>().text = result.player.score_cube.ToString();  //音量分
        myTran.Find("Mid/personal_record_panel/hit_score/Text").GetComponent<Text>().text = result.player.score_click.ToString();    //连击分
        myTran.Find("Mid/personal_record_panel/kill_score/Text").GetComponent<Text>().text = result.player.score_kill.ToString();    //击杀分
        if (result.player.allscore > User.Current.CurrentRole.battleInfo.groupday.maxscoreall) {
            myTran.Find("Mid/personal_record_panel/total_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_cube > User.Current.CurrentRole.battleInfo.groupday.maxscorerectl) {
            myTran.Find("Mid/personal_record_panel/volume_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_click > User.Current.CurrentRole.battleInfo.groupday.maxscoreclickcomb) {
            myTran.Find("Mid/personal_record_panel/hit_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_kill > User.Current.CurrentRole.battleInfo.groupday.maxscorekill) {
            myTran.Find("Mid/personal_record_panel/kill_score/daily_record").gameObject.SetActive(true);
        }

        // Each kill list panel is sized to one cell height per entry, the same way as the team
        // grid.
        GameObject mykill = myTran.Find("Mid/personal_record_panel/mask/mykill_scoller/mykill_panel").gameObject;
        GridLayoutGroup mykill_spacing = mykill.GetComponent<GridLayoutGroup>();
        mykill.GetComponent<RectTransform>().sizeDelta = new Vector2(mykill_spacing.cellSize.x, mykill_spacing.cellSize.y * result.player.mykill.Count);
        GameObject bekll = myTran.Find("Mid/personal_record_panel/mask/bekill_scoller/bekill_panel").gameObject;
        GridLayoutGroup bekill_spacing = bekll.GetComponent<GridLayoutGroup>();
        bekll.GetComponent<RectTransform>().sizeDelta = new Vector2(bekill_spacing.cellSize.x, bekill_spacing.cellSize.y * result.player.bekill.Count);

        for (int i = 0; i < result.player.mykill.Count; i++) {
            // Skips an index if an active object with that row name already exists anywhere in the
            // scene.
            if (GameObject.Find("mykill" + i)) continue;
            GameObject my_kill = Instantiate(mykill_panel, mykill.transform);
            // In "my kills" rows the viewer's icon is on the left and the victim's on the right;
            // the "killed by" rows below swap the sides.
            my_kill.transform.Find("kill_count/Text").GetComponent<Text>().text = "击杀" + result.player.mykill[i].killnum + "次";
            my_kill.transform.Find("enemy").GetComponent<Text>().text = result.player.mykill[i].name;
            my_kill.transform.Find("leftborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", User.Current.CurrentRole.baseinfo.useicon.ToString());
            my_kill.transform.Find("rightborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", result.player.mykill[i].useicon.ToString());


            my_kill.transform.SetParent(mykill.transform);
            my_kill.SetActive(true);
            my_kill.name = "mykill" + i;
        }
        for (int i = 0; i < result.player.bekill.Count; i++) {
            if (GameObject.Find("bekill" + i)) continue;
            GameObject be_kill = Instantiate(bekill_panel, bekll.transform);
            be_kill.transform.Find("kill_count/Text").GetComponent<Text>().text = "击杀" + result.player.bekill[i].killnum + "次";
            be_kill.transform.Find("enemy").GetComponent<Text>().text = result.player.bekill[i].name;
            be_kill.transform.Find("leftborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", result.player.bekill[i].useicon.ToString());
            be_kill.transform.Find("rightborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", User.Current.CurrentRole.baseinfo.useicon.ToString());

            be_kill.transform.SetParent(bekll.transform);
            be_kill.SetActive(true);
            be_kill.name = "bekill" + i;
        }
        // The templates are destroyed after cloning, which is why PersonalRecordOnClick lets this
        // method run only once.
        Destroy(mykill_panel);
        Destroy(bekill_panel);
    }
    void RhythmUpData() {
        // The total counts only the height0, height2, height3 and height4 hits; the sum is taken
        // in its integer type before conversion. With no hits, all four rates show as 0.00% and no
        // division happens.
        double total_hit = System.Convert.ToDouble(result.player.height0_num + result.player.height2_num + result.player.height3_num + result.player.height4_num);
        if (total_hit == 0) {
            myTran.Find("Mid/rhythm_count_panel/account_panel/perfect/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/excellent/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/normal/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = "0.00%";
        } else {
            // height4 maps to perfect, height3 to excellent and height2 to normal. Example: counts
            // 4, 3, 2 and height0 = 1 give a total of 10, shown as 40.00%, 30.00% and 20.00%, with
            // miss as the remainder, 10.00%.
            double nice_hit = result.player.height4_num / total_hit;
            double great_hit = result.player.height3_num / total_hit;
            double good_hit = result.player.height2_num / total_hit;
            double miss_hit = 1 - nice_hit - great_hit - good_hit;
            myTran.Find("Mid/rhythm_count_panel/account_panel/perfect/number").GetComponent<Text>().text = nice_hit.ToString("0.00%");
            myTran.Find("Mid/rhythm_count_panel/account_panel/excellent/number").GetComponent<Text>().text = great_hit.ToString("0.00%");
            myTran.Find("Mid/rhythm_count_panel/account_panel/normal/number").GetComponent<Text>().text = good_hit.ToString("0.00%");
            // Miss is shown as the remainder of one minus the other rates. When there are no
            // height0 hits, a fixed 0.00% is shown instead, so a floating-point leftover cannot
            // print as a non-zero or negative value.
            if (result.player.height0_num == 0) {
                myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = "0.00%";
            } else {
                myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = (1 - nice_hit - great_hit - good_hit).ToString("0.00%");
            }
        }
        myTran.Find("Mid/rhythm_count_panel/account_panel/hit/number").GetComponent<Text>().text = result.player.maxhitnum.ToString();
        // The record marker appears only when the max combo is strictly above the stored history
        // maximum.
        if (result.player.maxhitnum > User.Current.CurrentRole.battleInfo.grouphistory.maxnumclick) {
            myTran.Find("Mid/rhythm_count_panel/account_panel/hit/record").gameObject.SetActive(true);
        }
        // The grade image name comes from the rhythm config entry for clickgrade.
        myTran.Find("Mid/rhythm_count_panel/account_panel/rank/Image").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("battleresult", Config.RhythmItem.GetItem(result.player.clickgrade).rhythm);
        // battletime is treated as seconds with the hours fixed at "00". For example, 125 gives
        // 00:02:05. Minutes are not wrapped, so 3700 gives 00:61:40.
        myTran.Find("Mid/rhythm_count_panel/account_panel/time/number").GetComponent<Text>().text = "00:" + (result.battletime / 60).ToString().PadLeft(2, '0') + ":" + (result.battletime % 60).ToString().PadLeft(2, '0');
    }
    /// <summary>
    /// Closes the battle through GameBattle, then detaches this handler from the return button.
    /// </summary>
    void Return() {
        GameBattle.Instance.GameClose();
        myTran.Find("Mid/return").GetComponent<Button>().onClick.RemoveListener(Return);
    }

    //加好友
    void AddFriendOnClick(long useid, Button button, string name) {

        // Sends the friend request, then disables and greys the button at once without waiting for
        // the response. The id is stored in friends so rows rebuilt by GroupChange stay disabled.
        var req = new PBMessage.PB_Friend_Request {
            roleid = useid,
        };
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_ADDFRIEND_REQUEST, req));
        button.enabled = false;
        button.gameObject.GetComponent<Image>().color = new Color32(101, 101, 101, 255);
        friends.Add(useid);
    }

    //点赞
    void DianZanOnClick(long useid, Button button, string name) {
        // Sends the thumb-up request and disables the button at once. The id is stored in dianzan
        // so rebuilt rows stay disabled.
        var req = new PBMessage.PB_Request {
            userdata = useid,
        };
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_SOCIAL_THUMBUP_REQUEST, req));
        button.enabled = false;
        button.gameObject.GetComponent<Image>().color = new Color32(101, 101, 101, 255);
        dianzan.Add(useid);
    }
    void ChangeMoney() {
        // The gold amount is read once, from Start, and is not refreshed while this screen is
        // open.
        long gold = PlayerInfo.Instance.gold;
        base.transform.Find("Top/money/number").GetComponent<Text>().text = gold.ToString();
    }
    /// <summary>
    /// 加好友监听
    /// </summary>
    /// <param name="netPacket">Net packet.</param>
    void AddFriendListenser(Net.NetPacket netPacket) {
        // On success, each friend in the notification is moved from tempfriends into friends if it
        // is waiting there; otherwise a new Friend is built from the packet fields and added.
        // Error code 52 and all other errors are only logged.
        if (netPacket.errcode == 0) {
            PB_Friend_Notify notif = netPacket.DecodePB<PB_Friend_Notify>();
            List<PB_FriendInfo> roleInfos = notif.roleinfos;
            foreach (PB_FriendInfo info in roleInfos) {
                Debug.Log("添加成功：" + info.userid);

                if (User.Current.CurrentRole.tempfriends.ContainsKey(info.userid)) {
                    User.Current.CurrentRole.friends.Add(info.userid, User.Current.CurrentRole.tempfriends[info.userid]);
                    User.Current.CurrentRole.tempfriends.Remove(info.userid);
                    continue;
                }

                Friend friend = new Friend();
                friend.rolename = info.name;
                friend.roleid = info.userid;
                friend.level = (int)info.lv;
                friend.head_icon = info.useicon;
                friend.intimacy = (int)info.relation;
                friend.state = info.state;
                friend.lasttime = ChatMessage.ConvertStringToDateTime(info.lasttime.ToString());
                friend.remark = info.remark;

                User.Current.CurrentRole.friends.Add(friend.roleid, friend);

            }
        } else if (netPacket.errcode == 52) {
            Debug.Log("添加好友失败：errcode = " + netPacket.errcode);
        } else {
            Debug.Log("添加好友失败：errcode = " + netPacket.errcode);
        }
    }

    /// <summary>
    /// Success needs no action because the button was already disabled on click; failures are only
    /// logged.
    /// </summary>
    void DianZanListenser(Net.NetPacket netPacket) {
        if (netPacket.errcode == 0) {

            //点赞成功
        } else {
            Debug.Log("点赞失败：errcode = " + netPacket.errcode);
        }
    }
    /// <summary>
    /// Unregisters the two response handlers added in Start and clears the inCount flag set there.
    /// </summary>
    void OnDestroy() {
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_ADDFRIEND_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SOCIAL_THUMBUP_RESPONSE);
        User.Current.CurrentRole.inCount = false;
    }
    /// <summary>
    /// Opens the share window as a BattleShare in the normal UI layer.
    /// </summary>
    void Share() {
        WindowManager.CreateWindow("ui", "share1", typeof(BattleShare), null, WindowManager.WindowLayer.NormalUI, null);
    }
}
