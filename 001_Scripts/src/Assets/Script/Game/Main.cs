/*
 * Persistent root component that owns the shared game network client, drives startup and login,
 * and handles returning to the login screen. Awake creates the client and window manager, and
 * Start waits for the window manager before opening the updater. StartGame later loads the main
 * scene, the server list and every configuration table, then opens the login window. Login runs
 * from SDK callbacks or account info through ConnectServer, then OnGameConnectHandler sending the
 * request, then OnLoginResponse building User.Current. Incoming packets go both to the client's
 * handler table and out as Messenger broadcasts, and background music and pooled sound-effect
 * sources are managed here too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Net;
using System;
using PBMessage;
using Model;
using Battle;
using LitJson;
using Config;
using AssetBundles;

internal class Main : MonoBehaviour
{
    /// <summary>
    /// Shared through Main by every caller; it is set in Awake and nulled in OnDestroy, which is
    /// why Update checks it for null.
    /// </summary>
    public static NetClient gameClient;
    public static long MyUserId;
    public static Main Instance;
    public Camera MainCamera;  
	/// <summary>
	/// Compared against fixed strings in Use_Share and GetAppPageAddress; any value that matches
	/// none of them takes the default paths.
	/// </summary>
	public static string channel = "_test_";	// 渠道标识,每次打包需要修改（android_vivo | android_yyb | android_m4399 | android_oppo |android_douyu）
	public static AudioSource bgsound;
    /// <summary>
    /// Filled by GetLoginInfo from the SDK openId; sendLogin sends element 0 as the login code and
    /// element 1 as the channel.
    /// </summary>
    public string[] sdkInfo = new string[2];
    /// <summary>
    /// When this is set, sendLogin uses account login with this request instead of the channel
    /// login built from sdkInfo.
    /// </summary>
    public PB_Login_Request accountInfo = null;
	
	private Messenger.Listener listener = new Messenger.Listener();

    private GameObject SoundEffectsObj;
    /// <summary>
    /// Effect sources added to SoundEffectsObj; PlaySoundEffect reuses entries and only ever
    /// appends to the list.
    /// </summary>
    private List<AudioSource> soundEffects = new List<AudioSource>();
    public ServerConfig serverConfig;
    public ServerInfo serverInfo;

    /// <summary>
    /// Shape of the server JSON that LitJson reads in StartGameIEnumerator; active holds the id of
    /// the server to use.
    /// </summary>
    public class ServerConfig
    {
        public int active;
        public ServerInfo[] servers;
    }

    public class ServerInfo
    {
        /// <summary>
        /// Expected in host:port form; ConnectServer splits it and writes the host part into IP.
        /// </summary>
        public string IPPort;
        public string IP;
        public string name;
        public int id;
    }

    public static void StartFromDLL()
    {
        // The loader object survives scene loads, so bundle loading keeps working after the first
        // scene change.
        GameObject obj = new GameObject("BundleLoader");
        UnityEngine.Object.DontDestroyOnLoad(obj);
        obj.AddComponent<BundleLoader>();
    }
		
	public static bool Use_Share()
	{
        // Sharing is on for every channel except one.
        return channel != "android_vivo" /* 不分享到朋友见 */;
    }

    public static string GetAppPageAddress()
    {
        // Channels without a case, and listed channels that set nothing, both return the empty
        // string.
        string appPageUrl = string.Empty;
        switch (channel)
        {
            case "android_huawei":
                break;
            case "android_yyb":
                appPageUrl = "http://android.myapp.com/myapp/detail.htm?apkName=com.tencent.tmgp.ysccc";
                break;
            case "android_lenovo":
                appPageUrl = "http://www.lenovomm.com/app/21670764.html";
                break;
            case "android_mi":
                break;
            case "android_vivo":
                break;
            case "android_oppo":
                break;
            case "android_coolpad":
                appPageUrl = "http://www.coolmart.net.cn/components/detail.html?pid=1981694078";
                break;
            case "android_meizu":
                appPageUrl = "http://app.flyme.cn/games/public/detail?package_name=com.sp.ysccc.mz";
                break;
            case "android_m4399":
                break;
            case "android_douyu":
                break;
            case "android_qihoo":
                break;
            case "android_aligames":
                appPageUrl = "http://www.9game.cn/ysccc/";
                break;
            case "android_gionee":
                appPageUrl = "http://game.gionee.com/Front/Game/detail/?from=gn&id=10645";
                break;
            case "android_baidu":
                appPageUrl = "https://shouji.baidu.com/game/23124691.html";
                break;
            default:
                break;
        }

        return appPageUrl;
    }

	void Awake()
	{   
        // Main and its children, including WindowManager and the effect sources, persist across
        // scene loads; static members such as PlayBgSound reach this object through Instance.
        DontDestroyOnLoad(gameObject);
		Instance = this;

		gameClient = new NetClient(ClientType.Battle);
		// Background music plays through the AudioSource on this object; if none is attached,
		// bgsound is null, which PauseBgSound and ResumeBgSound allow for.
		bgsound = gameObject.GetComponent<AudioSource> ();
        JALVAVEL.Logger.LogFormat("{0},Main.Start AddComponent<WindowManager> -->", bgsound);
		// Needs a child named WindowManager; Start waits for WindowManager.Inited before opening
		// any window.
		transform.Find ("WindowManager").gameObject.AddComponent<WindowManager>();
        JALVAVEL.Logger.Log("Main.Start AddComponent<WindowManager> <--");


		{
			GameObject obj = new GameObject("SoundEffects");
			obj.transform.SetParent(this.transform);
			SoundEffectsObj = obj;
		}

		listener.AddListener<string>("PLAY_SOUND_EFFECT", PlaySoundEffect);

        // OnGamePacketHandler broadcasts each packet under packet.opcode.ToString(), so this key
        // matches only if that string equals the enum name used here.
        listener.AddListener<Net.NetPacket>(PBMessage.PBMessageID.MSG_LOGIN_RESPONSE.ToString(), OnLoginResponse);
	}
	
	IEnumerator Start ()
	{
        // Handlers and client events are attached before the wait, so they are in place even while
        // the window manager is still starting.
        RegisterReturnEvent();
        JALVAVEL.Logger.Log("Main.Start");
        AttachBattleClientEvent();

        // Polls once per frame until the window manager reports it is ready.
        while (!WindowManager.Inited)
        {
            yield return 0;
        }
        JALVAVEL.Logger.Log("Main.Start-4");
        // The updater window is parented under the scene object named launcher.
        WindowManager.CreateWindow("main", "updater", typeof(Updater), GameObject.Find("launcher").transform, WindowManager.WindowLayer.NormalUI, null);

        GraphicSettings.Init();
    }

    public void StartGame()
    {
        StartCoroutine(
        BundleLoader.LoadSceneAsync("scenes", "main", false,
        delegate ()
        {
            // Config loading starts only after the main scene has finished loading.
            StartCoroutine(StartGameIEnumerator());
        }
        )
        );
    }

    IEnumerator StartGameIEnumerator()
    {
        JALVAVEL.Logger.Log("Main.StartGame");
        TextAsset cfg = Resources.Load("configs/server") as TextAsset;
        string json = cfg.text;
        // The built-in server list is read first; if the json bundle yields a TextAsset, that list
        // replaces it, and otherwise the built-in one stays.
        serverConfig = JsonMapper.ToObject<ServerConfig>(json);
        yield return StartCoroutine(BundleLoader.LoadAssetAsync("json", "server"
            , delegate (UnityEngine.Object obj)
            {
                TextAsset cfgx = obj as TextAsset;
                if (cfgx != null)
                {
                    json = cfgx.text;
                    serverConfig = JsonMapper.ToObject<ServerConfig>(json);
                }
            }
            , null
        ));
        // Picks the first server whose id equals active; serverInfo.IPPort is read right after, so
        // the list must contain that id.
        foreach(var s in serverConfig.servers)
        {
            if (s.id == serverConfig.active)
            {
                serverInfo = s;
                break;
            }
        }
        Debug.LogFormat("serverConfig.IPPort={0}", serverInfo.IPPort);
        JALVAVEL.Logger.Log("Main.StartGame-3");
        // Config tables load one after another, and the progress value climbs in steps from 0 to 1
        // as groups finish.
        UILoading.value = 0;
        yield return StartCoroutine(Config.RechargeItem.InitConfigs());
        yield return StartCoroutine(Config.ShopItem.InitConfigs());
        UILoading.value = 0.1f;
        yield return StartCoroutine(Config.ChargeGiveItem.InitConfigs());
        yield return StartCoroutine(Config.MusicItem.InitConfigs());
        UILoading.value = 0.2f;
        yield return StartCoroutine(Config.MountsItem.InitConfigs());
        UILoading.value = 0.3f;
        yield return StartCoroutine(Config.ErrorMessage.InitConfigs());
        UILoading.value = 0.4f;
        yield return StartCoroutine(Config.RoleItem.InitConfigs());
        UILoading.value = 0.5f;
        yield return StartCoroutine(Config.PlayerLevel.InitConfigs());
        UILoading.value = 0.6f;
        yield return StartCoroutine(Config.Parameter.InitConfigs());
        yield return StartCoroutine(Config.RewradCodeItem.InitConfigs());
        yield return StartCoroutine(Config.RankItem.InitConfigs());
        yield return StartCoroutine(Config.GiftItem.InitConfigs());
        UILoading.value = 0.7f;
        yield return StartCoroutine(Config.ObjectPic.InitConfigs());
        UILoading.value = 0.8f;
        yield return StartCoroutine(Config.SysMessage.InitConfigs());
        UILoading.value = 0.9f;
        Config.AudioItem.InitConfigs();
        JALVAVEL.Logger.Log("Main.StartGame-4");
        UILoading.value = 0.9f;
        TeamFriendInviteListener.Instance.AddNetListener();
        TeamFriendInviteListener.Instance.CreateInviteFriend(false);
        // The login window is parented under the updater while it exists, and created without that
        // parent otherwise.
        WindowManager.CreateWindow("ui", "login_record", typeof(WinLogin), Updater.Instance == null ? null : Updater.Instance.transform, WindowManager.WindowLayer.NormalUI, null);
        UILoading.value = 1;
    }

    public void ReturnToLogin()
    {
        // The rest of the return to login happens in LoadingWinOpen, once the loading window
        // exists.
        WindowManager.CreateLoadingWin(LoadingWinOpen);
    }

    private void LoadingWinOpen(UnityEngine.Object obj)
    {
        UILoading loadingWin = null;
        UILoading.value = 0.3f;
        loadingWin = obj as UILoading;
        if (loadingWin)
        {
            // The slider is hidden while returning; a missing slider or loading window is only
            // logged, and teardown continues.
            Transform tLoadingSlider = loadingWin.transform.Find("Slider");
            if (tLoadingSlider)
                tLoadingSlider.gameObject.SetActive(false);
            else
            {
                Debug.LogError(" GameClose loading Slider is null !");
            }
        }
        else
        {
            Debug.LogError(" GameClose loading is null !");
        }
        // Through the IsInGame setter, this also turns off the client's needReconnect before the
        // connection is closed.
        IsInGame = false;
        gameClient.Close();
        TeamFriendInviteListener.Instance.CloseAndClearInviteFriend();
        // If no login window exists, the main scene is reloaded and a new one is created;
        // otherwise the existing login window is notified through the Login dispatch.
        if (!WindowManager.Container.GetComponentInChildren<WinLogin>())
        {
            WindowManager.CloseAllNormalUIWindow("invitefriend");
            StartCoroutine(BundleLoader.LoadSceneAsync("scenes", "main", false, 
                delegate()
                {
                    WindowManager.CreateWindow("ui", "login_record", typeof(WinLogin), Updater.Instance == null ? null : Updater.Instance.transform, WindowManager.WindowLayer.NormalUI, null);
                }));
        }
        else
        {
            Interface.Dispatch("Login");
        }
        UILoading.value = 1f;
    }

    void ToHall()
    {
        // Uses the updater as parent for the hall window when one is found, then removes the login
        // window clone left under WindowManager.
        Updater up = WindowManager.Container.GetComponentInChildren<Updater>(); 
        WindowManager.CreateWindow("ui", "hall", typeof(WinHall), up == null ? null : up.transform, WindowManager.WindowLayer.NormalUI, null);
        SceneHall.LoadScene();

        Transform winlogin = transform.Find("WindowManager/login_record(Clone)");
        if (winlogin)
            Destroy(winlogin.gameObject);
    }

    public void ConnectServer()
    {
        JALVAVEL.Logger.Log(string.Format("正在连接{0}", serverInfo.IPPort));

        WindowManager.ShowTip("Connecting", "正在连接.....", 0);

        // For example, "host:9000" gives IP "host" and port 9000; a value without a colon makes
        // tokens[1] throw. The result of the connection arrives in OnGameConnectHandler.
        string[] tokens = serverInfo.IPPort.Split(':');
        serverInfo.IP = tokens[0];
        gameClient.Connect(tokens[0], int.Parse(tokens[1]));
    }

    void RegisterReturnEvent()
    {
        // Paired with UnRegisterReturnEvent, which runs in OnDestroy.
        gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_LOGIN_OFF_NOTIFY, RecvEndGame);
        gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SEAL_ROLE_NOTIFY, RecvBlockedaccount);
    }

    void UnRegisterReturnEvent()
    {
        gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_LOGIN_OFF_NOTIFY);
        gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SEAL_ROLE_NOTIFY);
    }
    /// <summary>
    /// 接受服务器封号通知
    /// </summary>
    /// <param name="packet"></param>
    void RecvBlockedaccount(NetPacket packet)
    {
        var info = packet.DecodePB<PB_Seal_Role_Notify>();
        // sealtime counts seconds since the Unix epoch and is converted to local time; for
        // example, 7200 becomes two hours past the epoch, shifted by the local offset.
        DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1).AddSeconds(info.sealtime));
        var mb = MessageBox.ShowMessageBox("提示", $"{info.sealreason},封号结束时间{time.ToString("yyyy/MM/dd HH:mm:ss")}", MessageBox.ButtonType.MB_OKONLY, false);
        // Cleanup waits for OK: the battle scene is removed, and a return to login starts only if
        // no login window already exists.
        mb.SetButtonMessage(MessageBox.ButtonID.IDOK, () => 
        {
            CleanBattleScene();
            WinLogin winLogin = WindowManager.Container.GetComponentInChildren<WinLogin>();
            if (winLogin == null)
            {
                ReturnToLogin();
            }
        });
    }

    void RecvEndGame(NetPacket packet)
    {
        // The message text comes from the packet's error code; OK always cleans the battle scene
        // and returns to login.
        MessageBox mb = MessageBox.ShowMessageBox("提示", (int)packet.errcode, MessageBox.ButtonType.MB_OKONLY);
        mb.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
        {
            CleanBattleScene();
            ReturnToLogin();
            
        });
    }

    /// <summary>
    /// 清理掉战场场景
    /// </summary>
    private void CleanBattleScene()
    {
        if (GameBattle.Instance != null)
        {
            // GameEnd runs only for a game still in progress; the singleton is cleared and the
            // battle object destroyed at once rather than at frame end.
            if (GameBattle.Instance.isGaming)
            {
                GameBattle.Instance.GameEnd();
            }
            UILoading.value = 1;
            CharacterManager.p_Singleton = null;
            DestroyImmediate(GameBattle.Instance.gameObject);
        }
    }

    void OnDestroy()
    {
        Debug.LogError("Main OnDestroy!");
        // Handlers are detached before the client is closed; gameClient is then null, which Update
        // checks for.
        UnRegisterReturnEvent();
        DetachBattleClientEvent();
        RemoveSdkLoginCallBack();
        gameClient.Close();
        gameClient = null;
    }

    void Update()
    {
        if (gameClient != null)
        {
            // The client is advanced once per frame here.
            gameClient.OnUpdate();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Interface.Dispatch("sdkExit");
        }

    }

    private void AttachBattleClientEvent()
    {
        gameClient.PacketEvent += OnGamePacketHandler;
        gameClient.CloseEvent += OnGameCloseHandler;
        gameClient.ConnectEvent += OnGameConnectHandler;
    }

    private void DetachBattleClientEvent()
    {
        gameClient.PacketEvent -= OnGamePacketHandler;
        gameClient.CloseEvent -= OnGameCloseHandler;
        gameClient.ConnectEvent -= OnGameConnectHandler;
    }    

    void OnGamePacketHandler(NetPacket packet)
    {        
        NetClient.PacketHandler responseEvent;

        // A packet goes first to any handler registered for its numeric opcode, then to every
        // Messenger listener for its opcode name, so both can react to the same packet.
        if (gameClient.Handlers.TryGetValue((int)packet.opcode, out responseEvent))
        {
            responseEvent(packet);
        }

        Messenger.Broadcast<NetPacket>(packet.opcode.ToString(), packet);
    }

    void OnGameCloseHandler()
    {
        JALVAVEL.Logger.LogErrorFormat("{0},网络错误，游戏服务器已断开", DateTime.Now.ToShortTimeString());
    }

    static private string oldbundle = string.Empty;
    private bool _isInGame = false;

    public bool IsInGame
    {
        get { return _isInGame; }
        // Entering a game also turns on the client's reconnect flag, and leaving turns it off.
        set { _isInGame = value;
            if (gameClient != null)
                gameClient.needReconnect = value;
        }
    }

    void OnGameConnectHandler(bool ok, string message)
    {
        // Any connecting tip is closed first, whatever the result.
        WindowManager.CloseTip();

        if (!ok)
        {
            JALVAVEL.Logger.LogError("连接服务器失败");
            // Outside a game, a failure only shows a five-second tip. In a game, the player is
            // sent back only after more than 20 reconnect attempts with reconnectUrgent set;
            // otherwise nothing more is done here.
            if (!IsInGame)
            {               
                WindowManager.ShowTip("ConnectError","连接服务器失败", 5.0f);
            }
            else if(gameClient.reconnectCount > 20 && gameClient.reconnectUrgent)
            {               
                //不用考虑断线重连中途回退以及断线重连失败回退的情况
                gameClient.reconnectCount = 0;
                // The counter is reset and reconnect turned off before the message box is shown;
                // its OK button returns to login.
                gameClient.needReconnect = false;
                NetConnectWindow.Hide();
                var mbox = MessageBox.ShowMessageBox("提示", "与服务器断开连接！", MessageBox.ButtonType.MB_OKONLY, false);
                mbox.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
                {
                    ReturnToLogin();
                });
            }
            return;
        }
        else
        {
            JALVAVEL.Logger.LogWarning("连接服务器成功");
        }

        // Every successful connect, first or repeated, sends a new login request.
        sendLogin();

        return;
    }
    /// <summary>
    /// 收到玩家角色信息的回复并初始化
    /// </summary>
    /// <param name="packet"></param>
    private void OnLoginResponse(NetPacket packet)
    {
        ApiRequest.SendEvent("RecvLogin", "收到Login返回");
        // Error 58 returns quietly; any other error shows its tip for five seconds and returns to
        // login.
        if (packet.errcode != 0)
        {
            if (packet.errcode != 58)
            {
                WindowManager.ShowTip((int)packet.errcode, 5.0f);
                ReturnToLogin();
            }
            return;
        }

        PB_Login_Response data = packet.DecodePB<PB_Login_Response>();
        SDKUserData surdata = new SDKUserData();
        surdata.sceneType = "enterServer";
        surdata.roleId = (int)data.user_id;
        surdata.roleName = data.baseinfo.name;
        Interface.Dispatch("OnEnterServer", surdata.toJson());
        // On a first login, the create-role event is sent in addition to the enter-server event.
        if (data.isfirstload)
        {
            surdata.sceneType = "createRole";
            Interface.Dispatch("OnCreateRole", surdata.toJson());
        }
        gameClient.authenticated = true;
        MyUserId = data.user_id;
        // The previous user is destroyed before it is replaced.
        if (User.Current != null)
        {
            User.Current.Destroy();
        }
        User.Current = new User(data.user_id);
        User.Current.CurrentRole = new Role(data.user_id);
        User.Current.CurrentRole.name = data.baseinfo.name;
        User.Current.CurrentRole.atta_num = data.baseinfo.attentionnum;
        User.Current.CurrentRole.fans_num = data.baseinfo.fannum;
        User.Current.CurrentRole.favo_num = data.baseinfo.thumbuptime;
        User.Current.CurrentRole.FromPB(data);
        // Counts item 10000007 in the package that FromPB filled just above, so FromPB must run
        // first.
        User.Current.CurrentRole.broadcastnum = User.Current.CurrentRole.packageinfo.GetItemCount(10000007);

        // The head icon loads asynchronously, so headicon stays unset until the callback runs.
        StartCoroutine(BundleLoader.LoadAssetAsync("headicon", User.Current.CurrentRole.baseinfo.useicon.ToString(),
            delegate (UnityEngine.Object obj)
            {
                User.Current.CurrentRole.headicon = obj as Sprite;
            }, typeof(Sprite)));
        PlayerInfo.Instance.getMoneyValue();
        Role role = User.Current.CurrentRole;
        MusicItem music = MusicItem.GetItem(role.baseinfo.usemucis);
        if (music != null)
        {
            // useclock is cast straight to MUSIC_SPEED; its speed name is the asset loaded from
            // the bundle named "sound." plus the track route.
            MusicItem.MUSIC_SPEED speed = (MusicItem.MUSIC_SPEED)role.baseinfo.useclock;
            Debug.Log("=7-2-1==");
            string speedname = MusicItem.GetSpeedName(speed);
            Debug.Log("=7-2==");
            PlayBgSound("sound." + music.route, speedname);
        }
        else
        {
            Debug.Log("=7-3==");
            JALVAVEL.Logger.LogErrorFormat("音乐{0}未找到", User.Current.CurrentRole.baseinfo.usemucis);
        }
        // Listeners hear of success only after User.Current and the music have been set up.
        Messenger.Broadcast<PB_Login_Response>("EVENT_LOGIN_SUCCESS", data);
    }


    public void sendLogin()
    {
        ApiRequest.SendEvent("SendLogin", "发出Login协议");
        if (accountInfo != null)
        {
            Debug.Log("账号密码登录");
            // Account login takes priority; the channel request is built from sdkInfo only when
            // accountInfo is null.
            gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_LOGIN_REQUEST, accountInfo));
        }
        else
        {
            Debug.LogFormat("渠道登录{0}",sdkInfo[1]);
            gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_CHANNELLOGIN_REQUEST, new PB_ChannelLogin_Request() { 
                channel = sdkInfo[1], code = sdkInfo[0], battleversion = 1}));
        }
    }

    void PlaySoundEffect(string sound)
    {
        AudioSource source = null;
        for (int i = 0; i < soundEffects.Count; ++i)
        {
            // A source is reused if it is idle or if the fractional part of its play position is
            // at least 0.999. For example, time 2.9995 leaves 0.9995, so that source is reused
            // mid-clip.
            if (!soundEffects[i].isPlaying || soundEffects[i].time % 1 >= 0.999)
            {
                source = soundEffects[i];
                break;
            }
        }

        // With no free source, a new non-looping one is added and kept, so the pool grows to the
        // largest number of overlapping effects.
        if (source == null)
        {
            source = SoundEffectsObj.AddComponent<AudioSource>();
            source.volume = 1;
            source.loop = false;
            source.playOnAwake = false;
            soundEffects.Add(source);
        }
        source.clip = AudioItem.GetItem(sound);
        source.Play();
    }

    public static void PlayBgSound(string bundle, string name)
    {
        Debug.Log("PlayBgSound-1");
        // Only one music bundle stays loaded: the previous one is unloaded before the next load
        // starts, even when both names are the same.
        if (oldbundle != string.Empty)
        {
            AssetBundleManager.UnloadAssetBundle(oldbundle);
        }
            
        oldbundle = bundle;   
        // Runs through Instance, so Main must exist before this static method is called.
        Instance.StartCoroutine(
            BundleLoader.LoadAssetAsync(bundle, name,
            (UnityEngine.Object asset) =>
                {
                    Debug.Log("PlayBgSound-3");
                    AudioClip ac = asset as AudioClip;
                    bgsound.clip = ac;
                    bgsound.loop = true;
                    bgsound.Play();
                    Messenger.Broadcast("EVENT_MUSIC_CHANGE", ac.name);
                }, null));
    }

    private void LoadGradeIcon()
    {
        // Each set loads only once, while its array is still null; slots stay null until their
        // load callback runs.
        if (Model.IconList.iconlist == null)
        {
            Model.IconList.iconlist = new Sprite[8];
            // i is copied into j so each callback writes its own slot, since the for variable is
            // shared across iterations. Icons "1" to "8" fill indices 0 to 7, and "1_1" to "8_1"
            // fill the small set.
            for (int i = 1; i < 9; i++)
            {
                int j = i;
                StartCoroutine(BundleLoader.LoadAssetAsync("playerlevelicon", j.ToString(),
                    delegate (UnityEngine.Object obj)
                    {
                        Model.IconList.iconlist[j - 1] = obj as Sprite;
                    }, typeof(Sprite)));
            }
        }
        if (Model.IconList.iconsmall == null)
        {
            Model.IconList.iconsmall = new Sprite[8];
            for (int i = 1; i < 9; i++)
            {
                int j = i;
                StartCoroutine(BundleLoader.LoadAssetAsync("playerlevelicon", j.ToString()+"_1",
                    delegate (UnityEngine.Object obj)
                    {
                        Model.IconList.iconsmall[j - 1] = obj as Sprite;
                    }, typeof(Sprite)));
            }
        }
        if (Model.IconList.iconhead == null)
        {
            Model.IconList.iconhead = new Sprite[7];
            // Ids 14000001 to 14000007 map to indices 0 to 6; for example, 14000003 % 14000000 - 1
            // = 2.
            for (int i = 14000001; i < 14000008; i++)
            {
                int j = i;
                StartCoroutine(BundleLoader.LoadAssetAsync("headicon", j.ToString(),
                    delegate (UnityEngine.Object obj)
                    {
                        Model.IconList.iconhead[j % 14000000 -1] = obj as Sprite;
                    }, typeof(Sprite)));
            }
        }
    }

    public static void PauseBgSound()
    {
        if (bgsound == null)
            return;
        bgsound.Pause();
    }

    public static void ResumeBgSound()
    {
        if (bgsound == null)
            return;
        bgsound.UnPause();
    }

    public void RegisterSdkLoginCallBack()
    {
        // Subscribes only when no success handler is set, so repeated calls do not add the same
        // handlers twice.
        if(SDKListener.AccountLoginSuccessHandler == null)
        {
            SDKListener.AccountLoginSuccessHandler += OnSdkLoginSuccess;
            SDKListener.AccountLoginFailedHandler += OnSdkLoginFailed;
            SDKListener.AccountLoginOutHandler += OnSdkLoginOut;
            SDKListener.SwitchAccountHandler += OnSdkSwitchAccount;
        }
    }

    void RemoveSdkLoginCallBack()
    {
        // Assigning null drops every subscriber of these handlers, not only Main's.
        SDKListener.AccountLoginSuccessHandler = null;
        SDKListener.AccountLoginFailedHandler = null;
        SDKListener.AccountLoginOutHandler = null;
        SDKListener.SwitchAccountHandler = null;
    }

    public void OnSdkLoginSuccess(string openId)
    {
        Debug.Log("SDK登录回调成功！！！");
        // A null or empty openId stops here without connecting.
        if (string.IsNullOrEmpty(openId))
        {
            Debug.Log("SDK登录失败！！！" + "openId = " + openId);
            return;
        }
        // A successful SDK login goes straight on to connect, and the connect handler then sends
        // the channel login.
        sdkInfo = GetLoginInfo(openId);
        Debug.LogFormat("sdkInfo={0}", sdkInfo[1]);
        ConnectServer();
    }

    public void OnSdkLoginFailed(string openId)
    {
        Debug.Log("SDK登录失败回调成功！！！");
    }

    public void OnSdkLoginOut(string openId)
    {
        Debug.Log("SDK登出回调成功！！！");
        string[] realId = GetLoginInfo(openId);
        // Logout clears any battle before returning to login; switching account below returns
        // without that cleanup.
        CleanBattleScene();
        ReturnToLogin();
    }

    public void OnSdkSwitchAccount(string openId)
    {
        Debug.Log("SDK切换账号回调成功！！！");
        string[] realId = GetLoginInfo(openId);

        ReturnToLogin();
    }

    string[] GetLoginInfo(string openId)
    {
        string[] info = new string[2];
        // For example, "code|chan" gives ["code", "chan"]; without a separator, the whole id
        // becomes element 0 and element 1 is empty. Extra separators yield more elements, of which
        // callers read only the first two.
        if (openId.Contains("|"))
        {
            info = openId.Split('|');
        }
        else
        {
            info[0] = openId;
            info[1] = string.Empty;
        }
        return info;
    }
}
