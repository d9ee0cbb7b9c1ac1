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
    static int accounts;
    readonly long gameTime = BattleServer.GameTimeMs;
    readonly List<Rival> rivals = new List<Rival>();

    public void Dispose()
    {
        BattleServer.GameTimeMs = gameTime;
        foreach (var r in rivals)
            r.Dispose();
        Player.Paced = true;
    }

    // another player: logged in on the game server, in the battle room over its own connection
    class Rival : IDisposable
    {
        public readonly PlayerClient Game = new PlayerClient();
        public PlayerClient Battle;
        public readonly long Id;

        public Rival(string account) { Id = Game.Login(account, "123456").user_id; }

        public PB_BattleRoomInfo Match()
        {
            Game.Send(PBMessageID.MSG_MATCHJOIN_REQUEST, new PB_MatchJoin_Request { jointype = 1 });
            return Game.WaitFor(PBMessageID.MSG_MATCHJOIN_RESPONSE).DecodePB<PB_MatchJoin_Response>().roominfo;
        }

        public PB_GameInfo_Response Join(PB_BattleRoomInfo room)
        {
            Battle = new PlayerClient(GameServer.Host, BattleServer.Port);
            Battle.Send(PBMessageID.MSG_LOADBATTLESERVER_REQUEST, new PB_LoadBattleServer_Request { userid = Id, token = room.token });
            Assert.Equal(0u, Battle.WaitFor(PBMessageID.MSG_LOADBATTLESERVER_RESPONSE).errcode);
            Battle.Send(PBMessageID.MSG_BATTLE_STARTGAMR_REQUEST, null);
            return Battle.WaitFor(PBMessageID.MSG_BATTLE_STARTGAMR_RESPONSE).DecodePB<PB_GameInfo_Response>();
        }

        public ExternalCharacter Me { get { return CharacterManager.singleton().GetCharacterByID(Id); } }

        // a tap on the beat as its client sends it: from where its character is, for the next frame
        public void Tap(Character.Direction dir)
        {
            Battle.Send(PBMessageID.MSG_BATTLE_COMMAND_RHYTHM, new PB_Command_Rhythm
            {
                id = Id, level = (int)MusicStepManager.ClickLevelType.Click_Perfect, dir = (int)dir,
                frame = GameBattle.currentFrame + 1, position = JALVAVEL.Tools.Vector3IntToPB(Me.ch.pos)
            });
        }

        // the next relayed command of that player
        public PB_Command Seen(long roleId)
        {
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
            if (Battle != null)
                Battle.Dispose();
        }
    }

    Rival NewRival()
    {
        var r = new Rival("rival" + ++accounts);
        rivals.Add(r);
        return r;
    }

    static ExternalCharacter Me { get { return CharacterManager.singleton().myRole; } }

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
        var info = rival.Join(rival.Match());
        Assert.Equal(4, info.fightroles.Count);
        Assert.Equal(3, info.fightroles.Count(f => f.isrobot));
        Player.Execute("click Center/btn_single");
        var joined = rival.Battle.WaitFor(PBMessageID.MSG_BATTLE_RELIVE_NOTIFY).DecodePB<PB_RoleRelive_Response>().roleinfo;
        Assert.Equal(Main.MyUserId, joined.userid);
        Assert.Equal(1, joined.joinframe);
        Boot.Until(() => GameBattle.Instance != null && GameBattle.Instance.isGaming && Me != null, 30);
        Assert.Equal(BattleType.Single, GameBattle.battleType);
        Assert.Equal(5, CharacterManager.singleton().ExCharacters.Count);
        Assert.Equal(new[] { rival.Id, Main.MyUserId }, CharacterManager.singleton().ExCharacters.Where(c => !c.isRobot).Select(c => c.roleId));

        Player.Execute("key D");
        var mine = rival.Seen(Main.MyUserId);
        Assert.Equal((int)Character.Direction.Right, mine.command_Rhythm.dir);
        Boot.Until(() => Me.ch.turnDir == Character.Direction.Right);

        Vector3Int p = rival.Me.ch.pos;
        rival.Tap(Character.Direction.Up);
        Boot.Until(() => rival.Me.ch.turnDir == Character.Direction.Up && rival.Me.ch.pos.z > p.z);
        Assert.Equal(p.x, rival.Me.ch.pos.x);
        Assert.Equal(Character.CharacterState.RUN, rival.Me.curState);
    }

    // the network drops my battle connection (the battle server's side of it closes)
    static void Drop()
    {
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
        Assert.False(GameBattle.Instance.isGaming);
        Assert.Equal(Character.Direction.Right, Me.ch.turnDir);
        Player.Paced = false;
        Boot.Until(() => GameBattle.Instance.isGaming, 60);
        Player.Paced = true;
        Boot.Until(() => GameObject.Find("WinReConnect") == null);
        var room = StandIns.Battle.RoomOf(Main.MyUserId);
        Boot.Until(() => GameBattle.currentFrame >= room.Frame - 3);
        Assert.Equal(Character.Direction.Right, Me.ch.turnDir);
        Assert.Equal(Character.CharacterState.RUN, Me.curState);
        int beats = MusicStepManager.Instance().m_stepCount;
        Player.Run(2);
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
        StandIns.Battle.Stop();
        try
        {
            Player.Paced = false;
            Boot.Until(() => GameObject.Find("MessageBox/message") != null, 600);
            Assert.Equal("连接服务器失败,点击确定回到大厅!!!!", Hall.Text("MessageBox/message"));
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

    [Fact]
    public void TheEndOfTheGameTimeReportsTheResultAndOpensTheResultScreen()
    {
        BattleServer.GameTimeMs = 3000;
        Enter();
        Boot.Until(() => GameBattle.Instance.isGaming);
        Player.Execute("key W");
        Boot.Until(() => GameBattle.Instance.gameResult != null, 30);
        Assert.False(GameBattle.Instance.isGaming);
        Assert.NotNull(GameObject.Find("individualResult"));
        Assert.Null(GameObject.Find("uibattle"));
        var result = GameBattle.Instance.gameResult;
        Assert.Equal((long)BattleType.Single, result.battletype);
        Assert.Equal(3, result.battletime);
        Assert.Equal(4, result.ranks.Count);
        Assert.Equal(Main.MyUserId, result.player.roleid);
    }
}
