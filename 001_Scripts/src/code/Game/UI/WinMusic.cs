/*
 * Builds the music shop panel: one row per music-category shop config, cloned from a hidden
 * template, with owned tracks moved ahead of unowned ones and each row wired to speed toggles or
 * buy and preview buttons. Each row stores its music type as text in a "type" child, and an active
 * "music_speed" child marks it as owned; the category menu and the hide-owned toggle filter rows
 * by these two markers. Previewing or choosing a track loads its "sound." bundle from persistent
 * data, downloading it and checking its MD5 first if the file is absent. Purchases and speed
 * choices go to the server as packets. The handlers registered in Start are removed in OnDestroy,
 * which also restores background sound if a preview was playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Net;
using PBMessage;
using JALVAVEL;
using Config;
using Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Logger = JALVAVEL.Logger;

public class WinMusic : Window
{
    /// <summary>
    /// Cached copy of the role's current music id and speed, refreshed from the role in
    /// showMusicItemInfo and overwritten by setMusic and OnClickMusicSpeed.
    /// </summary>
    class SaveCurrSetMusic
    {
        public long id;
        public MusicItem.MUSIC_SPEED speed_type;
    }
    
    /// <summary>
    /// Row container whose child 0 is the hidden template "temp", so every loop over rows starts at
    /// index 1.
    /// </summary>
    private Transform music_list;
    private Transform music_item_clon;

    //key
    public const string save_music_name = "musicname";//配置结构音乐名, name:speed_type:configId
    public const string save_music_speed_type = "musicspeedtype";//当前选中的音乐速度
    /// <summary>
    /// Read in Start and written by OnClickNotHaveMusic as 0 or 1.
    /// </summary>
    public const string save_not_have_music_btn = "nothavemusicbtn";//存储未拥有音乐选择按钮状态
    public static int speedtype = 0;
    //menu button
    private Button all_music_Menu;
    private Button electronic_music_Menu;
    private Button rock_music_Menu;
    private Button classic_music_Menu;
    private Toggle not_have_music;
    private Text goldText;

    private SaveCurrSetMusic m_SaveCurrSetMusic = new SaveCurrSetMusic();
    /// <summary>
    /// Collects the Messenger subscriptions added in RegisterReturnEvent so RemoveAllListener can
    /// drop them together.
    /// </summary>
    private Messenger.Listener listener = new Messenger.Listener();
    /// <summary>
    /// A MenuToggle.MENU_TOGGLE value stored as int, reapplied by FilterMusicResult whenever a row
    /// is rebuilt.
    /// </summary>
    public int currMenuState;

    private AudioSource audioSource;
    /// <summary>
    /// Music shop items in display order after SortMusicList, owned first and each group ordered by
    /// id; item i is shown in row child i+1.
    /// </summary>
    private List<ShopItem> musicShopItemList = new List<ShopItem>();
    /// <summary>
    /// Scratch list used only inside SortMusicList to lift owned items out and reinsert them at the
    /// front; it is empty between calls.
    /// </summary>
    private List<ShopItem> musicShopItemhave = new List<ShopItem>();
        
    Transform ChooseSpeedTran;//当前选中的音乐速度的tran
    /// <summary>
    /// Null when no preview is playing; OnClickListenMusic compares the clicked row against it to
    /// switch that same preview off.
    /// </summary>
    Transform currListenMusicTran;//当前正在播放的试听音乐tran
    /// <summary>
    /// Kept so a repeated close click stops the earlier timer before starting a new one.
    /// </summary>
    Coroutine coroutineDelayHide;//延迟关闭
    
    public WinMusic()
    {
    }

    void Awake()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Order matters: the template must be found and hidden and all four menu buttons assigned
    /// before setMenuButton and showItemList, which use them.
    /// </summary>
    void Start()
    {
        RegisterReturnEvent();
        transform.Find("Left/title/Close").GetComponent<Button>().onClick.AddListener(() => OnClickClose());
        transform.Find("Mid/close").GetComponent<Button>().onClick.AddListener(() => OnClickClose());

        music_list = transform.Find("Mid/list_view/music_list");
        music_item_clon = music_list.Find("temp");
        music_item_clon.gameObject.SetActive(false);

        all_music_Menu = transform.Find("Left/stat/ToggleGroup/all_music").GetComponent<Button>();
        all_music_Menu.onClick.AddListener(() => { OnClickMusicMenu((int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_ALL); });

        electronic_music_Menu = transform.Find("Left/stat/ToggleGroup/electronic_music").GetComponent<Button>();
        electronic_music_Menu.onClick.AddListener(() =>
        {
            OnClickMusicMenu((int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_ELEC);
        });

        rock_music_Menu = transform.Find("Left/stat/ToggleGroup/rock_music").GetComponent<Button>();
        rock_music_Menu.onClick.AddListener(() => { OnClickMusicMenu((int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_SCIENT); });

        classic_music_Menu = transform.Find("Left/stat/ToggleGroup/classic_music").GetComponent<Button>();
        classic_music_Menu.onClick.AddListener(() => { OnClickMusicMenu((int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_CLASSIC); });

        not_have_music = transform.Find("Left/stat/gou").GetComponent<Toggle>();
        not_have_music.onValueChanged.AddListener((value) => { OnClickNotHaveMusic(value); });

        Button btn_gold = transform.Find("Top/money").GetComponent<Button>();
        btn_gold.onClick.RemoveAllListeners();
        btn_gold.onClick.AddListener(OnClickChangeGold);
        goldText = btn_gold.transform.Find("number").GetComponent<Text>();
        goldText.text = "" + PlayerInfo.Instance.gold;

        // An unset key reads as 0, so the hide-owned toggle starts off on first run.
        int tmpValue = PlayerPrefs.GetInt(save_not_have_music_btn);
        if (tmpValue == 0)
        {
            not_have_music.isOn = false;
        }
        else
        {
            not_have_music.isOn = true;
        }

        setMenuButton(true, false, false, false);

        currMenuState = (int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_ALL;

        showItemList();
    }

    /// <summary>
    /// Static so it can be hooked up without an instance; opens the gold recharge window on the
    /// normal UI layer.
    /// </summary>
    public static void OnClickChangeGold()
    {
        WindowManager.CreateWindow("ui", "rechargeinfo_jb", typeof(WinRechargeInfoJB), null,
            WindowManager.WindowLayer.NormalUI);
    }

    private bool getNotHaveMusicBtnState()
    {
        return not_have_music.isOn;
    }

    /// <summary>
    /// Only the yes markers and row visibility change; rows are not rebuilt. Any value other than
    /// ALL, ELEC or SCIENT lights the classic button.
    /// </summary>
    private void OnClickMusicMenu(int type)
    {
        currMenuState = type;
        if (type == (int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_ALL)
        {
            setMenuButton(true, false, false, false);
        }
        else if (type == (int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_ELEC)
        {
            setMenuButton(false, true, false, false);
        }
        else if (type == (int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_SCIENT)
        {
            setMenuButton(false, false, true, false);
        }
        else
        {
            setMenuButton(false, false, false, true);
        }

        for (int i = 1; i < music_list.childCount; ++i)
        {
            var child = music_list.GetChild(i);
            FilterMusicResult(child, type);
        }
    }


    /// <summary>
    /// A row is shown when the menu is ALL or the row's parsed type equals the menu value, and then
    /// hidden again if the hide-owned toggle is on and the row is owned. Example: menu ELEC, row of
    /// type ELEC, owned, toggle on gives hidden; same row with the toggle off gives shown. The type
    /// text is the one written by showMusicItemInfo.
    /// </summary>
    private void FilterMusicResult(Transform tran, int type)
    {
        var type_tran = tran.Find("type");
        var type_text = type_tran.GetComponent<Text>();
        int music_type = int.Parse(type_text.text);
        bool is_show = false;
        if (type == (int) MenuToggle.MENU_TOGGLE.MENU_TOGGLE_ALL)
        {
            is_show = true;
        }
        else if (music_type == type)
        {
            is_show = true;
        }

        if (getNotHaveMusicBtnState())
        {
            if (tran.Find("music_speed").gameObject.activeSelf)
            {
                is_show = false;
            }
        }

        tran.gameObject.SetActive(is_show);
    }

    /// <summary>
    /// Destroys every row after the template, then clones one fresh row per shop config whose store
    /// type is music; SortMusicList fills the rows in.
    /// </summary>
    private void showItemList()
    {
        int itemCount = music_list.childCount;
        for (int i = 1; i < itemCount; ++i)
        {
            Destroy(music_list.GetChild(i).gameObject);
        }

        musicShopItemList.Clear();
        foreach (var item in ShopItem.Configs.Values)
        {
            if (item.storetype == WinStore.STORE_TYPE.STORE_TYPE_MUSIC)
            {
                Transform tran = Clone(music_item_clon);
                musicShopItemList.Add(item);
            }
        }

        SortMusicList();
    }

    /// <summary>
    /// Sorts by shop id, moves owned items to the front keeping id order, then writes item i into
    /// row child i+1 and renames that row to the shop id so it can be found by name later. Example:
    /// ids 3, 1, 2 with 2 owned sort to 1, 2, 3, then become 2, 1, 3.
    /// </summary>
    public void SortMusicList()
    {
        musicShopItemList.Sort((x, y) => x.id.CompareTo(y.id));

        musicShopItemhave.Clear();
        for (int i = 0; i < musicShopItemList.Count; i++)
        {
            var tmpShopItem = musicShopItemList[i];
            if (isHaveMusicItem(tmpShopItem.objectid))
            {
                musicShopItemList.RemoveAt(i);
                musicShopItemhave.Add(tmpShopItem);
                // Steps back so the element that shifted into slot i is not skipped.
                i--;
            }
        }

        if (musicShopItemhave.Count > 0)
        {
            ShopItem[] arr = musicShopItemhave.ToArray();
            // Inserting at index 0 from the last owned item to the first keeps the owned group in
            // ascending id order.
            for (int i = musicShopItemhave.Count - 1; i >= 0; i--)
            {
                musicShopItemList.Insert(0, musicShopItemhave[i]);
            }

            musicShopItemhave.Clear();
        }

        for (int i = 0; i < musicShopItemList.Count; ++i)
        {
            Transform tran = null;
            // GetChild throws when there are fewer rows than items; the message is logged and that
            // item gets no row.
            try
            {
                tran = music_list.GetChild(i + 1);
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
            }

            if (tran)
            {
                tran.name = "" + musicShopItemList[i].id;
                showMusicItemInfo(musicShopItemList[i], tran);
            }
        }
    }

    /// <summary>
    /// Linear scan of the MusicItem configs by id; returns null when no config matches.
    /// </summary>
    public MusicItem getMusicItem(Int64 id)
    {
        foreach (var item in MusicItem.Configs.Values)
        {
            if (id == item.id)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Fills one row. Owned items show the three speed toggles, and only the row matching the
    /// role's current music gets a checkmark for its speed plus the choose_bg highlight; unowned
    /// items show the price with buy and preview buttons. Every listener is cleared before being
    /// added, so rebuilding a row from SortMusicList does not stack handlers. Expects getMusicItem
    /// to find the item's objectid.
    /// </summary>
    public void showMusicItemInfo(ShopItem item, Transform tran)
    {
        MusicItem musicItem = getMusicItem(item.objectid);
        string tmpMusicName = musicItem.name;
        string tmpDescribe = musicItem.describe;
        string tmpType = musicItem.type.ToString();

        bool isHave = isHaveMusicItem(item.objectid);

        Role currRole = Model.User.Current.CurrentRole;
        m_SaveCurrSetMusic.id = currRole.baseinfo.usemucis;
        m_SaveCurrSetMusic.speed_type = (MusicItem.MUSIC_SPEED) currRole.baseinfo.useclock;
        tran.Find("choose_bg").gameObject.SetActive(false);
        if (isHave)
        {
            // All checkmarks are cleared first so a reused row does not keep an earlier selection.
            var normalCheckMark = tran.Find("music_speed/normal_music/Background/Checkmark");
            normalCheckMark.gameObject.SetActive(false);
            var fastCheckMark = tran.Find("music_speed/fast_music/Background/Checkmark");
            fastCheckMark.gameObject.SetActive(false);
            var veryCheckMark = tran.Find("music_speed/very_fast_music/Background/Checkmark");
            veryCheckMark.gameObject.SetActive(false);

            var normal_music = tran.Find("music_speed/normal_music").GetComponent<Toggle>();
            var fast_music = tran.Find("music_speed/fast_music").GetComponent<Toggle>();
            var very_fast_music = tran.Find("music_speed/very_fast_music").GetComponent<Toggle>();

            tran.Find("music_speed").gameObject.SetActive(true);
            tran.Find("buy").gameObject.SetActive(false);

            if (m_SaveCurrSetMusic.id == item.objectid)
            {
                // Any speed other than SLOW or MIDDLE is shown on the very fast toggle.
                if (m_SaveCurrSetMusic.speed_type == MusicItem.MUSIC_SPEED.MUSIC_CLOCK_SLOW)
                {
                    normalCheckMark.gameObject.SetActive(true);
                    normal_music.isOn = true;
                }
                else if (m_SaveCurrSetMusic.speed_type == MusicItem.MUSIC_SPEED.MUSIC_CLOCK_MIDDLE)
                {
                    fastCheckMark.gameObject.SetActive(true);
                    fast_music.isOn = true;
                }
                else
                {
                    veryCheckMark.gameObject.SetActive(true);
                    very_fast_music.isOn = true;
                }

                tran.Find("choose_bg").gameObject.SetActive(true);
                // Remembered so the next speed click can clear this row's highlight.
                ChooseSpeedTran = tran;
            }
        }
        else
        {
            tran.Find("music_speed").gameObject.SetActive(false);
            tran.Find("buy").gameObject.SetActive(true);
            tran.Find("buy/music_buy/prise").GetComponent<Text>().text = "" + item.price;
        }

        tran.Find("music_title").GetComponent<Text>().text = tmpMusicName;
        var normal_select = tran.Find("music_speed/normal_music").GetComponent<Toggle>();
        normal_select.onValueChanged.RemoveAllListeners();
        normal_select.onValueChanged.AddListener(
            (value) =>
            {
                OnClickMusicSpeed(tran, item, normal_select, value);
            });
        var fast_select = tran.Find("music_speed/fast_music").GetComponent<Toggle>();
        fast_select.onValueChanged.RemoveAllListeners();
        fast_select.onValueChanged.AddListener(
            (value) =>
            {
                OnClickMusicSpeed(tran, item, fast_select, value);
            });
        var fast_quick = tran.Find("music_speed/very_fast_music").GetComponent<Toggle>();
        fast_quick.onValueChanged.RemoveAllListeners();

        fast_quick.onValueChanged.AddListener(
            (value) =>
            {
                OnClickMusicSpeed(tran, item, fast_quick, value);
            });
        var music_buy_btn = tran.Find("buy/music_buy").GetComponent<Button>();
        music_buy_btn.onClick.RemoveAllListeners();
        music_buy_btn.onClick.AddListener(() => { OnClickBuyMusic(tran, item); });
        var music_listen_btn = tran.Find("buy/music_listen").GetComponent<Button>();
        music_listen_btn.onClick.RemoveAllListeners();
        music_listen_btn.onClick.AddListener(() => { OnClickListenMusic(tran, item); });

        tran.Find("type").GetComponent<Text>().text = tmpType;
        // This visibility is provisional; FilterMusicResult just below applies the menu and
        // hide-owned rules and sets the final state.
        if (getNotHaveMusicBtnState() == false)
        {
            tran.gameObject.SetActive(true);
        }
        else
        {
            tran.gameObject.SetActive(false);
        }

        FilterMusicResult(tran, currMenuState);
    }

    void setCurrMusic()
    {
    }

    /// <summary>
    /// Asks for confirmation and sends the purchase only on OK; the list is re-sorted when the
    /// add-music notify reaches AddMusicItemChange.
    /// </summary>
    void OnClickBuyMusic(Transform tran, ShopItem item)
    {
        MessageBox messageBox = MessageBox.ShowMessageBox("提示", "是否购买该音乐吗？", MessageBox.ButtonType.MB_OKCANCEL);
        messageBox.SetButtonMessage(MessageBox.ButtonID.IDOK, () => { sendBuyMusic(item.objectid); });
    }

    /// <summary>
    /// Pauses the preview and turns off the listening marker on the preview row, then forgets that
    /// row; background music is not resumed here, so callers resume it when needed.
    /// </summary>
    void StopPreview()
    {
        audioSource.Pause();
        OpenListenMusicBtn(currListenMusicTran, false);
        currListenMusicTran = null;
    }

    /// <summary>
    /// Toggles previews. Clicking the row already previewing stops it and resumes background music.
    /// Clicking another row stops the old preview without resuming, marks the new row, and once the
    /// clip loads plays it looped with background music paused.
    /// </summary>
    void OnClickListenMusic(Transform tran, ShopItem item)
    {
        var music = MusicItem.GetItem(item.objectid);
        if (music == null)
        {
            Logger.LogErrorFormat("未找到音乐{0}", item.objectid);
        }

        if (currListenMusicTran != null)
        {
            bool need_resume_bg = currListenMusicTran == tran;
            StopPreview();
            if (need_resume_bg)
            {
                Main.ResumeBgSound();
                return;
            }
        }

        currListenMusicTran = tran;
        OpenListenMusicBtn(tran, true);

        LoadOrDownloadMusic(
            music, (asset) =>
            {
                // The load can finish after the preview was stopped or the window destroyed; the
                // row is then null or destroyed and nothing plays.
                if (!currListenMusicTran)
                {
                    return;
                }

                AudioClip tmpClip = asset as AudioClip;
                audioSource.clip = tmpClip;
                audioSource.loop = true;
                Main.PauseBgSound();
                audioSource.Play();
            }
        );
    }

    /// <summary>
    /// Loads straight from the bundle when "sound." plus the route exists under persistentDataPath;
    /// otherwise asks the user and downloads on OK. If the user cancels, the callback never runs.
    /// </summary>
    void LoadOrDownloadMusic(MusicItem music, BundleLoader.LoadCompleteCallback callback)
    {
        bool bundleFileExist = false;
        if (bundleFileExist || File.Exists(Path.Combine(Application.persistentDataPath, "sound." + music.route)))
        {
            LoadMusic(music, callback);
        }
        else
        {
            var messageBox = MessageBox.ShowMessageBox("提示",
                string.Format("需要从网络下载《{0}》，点击确定下载", music.name), MessageBox.ButtonType.MB_OKCANCEL);
            messageBox.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
            {
                StartCoroutine(DownloadMusic(music, callback));
            });
        }
    }

    /// <summary>
    /// Asks AssetBundleManager to unload every music bundle before loading the chosen one; the
    /// asset taken from the bundle is always the MIDDLE speed name.
    /// </summary>
    void LoadMusic(MusicItem music, BundleLoader.LoadCompleteCallback callback)
    {
        foreach (var item in MusicItem.Configs.Values)
        {
            AssetBundles.AssetBundleManager.UnloadAssetBundle("sound."+item.route);
        }
        StartCoroutine(BundleLoader.LoadAssetAsync("sound." + music.route,
            MusicItem.GetSpeedName(MusicItem.MUSIC_SPEED.MUSIC_CLOCK_MIDDLE), (UnityEngine.Object asset) =>
            {
                callback(asset);
            }));
    }

    /// <summary>
    /// Needs the version manifest fetched at startup and stops with a tip when it is missing or has
    /// no entry whose path equals the bundle file name.
    /// </summary>
    IEnumerator DownloadMusic(MusicItem music, BundleLoader.LoadCompleteCallback callback)
    {
        ServerVersion serverVersion = Updater.serverVersion;
        if (serverVersion == null)
        {
            WindowManager.ShowTip("提示", "因为启动时检查更新失败，无法下载新音乐，请尝试重启游戏", 3f);
            yield break;
        }

        string filename = "sound." + music.route;
        ResInfo musicinfo = null;
        foreach (var item in serverVersion.files)
        {
            if (item.path == filename)
            {
                musicinfo = item;
                break;
            }
        }

        if (musicinfo == null)
        {
            WindowManager.ShowTip("提示", "此音乐不在资源列表中？", 3f);
            yield break;
        }

        // The URL is downloadServer, resBaseURL, resVersion and the manifest path joined by
        // slashes.
        using (WWW www = new WWW(string.Format("{0}/{1}/{2}/{3}",
            serverVersion.downloadServer, serverVersion.resBaseURL, serverVersion.resVersion, musicinfo.path)))
        {
            Debug.LogFormat("下载音乐: {0}", www.url);
            // This tip is closed explicitly below once the download is done.
            var downloadingtip = WindowManager.ShowTip("下载中", string.Format("已完成{0}%", (int)(www.progress * 100)), 0);

            // Polls every 0.1 s; the cast truncates progress, so 0.456 shows as 45%.
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                downloadingtip.SetText(string.Format("已完成{0}%", (int)(www.progress * 100)));
                if (www.isDone)
                {
                    break;
                }
            }

            downloadingtip.CloseWindow();

            string file = Path.Combine(Application.persistentDataPath, filename);
            // Creates any folders the path needs before writing the bytes.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, www.bytes);
            www.Dispose();

            // On a hash mismatch the written file is deleted, so the next attempt downloads it
            // again; only a matching file reaches LoadMusic.
            if (Tools.GetMD5HashFromFile(file) != musicinfo.hash)
            {
                WindowManager.ShowTip("出错了", "文件校验失败！", 3f);
                File.Delete(file);
                yield break;
            }

            LoadMusic(music, callback);
        }
    }

    /// <summary>
    /// Accepts null so StopPreview can run when no preview row is set.
    /// </summary>
    void OpenListenMusicBtn(Transform tran, bool isopen)
    {
        if (tran)
        {
            var music_listen_tran = tran.Find("buy/music_listen/open_music_listen");
            music_listen_tran.gameObject.SetActive(isopen);
        }
    }

    /// <summary>
    /// Writes the server-confirmed id and speed into both the role and the cached selection.
    /// </summary>
    void setMusic(long usemucis, long useclock)
    {
        Role currRole = Model.User.Current.CurrentRole;
        m_SaveCurrSetMusic.id = currRole.baseinfo.usemucis = usemucis;
        currRole.baseinfo.useclock = useclock;
        m_SaveCurrSetMusic.speed_type = (MusicItem.MUSIC_SPEED) useclock;
    }

    /// <summary>
    /// Ignores toggle-off events. The speed comes from the toggle's object name, and any name other
    /// than normal_music or fast_music means QUICK. The role and cache are updated before the
    /// server replies; then the previous highlighted row is cleared and this row becomes
    /// ChooseSpeedTran.
    /// </summary>
    void OnClickMusicSpeed(Transform tran, ShopItem item, Toggle toggle, bool value)
    {
        if (!value)
        {
            return;
        }

        Role currRole = Model.User.Current.CurrentRole;

        string name = toggle.gameObject.name;
        currRole.baseinfo.usemucis = item.objectid;
        MusicItem.MUSIC_SPEED home_clock;
        if (name.Equals("normal_music"))
        {
            home_clock = MusicItem.MUSIC_SPEED.MUSIC_CLOCK_SLOW;
        }
        else if (name.Equals("fast_music"))
        {
            home_clock = MusicItem.MUSIC_SPEED.MUSIC_CLOCK_MIDDLE;
        }
        else
        {
            home_clock = MusicItem.MUSIC_SPEED.MUSIC_CLOCK_QUICK;
        }

        currRole.baseinfo.useclock = (int) home_clock;
        m_SaveCurrSetMusic.id = item.objectid;
        m_SaveCurrSetMusic.speed_type = home_clock;

        // sendSetMusic sends only once the track's bundle is loaded, which may first need a
        // download confirmation.
        sendSetMusic(m_SaveCurrSetMusic.id, (int) m_SaveCurrSetMusic.speed_type);

        if (ChooseSpeedTran)
        {
            ChooseSpeedTran.Find("choose_bg").gameObject.SetActive(false);
            ChooseSpeedTran.Find("music_speed/normal_music/Background/Checkmark").gameObject.SetActive(false);
            ChooseSpeedTran.Find("music_speed/fast_music/Background/Checkmark").gameObject.SetActive(false);
            ChooseSpeedTran.Find("music_speed/very_fast_music/Background/Checkmark").gameObject.SetActive(false);
        }

        tran.Find("choose_bg").gameObject.SetActive(true);
        ChooseSpeedTran = tran;
        toggle.transform.Find("Background/Checkmark").gameObject.SetActive(value);
    }

    /// <summary>
    /// Saves the choice, then sets owned rows (music_speed active) to active = !value; unowned rows
    /// are left as they are.
    /// </summary>
    void OnClickNotHaveMusic(bool value)
    {
        PlayerPrefs.SetInt(save_not_have_music_btn, value ? 1 : 0);
        int itemCount = music_list.childCount;
        for (int i = 1; i < itemCount; ++i)
        {
            var child = music_list.GetChild(i);
            var tmpTran = child.Find("music_speed");
            if (tmpTran.gameObject.activeSelf)
            {
                child.gameObject.SetActive(!value);
            }
        }
    }

    /// <summary>
    /// Returns the role's owned music id list, or null when there is no current user or role.
    /// </summary>
    List<long> getMusicItemInfo()
    {
        if (Model.User.Current != null && Model.User.Current.CurrentRole != null)
        {
            Role currRole = Model.User.Current.CurrentRole;
            List<long> musicItemList = currRole.packageinfo.musics;
            return musicItemList;
        }

        return null;
    }

    /// <summary>
    /// Linear search of the owned list; false when the list is null.
    /// </summary>
    bool isHaveMusicItem(long id)
    {
        List<long> musicItemList = getMusicItemInfo();
        if (musicItemList != null)
        {
            for (int i = 0; i < musicItemList.Count; ++i)
            {
                if (id == musicItemList[i])
                {
                    return true;
                }
            }
        }

        return false;
    }

    void MusicSpeedNormal()
    {
    }

    /// <summary>
    /// Opens the hall, tweens the panels out over 0.2 s, and destroys this window after the same
    /// 0.2 s through CloseDelay.
    /// </summary>
    void OnClickClose()
    {
        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }

        coroutineDelayHide = StartCoroutine(CloseDelay());
        WindowManager.CreateWindow("ui", "hall", typeof(WinHall), null, WindowManager.WindowLayer.NormalUI);
        LeanTween.move(transform.Find("Left").GetComponent<RectTransform>(), new Vector3(-237.7f, 0, 0), 0.2f)
            .setFrom(new Vector3(0f, 0, 0));
        LeanTween.alpha(transform.Find("Left").GetComponent<RectTransform>(), 1, 0.2f).setFrom(new Vector3(1f, 0, 0));
        LeanTween.move(transform.Find("Top").GetComponent<RectTransform>(), new Vector3(0, 114.0f, 0), 0.2f)
            .setFrom(new Vector3(0f, 0, 0));
        LeanTween.alpha(transform.Find("Top").GetComponent<RectTransform>(), 1, 0.2f).setFrom(new Vector3(1f, 0, 0));
        LeanTween.alpha(transform.Find("Mid").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1f, 0, 0));
        LeanTween.alpha(transform.Find("bg").GetComponent<RectTransform>(), 0, 0.2f).setFrom(new Vector3(1f, 0, 0));
        LeanTween.alpha(transform.Find("Mid/list_view").GetComponent<RectTransform>(), 0, 0.2f)
            .setFrom(new Vector3(0.003921569f, 0, 0));
    }

    IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(gameObject);
    }

    void OnClickBuyMusic(Transform tran)
    {
    }

    /// <summary>
    /// Turns on the yes marker of each menu button whose flag is true and turns it off for the
    /// rest.
    /// </summary>
    public void setMenuButton(bool isall, bool iselectronic, bool isrock, bool isclassic)
    {
        all_music_Menu.transform.Find("yes").gameObject.SetActive(isall);
        electronic_music_Menu.transform.Find("yes").gameObject.SetActive(iselectronic);
        rock_music_Menu.transform.Find("yes").gameObject.SetActive(isrock);
        classic_music_Menu.transform.Find("yes").gameObject.SetActive(isclassic);
    }

    //发送购买
    private void sendBuyMusic(long id)
    {
        // Buys one unit of the given music id with shop type 1; the reply is handled by
        // RecvBuyStoreMusic.
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SHOPBUY_REQUEST,
            new PB_ShopBuy_Request()
            {
                shoptype = 1,
                itemid = id,
                itemnum = 1,
            }));
    }

    //发送设置音乐
    private void sendSetMusic(long cid, long clock)
    {
        // The request is sent from the load callback, so nothing is sent if the user declines the
        // download; unknown ids are logged and dropped.
        var music = MusicItem.GetItem(cid);
        if (music == null)
        {
            Logger.LogErrorFormat("未找到音乐{0}", cid);
            return;
        }

        LoadOrDownloadMusic(music, (asset) =>
        {
            Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SET_USEMUSIC_REQUEST,
                new PB_SetMusic_Request()
                {
                    musicid = cid,
                    musicclock = clock,
                }));
        });
    }

    /// 注册消息回调
    private void RegisterReturnEvent()
    {
        // Both response handlers and both notify listeners are undone by UnRegisterReturnEvent,
        // called from OnDestroy.
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SHOPBUY_RESPONSE, RecvBuyStoreMusic);
        Main.gameClient.Handlers.Add(PBMessageID.MSG_SET_USEMUSIC_RESPONSE, RecvSetStoreMusic);
        listener.AddListener<PB_Package_Change_Notify>("MainRoleGoldChange", RecvChangeNotify);
        listener.AddListener<PB_Response>("MainRoleAddMusicItemChange", AddMusicItemChange);
    }

    /// 反注册消息回调
    private void UnRegisterReturnEvent()
    {
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SHOPBUY_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SET_USEMUSIC_RESPONSE);
        listener.RemoveAllListener();
    }

    /// <summary>
    /// Finds the first list item with this object id and switches its row, found by its shop-id
    /// name, to the owned layout with no checkmark.
    /// </summary>
    void UpdateBuySuccessItem(long id)
    {
        foreach (var item in musicShopItemList)
        {
            if (item.objectid == id)
            {
                var tran = music_list.Find("" + item.id);
                if (tran)
                {
                    tran.Find("music_speed").gameObject.SetActive(true);
                    tran.Find("music_speed/normal_music/Background/Checkmark").gameObject.SetActive(false);
                    tran.Find("music_speed/fast_music/Background/Checkmark").gameObject.SetActive(false);
                    tran.Find("music_speed/very_fast_music/Background/Checkmark").gameObject.SetActive(false);
                    tran.Find("buy").gameObject.SetActive(false);
                }

                break;
            }
        }
    }

    /// 处理购买回调
    private void RecvBuyStoreMusic(NetPacket packet)
    {
        // A non-zero errcode is shown as a tip by code; success only shows a message, and the list
        // refresh comes from AddMusicItemChange.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int) packet.errcode, 2f);
        }
        else
        {
            PB_ShopBuy_Response tmpMusicBuyResponse = packet.DecodePB<PB_ShopBuy_Response>();

            WindowManager.ShowTip("提示", "购买音乐成功!", 2f);
        }
    }

    /// <summary>
    /// On success stores the confirmed choice, stops any preview and starts the chosen track as
    /// background music using the asset name for the confirmed speed.
    /// </summary>
    private void RecvSetStoreMusic(NetPacket packet)
    {
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int) packet.errcode, 2f);
        }
        else
        {
            PB_SetMusic_Response tmpMusicSetResponse = packet.DecodePB<PB_SetMusic_Response>();
            setMusic(tmpMusicSetResponse.musicid, tmpMusicSetResponse.musicclock);

            var music = MusicItem.GetItem(tmpMusicSetResponse.musicid);
            if (music == null)
            {
                Logger.LogErrorFormat("音乐{0}未找到", tmpMusicSetResponse.musicid);
                return;
            }
            StopPreview();
            Main.PlayBgSound("sound." + music.route,
                MusicItem.GetSpeedName((MusicItem.MUSIC_SPEED) tmpMusicSetResponse.musicclock));
        }
    }

    /// <summary>
    /// Refreshes the gold label from PlayerInfo; the notify payload itself is not read.
    /// </summary>
    void RecvChangeNotify(PB_Package_Change_Notify notify)
    {
        goldText.text = "" + PlayerInfo.Instance.gold;
    }

    /// <summary>
    /// Re-sorts and rewrites the rows so newly owned music moves up and switches to the owned
    /// layout.
    /// </summary>
    void AddMusicItemChange(PB_Response notify)
    {
        SortMusicList();
    }

    /// <summary>
    /// Removes the handlers and, if a preview was playing, stops it and resumes background music.
    /// </summary>
    void OnDestroy()
    {
        UnRegisterReturnEvent();
        if (currListenMusicTran != null)
        {
            StopPreview();
            Main.ResumeBgSound();
        }
    }
}
