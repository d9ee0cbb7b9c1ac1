using System.Collections.Generic;
using System.Linq;
using Battle;
using PBMessage;
using Servers;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The result screens after a battle: the individual result, the level-up, the detailed single and team results,
// the guide's rhythm results and the way back to the hall. Battles on one machine run unpaced (game time only).
public class ResultTests : System.IDisposable
{
    /// <summary>
    /// Static so it keeps counting across the instances xUnit creates per test, giving each login a
    /// name not yet used in the run.
    /// </summary>
    static int accounts;
    /// <summary>
    /// Read before any test changes them, so Dispose can put them back.
    /// </summary>
    readonly long gameTimeMs = BattleServer.GameTimeMs, countdownMs = BattleServer.CountdownMs;

    public void Dispose()
    {
        Player.Paced = true;
        BattleServer.GameTimeMs = gameTimeMs;
        BattleServer.CountdownMs = countdownMs;
    }

    static bool On(string path) { return GameObject.Find(path) != null; }
    static string Text(string path) { return Hall.Text(path); }
    static PB_GameEndInfo Result { get { return GameBattle.Instance.gameResult; } }
    static ExternalCharacter Me { get { return CharacterManager.singleton().myRole; } }

    // a new player in the hall presses the button; the battle is on (one on a battle server runs paced)
    static void Enter(string button, bool local = true)
    {
        // The character manager's singleton is cleared before each new battle.
        CharacterManager.p_Singleton = null;
        Player.Paced = true;
        Hall.Enter("result" + ++accounts);
        Player.Execute("click " + button);
        // Pacing stays on through the hall and the click, and only then is switched off for a
        // local battle.
        Player.Paced = !local;
        // The second argument of Boot.Until gives the longest wait, here 30.
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming, 30);
    }

    // the individual result with the server's answer and the given button shown
    static void AwaitResult(string button)
    {
        // Pacing is restored before waiting, so the result window's count-ups run in paced time.
        Player.Paced = true;
        Boot.Until(() => Result != null && On("individualResult/body/" + button));
    }

    // the game guide played to its end as the hand shows it, then "start game"
    static void PlayGuide()
    {
        Enter("right/help");
        Boot.Until(() => On("guide/msg_ui"), 10);
        string[] dirs = { "up", "down", "left", "right" };
        while (!On("msg_ui/bg/btn/start_game"))
        {
            // Time.time past 600 means the guide never showed its start button, and the test fails
            // instead of looping.
            Assert.True(Time.time < 600, "the guide did not end");
            // The direction is the first of the four whose arrow is shown while the hand is
            // visible, or null when none is.
            string d = dirs.FirstOrDefault(x => On("touch_control/hand") && On("touch_control/" + x + "_panel/" + x));
            if (On("guide/msg_ui"))
            {
                Player.Run(1);
                // A message is clicked once more unless the start button appeared after the first
                // click.
                Player.Execute("click guide/msg_ui");
                if (!On("msg_ui/bg/btn/start_game"))
                    Player.Execute("click guide/msg_ui");
            }
            else if (d != null)
            {
                Player.Execute("click touch_control/" + d + "_panel/" + d);
                // The arrow disappearing shows the tap was taken before the loop looks for the
                // next one.
                Boot.Until(() => !On("touch_control/" + d + "_panel/" + d), 30);
            }
            else
                Player.Frame();
        }
        Player.Execute("click msg_ui/bg/btn/start_game");
    }

    [Fact]
    public void TheIndividualResultCountsUpScoreAndGoldAndShowsTheRhythmRatingAndRank()
    {
        // Up to three self-plays, each pressing W, D, S and A half a second in and then one beat
        // apart, a four-key loop that can close a route; the loop breaks only when the battle is
        // still on and the score is above 0.
        for (int attempt = 0; ; attempt++)
        {
            Assert.True(attempt < 3, "no route closed in three self-plays");
            Enter("Center/btn_local");
            float t = Time.time + 0.5f;
            foreach (var key in new[] { "W", "D", "S", "A" })
            {
                Player.RunUntil(() => Time.time >= t, 2);
                Player.Execute("key " + key);
                t += MusicStepManager.Instance().MusicStepTime;
            }
            Player.RunUntil(() => Me.ch.m_SeizingRoute.Count == 0 || !GameBattle.Instance.isGaming, 3);
            if (GameBattle.Instance.isGaming && Me.Score > 0)
                break;
        }
        // Rank is one plus the number of characters scoring strictly more, so ties share a rank:
        // with own 50 against 50 and 30, none is higher and the rank is 1.
        int rank = 1 + CharacterManager.singleton().ExCharacters.Count(c => c.Score > Me.Score);
        Player.Execute("click right/close");
        AwaitResult("btn_next");
        var shown = new List<long>();
        // The score label is sampled every frame, up to 200 frames, until it reaches the final
        // score, so the samples show the count-up.
        for (int i = 0; i < 200 && (shown.Count == 0 || shown.Last() < Result.player.allscore); i++)
        {
            Player.Frame();
            shown.Add(long.Parse(Text("your_score/num")));
        }
        Assert.True(Result.player.allscore > 0);
        Assert.Equal((long)Me.Score, Result.player.allscore);
        // At least one sample between 0 and the final score proves the label counted up rather
        // than jumping.
        Assert.Contains(shown, x => x > 0 && x < Result.player.allscore);
        Assert.Equal(shown.OrderBy(x => x), shown);
        Assert.Equal(Result.player.allscore, shown.Last());
        // The label paths contain a space after "get_", as the window names them.
        Assert.Equal(new[] { Result.player.gold_score, Result.player.gold_pick, Result.player.gold_click, Result.player.gold_godkill }.Select(x => x.ToString()),
            new[] { "get_ integral/num", "get_ pickup/num", "get_ rhythm/num", "godlike/num" }.Select(Text));
        Assert.True(Result.player.gold_score > 0 && Result.player.gold_click > 0);
        // The rhythm label is the RhythmItem config entry for the server's click grade.
        Assert.Equal(Config.RhythmItem.GetItem(Result.player.clickgrade).rhythm, Text("rhythm/num"));
        Assert.Equal(rank.ToString(), Text("DH/body_rate_grade"));
        Assert.Equal("您的排名", Text("body_rate_grade/rank/body_pattern"));
    }

    [Fact]
    public void TheLevelUpReachesTheClientAndShowsTheOldAndNewGradeWithTheNewStar()
    {
        // A one-second battle with a short countdown on the battle server, so Enter keeps it
        // paced.
        BattleServer.GameTimeMs = 1000;
        BattleServer.CountdownMs = 200;
        Enter("Center/btn_single", false);
        AwaitResult("btn_next");
        Assert.Equal(1, Result.player.rank);
        // The new level is one above the level read before the battle.
        Assert.Equal(GameBattle.lv_before + 1, Result.player.newlv);
        Boot.Until(() => Model.User.Current.CurrentRole.baseinfo.lv == Result.player.newlv);   // 20203, no new login
        Player.Execute("click body/btn_next");
        Boot.Until(() => On("upgradeResult"));
        Assert.Null(GameObject.Find("individualResult"));
        Assert.Equal("限时模式，倔强青铜段位个人排名第1星级+1~~", Text("upgradeResult/body/tips"));
        Assert.Equal("倔强青铜", Text("body_tittle/body_rate_grade"));
        Assert.Equal("1", GameObject.Find("body/grade/rank").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Star 1 shows the new-star effect instead of a plain star, star 3 exists, and star 2 has
        // neither.
        Assert.NotNull(GameObject.Find("grade/star/star1/UI_effect_star"));
        Assert.Null(GameObject.Find("grade/star/star1/star"));
        Assert.NotNull(GameObject.Find("grade/star/star3"));
        Assert.Null(GameObject.Find("grade/star/star2/UI_effect_star"));
        Assert.Null(GameObject.Find("grade/star/star2/star"));
    }

    [Fact]
    public void TheSingleResultShowsRanksRecordsAndRhythmAddsAFriendThumbsUpSharesAndReturns()
    {
        BattleServer.GameTimeMs = 1500;
        BattleServer.CountdownMs = 200;
        StandIns.Stop(); StandIns.Start();   // no open room left by an earlier test
        using (var mate = new PlayerClient())
        {
            // The mate joins match type 1 before the player's single battle, so he is in the same
            // battle and his row can be found by id.
            long mateId = mate.Login("resultmate" + ++accounts, "123456").baseinfo.userid;
            mate.Send(PBMessageID.MSG_MATCHJOIN_REQUEST, new PB_MatchJoin_Request { jointype = 1 });
            Assert.NotNull(mate.WaitFor(PBMessageID.MSG_MATCHJOIN_RESPONSE));
            Enter("Center/btn_single", false);
            // The single W press lands 10 ms before the first beat.
            float beat = SelfPlayTests.Beat(1);
            Player.RunUntil(() => Time.time >= beat - 0.01f, 2);
            Player.Execute("key W");
            AwaitResult("btn_next");
            Player.Execute("click body/btn_next");
            Boot.Until(() => On("upgradeResult/body/btn_next"));
            Player.Execute("click body/btn_next");
            Boot.Until(() => On("result_count"));
            var ranks = Result.ranks;
            // Five rows, each showing the name, its 1-based place, score and gold from the
            // server's ranks.
            Assert.Equal(5, ranks.Count);
            for (int i = 0; i < ranks.Count; i++)
                Assert.Equal(new[] { ranks[i].name, (i + 1).ToString(), ranks[i].allscore.ToString(), ranks[i].allgold.ToString() },
                    new[] { "name", "rank/Text", "record", "gold/Text" }.Select(x => Text("rank_panel/player" + i + "/" + x)));
            int row = ranks.FindIndex(x => x.roleid == mateId), me = ranks.FindIndex(x => x.roleid == Main.MyUserId);
            // The player's own row has no power button, so he cannot add himself.
            Assert.Null(GameObject.Find("rank_panel/player" + me + "/power"));
            Player.Execute("click rank_panel/player" + row + "/power");
            // The power button on the mate's row adds him as a friend on the client.
            Boot.Until(() => Model.User.Current.CurrentRole.friends.ContainsKey(mateId));
            Player.Execute("click rank_panel/player" + row + "/commend");
            var thumb = mate.WaitFor(PBMessageID.MSG_SOCIAL_THUMBUP_NOTIFY);
            Assert.Equal(Me.username, thumb.DecodePB<PB_ThumbUp_Notify>().name);
            // After one thumb-up the commend button is disabled, and the mate receives a notify
            // with the player's name.
            Assert.False(GameObject.Find("rank_panel/player" + row + "/commend").GetComponent<UnityEngine.UI.Button>().enabled);

            Player.Execute("click personal_record");
            Assert.Null(GameObject.Find("Mid/all_rank_panel"));
            Assert.Equal(new[] { Result.player.allscore, Result.player.score_cube, Result.player.score_click, Result.player.score_kill }.Select(x => x.ToString()),
                new[] { "total_score", "volume_score", "hit_score", "kill_score" }.Select(x => Text("personal_record_panel/" + x + "/Text")));
            Player.Execute("click rhythm_count");
            // The one press was perfect, so perfect reads 100.00% and hits read 1.
            Assert.Equal("100.00%", Text("account_panel/perfect/number"));
            Assert.Equal("1", Text("account_panel/hit/number"));
            Assert.NotNull(GameObject.Find("account_panel/hit/record"));
            // Battle time is shown as two-digit seconds after "00:00:", so 7 reads "00:00:07".
            Assert.Equal("00:00:" + Result.battletime.ToString("00"), Text("account_panel/time/number"));

            Player.Execute("click Mid/share");
            Boot.Until(() => On("share1"));
            Player.Execute("click share1/bg/share");
            // The shared text carries the player's 1-based place and a score of 0.
            Assert.Equal("我在勇士冲冲冲里获得第" + (me + 1) + "名, 得分0!", ShareSDK.Bridge.ShareSDKBridge.LastShared.text);
            Player.Run(0.1f);
            Assert.Null(GameObject.Find("share1"));
            Player.Execute("click Mid/return");
            Boot.Until(() => Hall.Current != null && GameBattle.Instance == null);
            // After returning, the mate is listed among the last players met.
            Assert.Contains(Model.User.Current.CurrentRole.lastPlayer, f => f.roleid == mateId);
        }
    }

    [Fact]
    public void TheTeamResultShowsTheThreeTeamsTheEliminatedOnesAndEachMembersShare()
    {
        BattleServer.GameTimeMs = 10000;
        BattleServer.CountdownMs = 200;
        StandIns.Stop(); StandIns.Start();   // no open room left by an earlier test
        using (var mate = new PlayerClient())
        using (var idle = new PlayerClient())
        using (var idleMate = new PlayerClient())
        {
            // a team that waits in the match queue for the player's and never plays: the eliminated one (robots score in a battle this long)
            idle.Login("resultidle" + ++accounts, "123456");
            idleMate.Login("resultidle" + ++accounts, "123456");
            // The idle team is built from two logins, one creating a group team and the other
            // joining it by the team id in the create answer.
            idle.Send(PBMessageID.MSG_CREATETEAM_REQUEST, new PB_Request { userdata = (int)BattleType.Group });
            idleMate.Send(PBMessageID.MSG_JOINTEAM_REQUEST, new PB_Request { userdata = idle.WaitFor(PBMessageID.MSG_CREATETEAM_RESPONSE).DecodePB<PB_MatchTeamInfo>().teamid });
            Assert.Equal(0u, idleMate.WaitFor(PBMessageID.MSG_JOINTEAM_RESPONSE).errcode);
            // Matching starts with a 60-second wait so the idle team is still queued when the
            // player's team matches.
            StandIns.Game.MatchSeconds = 60;
            idle.Send(PBMessageID.MSG_BEGINMATCH_REQUEST, null);
            Assert.Equal(0u, idle.WaitFor(PBMessageID.MSG_BEGINMATCH_RESPONSE).errcode);
            lock (StandIns.Game.Lock)   // its handler answers, then sets its 60 s wait, under this lock
                StandIns.Game.MatchSeconds = 0.2;
            mate.Login("resultmate" + ++accounts, "123456");
            CharacterManager.p_Singleton = null;
            Hall.Enter("result" + ++accounts);
            Player.Execute("click Center/btn_group");
            Boot.Until(() => On("member1/name/Text") && Text("member1/name/Text") != "");
            // The mate joins the player's team using the TeamId the server holds for the player.
            mate.Send(PBMessageID.MSG_JOINTEAM_REQUEST, new PB_Request { userdata = StandIns.Game.Role(Main.MyUserId).TeamId });
            Boot.Until(() => On("member2/name/Text") && Text("member2/name/Text") != "");
            Player.Execute("click right/match_auto");
            Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming, 30);
            // a key on each beat, clockwise around the start (west of it north, north of it east, east of it south, south of it west),
            // until the team has scored (its route's score is shared) or the battle ends; then the battle runs out
            var home = Me.posLocal;
            while (GameBattle.Instance.isGaming && Me.Score == 0)
            {
                float beat = SelfPlayTests.Beat(1);
                Player.RunUntil(() => Time.time >= beat - 0.01f || !GameBattle.Instance.isGaming, 2);
                // The key depends on the offset from home: from home (0,0) W; one north (0,1) D;
                // then (1,1) S; then (1,0) A; back at (0,0) W, tracing the square.
                int dx = Me.posLocal.x - home.x, dz = Me.posLocal.z - home.z;
                Player.Execute("key " + (dz > 0 ? (dx > 0 ? "S" : "D") : (dx > 0 ? "A" : "W")));
            }
            AwaitResult("btn_next");
            Assert.Equal("队伍排名", Text("body_rate_grade/rank/body_pattern"));
            Player.Execute("click body/btn_next");
            Boot.Until(() => On("upgradeResult/body/btn_next"));
            Assert.StartsWith("团队模式，倔强青铜段位小队排名第" + Result.player.rank, Text("upgradeResult/body/tips"));
            Player.Execute("click body/btn_next");
            Boot.Until(() => On("group_count"));
            // Rows are grouped by team rank, so there must be three groups, one with a zero total
            // (the idle team).
            var teams = Result.ranks.GroupBy(r => r.rank).OrderBy(g => g.Key).ToList();
            Assert.Equal(3, teams.Count);
            Assert.Contains(teams, g => g.Sum(r => r.allscore) == 0);
            Assert.True(Result.ranks.Where(r => r.groupid == Result.player.groupid).Sum(r => r.allscore) > 0);
            string[] tabs = { "first_group", "second_group", "third_group" };
            // Ordering on a bool puts false first, so the player's own team, whose tab is shown
            // first, is checked before any tab is clicked.
            foreach (var team in teams.OrderBy(g => g.Key != Result.player.rank))
            {
                if (team.Key != Result.player.rank)
                    Player.Execute("click team_rank_panel/rank/" + tabs[team.Key - 1]);
                Player.Run(0.1f);
                Assert.NotNull(GameObject.Find("team_rank_panel/rank/" + tabs[team.Key - 1] + "/yes"));
                long sum = team.Sum(r => r.allscore);
                // Only active rows count; the pool can hold inactive rows.
                var rows = Boot.Find("mask_list/rank_panel").Cast<Transform>().Where(r => r.gameObject.activeSelf).ToList();
                if (sum == 0)
                {
                    Assert.Equal("该队伍已被淘汰", Text("team_rank_panel/out_team"));
                    Assert.Empty(rows);
                    continue;
                }
                Assert.Equal("", Text("team_rank_panel/out_team"));
                Assert.Equal(team.Select(r => r.name), rows.Select(r => r.Find("name").GetComponent<UnityEngine.UI.Text>().text));
                var shares = rows.Select(r => int.Parse(r.Find("devote/Text").GetComponent<UnityEngine.UI.Text>().text.TrimEnd('%'))).ToList();
                Assert.Equal(100, shares.Sum());
                // Each share is the member's score as a rounded percent of the team total, so 30
                // and 70 of 100 must read 30% and 70%.
                Assert.Equal(team.Select(r => (int)System.Math.Round(100.0 * r.allscore / sum)), shares);
                // The myrank mark must show only in the team the player belongs to.
                Assert.Equal(team.Any(r => r.roleid == Main.MyUserId), rows.Any(r => r.Find("myrank").gameObject.activeSelf));
            }
            Player.Execute("click Mid/return");
            Boot.Until(() => Hall.Current != null && GameBattle.Instance == null);
        }
    }

    [Fact]
    public void TheGuidesRhythmResultsShowTheTapsSharesThenReplayStartsSelfPlayAndReturnGoesHome()
    {
        PlayGuide();
        AwaitResult("return");
        int[] taps = Me.ClickLevelCount;
        // perfect is the share of perfect taps in hundredths of a percent by integer division, so
        // 7 perfect of 9 gives 7777.
        int all = taps.Sum(), perfect = taps[0] * 10000 / all;
        Assert.True(all > 0);
        // The expected rating is the first config entry, in Values order, whose percent does not
        // exceed that share.
        Assert.Equal(Config.RhythmItem.Configs.Values.First(r => perfect >= r.percent).rhythm, Text("DH/body_rate_grade"));
        Assert.Equal("节奏评价", Text("body_rate_grade/rank/body_pattern"));
        Assert.Null(GameObject.Find("individualResult/body/btn_next"));
        Player.Execute("click body/btn_self");
        Boot.Until(() => On("self_count_1"));
        // Each tap kind is shown as its share of all taps, so 7 of 9 reads "77.78%".
        Assert.Equal(taps.Select(x => ((double)x / all).ToString("0.00%")),
            new[] { "perfect", "excellent", "normal", "miss" }.Select(x => Text("self_count_1/Mid/rhythm_count_panel/account_panel/" + x + "/number")));
        Assert.Equal(Me.maxClicknum.ToString(), Text("self_count_1/Mid/rhythm_count_panel/account_panel/hit/number"));
        Player.Execute("click self_count_1/Mid/btn_next");
        Boot.Until(() => On("self_count_2"));
        Assert.Null(GameObject.Find("self_count_1"));
        Assert.Equal(Result.player.allscore.ToString(), Text("self_count_2/Mid/personal_record_panel/total_score/Text"));
        Player.Execute("click self_count_2/Mid/btn_next");
        Player.Run(0.1f);
        Assert.Null(GameObject.Find("self_count_2"));
        Player.Execute("click individualResult/body/replay");
        // Replay starts a local battle, so pacing is switched off for it as Enter does.
        Player.Paced = false;
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming, 30);
        Assert.Equal(BattleType.Local, GameBattle.battleType);
        Assert.Null(GameObject.Find("individualResult"));

        // The replayed guide has to be played through again before its result offers the return
        // button.
        PlayGuide();
        AwaitResult("return");
        Player.Execute("click individualResult/body/return");
        Boot.Until(() => Hall.Current != null && GameBattle.Instance == null);
    }

    [Fact]
    public void SelfPlaysResultsLeadBackToTheHall()
    {
        Enter("Center/btn_local");
        Player.Execute("click right/close");
        AwaitResult("btn_next");
        // The gold is read before moving on, and the final result's money label must equal it.
        long gold = Model.PlayerInfo.Instance.gold;
        Player.Execute("click body/btn_next");
        Boot.Until(() => On("upgradeResult/body/btn_next"));
        Assert.Equal("倔强青铜", Text("body_tittle/body_rate_grade"));
        Player.Execute("click body/btn_next");
        Boot.Until(() => On("result_count"));
        Assert.Null(GameObject.Find("upgradeResult"));
        Assert.Equal(Me.username, Text("rank_panel/player0/name"));
        Assert.Null(GameObject.Find("rank_panel/player0/power"));
        // A self-play has only the player's row, with no power button and no second row.
        Assert.Null(GameObject.Find("rank_panel/player1"));
        Assert.Equal(gold.ToString(), Text("result_count/Top/money/number"));
        Player.Execute("click Mid/return");
        Boot.Until(() => Hall.Current != null && GameBattle.Instance == null && On("hall/Center/btn_local"));
        Assert.Null(GameObject.Find("result_count"));
        // After returning, neither the result window nor the battle scene's MainGame object
        // remains.
        Assert.Null(GameObject.Find("MainGame"));
    }
}
