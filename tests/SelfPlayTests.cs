/*
 * Drives self-play battles and the in-battle guide through the game's own UI commands, then checks
 * board, HUD, scores and character states. Enter logs a fresh account into the hall, clicks a
 * start button and switches the player to unpaced game time once the hall is done. Tap converts a
 * board direction into a click on the touch control. Play wraps a test body that may lose to
 * robots and retries it in a new battle. Steer walks my character toward target cubes. Dispose
 * puts pacing back after each test.
 */
using System.Collections.Generic;
using System.Linq;
using Battle;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Self-play (the hall's btn_local) and the game guide (right/help), played through the touch control and keys.
// The battle runs unpaced (game time only): nothing in it waits on the network.
public class SelfPlayTests : System.IDisposable
{
    /// <summary>
    /// Counts logins so that each Enter uses a new account name, such as selfplay1 and then
    /// selfplay2.
    /// </summary>
    static int accounts;

    /// <summary>
    /// Restores paced mode so the next test's hall login again waits on the network in real time.
    /// </summary>
    public void Dispose() { Player.Paced = true; }

    static void Enter(string button)
    {
        // Clearing the singleton makes the battle build my role and the robots anew instead of
        // reusing the previous test's characters.
        CharacterManager.p_Singleton = null;    // as in a fresh process
        // Paced while in the hall, since login and the click that starts the battle go over the
        // network; pacing is switched off only after the click.
        Player.Paced = true;
        Hall.Enter("selfplay" + ++accounts);
        Player.Execute("click " + button);
        Player.Paced = false;
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming, 30);
    }

    static ExternalCharacter Me { get { return CharacterManager.singleton().myRole; } }
    static IEnumerable<ExternalCharacter> Robots { get { return CharacterManager.singleton().ExCharacters.Where(c => c.isRobot); } }
    static string Text(string path) { return Hall.Text(path); }

    // a tap on a quadrant of the touch control's "direction"
    static void Tap(Character.Direction dir)
    {
        // The touch control's local position is offset by (640, 360) to get the point that the
        // click command takes; for example, a control at (-294, -101) is centred at (346, 259).
        Vector3 c = Boot.Find("uitouchcontrol/direction").localPosition + new Vector3(640, 360, 0);
        // The board's z axis maps to screen y below, so a vector (0, 0, 1) times 50 clicks 50
        // above the centre, at (346, 309) in the example.
        Vector3Int v = Character.DirectionVector[(int)dir] * 50;
        Player.Execute(string.Format("click uitouchcontrol/direction {0} {1}", c.x + v.x, c.y + v.z));
    }

    static bool Alive { get { return GameBattle.Instance.isGaming; } }

    // a robot may cross my route (I die and self-play ends) or enclose my home: then the player plays again
    static void Play(System.Func<bool> game)
    {
        // The body runs at most four times: after failures at attempts 0, 1 and 2 a new battle is
        // entered, and a fourth failure trips the assert at attempt 3.
        for (int attempt = 0; !game(); attempt++)
        {
            Assert.True(attempt < 3, "lost every self-play to the robots");
            Enter("Center/btn_local");
        }
    }

    // the time of the next beat after the given number of beats from now
    internal static float Beat(int after)
    {
        var music = MusicStepManager.Instance();
        // Floors the beats elapsed since the music started, then adds the given count; with start
        // 10, step 0.5 and now 11.3, Beat(2) is 10 + 0.5 × (2 + 2) = 12.
        return music.MusicStartTime + music.MusicStepTime * (Mathf.FloorToInt((Time.time - music.MusicStartTime) / music.MusicStepTime) + after);
    }

    // taps toward the nearest of the cubes, turning when needed and keeping the beat, until done; false if I died or missed them
    static bool Steer(System.Func<List<Vector3Int>> cubes, System.Func<bool> done)
    {
        // The walk gives up after 60 seconds of game time; beat starts at 0 so the first pass
        // always taps.
        float end = Time.time + 60, beat = 0;
        while (!done())
        {
            if (!Alive || Time.time > end) return false;
            var list = cubes();
            Vector3Int p = Me.ch.chesspos;
            Character.Direction dir = Me.ch.turnDir;
            // Prefers a cube in my column, then one in my row; otherwise it turns left or right
            // toward the nearest cube by Manhattan distance, to reach that cube's column first.
            var col = list.Where(c => c.x == p.x).OrderBy(c => Mathf.Abs(c.z - p.z)).ToList();
            var row = list.Where(c => c.z == p.z).OrderBy(c => Mathf.Abs(c.x - p.x)).ToList();
            if (col.Count > 0) dir = col[0].z > p.z ? Character.Direction.Up : Character.Direction.Down;
            else if (row.Count > 0) dir = row[0].x > p.x ? Character.Direction.Right : Character.Direction.Left;
            else if (list.Count > 0) dir = list.OrderBy(c => Mathf.Abs(c.x - p.x) + Mathf.Abs(c.z - p.z)).First().x > p.x ? Character.Direction.Right : Character.Direction.Left;
            // Taps again when the direction changes, when half a second has passed since the last
            // tap, or when the character has stopped; otherwise it advances one frame.
            if (dir != Me.ch.turnDir || Time.time >= beat || Me.curState == Character.CharacterState.IDLE) { float t = Time.time; Tap(dir); beat = t + 0.5f; }
            else Player.Frame();
        }
        return true;
    }

    static List<Vector3Int> Coins()
    {
        // Only cubes that currently hold a coin drop count; the list is rebuilt on every Steer
        // pass because coins are taken or appear.
        return CubesManager.Instance().CubesArray.Where(c => c.m_dropItem is DropItemCoin).Select(c => c.pos).ToList();
    }

    [Fact]
    public void SelfPlayStartsFromTheHallWithTheBoardMyCharacterAndRobots()
    {
        CharacterManager.p_Singleton = null;
        // The steps of Enter are done by hand here so the loading screen can be checked before any
        // battle frame runs.
        Hall.Enter("selfplay" + ++accounts);
        Player.Execute("click Center/btn_local");
        Assert.NotNull(GameObject.Find("loading/Slider"));
        Assert.Null(Hall.Current);
        Player.Paced = false;
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming, 30);
        Assert.Null(GameObject.Find("loading"));
        // The board is 128 by 128, which is 0x4000 cubes, the denominator of the enclosure
        // percentages below.
        Assert.Equal(128 * 128, CubesManager.Instance().CubesArray.Length);
        Assert.Equal(8, CharacterManager.singleton().ExCharacters.Count);
        Assert.Equal(7, Robots.Count());
        Assert.Equal(Main.MyUserId, Me.roleId);
        Assert.Equal(Model.User.Current.CurrentRole.baseinfo.useicon, Me.usericon);
        Assert.NotNull(GameObject.Find("MainGame/LocalPlayer-" + Main.MyUserId));
        // The 25 starting cubes give 25 / 16384 × 100 = 0.1526, shown as 0.15%.
        Assert.Equal(25, Me.ch.SeizedCubes().Count);
        Assert.Equal("0.15%", Text("Top/enclosure_size/num"));
        string screen = Player.Execute("screen");
        Assert.Contains("uitouchcontrol", screen);
        Assert.Contains("close [Button]", screen);
        Assert.Contains("UI_effect_shandong_loop", screen);
        Assert.DoesNotContain("skillbtn", screen);
    }

    [Fact]
    public void TapsOnTheTouchControlAndKeysTurnAndRunMyCharacter()
    {
        Enter("Center/btn_local");
        Vector3Int start = Me.ch.pos;
        Tap(Character.Direction.Up);
        Player.Run(0.5f);
        Assert.Equal(Character.CharacterState.RUN, Me.curState);
        Assert.Equal(Character.Direction.Up, Me.ch.turnDir);
        Assert.True(Me.ch.pos.z > start.z && Me.ch.pos.x == start.x);
        Vector3Int p = Me.ch.pos;
        Player.Execute("key D");
        Player.Run(0.5f);
        Assert.Equal(Character.Direction.Right, Me.ch.turnDir);
        Assert.True(Me.ch.pos.x > p.x);
        // A turn to the right leaves the body facing 90 degrees about y, within one decimal place.
        Assert.Equal(90f, Me.myTran.localEulerAngles.y, 1);
        // Space is pressed between the keys; the test only requires that W afterwards still turns
        // the character up.
        Player.Execute("key Space");
        Player.Execute("key W");
        Player.Run(0.2f);
        Assert.Equal(Character.Direction.Up, Me.ch.turnDir);
    }

    [Fact]
    public void TapsAreGradedByTheirDistanceFromTheBeatAndCombosScore()
    {
        Enter("Center/btn_local");
        Play(() =>
        {
            // The first tap is aimed two beats ahead so the wait before it stays under RunUntil's
            // two-second limit.
            float step = MusicStepManager.Instance().MusicStepTime, t = Beat(2);
            var dir = Character.Direction.Up;
            System.Func<float, string, bool> tapAt = (at, effect) =>
            {
                // The 0.001 s margin keeps a frame time that lands just short of the target from
                // missing the beat because of float rounding.
                Player.RunUntil(() => Time.time >= at - 0.001f, 2);
                // t takes the actual tap time, so each later target in the chain is measured from
                // the previous tap rather than from the beat.
                t = Time.time;
                Tap(dir);
                // Alternating up and down makes every tap a turn.
                dir = dir == Character.Direction.Up ? Character.Direction.Down : Character.Direction.Up;
                // A lost game returns false so that Play starts a new battle.
                if (!Alive) return false;
                Assert.NotNull(GameObject.Find("battle_rhythm/center/" + effect));
                return true;
            };
            if (!tapAt(t, "UI_effect_perfect") || !tapAt(t + step + 0.1f, "UI_effect_youxiu") || !tapAt(t + step + 0.16f, "UI_effect_yiban")
                || !tapAt(t + step + 0.22f, "UI_effect_shiwu"))
                return false;
            // The three off-beat grades leave the combo and the click score at zero.
            Assert.Equal(0, Me.clickcomb);
            Assert.Equal(0f, Me.ScoreClick);
            for (int i = 0; i < 12; i++)
                if (!tapAt(t + step, "UI_effect_perfect"))
                    return false;
            Assert.Equal(12, Me.clickcomb);
            // Thirteen perfect taps (the first plus twelve) and one of each of the three other
            // grades.
            Assert.Equal(new[] { 13, 1, 1, 1 }, Me.ClickLevelCount);
            Assert.Equal(6f, Me.ScoreClick);
            Assert.NotNull(GameObject.Find("combScore/UI_effect_lianji"));
            Assert.NotNull(GameObject.Find("combScore/ClickNum/1"));
            Assert.NotNull(GameObject.Find("combScore/ClickNum/2"));
            return true;
        });
    }

    [Fact]
    public void ClosingARouteSeizesTheEnclosedCubesAndScoresThem()
    {
        Enter("Center/btn_local");
        Play(() =>
        {
            Vector3Int c = Me.ch.chesspos;
            // Four taps on consecutive beats, up, right, down and left, trace a closed loop that
            // returns to my home area.
            float t = Beat(1);
            foreach (var dir in new[] { Character.Direction.Up, Character.Direction.Right, Character.Direction.Down, Character.Direction.Left })
            {
                Player.RunUntil(() => Time.time >= t - 0.001f, 2);
                Tap(dir);
                t += MusicStepManager.Instance().MusicStepTime;
            }
            // The route list empties once the loop closes and is seized; a death ends the wait
            // early.
            Player.RunUntil(() => Me.ch.m_SeizingRoute.Count == 0 || !Alive, 3);
            if (!Alive || Me.ch.m_SeizingRoute.Count > 0) return false;
            // The cube three along each axis from the start lies inside the loop, so it must now
            // belong to me.
            BattleCube inside = CubesManager.Instance().GetCube(c.x + 3, c.z + 3);
            Assert.Equal(BattleCube.CubeState.Cube_Seized, inside.currCubeState);
            Assert.Same(Me.ch, inside.m_seizedCh);
            int seized = Me.ch.SeizedCubes().Count;
            // The 25 starting cubes plus at least 15 more from the enclosure.
            Assert.True(seized > 25 + 15, seized.ToString());
            Assert.True(Me.ScoreRect > 0);
            Assert.NotNull(GameObject.Find("seizedcubeScore/UI_effect_xinlingdi"));
            // The same formula as the starting percentage, for example 41 cubes give 41 / 16384 ×
            // 100 = 0.25%.
            Assert.Equal((seized / (float)0x4000 * 100).ToString("0.00") + "%", Text("Top/enclosure_size/num"));
            return true;
        });
    }

    [Fact]
    public void CoinsDropWhereACharacterDiesAndAreTakenByWalkingOverThem()
    {
        Enter("Center/btn_local");
        Play(() =>
        {
            // Coins appear only after a character dies, so this may wait for robots to kill each
            // other.
            Boot.Until(() => Coins().Count > 0, 600);
            if (!Steer(Coins, () => Me.pickcoin > 0)) return false;
            // The HUD counter can lag the value it shows by a few frames, so it is polled until it
            // matches.
            Player.RunUntil(() => !Alive || Text("Top/getgold/num") == Me.pickcoin.ToString(), 5);
            if (!Alive) return false;
            Assert.Equal(Me.pickcoin.ToString(), Text("Top/getgold/num"));
            return true;
        });
    }

    [Fact]
    public void AKilledCharacterDropsOutAndRelivesThreeSecondsLater()
    {
        Enter("Center/btn_local");
        PBMessage.PB_BattleKillOthers_Response kill = null;
        var listener = new Messenger.Listener();
        // Only the first kill is kept; later kills before the listener is removed leave it
        // unchanged.
        listener.AddListener<PBMessage.PB_BattleKillOthers_Response>("EVENT_ROLE_KILLED", k => kill = kill ?? k);
        Boot.Until(() => kill != null, 600);
        listener.RemoveAllListener();
        // The revive time is measured from when the test saw the kill, hence the 50 ms window
        // above three seconds.
        long at = GameBattle.now;
        var killer = CharacterManager.singleton().GetCharacterByID(kill.killerid);
        var victim = CharacterManager.singleton().GetCharacterByID(kill.bekilledid);
        Assert.Equal(Character.CharacterState.DEAD, victim.curState);
        Assert.False(victim.m_BodyObj.gameObject.activeSelf);
        Assert.Empty(victim.ch.SeizedCubes());
        // A kill scores at least 400 points for the killer.
        Assert.True(killer.allkillNum >= 1 && killer.ScoreKill >= 400);
        Assert.Equal(killer.username, Text("bg_killer/killer"));
        Assert.Equal(victim.username, Text("bg_enemy/enemy"));
        Boot.Until(() => victim.curState != Character.CharacterState.DEAD, 5);
        Assert.InRange(GameBattle.now - at, 3000, 3050);
        Assert.Equal(Character.CharacterState.IDLE, victim.curState);
        // A revived character starts again with the 25 cubes of a new home.
        Assert.Equal(25, victim.ch.SeizedCubes().Count);
    }

    [Fact]
    public void TheRobotsMoveByThemselves()
    {
        Enter("Center/btn_local");
        var robots = Robots.ToList();
        var start = robots.Select(r => r.ch.pos).ToList();
        Vector3Int me = Me.ch.pos;
        Player.Run(3);
        for (int i = 0; i < robots.Count; i++)
            Assert.NotEqual(start[i], robots[i].ch.pos);
        Assert.Contains(robots, r => r.ch.turnDir != Character.Direction.Down);
        Assert.Equal(me, Me.ch.pos);
        Player.Run(10);
        // After 13 seconds in all, at least one robot has enclosed ground beyond its home.
        Assert.Contains(robots, r => r.ch.SeizedCubes().Count > 25);
    }

    [Fact]
    public void TheHudShowsTheRankBoardTimeAndNamePlates()
    {
        Enter("Center/btn_local");
        // 2.1 seconds gives the timer a whole second count of 2 without landing on the boundary.
        Player.Run(2.1f);
        Assert.Equal("0:02", Text("Top/game_time/num"));
        var names = CharacterManager.singleton().ExCharacters.Select(c => c.username).ToList();
        // The board lists five names; row 6 holds my own entry whatever my rank.
        var board = Enumerable.Range(1, 5).Select(i => Text("rank/table/" + i + "/name")).ToList();
        Assert.Equal(5, board.Distinct().Count());
        Assert.All(board, n => Assert.Contains(n, names));
        var leader = CharacterManager.singleton().ExCharacters.First(c => c.username == board[0]);
        // The leader's percentage uses the same cubes over 16384 formula as the HUD.
        Assert.Equal((leader.ch.SeizedCubes().Count / (float)0x4000 * 100).ToString("0.00") + "%", Text("rank/table/1/num"));
        Assert.NotNull(leader.m_BodyObj.Find("Effect_huangguan(Clone)"));
        Assert.Equal(Me.username, Text("rank/table/6/name"));
        Assert.InRange(int.Parse(Text("table/6/icon/rank")), 1, 8);
        var plates = Boot.Find("offset/rolenames").GetComponentsInChildren<UnityEngine.UI.Text>().Where(x => x.name == "name").Select(x => x.text).ToList();
        Assert.Contains(Me.username, plates);
        Assert.All(plates, n => Assert.Contains(n, names));
    }

    [Fact]
    public void TheGuideStepsAreAnsweredByThePlayersMovesAndLeavingItIsReported()
    {
        // The guide starts from the hall's help button instead of self-play.
        Enter("right/help");
        Boot.Until(() => GameObject.Find("guide/msg_ui") != null, 10);
        var texts = new List<string>();
        var tips = new List<string>();
        var kills = new List<long>();
        var listener = new Messenger.Listener();
        // Every kill during the guide must be mine; the killed ids are collected in order.
        listener.AddListener<PBMessage.PB_BattleKillOthers_Response>("EVENT_ROLE_KILLED", k => { Assert.Equal(Main.MyUserId, k.killerid); kills.Add(k.bekilledid); });
        string[] dirs = { "up", "down", "left", "right" };
        // The loop answers whichever guide prompt is on screen until the final dialog's start
        // button appears; 600 seconds of game time is the limit.
        while (GameObject.Find("msg_ui/bg/btn/start_game") == null)
        {
            Assert.True(Time.time < 600, "the guide did not end");
            if (GameObject.Find("guide/msg_ui") != null)
            {
                // Each dialog is clicked after a second, its text recorded and, unless it is the
                // last one, clicked once more to dismiss it.
                Player.Run(1);
                Player.Execute("click guide/msg_ui");
                texts.Add(Text("msg_ui/bg/Text"));
                if (GameObject.Find("msg_ui/bg/btn/start_game") == null)
                    Player.Execute("click guide/msg_ui");
                continue;
            }
            var tip = GameObject.Find("guide/msg_tip_ui");
            if (tip != null)
            {
                // A tip shows exactly one image; its name is recorded once, in the order first
                // seen.
                string name = tip.GetComponentsInChildren<UnityEngine.UI.Image>().Single().name;
                if (!tips.Contains(name)) tips.Add(name);
                Player.Frame();
                continue;
            }
            // The hand marks a direction the player must press; the first direction panel on
            // screen is clicked and the test waits until its button is gone.
            string d = dirs.FirstOrDefault(x => GameObject.Find("touch_control/hand") != null && GameObject.Find("touch_control/" + x + "_panel/" + x) != null);
            if (d != null)
            {
                Player.Execute("click touch_control/" + d + "_panel/" + d);
                Boot.Until(() => GameObject.Find("touch_control/" + d + "_panel/" + d) == null, 30);
                continue;
            }
            Player.Frame();
        }
        listener.RemoveAllListener();
        Assert.Equal(new[] { "UI_effect_zhiying_yidong", "UI_effect_zhiying_quandi", "UI_effect_zhiying_sharen" }, tips);
        Assert.StartsWith("HELLO", texts[0]);
        Assert.Contains(texts, x => x.Contains("个节奏"));
        Assert.Equal(new long[] { 101, 102 }, kills);
        // The guide's enclosures leave me with more than 40 times the starting 25 cubes.
        Assert.True(Me.ch.SeizedCubes().Count > 25 * 40);
        Player.Execute("click msg_ui/bg/btn/start_game");
        // Back to paced mode because the report after leaving the guide goes over the network.
        Player.Paced = true;
        // The game server must have recorded my guide report before the result screen is checked.
        Boot.Until(() => Servers.StandIns.Game.GuideReported.Contains(Main.MyUserId));
        Boot.Until(() => GameObject.Find("individualResult") != null);
    }

    [Fact]
    public void MyDeathEndsSelfPlayWithTheResult()
    {
        Enter("Center/btn_local");
        long killer = 0;
        var listener = new Messenger.Listener();
        listener.AddListener<PBMessage.PB_BattleKillOthers_Response>("EVENT_ROLE_KILLED", k => { if (k.bekilledid == Main.MyUserId) killer = k.killerid; });
        Tap(Character.Direction.Down);
        // Runs down to row 0, the board's edge, then turns along it toward the board's middle
        // column so the route stays long and open.
        Player.RunUntil(() => Me.ch.chesspos.z == 0 || !Alive, 20);
        if (Alive)
            Tap(Me.ch.chesspos.x < 64 ? Character.Direction.Right : Character.Direction.Left);
        // My route stays open until a robot crosses it, which ends self-play.
        Assert.True(Player.RunUntil(() => !Alive, 600), "no robot crossed my route");
        listener.RemoveAllListener();
        Assert.True(CharacterManager.singleton().GetCharacterByID(killer).isRobot);
        Assert.Equal(Character.CharacterState.DEAD, Me.curState);
        Player.Run(4);
        Assert.Equal(Character.CharacterState.DEAD, Me.curState);
        Assert.NotNull(GameObject.Find("individualResult"));
        Assert.Null(GameObject.Find("uibattle"));
    }
}
