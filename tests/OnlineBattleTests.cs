/*
 * Plays online battles from the hall against PlayerClient rivals that log in to the game server
 * and join battle rooms over their own connections. The tests then check the game's characters,
 * cubes, gems and UI against StandIns server state. Each test clears CharacterManager.p_Singleton
 * and boots a fresh game with an account numbered from a static counter. Rooms can be opened with
 * OpenRoom and arranged with Place before the player clicks in. Steer, Toward and RunOverMyRoute
 * move characters by taps until a condition holds. Dispose restores the server timing, the match
 * seconds and pacing, and closes every rival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battle;
using PBMessage;
using Servers;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Online battles on the battle server stand-in: the hall's individual match, team battles, skills, gems, kills,
// reconnects and the end. Other players are PlayerClients speaking the protocol to the game and battle servers.
public class OnlineBattleTests : IDisposable
{
    /// <summary>
    /// Static because xUnit builds a new instance for each test; every account name stays new for
    /// the whole process.
    /// </summary>
    static int accounts;
    /// <summary>
    /// Read when the instance is built for a test, so Dispose can restore whatever the test sets.
    /// </summary>
    readonly long gameTime = BattleServer.GameTimeMs;
    /// <summary>
    /// -1 means the test never changed MatchSeconds, so there is nothing to restore.
    /// </summary>
    double matchSeconds = -1;
    readonly List<Rival> rivals = new List<Rival>();

    public void Dispose()
    {
        BattleServer.GameTimeMs = gameTime;
        if (matchSeconds >= 0)
            StandIns.Game.MatchSeconds = matchSeconds;
        foreach (var r in rivals)
            r.Dispose();
        // A test that fails while unpaced would otherwise leave pacing off for the next one.
        Player.Paced = true;
    }

    // another player: logged in on the game server, in the battle room over its own connection
    class Rival : IDisposable
    {
        public readonly PlayerClient Game = new PlayerClient();
        public PlayerClient Battle;
        public readonly long Id;

        /// <summary>
        /// The game server's login reply gives the user id that later commands and room lookups
        /// use.
        /// </summary>
        public Rival(string account) { Id = Game.Login(account, "123456").user_id; }

        public PB_BattleRoomInfo Match()
        {
            // Returns the room info with the token that Join needs.
            Game.Send(PBMessageID.MSG_MATCHJOIN_REQUEST, new PB_MatchJoin_Request { jointype = 1 });
            return Game.WaitFor(PBMessageID.MSG_MATCHJOIN_RESPONSE).DecodePB<PB_MatchJoin_Response>().roominfo;
        }

        // a team of its own, matching (the room comes with 20002)
        public void MatchTeam()
        {
            // The battle type travels in userdata. Each rival creates its own team, so it is a
            // team of one.
            Game.Send(PBMessageID.MSG_CREATETEAM_REQUEST, new PB_Request { userdata = (int)BattleType.Group });
            Game.WaitFor(PBMessageID.MSG_CREATETEAM_RESPONSE);
            Game.Send(PBMessageID.MSG_BEGINMATCH_REQUEST, null);
            Assert.Equal(0u, Game.WaitFor(PBMessageID.MSG_BEGINMATCH_RESPONSE).errcode);
        }

        public PB_GameInfo_Response Join(string token)
        {
            // A separate connection to the battle server port. Loading with the token must succeed
            // before the start request returns the game info.
            Battle = new PlayerClient(GameServer.Host, BattleServer.Port);
            Battle.Send(PBMessageID.MSG_LOADBATTLESERVER_REQUEST, new PB_LoadBattleServer_Request { userid = Id, token = token });
            Assert.Equal(0u, Battle.WaitFor(PBMessageID.MSG_LOADBATTLESERVER_RESPONSE).errcode);
            Battle.Send(PBMessageID.MSG_BATTLE_STARTGAMR_REQUEST, null);
            return Battle.WaitFor(PBMessageID.MSG_BATTLE_STARTGAMR_RESPONSE).DecodePB<PB_GameInfo_Response>();
        }

        /// <summary>
        /// Read from the game under test's CharacterManager, so it is null until the game has built
        /// this rival's character.
        /// </summary>
        public ExternalCharacter Me { get { return CharacterManager.singleton().GetCharacterByID(Id); } }

        // a tap on the beat as its client sends it: from where its character is, for the next frame
        public void Tap(Character.Direction dir)
        {
            // The frame is one past the game's current frame, and the position comes from the
            // rival's character as the game shows it. A tap only works once the game has that
            // character.
            Battle.Send(PBMessageID.MSG_BATTLE_COMMAND_RHYTHM, new PB_Command_Rhythm
            {
                id = Id, level = (int)MusicStepManager.ClickLevelType.Click_Perfect, dir = (int)dir,
                frame = GameBattle.currentFrame + 1, position = JALVAVEL.Tools.Vector3IntToPB(Me.ch.pos)
            });
        }

        // the next relayed command of that player
        public PB_Command Seen(long roleId)
        {
            // Reads frame data packets until one holds a command from that role. The id comes from
            // whichever of the rhythm or skill command is set; the result is null once WaitFor
            // gives null.
            for (var p = Battle.WaitFor(PBMessageID.MSG_BATTLE_FRAME_DATA); p != null; p = Battle.WaitFor(PBMessageID.MSG_BATTLE_FRAME_DATA))
            {
                var c = p.DecodePB<PB_Frame_Data>().commands.FirstOrDefault(x => (x.command_Rhythm != null ? x.command_Rhythm.id : x.command_Skill.id) == roleId);
                if (c != null)
                    return c;
            }
            return null;
        }

        public void Dispose()
        {
            Game.Dispose();
            // Battle stays null for a rival that never joined a room.
            if (Battle != null)
                Battle.Dispose();
        }
    }

    Rival NewRival()
    {
        // The pre-increment makes the first rival rival1. The last account made is always "rival"
        // + accounts, which the rejoin test relies on.
        var r = new Rival("rival" + ++accounts);
        rivals.Add(r);
        return r;
    }

    static ExternalCharacter Me { get { return CharacterManager.singleton().myRole; } }

    [Fact]
    public void ALoginWhileTheRolesBattleGoesOnPutsThePlayerBackIntoIt()
    {
        var gone = NewRival();
        string token = gone.Match().token;
        gone.Join(token);
        Assert.NotNull(gone.Battle.WaitFor(PBMessageID.MSG_BATTLE_GAMEREALSTART_NOTIFY, 10000));
        gone.Dispose();                             // its game closed in the middle of the battle
        // The room's frame when the rival left; the rejoin below must land later in the same
        // battle.
        long frame = StandIns.Battle.Rooms[token].Frame;

        // Reset as a new process would have it, before booting a fresh game.
        CharacterManager.p_Singleton = null;
        Boot.Start();
        Hall.ToLoginForm();
        // Logs in as the account that left; no rival was made since, so accounts still points to
        // it.
        Hall.LogIn("rival" + accounts, "123456");
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.gameInfo != null, 30);
        Assert.Equal(gone.Id, Main.MyUserId);
        // A frame past the one at leaving shows the player rejoined the running room instead of
        // starting a new battle.
        Assert.True(GameBattle.Instance.gameInfo.frame > frame);
        Assert.Null(Hall.Current);
    }

    // from the hall into an online battle: the game info is in
    static void Enter(string button = "Center/btn_single")
    {
        CharacterManager.p_Singleton = null;    // as in a fresh process
        Hall.Enter("online" + ++accounts);
        Player.Execute("click " + button);
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.gameInfo != null, 30);
    }

    [Fact]
    public void AnIndividualMatchFromTheHallShowsEachPlayersMovesToTheOther()
    {
        CharacterManager.p_Singleton = null;
        Hall.Enter("online" + ++accounts);
        var rival = NewRival();
        // The rival matches first. Its room holds four fighters, three of them robots, and the
        // game's player then joins it.
        var info = rival.Join(rival.Match().token);
        Assert.Equal(4, info.fightroles.Count);
        Assert.Equal(3, info.fightroles.Count(f => f.isrobot));
        Player.Execute("click Center/btn_single");
        // The rival sees the game's player join at frame 1.
        var joined = rival.Battle.WaitFor(PBMessageID.MSG_BATTLE_RELIVE_NOTIFY).DecodePB<PB_RoleRelive_Response>().roleinfo;
        Assert.Equal(Main.MyUserId, joined.userid);
        Assert.Equal(1, joined.joinframe);
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming && Me != null, 30);
        Assert.Equal(BattleType.Single, GameBattle.battleType);
        // Five characters: the room's four plus the joining player, listed rival first.
        Assert.Equal(5, CharacterManager.singleton().ExCharacters.Count);
        Assert.Equal(new[] { rival.Id, Main.MyUserId }, CharacterManager.singleton().ExCharacters.Where(c => !c.isRobot).Select(c => c.roleId));

        Player.Execute("key D");
        var mine = rival.Seen(Main.MyUserId);
        // The game's key D becomes a Right command relayed to the rival.
        Assert.Equal((int)Character.Direction.Right, mine.command_Rhythm.dir);
        Boot.Until(() => Me.ch.turnDir == Character.Direction.Right);

        Vector3Int p = rival.Me.ch.pos;
        rival.Tap(Character.Direction.Up);
        // The rival's Up tap moves its character along z only, and it is running.
        Boot.Until(() => rival.Me.ch.turnDir == Character.Direction.Up && rival.Me.ch.pos.z > p.z);
        Assert.Equal(p.x, rival.Me.ch.pos.x);
        Assert.Equal(Character.CharacterState.RUN, rival.Me.curState);
    }

    // the network drops my battle connection (the battle server's side of it closes)
    static void Drop()
    {
        // Closes every session in the room that holds the game's player, under the server's lock.
        var room = StandIns.Battle.RoomOf(Main.MyUserId);
        lock (StandIns.Battle.Lock)
            foreach (var s in room.Players.ToList())
                s.Close();
    }

    [Fact]
    public void ADroppedBattleConnectionIsMadeAgainAndTheGameCatchesUpFromTheFrames()
    {
        Enter();
        Boot.Until(() => GameBattle.Instance.isGaming);
        Player.Execute("key D");
        Player.Run(1);
        Drop();
        Boot.Until(() => GameObject.Find("WinReConnect") != null);
        // The battle pauses while the reconnect window is up, and the direction set before the
        // drop is kept.
        Assert.False(GameBattle.Instance.isGaming);
        Assert.Equal(Character.Direction.Right, Me.ch.turnDir);
        // Unpaced for up to 60 seconds while reconnecting.
        Player.Paced = false;
        Boot.Until(() => GameBattle.Instance.isGaming, 60);
        Player.Paced = true;
        Boot.Until(() => GameObject.Find("WinReConnect") == null);
        var room = StandIns.Battle.RoomOf(Main.MyUserId);
        // Caught up once within three frames of the server's room frame.
        Boot.Until(() => GameBattle.currentFrame >= room.Frame - 3);
        Assert.Equal(Character.Direction.Right, Me.ch.turnDir);
        Assert.Equal(Character.CharacterState.RUN, Me.curState);
        int beats = MusicStepManager.Instance().m_stepCount;
        Player.Run(2);
        // Two seconds of play must advance the beat count by 3 to 5.
        Assert.InRange(MusicStepManager.Instance().m_stepCount - beats, 3, 5);
        Player.Execute("key W");
        Boot.Until(() => Me.ch.turnDir == Character.Direction.Up);
    }

    [Fact]
    public void WhenTheBattleServerCannotBeReachedTwentyTimesTheGameGoesBackToTheHall()
    {
        Enter();
        Boot.Until(() => GameBattle.Instance.isGaming);
        Player.Run(1);
        // The server is started again in finally before OK is clicked, so later tests find it
        // running.
        StandIns.Battle.Stop();
        try
        {
            Player.Paced = false;
            Boot.Until(() => GameObject.Find("MessageBox/message") != null, 600);
            Assert.Equal("连接服务器失败,点击确定回到大厅!!!!", Hall.Text("MessageBox/message"));
            // After giving up, the battle client no longer wants to reconnect.
            Assert.False(GameBattle.Instance.battleClient.needReconnect);
        }
        finally
        {
            StandIns.Battle.Start();
            Player.Paced = true;
        }
        Player.Execute("click MessageBox/btn_ok");
        Boot.Until(() => Hall.Current != null && GameBattle.Instance == null);
    }

    // a room for these teams of players (the game server's roles), each at its start cell when given
    static BattleRoom OpenRoom(BattleType type, params long[][] teams)
    {
        // Each team is a list of user ids mapped to the game server's roles. The room is read
        // under the server's lock.
        var groups = teams.Select(t => t.Select(id => StandIns.Game.Roles[id]).ToList()).ToList();
        string token = StandIns.Battle.CreateRoom((int)type, groups).token;
        lock (StandIns.Battle.Lock)
            return StandIns.Battle.Rooms[token];
    }

    static void Place(BattleRoom room, long id, int x, int z)
    {
        // Cells are scaled by 100: cell (20, 10) becomes position x 2000, z 1000.
        room.Roles.Single(r => r.userid == id).pos = new PB_IntVector3 { x = x * 100, z = z * 100 };
    }

    [Fact]
    public void KillsInARowMakeAMultiKillAndTheKilledReliveThreeSecondsLater()
    {
        CharacterManager.p_Singleton = null;
        Hall.Enter("online" + ++accounts);
        var r = Enumerable.Range(0, 4).Select(i => NewRival()).ToList();
        var room = OpenRoom(BattleType.Single, new[] { Main.MyUserId }.Concat(r.Select(x => x.Id)).ToArray());
        // The player is at (20, 10), three rivals at x 30, 40 and 50 on row 30, and the fourth at
        // (64, 20).
        Place(room, Main.MyUserId, 20, 10);
        for (int i = 0; i < 3; i++)
            Place(room, r[i].Id, 30 + 10 * i, 30);
        Place(room, r[3].Id, 64, 20);
        Player.Execute("click Center/btn_single");
        foreach (var x in r)
            x.Join(room.Token);
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming && CharacterManager.singleton().ExCharacters.Count == 5, 30);
        var kills = new List<PB_BattleKillOthers_Response>();
        var listener = new Messenger.Listener();
        listener.AddListener<PB_BattleKillOthers_Response>("EVENT_ROLE_KILLED", k => kills.Add(k));

        // three run down across my row, then I run along it over their routes
        for (int i = 0; i < 3; i++)
            r[i].Tap(Character.Direction.Down);
        // The three run down past the player's row 10 to below row 8, leaving routes across it.
        // The player's run right along row 10 then crosses them in order.
        Boot.Until(() => r.Take(3).All(x => x.Me.ch.chesspos.z < 8));
        Player.Execute("key D");
        Boot.Until(() => kills.Count == 3);
        long diedAt = GameBattle.now;
        Assert.All(kills, k => Assert.Equal(Main.MyUserId, k.killerid));
        Assert.Equal(r.Take(3).Select(x => x.Id), kills.Select(k => k.bekilledid));
        // Each kill counts one more in the streak: 1, 2, 3.
        Assert.Equal(new long[] { 1, 2, 3 }, kills.Select(k => k.killoncenum));
        Assert.Equal(1, Me.triplekillCount);
        Assert.Equal(1200f, Me.ScoreKill);
        Assert.Equal("3", Hall.Text("Top/kill_num/num"));
        Boot.Until(() => GameObject.Find("bg_font/font") != null && GameObject.Find("bg_font/font").GetComponent<UnityEngine.UI.Image>().sprite.name == "3_kill", 6);
        Boot.Until(() => r[2].Me.curState != Character.CharacterState.DEAD);
        // Game time from the third death to the relive must be 3000 ms within 100.
        Assert.InRange(GameBattle.now - diedAt, 2900, 3100);
        // Each relived rival holds 25 seized cubes.
        Assert.All(r.Take(3), x => Assert.Equal(25, x.Me.ch.SeizedCubes().Count));

        // the fourth runs down across my route behind me
        Boot.Until(() => Me.ch.chesspos.x > 67);
        r[3].Tap(Character.Direction.Down);
        Boot.Until(() => kills.Count == 4);
        listener.RemoveAllListener();
        Assert.Equal(r[3].Id, kills[3].killerid);
        Assert.Equal(Main.MyUserId, kills[3].bekilledid);
        Assert.Equal(Character.CharacterState.DEAD, Me.curState);
        Assert.Equal("您被" + r[3].Me.username + "击杀！", Hall.Text("relive_tips/killinfo"));
        // The direction control is hidden while dead and comes back once the player stands again
        // within 4 seconds.
        Assert.Null(GameObject.Find("uitouchcontrol/direction"));
        Boot.Until(() => Me.curState == Character.CharacterState.IDLE, 4);
        Assert.Equal(25, Me.ch.SeizedCubes().Count);
        Assert.NotNull(GameObject.Find("uitouchcontrol/direction"));
    }

    static List<BattleCube> Gems(long id = 0)
    {
        // Cubes holding an XP gem; an id of 0 takes every gem id.
        return CubesManager.Instance().CubesArray.Where(c => c.m_dropItem is DropItemXpGem && (id == 0 || c.m_dropItem.itemID == id)).ToList();
    }

    // the level on the name plate over a character
    static string PlateLevel(ExternalCharacter ch)
    {
        // Finds the plate whose name text is the character's username and reads the level beside
        // it.
        var plate = Boot.Find("offset/rolenames").GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.name == "name" && t.text == ch.username).transform.parent;
        return plate.Find("expbg/explevel").GetComponent<UnityEngine.UI.Text>().text;
    }

    // my taps, one a beat, toward where `to` says, until done
    static void Steer(Func<Character.Direction> to, Func<bool> done)
    {
        // Sends a key when the wanted direction differs from the local turn, or a beat has passed
        // since the last tap. Indexing WDSA by direction maps Up, Right, Down and Left to W, D, S
        // and A, so Right sends D.
        float beat = 0;
        Boot.Until(() =>
        {
            var dir = to();
            if (!done() && (dir != Me.turnDirLocal || Time.time >= beat))
            {
                Player.Execute("key " + "WDSA"[(int)dir]);
                beat = Time.time + MusicStepManager.Instance().MusicStepTime;
            }
            return done();
        }, 40);
    }

    // along x first while more than `slack` cells off, then along z
    static Character.Direction Toward(Vector3Int from, Vector3Int to, int slack = 0)
    {
        // From (10,0,10) to (12,0,30) with slack 1: the x gap of 2 is over slack, giving Right. At
        // x 11 the gap of 1 is not, so z decides and gives Up.
        if (Math.Abs(to.x - from.x) > slack)
            return to.x > from.x ? Character.Direction.Right : Character.Direction.Left;
        return to.z > from.z ? Character.Direction.Up : Character.Direction.Down;
    }

    // a rival runs over the nearest cube of my route: along its row, then along the column
    static void RunOverMyRoute(Rival r)
    {
        Vector3Int p = r.Me.ch.chesspos;
        // The nearest cube, by Manhattan distance, that is still being seized by the player's
        // character.
        Vector3Int t = CubesManager.Instance().CubesArray.Where(c => c.currCubeState == BattleCube.CubeState.Cube_Seizing && c.m_seizingCh == Me.ch)
            .Select(c => c.pos).OrderBy(c => Math.Abs(c.x - p.x) + Math.Abs(c.z - p.z)).First();
        if (t.x != p.x)
        {
            r.Tap(t.x > p.x ? Character.Direction.Right : Character.Direction.Left);
            // Stops early if the player is already dead. Otherwise the rival turns onto the
            // target's column and runs along it.
            Boot.Until(() => r.Me.ch.chesspos.x == t.x || Me.curState == Character.CharacterState.DEAD);
        }
        if (Me.curState != Character.CharacterState.DEAD)
            r.Tap(t.z > p.z ? Character.Direction.Up : Character.Direction.Down);
        Boot.Until(() => Me.curState == Character.CharacterState.DEAD);
    }

    [Fact]
    public void GemsLieOnTheMapAndComeEveryTenSecondsPickingThemRaisesTheLevelDyingDropsThem()
    {
        // 181 seconds of game time puts the time left at 180 one second in, where the wait below
        // reads the counts again. Between the two reads, the three gem ids grow by 9, 1 and 0.
        BattleServer.GameTimeMs = 181000;
        CharacterManager.p_Singleton = null;
        Hall.Enter("online" + ++accounts);
        var r = Enumerable.Range(0, 3).Select(i => NewRival()).ToList();     // four players: no robots
        var room = OpenRoom(BattleType.Single, new[] { Main.MyUserId }.Concat(r.Select(x => x.Id)).ToArray());
        Place(room, Main.MyUserId, 10, 10);
        Place(room, r[0].Id, 40, 5);
        Place(room, r[1].Id, 120, 120);
        Place(room, r[2].Id, 120, 100);
        Player.Execute("click Center/btn_single");
        foreach (var x in r)
            x.Join(room.Token);
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming && CharacterManager.singleton().ExCharacters.Count == 4, 30);
        Assert.Equal(new[] { 68, 9, 3 }, new[] { Gems(10000100).Count, Gems(10000300).Count, Gems(10000500).Count });
        Boot.Until(() => GameBattle.Instance.m_gamelefttime == 180);
        Assert.Equal(new[] { 77, 10, 3 }, new[] { Gems(10000100).Count, Gems(10000300).Count, Gems(10000500).Count });

        // a loop from home around a gem takes it when the loop closes (it never came within two cells)
        int levelups = 0;
        var listener = new Messenger.Listener();
        listener.AddListener("EVENT_EXPGEM_LEVELUP", () => levelups++);
        // Within two frames of the server, so the home cell read next is current.
        Boot.Until(() => GameBattle.currentFrame >= room.Frame - 2);
        Vector3Int home = Me.ch.chesspos;
        // The gem nearest by x+z that lies at least four cells up and right of home.
        var gem = Gems().Where(c => c.pos.x >= home.x + 4 && c.pos.z >= home.z + 4).OrderBy(c => c.pos.x + c.pos.z).First();
        var legs = new[] { Character.Direction.Up, Character.Direction.Right, Character.Direction.Down, Character.Direction.Left };
        // Leg ends: up to four rows past the gem, right to four columns past it, down to home's
        // row, then left to home's column. Home (10,10) with a gem at (15,16) gives 20, 19, 10,
        // 10.
        int[] ends = { gem.pos.z + 4, gem.pos.x + 4, home.z, home.x };
        int leg = 0;
        Func<Vector3Int, bool> reached = p => new[] { p.z >= ends[0], p.x >= ends[1], p.z <= ends[2], p.x <= ends[3] }[leg];
        Steer(() =>
        {
            while (leg < 3 && reached(Me.chessPosLocal))
                leg++;
            return legs[leg];
        }, () => gem.m_dropItem == null);
        // The gem went while on the last leg, when the loop closed, and not earlier.
        Assert.Equal(3, leg);
        Assert.Equal(BattleCube.CubeState.Cube_Seized, gem.currCubeState);
        Assert.Same(Me.ch, gem.m_seizedCh);

        // walking by gems picks them up
        Steer(() => Toward(Me.chessPosLocal, Gems().Select(c => c.pos).OrderBy(c => Math.Abs(c.x - Me.chessPosLocal.x) + Math.Abs(c.z - Me.chessPosLocal.z)).First(), 1),
            () => Me.XpValue >= 300);
        int lv = Me.XpLevel;
        // The level is the last config whose exp is at most the XP. A speed of 500 would give a
        // ratio of 1.05.
        Assert.Equal(Config.XpGemLevel.Configs.Values.Last(x => x.exp <= Me.XpValue).lv, lv);
        Assert.Equal(1 + Config.XpGemLevel.Configs[lv].speed / 10000f, Me.speedRatio);
        Assert.InRange(levelups, 1, lv - 1);
        listener.RemoveAllListener();
        Boot.Until(() => PlateLevel(Me) == lv.ToString(), 1);

        // to the nearest wall, where the rival runs over my route
        Vector3Int at = Me.ch.chesspos;
        // Distances to x 0, z 0, x 127 and z 127; the smallest picks the wall, with ties going to
        // the earlier one. At (20,0,100) they are 20, 100, 107 and 27, so Left.
        var wall = new[] { Character.Direction.Left, Character.Direction.Down, Character.Direction.Right, Character.Direction.Up }[
            new[] { at.x, at.z, 127 - at.x, 127 - at.z }.Select((d, i) => (d, i)).Min().i];
        Steer(() => wall, () => Me.ch.chesspos.x % 127 == 0 || Me.ch.chesspos.z % 127 == 0);
        float xp = Me.XpValue;
        lv = Me.XpLevel;
        var before = Gems(10000100);
        RunOverMyRoute(r[0]);
        // Dying costs the level's deathexp and drops death/100 gems of that id, each within two
        // cells of the last cube run.
        Assert.Equal(xp - Config.XpGemLevel.Configs[lv].deathexp, Me.XpValue);
        var dropped = Gems(10000100).Except(before).ToList();
        Assert.Equal(Config.XpGemLevel.Configs[lv].death / 100, dropped.Count);
        Assert.All(dropped, c => Assert.True(Math.Abs(c.pos.x - Me.ch.lastRunCube.pos.x) + Math.Abs(c.pos.z - Me.ch.lastRunCube.pos.z) <= 2));
    }

    // from the hall's team window into a team battle, my team of one matched with the rivals' teams of one (mine is group 1)
    List<Rival> TeamBattle(int rivalTeams, string skill = null)
    {
        // MatchSeconds is shortened to 1 and the old value saved for Dispose. A skill, when given,
        // is chosen in the team window before auto-matching.
        CharacterManager.p_Singleton = null;
        Hall.Enter("online" + ++accounts);
        var r = Enumerable.Range(0, rivalTeams).Select(i => NewRival()).ToList();
        matchSeconds = StandIns.Game.MatchSeconds;
        StandIns.Game.MatchSeconds = 1;
        Player.Execute("click Center/btn_group");
        Boot.Until(() => GameObject.Find("member1/name/Text") != null && Hall.Text("member1/name/Text") != "");
        if (skill != null)
        {
            Player.Execute("click member1/skill/skill");
            Boot.Until(() => GameObject.Find("Skill/bg/list/" + skill) != null);
            Player.Execute("click Skill/bg/list/" + skill);
            Boot.Until(() => GameObject.Find("Skill") == null);
        }
        Player.Execute("click right/match_auto");
        Boot.Until(() => GameObject.Find("MessageBox/message") != null);
        foreach (var x in r)
            x.MatchTeam();
        // Each rival reads the match reply that its team's matching brings, then joins that room.
        foreach (var x in r)
            x.Join(x.Game.WaitFor(PBMessageID.MSG_MATCHJOIN_RESPONSE).DecodePB<PB_MatchJoin_Response>().roominfo.token);
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming, 30);
        Assert.Equal(BattleType.Group, GameBattle.battleType);
        return r;
    }

    [Fact]
    public void AMatchedTeamBattleHasTeamsInTheirColoursAndAWipedOutTeamLeavesItOrEndsIt()
    {
        var r = TeamBattle(2);
        var b = r[0].Me;
        var c = r[1].Me;
        // Groups 1, 2 and 3 each get their own cube colour and start cell.
        Assert.Equal(new long[] { 1, 2, 3 }, new[] { Me.groupid, b.groupid, c.groupid });
        Assert.Equal(new[] { BattleCube.ColorType.Color3, BattleCube.ColorType.Color6, BattleCube.ColorType.Color8 }, new[] { Me.cubeColor, b.cubeColor, c.cubeColor });
        Assert.Equal(new Vector3Int(30, 0, 30), Me.ch.chesspos);
        Assert.Equal(new Vector3Int(97, 0, 30), b.ch.chesspos);

        // the third team's only player runs down, the second's runs left over its route (and through my home)
        r[1].Tap(Character.Direction.Down);
        Boot.Until(() => c.ch.chesspos.z < 28);
        r[0].Tap(Character.Direction.Left);
        // The third team's only player dies on the second's route and is kicked out. The battle
        // goes on with two groups left.
        Boot.Until(() => c.KickOutInGroupBattle);
        Assert.Equal(Character.CharacterState.DEAD, c.curState);
        Assert.True(GameBattle.Instance.isGaming);
        Assert.Equal(2, CharacterManager.singleton().GetReliveGroupInBattle());
        Assert.Null(GameObject.Find("MessageBox"));

        // I step on the second team's route: two teams were left, mine wins
        Boot.Until(() => b.ch.chesspos.x < 30);
        // Once the second team's player has run past x 30, the player steps onto its route. With
        // one team left the battle ends, and group 1 wins.
        Player.Execute("key D");
        Boot.Until(() => !GameBattle.Instance.isGaming);
        Assert.Equal(Character.CharacterState.DEAD, b.curState);
        Boot.Until(() => GameObject.Find("individualResult") != null);
        Boot.Until(() => GameBattle.Instance.gameResult != null);
        var result = GameBattle.Instance.gameResult;
        Assert.Equal(1, StandIns.Battle.RoomOf(Main.MyUserId).Result.wingroup);
        Assert.Equal(1, result.player.rank);
        Assert.Equal(new long[] { 1, 2, 3 }, result.ranks.Select(x => x.groupid).OrderBy(g => g));
        Assert.Equal(1, result.ranks.Single(x => x.roleid == Main.MyUserId).rank);
    }

    [Fact]
    public void TheSkillButtonSendsTheSkillItsEchoRunsItAndItCoolsDown()
    {
        TeamBattle(0, "skill2");
        // Matched with no rival teams, two robots fill the battle.
        Assert.Equal(2, CharacterManager.singleton().ExCharacters.Count(c => c.isRobot));
        Assert.Equal(2, Me.playerSkill.skillid);
        Assert.Equal("icon_skill2", GameObject.Find("uitouchcontrol/skillbtn").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Player.Execute("key W");
        Boot.Until(() => Me.curState == Character.CharacterState.RUN);
        int last = Me.ch.pos.z;
        // True when z advanced at least 800, eight cells, since the previous poll; each call also
        // moves the mark.
        Func<bool> jumped = () => { bool j = Me.ch.pos.z - last >= 800; last = Me.ch.pos.z; return j; };
        Player.Execute("click uitouchcontrol/skillbtn");
        // The cooldown shows 15 right after the click, then counts down.
        Assert.Equal("15", Hall.Text("skillbtn/cooling/cooltime"));
        Boot.Until(jumped, 2);
        Assert.False(Me.playerSkill.skillIsReady);
        Boot.Until(() => Hall.Text("skillbtn/cooling/cooltime") == "14", 2);
        long used = Me.playerSkill.lastexeTime;
        last = Me.ch.pos.z;
        Player.Execute("click uitouchcontrol/skillbtn");
        // A click during the cooldown neither jumps within a second nor changes the last use time.
        Assert.False(Player.RunUntil(jumped, 1));
        Assert.Equal(used, Me.playerSkill.lastexeTime);
    }

    [Fact]
    public void TheSpeedSkillWidensTheViewByItsScaleUntilItEnds()
    {
        TeamBattle(0, "skill1");
        Player.Execute("click uitouchcontrol/skillbtn");
        Boot.Until(() => Me.m_isSpeedUp);
        var quicken = (SkillQuicken)Me.playerSkill;
        // Base 10 at level 5 with ratio 1.5 gives ceil(10 × 1.1 × 1.5) = ceil(16.5) = 17.
        Assert.Equal(Mathf.CeilToInt(CameraFollow.BaseZoneSize * (1 + 0.02f * Me.XpLevel) * quicken.m_CameraScaleRatio), CameraFollow.zonesize);
        Boot.Until(() => !Me.m_isSpeedUp);
        Assert.Equal(Mathf.CeilToInt(CameraFollow.BaseZoneSize * (1 + 0.02f * Me.XpLevel)), CameraFollow.zonesize);
    }

    [Fact]
    public void TheEndOfTheGameTimeReportsTheResultAndOpensTheResultScreen()
    {
        // 3000 ms of game time gives a battletime of 3.
        BattleServer.GameTimeMs = 3000;
        Enter();
        var role = StandIns.Game.Roles[Main.MyUserId];
        // Gold before the battle; afterwards it must have grown by the result's allgold.
        long gold = role.Count(GameServer.GoldId);
        Boot.Until(() => GameBattle.Instance.isGaming);
        Player.Execute("key W");
        Boot.Until(() => GameBattle.Instance.gameResult != null && GameObject.Find("individualResult") != null, 30);
        Assert.False(GameBattle.Instance.isGaming);
        Assert.Null(GameObject.Find("uibattle"));
        var result = GameBattle.Instance.gameResult;
        Assert.Equal((long)BattleType.Single, result.battletype);
        Assert.Equal(3, result.battletime);
        Assert.Equal(4, result.ranks.Count);
        Assert.Equal(4, StandIns.Battle.RoomOf(Main.MyUserId).Result.players.Count);
        Assert.Equal(Main.MyUserId, result.player.roleid);
        Assert.Equal(gold + result.player.allgold, role.Count(GameServer.GoldId));
        Assert.Equal(result.player.newlv, role.Lv);
    }
}
