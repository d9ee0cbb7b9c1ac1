/*
 * Fills the battle-result window from the game-end record held by the battle singleton, and lets
 * the player switch between three tabs: ranking, personal record and rhythm statistics. Start
 * wires the buttons, fills the ranking tab at once and registers two network response handlers.
 * The other two tabs are filled the first time they are opened, and flags guard this because each
 * fill destroys its row templates. Ranking rows other than the player's own carry friend-request
 * and thumbs-up buttons, and the replies to those requests arrive through the registered handlers.
 * OnDestroy unregisters those handlers and clears the role's inCount flag that Start sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PBMessage;
using Model;
using Net;


public class ResultCountManager : Window
{

    /// <summary>
    /// Row template inside the ranking grid; it is cloned once per rank entry and then destroyed.
    /// </summary>
    GameObject player_panel;
    /// <summary>
    /// Row templates for the kill and killed-by lists, looked up and then destroyed by
    /// RecordUpdata.
    /// </summary>
    GameObject mykill_panel;
    GameObject bekill_panel;
    GameObject all_rank_panel;
    GameObject personal_record_panel;
    GameObject rhythem_count_panel;
    /// <summary>
    /// Highlight markers of the three tab buttons; each tab click handler shows its own marker and
    /// hides the other two.
    /// </summary>
    GameObject rank_yes;
    GameObject record_yes;
    GameObject rhy_yes;
    /// <summary>
    /// Set after the personal record and rhythm tabs are filled the first time, so their fill
    /// methods run at most once.
    /// </summary>
    bool record_Updata;
    bool rhythm_Updata;
    public Transform myTran;

    /// <summary>
    /// Game-end record taken from the battle singleton in Start; every fill method reads it, so
    /// Start must run before any tab is opened.
    /// </summary>
    PB_GameEndInfo result;

    void Start()
    {
        // Marks the role as viewing this result screen; OnDestroy resets it.
        Model.User.Current.CurrentRole.inCount = true;
        myTran = transform;
        rank_yes = myTran.Find("Left/stat/ToggleGroup/rank/yes").gameObject;
        record_yes = myTran.Find("Left/stat/ToggleGroup/personal_record/yes").gameObject;
        rhy_yes = myTran.Find("Left/stat/ToggleGroup/rhythm_count/yes").gameObject;
        all_rank_panel = myTran.Find("Mid/all_rank_panel").gameObject;
        personal_record_panel = myTran.Find("Mid/personal_record_panel").gameObject;
        rhythem_count_panel = myTran.Find("Mid/rhythm_count_panel").gameObject;
        myTran.Find("Left/stat/ToggleGroup/rank").GetComponent<Button>().onClick.AddListener(RankOnClick);
        myTran.Find("Left/stat/ToggleGroup/personal_record").GetComponent<Button>().onClick.AddListener(PersonalRecordOnClick);
        myTran.Find("Left/stat/ToggleGroup/rhythm_count").GetComponent<Button>().onClick.AddListener(RhythmCountOnClick);
        myTran.Find("Mid/share").GetComponent<Button>().onClick.AddListener(Share);//分享
        myTran.Find("Mid/return").GetComponent<Button>().onClick.AddListener(Return);
        // Must be set before AllRankUpData, which reads its ranks list immediately.
        result = Battle.GameBattle.Instance.gameResult;
        AllRankUpData();
        ChangeMoney();
        // These handlers are removed by message ID in OnDestroy.
        Main.gameClient.Handlers.Add(PBMessageID.MSG_ADDFRIEND_RESPONSE, AddFriendListenser);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SOCIAL_THUMBUP_RESPONSE, DianZanListenser);
    }

    private void RankOnClick()
    {
        rank_yes.SetActive(true);
        record_yes.SetActive(false);
        rhy_yes.SetActive(false);
        SwitchPanels(all_rank_panel);
    }

    private void PersonalRecordOnClick()
    {
        rank_yes.SetActive(false);
        record_yes.SetActive(true);
        rhy_yes.SetActive(false);
        SwitchPanels(personal_record_panel);
        // RecordUpdata destroys its row templates after cloning them, so a second run could not
        // find them; the flag limits it to the first opening.
        if (!record_Updata)
        {
            RecordUpdata();
            record_Updata = true;
        }
    }

    private void RhythmCountOnClick()
    {
        rank_yes.SetActive(false);
        record_yes.SetActive(false);
        rhy_yes.SetActive(true);
        SwitchPanels(rhythem_count_panel);
        // Same once-only guard as the personal record tab, for RhythmUpData.
        if (!rhythm_Updata)
        {
            RhythmUpData();
            rhythm_Updata = true;
        }
    }

    private void SwitchPanels(GameObject go)
    {
        // Each panel is compared with the requested one, so only the requested panel ends up
        // active and the other two are hidden.
        all_rank_panel.SetActive(all_rank_panel == go);
        personal_record_panel.SetActive(personal_record_panel == go);
        rhythem_count_panel.SetActive(rhythem_count_panel == go);
    }


    /// <summary>
    /// Clones the row template for each rank entry in list order, filling name, rank, score, gold,
    /// head icon and level badge.
    /// </summary>
    private void AllRankUpData()
    {
        GameObject rank_panel;
        rank_panel = myTran.Find("Mid/all_rank_panel/mask/rank_panel").gameObject;
        player_panel = myTran.Find("Mid/all_rank_panel/mask/rank_panel/player").gameObject;
        GridLayoutGroup cellSize = rank_panel.GetComponent<GridLayoutGroup>();
        //加载数据
        for (int i = 0; i < result.ranks.Count; i++)
        {
            // Instantiating with the grid as parent lets the GridLayoutGroup position the row.
            GameObject p1 = GameObject.Instantiate(player_panel, rank_panel.transform);
            p1.transform.Find("name").GetComponent<Text>().text = result.ranks[i].name;
            p1.transform.Find("rank/Text").GetComponent<Text>().text = result.ranks[i].rank.ToString();
            p1.transform.Find("record").GetComponent<Text>().text = result.ranks[i].allscore.ToString();
            p1.transform.Find("gold/Text").GetComponent<Text>().text = result.ranks[i].allgold.ToString();
            p1.transform.Find("border/head").GetComponent<Image>().sprite =
                BundleLoader.LoadAssetSync<Sprite>("headicon", result.ranks[i].useicon.ToString());
            // The badge sprite name is the rank value of the config row looked up by the player's
            // new level, not the level itself.
            p1.transform.Find("badge").GetComponent<Image>().sprite =
               BundleLoader.LoadAssetSync<Sprite>("playerlevelicon", Config.RankItem.GetItem(result.ranks[i].newlv).rank.ToString());

            // The player's own row gets no friend or thumbs-up buttons.
            if (result.player.roleid == result.ranks[i].roleid)
            {
                p1.transform.Find("power").gameObject.SetActive(false);
                p1.transform.Find("commend").gameObject.SetActive(false);
            }
            else
            {
                // Per-iteration locals make each lambda capture its own row's id, button and name.
                long useid = result.ranks[i].roleid;
                string name = result.ranks[i].name;
                Button fribtn = p1.transform.Find("power").GetComponent<Button>();
                fribtn.onClick.AddListener(() => AddFriendOnClick(useid, fribtn, name));
                Button zanbtn = p1.transform.Find("commend").GetComponent<Button>();
                zanbtn.onClick.AddListener(() => DianZanOnClick(useid, zanbtn, name));
            }

            p1.transform.SetParent(rank_panel.transform);
            p1.name = "player" + i;
            p1.SetActive(true);
            // List position, not the rank field, picks the medal: indexes 0 to 2 load icon_rank1
            // to icon_rank3.
            if (i < 3)
            {
                GameObject go = p1.transform.Find("rankImage").gameObject;
                go.GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("rankicon", "icon_rank" + (i + 1));
                go.SetActive(true);
            }
            // The first row also gets a different corner sprite and an orange outline on its rank
            // number.
            if (i == 0)
            {
                p1.transform.Find("rank").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("battleresult", "jiaobiao2");
                p1.transform.Find("rank/Text").GetComponent<Outline>().effectColor = new Color32(229, 144, 9, 255);
            }
        }
        // Unity's Destroy takes effect at the end of the frame, so the template is still a child
        // when the height is computed; hence childCount minus one. With 5 ranks the grid has 6
        // children and is sized to 5 cell heights.
        Destroy(player_panel);
        rank_panel.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize.cellSize.x, cellSize.cellSize.y * (rank_panel.transform.childCount-1));
    }

    /// <summary>
    /// Fills the personal record tab: four score values, a daily-record marker for each score that
    /// beats the role's stored single-day maximum, and two scrolling lists of players the player
    /// killed and players who killed the player.
    /// </summary>
    private void RecordUpdata()
    {
        mykill_panel = myTran.Find("Mid/personal_record_panel/mask/mykill_scoller/mykill_panel/mykill").gameObject;
        bekill_panel = myTran.Find("Mid/personal_record_panel/mask/bekill_scoller/bekill_panel/bekill").gameObject;
        Text[] personalArray = myTran.GetComponentsInChildren<Text>();
        myTran.Find("Mid/personal_record_panel/total_score/Text").GetComponent<Text>().text = result.player.allscore.ToString();
        myTran.Find("Mid/personal_record_panel/volume_score/Text").GetComponent<Text>().text = result.player.score_cube.ToString();
        myTran.Find("Mid/personal_record_panel/hit_score/Text").GetComponent<Text>().text = result.player.score_click.ToString();
        myTran.Find("Mid/personal_record_panel/kill_score/Text").GetComponent<Text>().text = result.player.score_kill.ToString();
        // Strictly greater: a score equal to the stored daily maximum shows no marker.
        if (result.player.allscore > User.Current.CurrentRole.battleInfo.singleday.maxscoreall)
        {
            myTran.Find("Mid/personal_record_panel/total_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_cube > User.Current.CurrentRole.battleInfo.singleday.maxscorerectl)
        {
            myTran.Find("Mid/personal_record_panel/volume_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_click > User.Current.CurrentRole.battleInfo.singleday.maxscoreclickcomb)
        {
            myTran.Find("Mid/personal_record_panel/hit_score/daily_record").gameObject.SetActive(true);
        }
        if (result.player.score_kill > User.Current.CurrentRole.battleInfo.singleday.maxscorekill)
        {
            myTran.Find("Mid/personal_record_panel/kill_score/daily_record").gameObject.SetActive(true);
        }

        GameObject mykill_rank = myTran.Find("Mid/personal_record_panel/mask/mykill_scoller/mykill_panel").gameObject;
        GridLayoutGroup cellSize = mykill_rank.GetComponent<GridLayoutGroup>();
        // Sizes each list container to one cell height per entry so its scroll view reaches every
        // row; 3 kills give 3 cell heights.
        mykill_rank.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize.cellSize.x, cellSize.cellSize.y * result.player.mykill.Count);
        GameObject bekill_rank = myTran.Find("Mid/personal_record_panel/mask/bekill_scoller/bekill_panel").gameObject;
        GridLayoutGroup bekillSize = bekill_rank.GetComponent<GridLayoutGroup>();
        bekill_rank.GetComponent<RectTransform>().sizeDelta = new Vector2(bekillSize.cellSize.x, bekillSize.cellSize.y * result.player.bekill.Count);
        for (int i = 0; i < result.player.mykill.Count; i++)
        {
            // GameObject.Find searches the whole scene for an active object by name; a row already
            // present under this name is skipped rather than cloned again.
            if (GameObject.Find("mykill" + i)) continue;
            GameObject p1 = GameObject.Instantiate(mykill_panel, mykill_rank.transform);
            p1.transform.Find("kill_count/Text").GetComponent<Text>().text = "击杀" + result.player.mykill[i].killnum + "次";
            p1.transform.Find("enemy").GetComponent<Text>().text = result.player.mykill[i].name;
            // In kill rows the player's own head is on the left and the victim's on the right;
            // killed-by rows below swap the sides.
            p1.transform.Find("leftborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", User.Current.CurrentRole.baseinfo.useicon.ToString());
            p1.transform.Find("rightborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", result.player.mykill[i].useicon.ToString());
            p1.transform.SetParent(mykill_rank.transform);
            p1.SetActive(true);
            p1.name = "mykill" + i;
        }
        for (int i = 0; i < result.player.bekill.Count; i++)
        {
            if (GameObject.Find("bekill" + i)) continue;
            GameObject p1 = GameObject.Instantiate(bekill_panel, bekill_rank.transform);
            p1.transform.Find("kill_count/Text").GetComponent<Text>().text = "击杀" + result.player.bekill[i].killnum + "次";
            p1.transform.Find("enemy").GetComponent<Text>().text = result.player.bekill[i].name;
            p1.transform.Find("leftborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", result.player.bekill[i].useicon.ToString());
            p1.transform.Find("rightborder/head").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("headicon", User.Current.CurrentRole.baseinfo.useicon.ToString());
            p1.transform.SetParent(bekill_rank.transform);
            p1.SetActive(true);
            p1.name = "bekill" + i;
        }
        // The templates are destroyed after cloning, which is why this method must not run twice.
        Destroy(mykill_panel);
        Destroy(bekill_panel);
    }

    /// <summary>
    /// Shows hit-quality shares as percentages of the sum of the height0, height2, height3 and
    /// height4 counts, plus the best combo, a grade sprite and the battle time.
    /// </summary>
    private void RhythmUpData()
    {
        double amount = Convert.ToDouble(result.player.height0_num + result.player.height2_num + result.player.height3_num + result.player.height4_num);
        // With no recorded hits, all four shares show a literal 0.00% instead of dividing by zero.
        if (amount == 0)
        {
            myTran.Find("Mid/rhythm_count_panel/account_panel/perfect/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/excellent/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/normal/number").GetComponent<Text>().text = "0.00%";
            myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = "0.00%";
        }
        else
        {
            // Three shares are divided directly and the miss share is the remainder. With counts
            // 6, 2, 1, 1 for height0, height2, height3, height4 the total is 10, giving perfect
            // 10.00%, excellent 10.00%, normal 20.00% and miss 60.00%.
            double percentage4 = result.player.height4_num / amount;
            double percentage3 = result.player.height3_num / amount;
            double percentage2 = result.player.height2_num / amount;
            double percentage0 = 1.0 - percentage4 - percentage3 - percentage2;
            myTran.Find("Mid/rhythm_count_panel/account_panel/perfect/number").GetComponent<Text>().text = percentage4.ToString("0.00%");
            myTran.Find("Mid/rhythm_count_panel/account_panel/excellent/number").GetComponent<Text>().text = percentage3.ToString("0.00%");
            myTran.Find("Mid/rhythm_count_panel/account_panel/normal/number").GetComponent<Text>().text = percentage2.ToString("0.00%");
            // With no misses, a literal 0.00% is written instead of the floating-point remainder.
            if (result.player.height0_num == 0)
            {
                myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = "0.00%";
            }
            else
            {
                myTran.Find("Mid/rhythm_count_panel/account_panel/miss/number").GetComponent<Text>().text = (1.0 - percentage4 - percentage3 - percentage2).ToString("0.00%");
            }
        }
        myTran.Find("Mid/rhythm_count_panel/account_panel/hit/number").GetComponent<Text>().text = result.player.maxhitnum.ToString();
        // Compared with the role's single-history click maximum, not with the single-day values
        // used by the personal record tab.
        if (result.player.maxhitnum > User.Current.CurrentRole.battleInfo.singlehistory.maxnumclick)
        {
            myTran.Find("Mid/rhythm_count_panel/account_panel/hit/record").gameObject.SetActive(true);
        }
        myTran.Find("Mid/rhythm_count_panel/account_panel/rank/Image").GetComponent<Image>().sprite = BundleLoader.LoadAssetSync<Sprite>("battleresult", Config.RhythmItem.GetItem(result.player.clickgrade).rhythm);
        // Formats as 00:MM:SS by splitting seconds into minutes and remainder; an integer
        // battletime of 125 shows 00:02:05.
        myTran.Find("Mid/rhythm_count_panel/account_panel/time/number").GetComponent<Text>().text = "00:" + (result.battletime / 60).ToString().PadLeft(2, '0') + ":" + (result.battletime % 60).ToString().PadLeft(2, '0');
    }

    private void Return()
    {
        // Removing the listener first means a second click cannot call GameClose again.
        myTran.Find("Mid/return").GetComponent<Button>().onClick.RemoveListener(Return);
        Battle.GameBattle.Instance.GameClose();
    }

    /// <summary>
    /// Sends a friend request for the row's role id, then disables and greys the button so each row
    /// sends one request; the reply is handled by AddFriendListenser.
    /// </summary>
    private void AddFriendOnClick(long useid, Button button, string name)
    {
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_ADDFRIEND_REQUEST, new PB_Friend_Request
        {
            roleid = useid
        }));
        button.enabled = false;
        button.gameObject.GetComponent<Image>().color = new Color32(101, 101, 101, 255);
    }

    /// <summary>
    /// Same pattern for a thumbs-up; the reply is handled by DianZanListenser.
    /// </summary>
    private void DianZanOnClick(long useid, Button button, string name)
    {
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SOCIAL_THUMBUP_REQUEST, new PB_Request()
        {
            userdata = useid
        }));
        button.enabled = false;
        button.gameObject.GetComponent<Image>().color = new Color32(101, 101, 101, 255);
    }

    /// <summary>
    /// Shows the gold total from PlayerInfo, not from the game-end record.
    /// </summary>
    private void ChangeMoney()
    {
        long baseGold = PlayerInfo.Instance.gold;
        transform.Find("Top/money/number").GetComponent<Text>().text = baseGold.ToString();
    }

    /// <summary>
    /// Handles the friend-request reply. On errcode 0, each returned role is added to the role's
    /// friends map: moved over from tempfriends when present there, otherwise built from the packet
    /// fields. Any other errcode is only logged.
    /// </summary>
    private void AddFriendListenser(NetPacket netPacket)
    {
        if (netPacket.errcode == 0)
        {
            //添加成功
            PB_Friend_Notify pB_Friend_Notify = netPacket.DecodePB<PB_Friend_Notify>();
            List<PB_FriendInfo> roleinfos = pB_Friend_Notify.roleinfos;
            foreach (PB_FriendInfo rolei in roleinfos)
            {
                Debug.Log("添加成功：" + rolei.userid);
                if (User.Current.CurrentRole.tempfriends.ContainsKey(rolei.userid))
                {
                    //对方在线且不是好友
                    User.Current.CurrentRole.friends.Add(rolei.userid, User.Current.CurrentRole.tempfriends[rolei.userid]);
                    User.Current.CurrentRole.tempfriends.Remove(rolei.userid);

                }
                else
                {
                    //对方不在线
                    Friend newfriend = new Friend();
                    newfriend.rolename = rolei.name;
                    newfriend.roleid = rolei.userid;
                    newfriend.level = (int)rolei.lv;
                    newfriend.head_icon = rolei.useicon;
                    newfriend.intimacy = (int)rolei.relation;
                    newfriend.state = rolei.state;
                    // lasttime goes through its string form before ChatMessage converts it to a
                    // date.
                    newfriend.lasttime = ChatMessage.ConvertStringToDateTime(rolei.lasttime.ToString());
                    newfriend.remark = rolei.remark;//备注

                    User.Current.CurrentRole.friends.Add(newfriend.roleid, newfriend);

                }
            }
        }
        else if (netPacket.errcode == 52)
        {
            Debug.Log("添加好友失败：errcode = " + netPacket.errcode);
        }
        else
        {
            Debug.Log("添加好友失败：errcode = " + netPacket.errcode);
        }
    }


    /// <summary>
    /// A successful thumbs-up needs no UI change because the button was already disabled on click;
    /// failures are only logged.
    /// </summary>
    private void DianZanListenser(NetPacket netPacket)
    {
        if (netPacket.errcode == 0)
        {

        }
        else
        {
            Debug.Log("点赞失败：errcode = " + netPacket.errcode);
        }
    }



    /// <summary>
    /// Unregisters the handlers added in Start and clears the inCount flag set there.
    /// </summary>
    void OnDestroy()
    {
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_ADDFRIEND_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SOCIAL_THUMBUP_RESPONSE);
        Model.User.Current.CurrentRole.inCount = false;
    }

    /// <summary>
    /// Opens the share window on the normal UI layer; this result window stays open.
    /// </summary>
    private void Share()
    {
        WindowManager.CreateWindow("ui", "share1", typeof(BattleShare), null, WindowManager.WindowLayer.NormalUI);
    }
}
