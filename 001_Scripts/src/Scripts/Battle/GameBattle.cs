/*
 * Runs one battle session from scene load to return to the hall, as a Unity component that keeps
 * its single live instance in Instance. The static CreatGame loads the scene and builds the
 * MainGame object. Start then loads bundles and windows, and the chess-plane callback
 * InitChessComplete either starts a local game at once or opens the battle connection. The network
 * path is connect, login request, start request, then OnStartGameResponse, which rebuilds frame
 * state and roles. FixedUpdate drives a lockstep loop over queued per-frame command lists through
 * StepOneFrame, and the static currentFrame and now are shared with other code through GlobalData.
 * Kills, cube scores and drops arrive as Messenger events, and SendResultToServer, GameEnd and
 * GameClose end the battle and return to the hall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Config;
using Model;
using Net;
using PBMessage;
using UnityEngine;
using Logger = JALVAVEL.Logger;

namespace Battle
{
	/// <summary>
	/// One instance lives on the MainGame object that CreatGame builds. Several handlers reach it
	/// through the static Instance, so only one battle may exist at a time.
	/// </summary>
	public class GameBattle : MonoBehaviour
	{
		public const int CodeVersion = 1;
		/// <summary>
		/// When true, FixedUpdate throws away every queued frame on each tick, so no frame is ever
		/// simulated.
		/// </summary>
		public static bool WATCHER = false;
		/// <summary>
		/// Set in Awake and cleared in OnDestroy. AddCommand becomes a no-op while it is null.
		/// </summary>
		public static GameBattle Instance = null;
		
		/// <summary>
		/// server and token are filled by CreatGame only for networked battle types. CreateClient
		/// needs server in "host:port" form, because it splits on ':' and parses the second part as
		/// an int.
		/// </summary>
		public static string token = null;
		public static string server;
		/// <summary>
		/// Chooses between the local path (Local, Guide) and the networked path (Single, Group,
		/// others) almost everywhere in this class.
		/// </summary>
		public static BattleType battleType;
		public bool isGaming;
		public NetClient battleClient;
		public long m_personGameTime;
		/// <summary>
		/// Whole seconds of game time left, written only by SetGameLeftTime. FixedUpdate stops
		/// holding frames back for the buffer once this drops to 3 or less.
		/// </summary>
		public int m_gamelefttime;
		/// <summary>
		/// Largest round-trip ping in milliseconds seen in the current 400-frame window.
		/// SetCacheFrameByPingTime maps it to a buffer size, and the window then restarts at the
		/// latest ping.
		/// </summary>
		public long m_maxpingValuePerTime;
		/// <summary>
		/// Becomes non-null once RecvBattleResult stores the settlement. The close handler and
		/// BattleResultReportResponse only raise reconnect or exit prompts while it is still null.
		/// </summary>
		public PBMessage.PB_GameEndInfo gameResult;
		public PBMessage.PB_GameInfo_Response gameInfo;
		public Camera MainCamera;
		/// <summary>
		/// True from Start until the end of the first KillCharacter call, so only the first kill
		/// report carries isfirstblood = true.
		/// </summary>
		public bool m_isFirstBlood = false;
		/// <summary>
		/// Set when the lobby server answers the result report. OnLoginResponse then skips its own
		/// error dialog, because BattleResultReportResponse already offered a way out.
		/// </summary>
		public bool m_isResultSendTimeout;
		/// <summary>
		/// Roles that may not be created yet. StepOneFrame creates each one on the frame equal to
		/// its joinframe and then removes it from the list.
		/// </summary>
		public List<PB_RoleFightInfo_2> preCreateRoles = new List<PB_RoleFightInfo_2>();
		public List<PBMessage.PB_RoleRelive_Response> reliveRolelist = new List<PB_RoleRelive_Response>();

		/// <summary>
		/// Per role id, the frames at which a "not recover route" event was recorded.
		/// IsRoleNotRecoverRoute reads it and collapses it, ResetRoleNotRecoverRouteFrame appends
		/// to it.
		/// </summary>
		public Dictionary<long, List<long>> RoleNotRecoverRouteFrameDic = new Dictionary<long, List<long>>();
		/// <summary>
		/// Twelve spawn cells, four for each of three groups, indexed by GetInitPos.
		/// </summary>
		public Vector2Int[] GroupBattleRelivePoint = new Vector2Int[]
		{
			new Vector2Int(30, 30), new Vector2Int(35, 30), new Vector2Int(30, 35), new Vector2Int(35, 35),
			new Vector2Int(97, 30), new Vector2Int(92, 30), new Vector2Int(97, 35), new Vector2Int(92, 35),
			new Vector2Int(60, 92), new Vector2Int(65, 92), new Vector2Int(60, 97), new Vector2Int(65, 97)
		};

		/// <summary>
		/// Frame number saved when the battle connection closes. Zero means no frame was ever
		/// reached, which the connect handler treats as a first-connect failure and
		/// OnStartGameResponse treats as a fresh start.
		/// </summary>
		long ConnectFrame;

		#region 道具
		/// <summary>
		/// Template objects cloned for dropped coins and level gems. They are taken from the
		/// instantiated Battle prefab in Start, and TempleteLvGem receives itemtemplate1..3.
		/// </summary>
		public static GameObject TempleteCoin;
		public static GameObject[] TempleteLvGem = new GameObject[3];
		#endregion

		/// <summary>
		/// Feature toggles by name. Of these keys, GameStart reads only "Scene" and "Light", and
		/// hides the matching scene objects when they are false.
		/// </summary>
		public static Dictionary<string, bool> Switches = new Dictionary<string, bool>()
		{
			{ "Shadow", true },
			{ "UI", true },
			{ "WalkWave", true },
			{ "HUD", true },
			{ "CubeAnim", true },
			{ "CubeJump", true },
			{ "SameModel", false },
			{ "Trail", true },
			{ "Scene", true },
			{ "Light", true },
		};

		/// <summary>
		/// Holds every Messenger subscription added in Awake, so OnDestroy can drop them all with
		/// one call.
		/// </summary>
		private Messenger.Listener listener = new Messenger.Listener();

		/// <summary>
		/// Registers the singleton and seeds GlobalData with frame, time and zone values, so other
		/// code can read them without a reference to this class. It then subscribes the battle
		/// event handlers that KillCharacter and the scoring and drop methods depend on.
		/// </summary>
		void Awake()
		{
			Instance = this;
			GlobalData.LongData["GameBattle.timePerFrame"] = GameBattle.timePerFrame;
			GlobalData.LongData["GameBattle.now"] = now_;
			GlobalData.LongData["GameBattle.currFrame"] = currentFrame;
			GlobalData.LongData["CameraFollow.zonesize"] = (long)CameraFollow.zonesize;

			listener.AddListener<Character, BattleCube>("Battle_Character_Move", OnCharacterMove);
			listener.AddListener<Character, Character>("Battle_Kill_Character", KillCharacter);
			listener.AddListener<float, int, Character>("Battle_Rect_Cubes", OnRectCubes);
			listener.AddListener<float, Character>("Battle_UnRect_Cube", OnUnRectCube);
			listener.AddListener<Character>("Battle_CleanBeKilledCubes", OnCleanBeKilledCubes);
			listener.AddListener<long>("Battle_MainPlayer_NOTRECOVERROUTE", OnMyRoleNotRecoverRoute);
		}

		/// <summary>
		/// Teardown runs when LoadingWinOpen destroys the game object. It unsubscribes events,
		/// removes the result handlers from the long-lived lobby client, and closes the battle
		/// connection, so later packets cannot reach a destroyed instance.
		/// </summary>
		public void OnDestroy()
		{
			listener.RemoveAllListener();
			UnRegisterReturnEvent();
			if (battleClient != null)
			{
				battleClient.Close();
				battleClient = null;
			}
			Instance = null;
		}

		/// <summary>
		/// A coroutine in which each yielded bundle load finishes before the next one starts, while
		/// the loading bar rises in 0.1 steps. The last battle bundle load is started without a
		/// yield. Its callback builds the board and later calls InitChessComplete, while this
		/// coroutine goes on to register handlers and load configs.
		/// </summary>
		IEnumerator Start()
		{
			
			// 载入英雄103的资源,放这里载入主要为了跑马灯
			string[] assetsName = new string[]{
				// 英雄骑马101
				"13000003",
				// 英雄骑鸟102
				"13000004",
				// 英雄无畏兽103
				"13000005",
				// 英雄雾魔熊106
				"13000007",
				// 英雄琴女109
				"13000009",
				// 英雄飞龙110
				"13000010",
				// 英雄不死病毒114
				"13000014",
				// 复活特效
				"Effect_chongsheng",
				// 顶级称号特效
				"Effect_huangguan",
				// 音符特效
				"Effect_trail_1",
				"Effect_trail_2",
				"Effect_trail_3",
				"Effect_trail_4",
				"Effect_trail_5",
				"Effect_trail_6",
				"Effect_trail_7",
				"Effect_trail_8",
				"Effect_trail_9"
			};
			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("ridecharacter", assetsName));
			
			// 战斗资源
			assetsName = new string[]{
				"Battle", "chessdark", "chesslight", "cubeColor1", "cubeColor2", "cubeColor3", "cubeColor4", "cubeColor5",
				"cubeColor6", "cubeColor7", "cubeColor8", "cubeColor9", "cubeColor1_2", "cubeColor2_2", "cubeColor3_2", "cubeColor4_2",
				"cubeColor5_2", "cubeColor6_2", "cubeColor7_2", "cubeColor8_2", "cubeColor9_2"
			};

			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("battle", assetsName));
			
			// 结算界面
			assetsName = new string[]{
				// 等级标记
				"A", "b", "C", "S", "D",
				"jiaobiao1", "jiaobiao2",
			};
			
			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("battleresult", assetsName));
			
			// Progress is split across these loading steps, and later code sets the bar straight
			// to 1 when the game is ready.
			UILoading.value += 0.1f;

			// 本次对局UI资源
			assetsName = new string[]{
				// 魔王排行
				"icon_rank1", "icon_rank2", "icon_rank3",
			};
			
			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("rankicon", assetsName));

			// 头像
			assetsName = new string[]{
				"14000001", "14000002", "14000003", "14000004", "14000005", "14000006", "14000007",
			};

			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("headicon", assetsName));

			// 等级头像
			assetsName = new string[]{
				"1", "2", "3", "4", "5", "6", "7", "8"
			};

			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("playerlevelicon", assetsName));

			// 获取初始等级
			lv_before = User.Current.CurrentRole.baseinfo.lv;

			// UI资源载入 = 点击+火箭弹幕+UI面板 + 3个等级盒子 (已放到BattleReady界面)
            UILoading.value += 0.1f;
			yield return StartCoroutine(RhythmItem.InitConfigs());
			// commonui
			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("commonui", new string[] { "DebugTip", "FPS" }));
			// battleui
			yield return StartCoroutine(BundleLoader.LoadAssetsAsync("battleui", new string[] { "uitouchcontrol", "uibattle", "battle_rhythm" }));
            UILoading.value += 0.1f;
            yield return WindowManager.CreateWindow("commonui", "DebugTip", typeof(DebugTip));
			yield return WindowManager.CreateWindow("battleui", "uitouchcontrol", typeof(WintouchControl));
			yield return WindowManager.CreateWindow("battleui", "uibattle", typeof(WinUIBattle));
			yield return WindowManager.CreateWindow("battleui", "battle_rhythm", typeof(WinBattleRhythm));
            UILoading.value += 0.1f;

            // 重置本局游戏开始前的全局变量
            currentFrame = 0;

            // 加载战斗场景

            assetsName = new string[]{
				"Battle", "chessdark", "chesslight", "cubeColor1", "cubeColor2", "cubeColor3", "cubeColor4", "cubeColor5",
				"cubeColor6", "cubeColor7", "cubeColor8", "cubeColor9", "cubeColor1_2", "cubeColor2_2", "cubeColor3_2", "cubeColor4_2",
				"cubeColor5_2", "cubeColor6_2", "cubeColor7_2", "cubeColor8_2", "cubeColor9_2"
			};
			// chess图上生长道具
			StartCoroutine(BundleLoader.LoadAssetsAsync("battle", assetsName, (Dictionary<string, UnityEngine.Object> assets) =>
			{
				// Instantiates the Battle prefab under this object. The camera and the item
				// template paths below must exist inside that prefab, or Find returns null.
				GameObject battle = UnityEngine.Object.Instantiate(assets["Battle"] as GameObject, transform);
				MainCamera = battle.transform.Find("Main Camera").GetComponent<Camera>();
				
				// 道具样式
				TempleteCoin = battle.transform.Find("DropItemCoins/itemtemplate").gameObject;
				// Template names are 1-based, so index 0 receives itemtemplate1.
				for (int i = 0; i < TempleteLvGem.Length; i++) {
					TempleteLvGem[i] = battle.transform.Find(string.Format("DropItemLvgems/itemtemplate{0}", i+1)).gameObject;
				}
				
				// Board setup is asynchronous. InitChessComplete runs when it is done and decides
				// whether to start locally or connect.
				CubesManager.Instance().InitChessPlane(battle, assets, InitChessComplete);
			}));

			// Starts each battle with the first-blood flag set.
			m_isFirstBlood = true;

			// Local and Guide modes never call RegisterReturnEvent, so the result handler is added
			// here. The ContainsKey check avoids the exception Dictionary.Add throws on a
			// duplicate key.
			if (battleType == BattleType.Local || battleType == BattleType.Guide)
			{
                // 单人玩法没有走联网结算,这里需要添加消息监听用于接收结算结果
                if (!Main.gameClient.Handlers.ContainsKey(PBMessageID.MSG_BATTLEENG_RESULT))
					Main.gameClient.Handlers.Add(PBMessageID.MSG_BATTLEENG_RESULT, RecvBattleResult);
			}
            else
            {
                // Networked modes need the XP gem level table, which OnCleanBeKilledCubes reads on
                // deaths. Group mode also needs skill configs.
                yield return StartCoroutine(XpGemLevel.InitConfigs());
                // 多人战斗
                if (battleType == BattleType.Group)
                    yield return StartCoroutine(SkillInfo.InitConfigs());
            }

			if (battleType == BattleType.Guide)
				yield return WindowManager.CreateWindow("ui", "guide", typeof(WinGameGuide));
		}

		/// <summary>
		/// Drives the battle client's per-frame processing while a connection object exists.
		/// </summary>
		void Update()
		{
			if (battleClient != null)
				battleClient.OnUpdate();
		}

		/// <summary>
		/// 创建游戏
		/// </summary>
		/// <param name="type"></param>
		/// <param name="room"></param>
		public static void CreatGame(BattleType type, PB_BattleRoomInfo room = null)
		{
			// Static entry point. It stores the mode, removes the hall window, shows loading and
			// loads scene LY-1, then builds MainGame. AddComponent runs Awake at once, while Start
			// waits for the next frame. server and token are copied from room afterwards, which is
			// still before CreateClient can use them. For networked modes room must not be null.
			battleType = type;
            var winHall = WindowManager.Container.GetComponentInChildren<WinHall>();
            if (winHall != null)
            {
                Debug.LogFormat("winhall={0}", winHall);
                Destroy(winHall.gameObject);
            }

            // 进入LoadingWin
            WindowManager.CreateLoadingWin();

			// 进入战斗场景
			Main.Instance.StartCoroutine(BundleLoader.LoadSceneAsync("scenes", "LY-1", false, () =>
			{
                // 加载地图,准备龙舟与背景音乐
                UILoading.value = 0.3f;

                // MainGame is parented under Main, so destroying it in LoadingWinOpen tears down
                // all three battle components together.
                GameObject game = new GameObject("MainGame");
				game.transform.SetParent(Main.Instance.gameObject.transform);
				game.transform.position = new Vector3(-63, 0, -63);
				var instance = game.AddComponent<GameBattle>();
				game.AddComponent<CubesManager>();
				game.AddComponent<MusicStepManager>();

                if (battleType != BattleType.Local && battleType != BattleType.Guide)
                {
                    server = room.serveraddr;
                    token = room.token;
                }
			}));
		}

		/// <summary>
		/// Uses Dictionary.Add, so it must run only once per client. CreateClient is its only
		/// caller. The two result handlers go on the lobby client, not on the battle connection.
		/// </summary>
		void RegisterReturnEvent()
		{
			//登陆
			battleClient.Handlers.Add(PBMessageID.MSG_LOADBATTLESERVER_RESPONSE, OnLoginResponse);
			//开始游戏
			battleClient.Handlers.Add(PBMessageID.MSG_BATTLE_STARTGAMR_RESPONSE, OnStartGameResponse);
			//游戏开始
			battleClient.Handlers.Add(PBMessageID.MSG_BATTLE_GAMEREALSTART_NOTIFY, OnGameStartNotyfy);
			//有新玩家加入
			battleClient.Handlers.Add(PBMessageID.MSG_BATTLE_RELIVE_NOTIFY, OnNewPlayerCome);
			//帧数据
			battleClient.Handlers.Add(PBMessageID.MSG_BATTLE_FRAME_DATA, OnNetFrameData);
			//全部帧数据
			battleClient.Handlers.Add(PBMessageID.MSG_BATTLE_FULL_INFO, OnGameFullInfo);

			// Ping replies feed OnGamePingReturn, which sets the round trip time used to size the
			// frame buffer.
			battleClient.Handlers.Add(PBMessageID.MSG_PING, OnGamePingReturn);
			//游戏结束
			battleClient.Handlers.Add(PBMessageID.MSG_BATTLE_GAMEREALSTOP_NOTIFY, OnGameEndNotify);
			//结算, 在大厅一侧是没有注册该消息的.
			Main.gameClient.Handlers.Add(PBMessageID.MSG_BATTLEENG_RESULT, RecvBattleResult);
			//结算
			Main.gameClient.Handlers.Add(PBMessageID.MSG_BATTLEENG_RESULT_REPORT_RESPONSE, BattleResultReportResponse);
		}

		/// <summary>
		/// Removes both lobby handlers only if the result handler is present. In local modes just
		/// the result handler was added, and Remove on a missing key simply returns false.
		/// </summary>
		void UnRegisterReturnEvent()
		{
			if (Main.gameClient != null && Main.gameClient.Handlers.ContainsKey(PBMessageID.MSG_BATTLEENG_RESULT))
			{
				Main.gameClient.Handlers.Remove(PBMessageID.MSG_BATTLEENG_RESULT);
				Main.gameClient.Handlers.Remove(PBMessageID.MSG_BATTLEENG_RESULT_REPORT_RESPONSE);
			}
		}

		/// <summary>
		/// Handlers and events are hooked up before Connect, so no early packet or connect callback
		/// is missed.
		/// </summary>
		void CreateClient()
		{
			string[] addr = server.Split(':');
			this.battleClient = new NetClient(ClientType.Battle, addr[0], int.Parse(addr[1]));
			this.battleClient.PacketEvent += OnBattlePacketHandler;
			this.battleClient.CloseEvent += OnBattleCloseHandler;
			this.battleClient.ConnectEvent += OnBattleConnectHandler;
			RegisterReturnEvent();
			this.battleClient.Connect();
		}

		/// <summary>
		/// Dispatches each incoming battle packet by opcode. Opcodes without a registered handler
		/// are ignored.
		/// </summary>
		void OnBattlePacketHandler(NetPacket packet)
		{
			NetClient.PacketHandler handler;
			if (battleClient.Handlers.TryGetValue((int)packet.opcode, out handler))
				handler(packet);
		}

		/// <summary>
		/// Remembers the frame reached, so a later start response resumes from there. Without a
		/// settlement yet, simulation pauses and the client is marked to reconnect. After
		/// settlement, a close is expected and nothing is done.
		/// </summary>
		void OnBattleCloseHandler()
		{
			ConnectFrame = currentFrame;
			if (gameResult == null)
			{
				isGaming = false;
				battleClient.needReconnect = true;
				NetConnectWindow.Show(battleClient.reconnectCount);
			}
		}

		void OnBattleConnectHandler(bool ok, string message)
		{
			WindowManager.CloseTip();
			// A failure before any frame was reached (ConnectFrame 0) is treated as fatal and
			// offers only a return to the hall.
			if (!ok && ConnectFrame==0)//拿不到帧数据,证明是被挤下线
			{
				Logger.LogError("连接服务器失败");
				MessageBox msg = MessageBox.ShowMessageBox("错误", "连接服务器失败,点击确定回到大厅", MessageBox.ButtonType.MB_OKONLY, true);
				msg.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
				{
					GameClose();
				});
				return;
			}
			// After more than 20 reconnect attempts with the urgent flag set, the counter and
			// reconnect flag are cleared and an exit prompt is shown. Execution still goes on to
			// the login request below.
			if (battleClient.reconnectCount > 20 && battleClient.reconnectUrgent)
			{
				battleClient.reconnectCount = 0;
				battleClient.needReconnect = false;
				NetConnectWindow.Hide();
				MessageBox msg = MessageBox.ShowMessageBox("错误", "连接服务器失败,点击确定回到大厅!!!!", MessageBox.ButtonType.MB_OKONLY, true);
				msg.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
				{
					GameClose();
				});
			}

			Logger.LogWarning("连接服务器成功");

			// 请求登录战斗
			var pkt = new PB_LoadBattleServer_Request()
			{
				userid       = Main.MyUserId,
				token        = token,
			};
			// Each successful connect, first or reconnect, logs in again with the user id and the
			// room token from CreatGame.
			battleClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_LOADBATTLESERVER_REQUEST, pkt));
		}

		/// <summary>
		/// On a login error the loading bar is forced full so the dialog is visible. On success the
		/// client is marked authenticated and the start request follows, whose reply is
		/// OnStartGameResponse.
		/// </summary>
		void OnLoginResponse(NetPacket pkt)
		{
			if (pkt.errcode != 0)
			{
				Logger.LogError("登陆战斗服出错了,errcode=" + pkt.errcode);
				UILoading.value = 1f;
				if (m_isResultSendTimeout)
					return;
				MessageBox msg = MessageBox.ShowMessageBox("错误", "登陆服务器失败!", MessageBox.ButtonType.MB_OKONLY, true);
				msg.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
				{
					GameClose();
				});
				return;
			}

			Logger.Log("登陆战斗服成功");

			battleClient.authenticated = true;

			// 请求开始流程
			var pkt2 = new PB_Request();
			battleClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_BATTLE_STARTGAMR_REQUEST, pkt2));
		}
		
		/// <summary>
		/// Handles both a fresh start and a resume. It decodes the game info, sets the rhythm speed
		/// levels, fixes the frame counter and random seed, refills the frame queue, creates or
		/// defers roles and the map gems, then starts the countdown or the game itself.
		/// </summary>
		void OnStartGameResponse(NetPacket pkt)
		{
			if (pkt.errcode != 0)
			{
				Logger.LogError("开始游戏出错了,errcode=" + pkt.errcode);
				return;
			}

			Logger.Log("收到开始游戏成功");

			gameInfo = pkt.DecodePB<PB_GameInfo_Response>();
			
			currentFrame = 0;

            // 初始化节奏点速度等级
            CommandRhythm.levelSpeed = gameInfo.speed.ToArray();

			// Only a fresh start seeds BattleRandom, so every client replays the same random
			// sequence. A resume keeps the current sequence and continues from ConnectFrame. The
			// queue is then cleared and only frames after currentFrame are re-queued: with
			// ConnectFrame 300 and saved frames 1..320, frames 301..320 (20 lists) are queued.
			if (ConnectFrame == 0)
			{
				BattleRandom.InitRandom(gameInfo.rankseed);
			}
			else
				currentFrame = ConnectFrame;

			GlobalData.LongData["GameBattle.currFrame"] = currentFrame;
			// Game time is derived from the frame, so frame 1200 gives 1200 × 50 = 60000 ms.
			now_ = currentFrame * GameBattle.timePerFrame;
			m_personGameTime = gameInfo.alltime;

			// 清空上一把的所有帧数据
			frameDatas.Clear();

            // 恢复帧数据
            for (int i = 0; i < gameInfo.framedata.Count; i++)
            {
                // 入队所有未计算的后续帧
                if (gameInfo.framedata[i].frame > currentFrame)
                    OnNetFrameData(gameInfo.framedata[i]);
            }

			// Without a countdown, left time comes straight from the totals: alltime 180000 and
			// now 60000 give (180000 − 60000) / 1000 = 120 s.
			if (gameInfo.countdown == 0)//没有倒计时,根据回来的数值计算游戏时间
				SetGameLeftTime((int)((gameInfo.alltime - now_) / 1000));
			if (gameInfo.frame == 0)//没有帧数据,则不显示进度条
				UILoading.value = 1f;

            // 标记未处理角色创建
            for (int i = 0; i < gameInfo.fightroles.Count; ++i)
            {
                // Only on a fresh start are roles with joinframe 0 created now. On a resume every
                // role goes to preCreateRoles and is created by StepOneFrame on the frame equal to
                // its joinframe.
                if (gameInfo.fightroles[i].joinframe == 0 && currentFrame == 0)
                    CharacterManager.singleton().CreateCharacter(gameInfo.fightroles[i]);
                else
                {
                    preCreateRoles.Add(gameInfo.fightroles[i]);
                }
            }

			// 创建地图上的经验球
			if( battleType == BattleType.Group ||
				battleType == BattleType.Single)
				DropItemXpGem.CreateMapExpGems();

			MusicStepManager.Instance().GameReady();

			// With a countdown, the battle window shows it in seconds (3000 becomes 3.0). isGaming
			// stays false, and FixedUpdate stays idle, until GameStart runs, for example from
			// OnGameStartNotyfy.
			if (gameInfo.countdown > 0)
			{
				var winBattle = WindowManager.Container.GetComponentInChildren<WinUIBattle>();
				if (winBattle != null)
				{
					winBattle.ShowGameStart(gameInfo.countdown / 1000.0f);
				}
			}
			else
				GameStart();
		}
		
		/// <summary>
		/// Takes a full snapshot: it jumps currentFrame to the server frame and creates every
		/// listed role. The fullframe guard lets only one snapshot through per Unity frame, and
		/// snapshots are ignored while not gaming.
		/// </summary>
		void OnGameFullInfo(NetPacket pkt)
		{
			if (fullframe == Time.frameCount) return;//每帧只执行一次
			if (!isGaming)
				return;
			fullframe = Time.frameCount;
			gameInfo = pkt.DecodePB<PB_GameInfo_Response>();
			currentFrame = gameInfo.frame;
			foreach (var t in gameInfo.fightroles)
			{
				CharacterManager.singleton().CreateCharacter(t); 
			}
		}

        /// <summary>
        /// userdata carries the remaining time in milliseconds, so 180000 becomes 180 s.
        /// </summary>
        void OnGameStartNotyfy(NetPacket pkt)
        {
            Logger.Log("游戏开始通知");
            var msg = pkt.DecodePB<PB_Response>();
            SetGameLeftTime((int)(msg.userdata / 1000));
			GameStart();
        }

		/// <summary>
		/// Looks both roles up again by id to get their ExternalCharacter records, updates their
		/// kill and death state, and broadcasts a kill report. It then either ends a local game
		/// when the player dies, or in Group mode checks whether the victim's whole team is dead.
		/// </summary>
		public void KillCharacter(Character killer1, Character bekiller1)
		{
			// 找到两个玩家
			var killer = CharacterManager.singleton().GetCharacterByID(killer1.roleId);
			var bekiller = CharacterManager.singleton().GetCharacterByID(bekiller1.roleId);
			// Only in Local mode does the player's own death end the game.
			var mainbekilled = battleType == BattleType.Local && bekiller.roleId == Main.MyUserId;
			
			killer.KillOther(bekiller.roleId);
			bekiller.Bekilled(killer.roleId, !mainbekilled);
			
			// 统计玩家被杀剪切板
			var res = new PB_BattleKillOthers_Response();
			// Kill score scales with the killer's ratio: after SetGameLeftTime sets ScoreRatio to
			// 2.0, killscore is 400 × 2.0 = 800.
			res.killerid = killer.roleId;
			res.bekilledid = bekiller.roleId;
			res.killallnum = killer.allkillNum;
			res.killnownum = killer.successiveKill;
			res.killoncenum = killer.successiveKillInTime;
			res.killscore = (int)(400 * killer.ScoreRatio);
			res.isfirstblood = m_isFirstBlood;

			Messenger.Broadcast("EVENT_ROLE_KILLED", res);

			if (res.bekilledid == Main.MyUserId)
				MusicStepManager.Instance().FTPlayerBekilled();

			// 被杀死的是主角
			if (mainbekilled)
			{
				// 这里不能直接设置为CharacterState.GameOver, 这里会影响一个角色的属性变化
				bekiller.reliveTime = now + int.MaxValue;

				// The relive time just above is pushed int.MaxValue ms ahead, so the player never
				// relives. The game then ends and the result is reported.
				LocalGameEnd();
			}
			else if (battleType == BattleType.Group)
			{
				// The team counts as wiped only if every member of the victim's group is in DEAD
				// state. An empty list also counts as wiped.
				List<ExternalCharacter> chs = CharacterManager.singleton().GetGroupPlayers(bekiller.groupid);
				// 检查组内其他成员是否全部死亡
				bool teamall = true;
				for (int i = 0; i < chs.Count; i++)
				{
					if (chs[i].curState != Character.CharacterState.DEAD)
					{
						teamall = false;
						break;
					}
				}

				// 多人战斗倒数第二个人杀死完成后强制结算
				if (teamall)
				{
					// If GetReliveGroupInBattle returns more than 2, the wiped team is reported to
					// the lobby and removed from play early. Otherwise the whole battle ends with
					// the killer's group as winner.
					if (CharacterManager.singleton().GetReliveGroupInBattle() > 2)
					{
                        // 提前淘汰Pk双方
                        SendGroupKickOut(chs);
						// Each member is flagged as kicked out, set to clear cubes on death, kept
						// from reliving, and hidden. SendResultToServer later reports flagged
						// players with score 0.
						for (int i = 0; i < chs.Count; i++)
						{
                            var ch = chs[i];
							ch.KickOutInGroupBattle = true;
                            ch.ch.ClearCubesOnDie = true;
							ch.reliveTime = now + int.MaxValue;
							ch.m_BodyObj.gameObject.SetActive(false);
						}

						// Clears the board cubes still owned by the victim after the team has been
						// removed.
						CubesManager.Instance().CleanBeKilledChCubes(bekiller1);

						// 提前淘汰Toast提示
						if (CharacterManager.singleton().IsInSameGroup(Main.MyUserId, bekiller))
						{
							// Only members of the wiped team get this prompt. Its OK button leaves
							// the battle through GameClose.
							var tips = MessageBox.ShowMessageBox("团灭", "你的队伍已提前出局！", MessageBox.ButtonType.MB_OKONLY, false);
							tips.SetButtonMessage(MessageBox.ButtonID.IDOK, Instance.GameClose);
						}
					}
					else
					{
						// The losing team's cube score is zeroed before the final report, so it
						// contributes nothing to their result.
						for (int i = 0; i < chs.Count; i++)
						{
							chs[i].ScoreRect = 0;
						}
						// 总结算
						SendResultToServer(killer.groupid);
						// SendResultToServer has already run with the killer's group as winner.
						// GameEnd then tears down the battle windows.
						GameEnd();
					}
				}
			}

			// Cleared after every kill, including ones that end the game.
			m_isFirstBlood = false;
		}
		

		/// <summary>
		/// Spawn cell index is (groupid − 1) × 4 + (members in the group − 1). For example, group 2
		/// with 3 members gives 4 + 2 = 6, which is (97, 35). Group ids 1–3 with 1–4 members keep
		/// the index inside the 12 entries.
		/// </summary>
		public Vector3Int GetInitPos(long groupid)
		{
			Vector2Int point = GroupBattleRelivePoint[(int)(groupid - 1) * 4 + (int)CharacterManager.singleton().GetGroupPlayerCount(groupid) - 1];
			int x = point.x;
			int z = point.y;
			return new Vector3Int(x, 0, z);

		}

		// 新的玩家加入
		void OnNewPlayerCome(NetPacket pkt)
		{
			Logger.Log("新玩家进入");
			var newppacket = pkt.DecodePB<PB_RoleRelive_Response>();
			// A joinframe of 0 means the role can appear at once. Otherwise StepOneFrame creates
			// it on that exact frame.
			if (newppacket.roleinfo.joinframe == 0)
			{
				CharacterManager.singleton().CreateCharacter(newppacket.roleinfo);
			}
			else
			{
				preCreateRoles.Add(newppacket.roleinfo);
			}
		}

		/// <summary>
		/// The isGaming check lets only the first end notice report and end the game, because
		/// GameEnd clears the flag. A local game never gets this packet and ends through
		/// LocalGameEnd.
		/// </summary>
		void OnGameEndNotify( NetPacket pkt = null )
		{
			Logger.Log("收到游戏结束通知");
			if (isGaming)
			{
                SendResultToServer();
				GameEnd();
			}
		}
		
		/// <summary>
		/// The lobby answered the result report, which is taken to mean the room is gone. If no
		/// settlement has arrived yet, the player is offered a way back to the hall.
		/// </summary>
		void BattleResultReportResponse(NetPacket pkt)
		{
			Logger.Log("战绩上传失效，房间已销毁！");
			m_isResultSendTimeout = true;
			if (gameResult == null)
			{
				MessageBox msg = MessageBox.ShowMessageBox("提示", "游戏已结束!", MessageBox.ButtonType.MB_OKONLY, true);
				msg.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
				{
					GameClose();
				});
			}
		}

		/// <summary>
		/// Stores the settlement sent by the lobby. Errors are only logged, and a player already
		/// kicked out of a group battle ignores it.
		/// </summary>
		void RecvBattleResult(NetPacket pkt)
		{
			if (pkt.errcode != 0)
			{
				Logger.LogError("玩家结算出错,errcode=" + pkt.errcode);
				return;
			}
			//多人战斗自己提前淘汰, 已经展示结算UI，不接受结算回包
			if (CharacterManager.singleton().myRole.KickOutInGroupBattle) 
				return;

			// Settlement arrived, so a later disconnect must not start reconnecting.
			// OnBattleCloseHandler also checks gameResult for the same reason.
			if(battleClient != null)
				battleClient.needReconnect = false;
			Logger.Log("玩家结算成功");
			UILoading.value = 1f;
			PB_GameEndInfo response = pkt.DecodePB<PB_GameEndInfo>();
			gameResult = response;
		}
		
		

		/// <summary>
		/// Clamps negative input to 0 and ignores repeats of the current value, so each second
		/// triggers its effects once. At exactly 60 s left, every character's ScoreRatio is set to
		/// 2.0. At every tenth second from 180 s up, except the starting total, networked solo and
		/// group games add map gems. With alltime 300000 this happens at 290, 280, … 180 s, but not
		/// at 300 s or 170 s.
		/// </summary>
		public void SetGameLeftTime(int second)
		{
			if (second < 0)
				second = 0;
			if (m_gamelefttime == second) return;//同一状态下多次设置,不做处理
			if (second == 60)
			{

                foreach (var ch in CharacterManager.singleton().ExCharacters)
                {
                    ch.ScoreRatio = 2.0f;
                }
				Messenger.Broadcast("EVENT_SCOREDOUBLE_NOTIFY");
			}

			// 游戏时间每过10秒钟给地图刷新一批道具
			if (second % 10 == 0 && second >= 180 && second * 1000 != gameInfo.alltime)
			{
				// 创建地图上的经验球
				if (battleType == BattleType.Group ||
				battleType == BattleType.Single)
					DropItemXpGem.AddMapExpGems();
			}

			m_gamelefttime = second;
		}

		
		
		/// <summary>
		/// Setting isGaming lets FixedUpdate run frames. The Switches entries can hide the scene
		/// mesh and the main light, and listeners are told that the score changed and the game
		/// started.
		/// </summary>
		void GameStart()
		{
			isGaming = true;
			// 默认隐藏场景
			if (!Switches["Scene"])
			{
				GameObject scene = GameObject.Find("/LY-1/LY-1");
				if (scene != null)
					scene.gameObject.SetActive(false);
			}
			// 默认隐藏主灯光
			if (!Switches["Light"])
			{
				GameObject scene = GameObject.Find("/LY-1/Directional light");
				if (scene != null)
					scene.gameObject.SetActive(false);
			}
			Messenger.Broadcast("EVENT_SCORE_CHANGE");
			Messenger.Broadcast("EVENT_GAME_START");
		}

		/// <summary>
		/// Board-ready callback from CubesManager. Local and Guide modes create their characters
		/// and start at once. Networked modes only start when the server start response arrives
		/// after CreateClient connects.
		/// </summary>
		public void InitChessComplete()
		{
			if (battleType == BattleType.Local)
			{
				// 单人战斗模拟军团战斗模式
				CharacterManager.singleton().CreateLocalPlayers();

				UILoading.value = 1f;
				MusicStepManager.Instance().GameReady();
				GameStart();
			}
			else if (battleType == BattleType.Guide)
			{
				// 引导模式
				CharacterManager.singleton().CreateGuildOwner();

				UILoading.value = 1f;
				MusicStepManager.Instance().GameReady();
				GameStart();
			}
			else
				Instance.CreateClient();
		}

		/// <summary>
		/// Frames waiting to run, one command list per frame. Server frames come from
		/// OnNetFrameData, and local modes enqueue nextFrameCommands on each tick.
		/// </summary>
		public Queue<List<Command>> frameDatas = new Queue<List<Command>>();//服务器帧数据
		/// <summary>
		/// Filled through AddCommand. Local modes turn the whole list into the next frame.
		/// Networked modes append it to the frame StepOneFrame is about to execute.
		/// </summary>
		public List<Command> nextFrameCommands = new List<Command>();//本地帧数据
		/// <summary>
		/// The player's own commands for this frame. StepOneFrame sends them to the battle server
		/// and then clears the list.
		/// </summary>
		public List<Command> myRoleCurFrameCommands = new List<Command>();//记录主角在这一帧的操作
		/// <summary>
		/// While set, networked play waits until cachedframes frames are buffered. It is set again
		/// whenever the queue runs dry.
		/// </summary>
		bool waitforframedata=true;//默认等待帧数据,防止最初就执行游戏
		/// <summary>
		/// Target buffer depth of 1–3 frames, chosen by SetCacheFrameByPingTime.
		/// </summary>
		int cachedframes=1;//当作多少帧缓存
		/// <summary>
		/// Time.frameCount of the last snapshot OnGameFullInfo accepted.
		/// </summary>
		int fullframe;

		/// <summary>
		/// Only Rhythm and Skill commands are sent, each under its own message id. Other command
		/// types are dropped. It needs an open battleClient.
		/// </summary>
		public void SendCommand(Command cmd)
		{
			if (cmd.type == Command.CommandType.Rhythm)
			{
				CommandRhythm rhycmd = (CommandRhythm)cmd;
				battleClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_BATTLE_COMMAND_RHYTHM, rhycmd.ToPB()));
			}
			else if (cmd.type == Command.CommandType.Skill)
			{
				CommandSkill skillcmd = (CommandSkill)cmd;
				battleClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_BATTLE_COMMAND_SKILL, skillcmd.ToPB()));
			}
		}

		/// <summary>
		/// Direct rhythm send with the same packet that SendCommand builds for Rhythm.
		/// </summary>
		public void SendCommandRhythm( CommandRhythm cmd )
		{
			var pkt = NetPacket.NewPBPacket(PBMessageID.MSG_BATTLE_COMMAND_RHYTHM, cmd.ToPB());
			battleClient.SendPacket(pkt);
		}

		public void SendCommandSkill( CommandSkill cmd )
		{
			var pkt = NetPacket.NewPBPacket(PBMessageID.MSG_BATTLE_COMMAND_SKILL, cmd.ToPB());
			battleClient.SendPacket(pkt);
		}

        /// <summary>
        /// Tells the lobby that these roles are out of a group battle. Only role and group ids are
        /// filled in.
        /// </summary>
        public void SendGroupKickOut(List<ExternalCharacter> chs)
        {
            PB_GameEndInfo_Report game = new PB_GameEndInfo_Report();
            for (int i = 0; i < chs.Count; i++)
            {
                PB_GameEnd_PlayerInfo player = new PB_GameEnd_PlayerInfo();
				player.roleid = chs[i].roleId;
				player.groupid = chs[i].groupid;
                game.players.Add(player);
            }
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_BATTLEENG_GROUP_REPORT, game));
        }

        /// <summary>
        /// Builds the settlement report for every external character and sends it to the lobby.
        /// winGroupid defaults to 0. Local mode reports only the player and the battle time in
        /// seconds, so now 95000 ms gives 95.
        /// </summary>
        public void SendResultToServer(long winGroupid = 0)
        {
            PB_GameEndInfo_Report game = new PB_GameEndInfo_Report();
            game.wingroup = winGroupid;
			game.roomtype = (int)battleType;

			if (battleType == BattleType.Local)
				game.battletime = now / 1000;//使用战斗时间

			// Local mode keeps only the player's own entry.
			game.players = new List<PB_GameEnd_PlayerInfo>();
            for (int i = 0; i < CharacterManager.singleton().ExCharacters.Count; i++)
            {
                ExternalCharacter ch = CharacterManager.singleton().ExCharacters[i];
                if (battleType == BattleType.Local && ch.roleId != Main.MyUserId)
                    continue;

                PB_GameEnd_PlayerInfo player = new PB_GameEnd_PlayerInfo();
                player.roleid = ch.roleId;
                player.groupid = ch.groupid;
                player.newlv = ch.newlv;

                // 淘汰的玩家不操作UI表现
                if (ch.KickOutInGroupBattle)
                {
                    // Kicked-out players get score 0 and no breakdown or kill lists.
                    player.allscore = 0;
                    game.players.Add(player);
                    continue;
                }

                // 使用浮点运算,避免result中显示的总分数和分项分数和不一致
                player.allscore = (int)ch.Score;
                // Each value is truncated on its own, so the parts may not add up exactly to
                // allscore.
                player.score_cube = (int)ch.ScoreRect;
                player.score_click = (int)ch.ScoreClick;
                player.score_kill = (int)ch.ScoreKill;

                // 自己金币数
                player.gold_pick = ch.pickcoin;
                player.gold_godkill = ch.godkillCount;
                player.gold_triplekill = ch.triplekillCount;
                player.gold_quadrakill = ch.quadrakillCount;
                player.gold_pentakill = ch.pentakillCount;

                // 总统计数
                player.height0_num = ch.ClickLevelCount[3];
                // Click level counters are reported in reverse order: index 3 goes to height0,
                // index 2 to height2, 1 to height3, and 0 to height4.
                player.height2_num = ch.ClickLevelCount[2];
                player.height3_num = ch.ClickLevelCount[1];
                player.height4_num = ch.ClickLevelCount[0];
                player.maxhitnum = ch.maxClicknum;

                // A kill list is created only when there are entries. Names and icons are looked
                // up by role id in CharacterManager.
                if (ch.myKillInfo.Count > 0)
                {
                    player.mykill = new List<PB_KillInfo>();
                    foreach (var kd in ch.myKillInfo.Keys)
                    {
                        PB_KillInfo info = new PB_KillInfo();
						ExternalCharacter data = CharacterManager.singleton().GetCharacterByID(kd);
						info.roleid = kd;
						info.killnum = ch.myKillInfo[kd];
						info.name = data.username;
						info.useicon = data.usericon;
                        player.mykill.Add(info);
                    }
                }
                if (ch.beKillInfo.Count > 0)
                {
                    player.bekill = new List<PB_KillInfo>();
                    foreach (var kd in ch.beKillInfo.Keys)
                    {
                        PB_KillInfo info = new PB_KillInfo();
						ExternalCharacter data = CharacterManager.singleton().GetCharacterByID(kd);
						info.roleid = kd;
						info.killnum = ch.beKillInfo[kd];
						info.name = data.username;
						info.useicon = data.usericon;
                        player.bekill.Add(info);
                    }
                }
                game.players.Add(player);
				Logger.Log(string.Format("玩家结算数据id:{0} groupid:{1} score:{2} score_cube:{3} score_click:{4} score_kill:{5}", player.roleid, player.groupid, player.allscore, player.score_cube, player.score_click, player.score_kill));
            }
            Logger.Log("上传玩家结算数据");
			// The result window is requested before the report is sent.
			WindowManager.CreateWindow("ui", "individualResult", typeof(WinIndividualResult));
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_BATTLEENG_RESULT_REPORT, game));
        }

        /// <summary>
        /// Ends the battle first and reports afterwards, the reverse of OnGameEndNotify.
        /// </summary>
        public void LocalGameEnd()
        {
            GameEnd();
            SendResultToServer();
        }

		/// <summary>
		/// Stops simulation and music and destroys whichever battle windows are present. Absent
		/// windows are skipped, so repeated calls (LoadingWinOpen calls it again) just find less to
		/// remove.
		/// </summary>
		public void GameEnd()
		{
			isGaming = false;
			MusicStepManager.Instance().GameEnd();

			WinBattleRhythm controlpanel = WindowManager.Container.GetComponentInChildren<WinBattleRhythm>();
			if (controlpanel != null)
				Destroy(controlpanel.gameObject);
			WintouchControl touchcontrol = WindowManager.Container.GetComponentInChildren<WintouchControl>();
			if (touchcontrol != null)
				Destroy(touchcontrol.gameObject);
			WinUIBattle winBattle = WindowManager.Container.GetComponentInChildren<WinUIBattle>();
			if (winBattle != null)
				Destroy(winBattle.gameObject);
			WinIndividualResult winresult = WindowManager.Container.GetComponentInChildren<WinIndividualResult>();
			if (winresult != null)
				Destroy(winresult.gameObject);

			ResultCountManager rcm = WindowManager.Container.GetComponentInChildren<ResultCountManager>();
			if (rcm != null)
				Destroy(rcm.gameObject);

			GroupCountManager gcm = WindowManager.Container.GetComponentInChildren<GroupCountManager>();
			if (gcm != null)
				Destroy(gcm.gameObject);

			UpGradeResult ugr = WindowManager.Container.GetComponentInChildren<UpGradeResult>();
			if (ugr != null)
				Destroy(ugr.gameObject);

            SelfCountRhy srhy = WindowManager.Container.GetComponentInChildren<SelfCountRhy>();
            if (srhy != null)
                Destroy(srhy.gameObject);
            SelfCountPersonal sper = WindowManager.Container.GetComponentInChildren<SelfCountPersonal>();
            if (sper != null)
                Destroy(sper.gameObject);

            DebugTip dtip = WindowManager.Container.GetComponentInChildren<DebugTip>();
            if (dtip != null)
                Destroy(dtip.gameObject);
        }

        /// <summary>
        /// Leaving is done inside the loading window's callback. The result's battle type is passed
        /// on to the result window data first, when a result exists.
        /// </summary>
        public void GameClose()
        {
            WindowManager.CreateLoadingWin(LoadingWinOpen);
			if (gameResult != null) WinIndividualResult.ChangeData((int)gameResult.battletype);
			UILoading.value = 0.3f;
        }

        /// <summary>
        /// Hides the loading slider, ends the battle, drops the CharacterManager singleton and
        /// loads the hall. Destroying this object then runs OnDestroy, which closes the battle
        /// connection.
        /// </summary>
        void LoadingWinOpen(UnityEngine.Object obj)
        {
            var UILoding = obj as UILoading;
			if (UILoding)
			{
				Transform trans = UILoding.transform.Find("Slider");
				if (trans)
				{
					trans.gameObject.SetActive(false);
				}
				else Debug.LogError(" GameClose loading Slider is null !");
			}else Debug.LogError(" GameClose loading is null !");

			GameEnd();
			CharacterManager.p_Singleton = null;
			SceneHall.LoadScene();
            WindowManager.CreateWindow("ui", "hall", typeof(WinHall));
            Destroy(gameObject);
        }

		// 战斗帧缓存数据获取
		void OnNetFrameData(NetPacket pkt)
        {
            // 解帧数据
            PB_Frame_Data framedata = pkt.DecodePB<PB_Frame_Data>();

            // Decodes one server frame. Unknown command types and commands whose FromPB returns
            // null are skipped. An empty list is still queued, so the frame still advances time.
            List<Command> commands = new List<Command>();
            foreach (var item in framedata.commands)
            {
                switch (item.type)
                {
                    case (int)PB_CommandType.E_Rhythm:
                        CommandRhythm nrc = CommandRhythm.FromPB(item);
                        if (nrc != null)
                            commands.Add(nrc); break;
                    case (int)PB_CommandType.E_Relive:
                        CommandRelive nrlc = CommandRelive.FromPB(item);
                        if (nrlc != null)
                            commands.Add(nrlc); break;
                    case (int)PB_CommandType.E_Skill:
                        CommandSkill rpc = CommandSkill.FromPB(item);
                        if (rpc != null)
                            commands.Add(rpc); break;
                }
            }

            frameDatas.Enqueue(commands);
        }

		/// <summary>
		/// Same decoding for frames already parsed, such as the saved frames in the start response.
		/// </summary>
		void OnNetFrameData(PB_Frame_Data pbmsg)
		{
			List<Command> commands = new List<Command>();
			foreach (var item in pbmsg.commands)
			{
				switch (item.type)
				{
					case (int)PB_CommandType.E_Rhythm:
						CommandRhythm nrc = CommandRhythm.FromPB(item);
						if (nrc != null)
							commands.Add(nrc); break;
					case (int)PB_CommandType.E_Relive:
						CommandRelive nrlc = CommandRelive.FromPB(item);
						if (nrlc != null)
							commands.Add(nrlc); break;
					case (int)PB_CommandType.E_Skill:
						CommandSkill rpc = CommandSkill.FromPB(item);
						if (rpc != null)
							commands.Add(rpc); break;
				}
			}
			frameDatas.Enqueue(commands);
		}

		/// <summary>
		/// Simulated game time in milliseconds, always currentFrame × timePerFrame after a step.
		/// </summary>
		public static long now { get { return now_; } }
		/// <summary>
		/// 50 ms per frame, so 20 frames make one second of game time.
		/// </summary>
		public const long timePerFrame = 50;

		static long now_ = 0;
		/// <summary>
		/// Static, so other code can read the frame counter. It is reset by Start and the start
		/// response, overwritten by full snapshots, and incremented only by StepOneFrame.
		/// </summary>
		public static long currentFrame = 0;
		/// <summary>
		/// pingframe is the echoed frame minus the frame at send time. pingtime is the measured
		/// round trip in ms.
		/// </summary>
		public long pingframe;
		public long pingtime;
		public float pingsendtime;
		private long pingsendframe;

		/// <summary>
		/// Queues a command for the next executed frame. It does nothing before Awake or after
		/// OnDestroy.
		/// </summary>
		public static void AddCommand(Command command)
		{
			if (!Instance)
				return;
			Instance.nextFrameCommands.Add(command);
		}


		/// <summary>
		/// Lockstep driver, which runs only while isGaming. Local modes turn nextFrameCommands into
		/// one frame per tick. Networked modes wait for buffered server frames, then run several
		/// frames per tick to catch up, depending on how much game time is queued.
		/// </summary>
		void FixedUpdate()
		{
            if (!isGaming)
                return;

			if (WATCHER)
			{
				frameDatas.Clear();
				return;
			}

			// 获取服务器帧数据, 并解析所有玩家对帧数据的操作
			if (battleType == BattleType.Local || battleType == BattleType.Guide)//单机游戏下,其实就是录制,回放,截图就相当于历史帧
			{
				frameDatas.Enqueue(nextFrameCommands);
				nextFrameCommands = new List<Command>();
			}
			else
			{
				// Until cachedframes frames are buffered, the tick is skipped. In the last 3
				// seconds the game runs whatever has arrived. An empty queue sets waiting again.
				if (waitforframedata && m_gamelefttime>3 && frameDatas.Count < cachedframes)//多人游戏下缓存帧上来时;
				{
					return;
				}
				else
				{
					if (frameDatas.Count < 1)
					{
						waitforframedata = true;
						return;
					}
					waitforframedata = false;
				}
			}

			// From here on at least one frame is queued, so Dequeue cannot throw.
			var commands = frameDatas.Dequeue();

			//提高速度,仿帧
			long ospeed = 1;
			// Catch-up speed comes from queued game time. 50 queued frames are 2500 ms, giving 4
			// frames per tick. 700 frames are 35000 ms, giving 32. At 2000 ms or less the speed is
			// 1, or 2 if more than cachedframes remain.
			long frameleftTime = frameDatas.Count * timePerFrame;
			if (frameDatas.Count > cachedframes)
				ospeed = 2;
			if (frameleftTime > 30 * 1000)
				ospeed = 32;
			else if (frameleftTime > 10 * 1000)
				ospeed = 16;
			else if (frameleftTime > 5 * 1000)
				ospeed = 8;
			else if (frameleftTime > 2 * 1000)
				ospeed = 4;
			else //缓存帧足够,恢复为正常速度,显示界面
			{
				// A small backlog counts as caught up: listeners hear that the game is connected,
				// cube updates resume and loading ends.
				Messenger.Broadcast("EVENT_GAME_CONNECTED");
				CubesManager.Instance().m_UpdateCubes = true;
				UILoading.value = 1f;
			}
			// While the loading bar is still partial, frames run at 32 per tick and cube visuals
			// are frozen.
			if (UILoading.value > 0 && UILoading.value < 1)
			{
				ospeed = 32;
				CubesManager.Instance().m_UpdateCubes = false;
			}
			// Runs at least one frame, then more until ospeed frames have run or the queue is
			// empty.
			long tframe = currentFrame;
			while (commands != null)
			{
				StepOneFrame(commands);
				if (frameDatas.Count < 1 || currentFrame >= tframe + ospeed)
					break;
				commands = frameDatas.Dequeue();
			}
		}

		/// <summary>
		/// Runs one lockstep frame. Robot AI goes first, then the player's commands are sent, local
		/// commands are merged, and the frame counter advances. Pending roles are created, ping is
		/// tracked, commands execute, time and left time are updated, and every character steps.
		/// </summary>
		void StepOneFrame(List<Command> commands)
		{
            // 这里将角色的AI处理放在帧数据的前处理上
            foreach (var ch in CharacterManager.singleton().ExCharacters)
            {
                if (ch.isRobot && ch.ai != null)
                {
                    ch.ai.StepOneFrame();
                }
            }

            // 当前帧有节拍以外的非发包类型帧广播
			if (myRoleCurFrameCommands.Count > 0)
			{
				//只发送主角最后一个节奏操作
				int lastIndex = -1;
				// Only the last rhythm command of the frame is sent, but all others are. For
				// [Rhythm A, Skill, Rhythm B], lastIndex is 2, so the Skill and B go out.
				for (int i = myRoleCurFrameCommands.Count - 1; i >= 0; i--)
				{
					if (myRoleCurFrameCommands[i].type == Command.CommandType.Rhythm)
					{
						lastIndex = i;
						break;
					}
				}
				for (int i = 0; i < myRoleCurFrameCommands.Count; i++)
				{
					if ((myRoleCurFrameCommands[i].type == Command.CommandType.Rhythm && i == lastIndex) || myRoleCurFrameCommands[i].type != Command.CommandType.Rhythm)
						SendCommand(myRoleCurFrameCommands[i]);
				}
				myRoleCurFrameCommands.Clear();
			}

			// Locally added commands run inside the frame being executed, not as a separate queued
			// frame.
			if (nextFrameCommands.Count > 0)
			{
				for (int i = 0; i < nextFrameCommands.Count; i++)
				{
					commands.Add(nextFrameCommands[i]);
				}
				nextFrameCommands = new List<Command>();
			}

			// The frame number advances before roles are created and commands run, so joinframe
			// checks and commands see the new frame.
			currentFrame++;
			GlobalData.LongData["GameBattle.currFrame"] = currentFrame;

            // 前一帧预创建角色检查
            if (preCreateRoles != null)
            {
                if (preCreateRoles.Count > 0)
                {
                    int z = 0;
                    // The index advances only when nothing is removed, because RemoveAt shifts
                    // later entries down.
                    while (z < preCreateRoles.Count)
                    {
                        if (preCreateRoles[z].joinframe == currentFrame)
                        {
                            CharacterManager.singleton().CreateCharacter(preCreateRoles[z]);
                            preCreateRoles.RemoveAt(z);
                        }
                        else
                            z++;
                    }
                }
            }

			// Keeps the largest ping seen in this window.
			if (pingtime > m_maxpingValuePerTime)
				m_maxpingValuePerTime = pingtime;

			// 每400帧检测最大延迟,调整前端缓冲区大小
			if (currentFrame % 400 == 0)
			{
				// Every 400 frames (20 s of game time) the buffer size is recomputed from the
				// window's maximum, and the window restarts at the current ping.
				SetCacheFrameByPingTime();
				m_maxpingValuePerTime = pingtime;
			}

			// Every 40 frames (2 s of game time) a ping is sent, but only once the previous reply
			// has come back. It carries the current frame as userdata.
			if (currentFrame % 40 == 0 && battleClient!=null && pingreturned)
			{
				pingreturned = false;
				pingsendframe = currentFrame;
				pingsendtime = Time.realtimeSinceStartup;

				var pkt = new PB_Request() { userdata = currentFrame };
				battleClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_PING, pkt));
			}

            // The count is read once, so commands added to this list while executing are not run
            // in this frame.
            for (int ii = 0, j = commands.Count; ii < j; ii++)
				commands[ii].Execute();

			// 关联System.time和帧数的执行时间
			now_ = currentFrame * timePerFrame;
			// Time is a function of the frame, so fast catch-up frames advance game time as well.
			GlobalData.LongData["GameBattle.now"] = now_;
			
			// Left time is null-guarded because local modes have no gameInfo.
			if (gameInfo != null)
				SetGameLeftTime((int)((gameInfo.alltime - now_) / 1000));
            
			foreach (var item in CharacterManager.singleton().ExCharacters)
			{
				item.StepOneFrame();
			}
		}

		//根据网络情况,分配缓冲帧的数量
		private void SetCacheFrameByPingTime()
		{
			// Maximum ping below 100 ms buffers 1 frame, below 200 ms buffers 2, and 3 otherwise.
			if (m_maxpingValuePerTime < 100)
				cachedframes = 1;
			else if (m_maxpingValuePerTime < 200)
				cachedframes = 2;
			else
				cachedframes = 3;
		}

		/// <summary>
		/// Cleared when a ping is sent and set when its reply arrives, so at most one ping is in
		/// flight.
		/// </summary>
		public bool pingreturned=true;
		/// <summary>
		/// Clears the in-flight flag and records the reply. The round trip uses real time: sent at
		/// 12.30 s and answered at 12.42 s gives 120 ms.
		/// </summary>
		void OnGamePingReturn(NetPacket pkt)
		{
			pingreturned = true;
			var pingback = pkt.DecodePB<PB_Request>();
			pingframe = pingback.userdata - pingsendframe;

			pingtime = (long)((Time.realtimeSinceStartup - pingsendtime) * 1000);
		}

        /// <summary>
        /// Picks up every drop in the 5 × 5 cells centred on the character's cube. GetCube can
        /// return null near the edge, and each drop is detached after pickup so it is collected
        /// only once.
        /// </summary>
        public void CheckPickUpItem(ExternalCharacter ch, BattleCube cube)
        {
            // 检查角色5*5范围内是否有道具，进行一次拾取
            for (int i = -2; i <= 2; i++)
            {
                for (int j = -2; j <= 2; j++)
                {
                    var temp = CubesManager.Instance().GetCube(cube.pos.x + i, cube.pos.z + j);
                    if (temp != null && temp.m_dropItem != null)
                    {
                        temp.m_dropItem.pickUpItem(ch.ch);
                        temp.m_dropItem = null;
                    }
                }
            }
        }

		/// <summary>
		/// Move event handler that maps the moving Character to its ExternalCharacter and checks
		/// for pickups around the new cube.
		/// </summary>
		private void OnCharacterMove(Character ch, BattleCube cube)
		{
            ExternalCharacter ec = CharacterManager.singleton().GetCharacterByID(ch.roleId);
            CheckPickUpItem(ec, cube);
		}


		/// <summary>
		/// Enclosed-area score is ScoreRatio × average height × cube count. In Group mode it is
		/// split evenly across the team. With ratio 2, height 1.5 and 10 cubes the score is 30, and
		/// each of 3 teammates gains 10.
		/// </summary>
		private void OnRectCubes(float averageHeight, int cubecount, Character ch)
		{
			ExternalCharacter character = CharacterManager.singleton().GetCharacterByID(ch.roleId);
			averageHeight = character.ScoreRatio * averageHeight;

			if (battleType == BattleType.Group)
			{
				List<ExternalCharacter> goodmans = CharacterManager.singleton().GetGroupPlayers(ch.groupid);
				for (int i = 0; i < goodmans.Count; i++)
				{
					goodmans[i].ScoreRect += averageHeight * cubecount / goodmans.Count;
				}
			}
			else
			{
				character.ScoreRect += averageHeight * cubecount;
			}

            // 显示在仪器UI界面上
            if (ch.roleId == Main.MyUserId)
            {
                // The player's own window shows the whole gain, not the per-member share.
                WinUIBattle winUIBattle = WindowManager.Container.GetComponentInChildren<WinUIBattle>();
                if (winUIBattle != null)
                    winUIBattle.ShowRectCubeScore((int)(averageHeight * cubecount));
            }
		}

		/// <summary>
		/// Removes seized score with the same team split: 30 taken from a team of 3 costs each
		/// member 10.
		/// </summary>
		private void OnUnRectCube(float seizedScore, Character ch)
		{
			if (battleType == BattleType.Group)
			{
				List<ExternalCharacter> goodmans = CharacterManager.singleton().GetGroupPlayers(ch.groupid);
				for (int i = 0; i < goodmans.Count; i++)
				{
					goodmans[i].ScoreRect -= seizedScore / goodmans.Count;
				}
			}
			else
			{
				ExternalCharacter character = CharacterManager.singleton().GetCharacterByID(ch.roleId);
				character.ScoreRect -= seizedScore;
			}
		}

		/// <summary>
		/// Role level captured in Start before the battle.
		/// </summary>
		public static long lv_before;			// 记录升级前的等级

		/// <summary>
		/// Scatters drops around the last cube a killed character ran on. Local mode drops coins,
		/// with a count drawn from BattleRandom using bounds 4 and 9. Networked modes apply a death
		/// penalty only above XP level 1: the level's deathexp is removed and death / 100 gems are
		/// dropped, so a death value of 500 gives 5 gems.
		/// </summary>
		private void OnCleanBeKilledCubes(Character ch)
		{
			// 单人狂点模式金币撒落
			if (battleType == BattleType.Local)
			{
				int random = BattleRandom.GetRandom().Next(4, 9);
				CreateCubeDropItem(ch.lastRunCube, random, (int)DropItemManager.ContentID.DropItemCoin);
			}
			// 多人战斗经验球撒落
			else if (battleType == BattleType.Single || battleType == BattleType.Group)
			{
				ExternalCharacter chenternal = CharacterManager.singleton().GetCharacterByID(ch.roleId);
				if (chenternal.XpLevel > 1)
				{
					XpGemLevel lvdat = XpGemLevel.Configs[chenternal.XpLevel];
					chenternal.XpValue -= lvdat.deathexp;
					CreateCubeDropItem(ch.lastRunCube, (int)lvdat.death / 100, (int)DropItemManager.ContentID.DropItemXpGem);
				}
			}
		}

		/// <summary>
		/// Records that the player's route was not recovered at the current frame.
		/// </summary>
		void OnMyRoleNotRecoverRoute(long roleid)
		{
			this.ResetRoleNotRecoverRouteFrame(roleid, currentFrame);
		}

		//检查从comframe到当前帧之间是否有不恢复路线记录,有则只保留当前帧的记录
		public bool IsRoleNotRecoverRoute(long roleid, long comframe)
		{
			if (!this.RoleNotRecoverRouteFrameDic.ContainsKey(roleid))
			{
				List<long> frames = new List<long>();
				this.RoleNotRecoverRouteFrameDic.Add(roleid, frames);
			}

			// A recorded frame counts if it lies in [comframe, currentFrame]. On a match the list
			// shrinks to the current frame alone. For example, with [100, 250], comframe 200 and
			// frame 260, 250 matches and the list becomes [260].
			for (int idx = 0; idx < this.RoleNotRecoverRouteFrameDic[roleid].Count; idx++)
			{
				long notrecoverframe = this.RoleNotRecoverRouteFrameDic[roleid][idx];
				if (notrecoverframe >= comframe && notrecoverframe <= currentFrame)
				{
					this.RoleNotRecoverRouteFrameDic[roleid].Clear();
					this.RoleNotRecoverRouteFrameDic[roleid].Add(currentFrame);
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Appends without removing anything. The list only shrinks when IsRoleNotRecoverRoute
		/// finds a match.
		/// </summary>
		public void ResetRoleNotRecoverRouteFrame(long roleid, long frame)
		{
			if (!this.RoleNotRecoverRouteFrameDic.ContainsKey(roleid))
			{
				List<long> frames = new List<long>();
				frames.Add(frame);
				this.RoleNotRecoverRouteFrameDic.Add(roleid, frames);
			}
			else
			{
				this.RoleNotRecoverRouteFrameDic[roleid].Add(frame);
			}
		}

		/// <summary>
		/// 撒落道具
		/// </summary>
		/// <param name="cube">中心方块</param>
		/// <param name="count">数量</param>
		/// <param name="dropitemID">撒落类型</param>
		private void CreateCubeDropItem(BattleCube cube, int count, int dropitemID)
		{
			// 上下左右顺序
			Vector3Int[] checkdir = new Vector3Int[] { new Vector3Int(-1, 0, 0), new Vector3Int(0, 0, 1), new Vector3Int(1, 0, 0), new Vector3Int(0, 0, -1) };
			// Places count items on free cubes near the centre. The search queue and read index
			// persist across items, so each item continues where the previous one stopped. Coins
			// carry value 1 and XP gems 100.
			List<Vector3Int> checkqueue = new List<Vector3Int>();
			int qindex = 0;

			for (int i = 0; i < count; ++i)
			{
				DropItem dropitem = null;
				int item_value = 0;
				switch (dropitemID)
				{
					case (int)DropItemManager.ContentID.DropItemCoin:
						dropitem = new DropItemCoin();
						item_value = 1;
						break;
					case (int)DropItemManager.ContentID.DropItemXpGem:
						dropitem = new DropItemXpGem();
						item_value = 100;
						break;
				}
				dropitem.itemID = dropitemID;
				while (true)
				{
					// The first search of a call seeds the queue with the centre cube.
					if (checkqueue.Count == 0)
						checkqueue.Add(cube.pos);

					BattleCube ch = CubesManager.Instance().GetCube(checkqueue[qindex].x, checkqueue[qindex].z);

					// Neighbours are appended only when the cube just read was the last one
					// queued. The first read therefore adds the centre's four neighbours (−x, +z,
					// +x, −z), and later growth comes from the last neighbour in the queue.
					if (++qindex >= checkqueue.Count)
					{
						for (int j = 0; j < checkdir.Length; ++j)
						{
							Vector3Int loc = ch.pos + checkdir[j];
							// Keeps candidates inside the 128 × 128 board.
							if (loc.x >= 0 && loc.x < 128 &&
								  loc.z >= 0 && loc.z < 128)
							{
								checkqueue.Add(loc);
							}
						}
					}
					// A cube takes at most one drop. An occupied cube is skipped and the search
					// moves on.
					if (ch.m_dropItem == null)
					{
						ch.m_dropItem = dropitem;
						dropitem.OnCreate(cube, ch, item_value);
						break;
					}
				}
			}
		}
	}
}
