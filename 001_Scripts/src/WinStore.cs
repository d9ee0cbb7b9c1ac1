/*
 * Runs a shop window that lists the shop config entries of one store type and renders each entry's
 * 3D model into its own render texture. It also shows the selected entry's model, name, grade and
 * price on a right-hand panel. Start builds a persistent root for the model cameras, looks up the
 * UI, registers network and messenger handlers, then opens the skin menu. A menu click rebuilds
 * the list in showItemList, and both showItemInfo and setDefaultChooseItem finish a selection
 * through OnClickItem. The buy button either asks the server to equip an owned skin or horse, or
 * asks to buy after a confirm box and a gold check; replies update the role and close the window,
 * and OnDestroy releases cameras, textures, handlers and the model bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PBMessage;
using Config;
using Net;
using JALVAVEL;
using Spine;
using System;
using Model;
using Logger = JALVAVEL.Logger;

//商店
public class WinStore : Window
{
    /// <summary>
    /// Replaced in Start by the scene object named "UICamera"; it is switched to orthographic while
    /// the window lives and switched back in OnDestroy.
    /// </summary>
    public Camera UICamera;
    public Text moneyNum;
    public Button fushi;
    public Button fashi;
    public Button zuoqi;
    public Button biaoqing;
    public Text haveitemnumtext1;
    public Text haveitemnumtext3;
    public Text itemnumtext;
    public Transform list_view_shop;
    public Transform scroll;
    public Transform item_clone;

    public Text item_role_name_text;
    public Text item_role_tip_text;
    public Text shop_buy_text;
    public GameObject UnlockRight;
    public Text tipsText;
    public Transform platform;
    public GameObject goldImgObj;
    /// <summary>
    /// Outline colours for the list names, indexed by grade type minus one: type 1 uses [0], type 2
    /// uses [1], type 3 uses [2].
    /// </summary>
    public Color[] EffectColors = new Color[]
    {
        new Color(0,133/255f,218/255f),
        new Color(218/255f,128/255f,0/255f),
        new Color(184/255f,13/255f,213/255f)
    };
    /// <summary>
    /// Grade badges on the right panel, ordered for grades 1, 2 and 3 as SetGradeStyleRight
    /// expects.
    /// </summary>
    private GameObject[] GradeImgRight;

    /// <summary>
    /// Per list entry, the pending coroutine that returns its model to idle action 0;
    /// ChageRoleSelectMotion stops an existing one before adding, so each entry holds at most one.
    /// </summary>
    private Dictionary<Transform, Coroutine> MotionChangeDic = new Dictionary<Transform, Coroutine>();
    /// <summary>
    /// Maps each list entry to the camera that renders its model; the cameras are moved under
    /// store_role_obj, so destroying an entry does not remove its camera and ClearRoleCameras must
    /// do it.
    /// </summary>
    private Dictionary<Transform, Transform> roleCameraDic = new Dictionary<Transform, Transform>();
    /// <summary>
    /// Messenger subscriptions made in RegisterReturnEvent and dropped together in
    /// UnRegisterReturnEvent.
    /// </summary>
    Messenger.Listener listener = new Messenger.Listener();

    /// <summary>
    /// Serves as both the button label and a state flag: BuyItem compares the button text with it
    /// to choose between equipping and buying.
    /// </summary>
    private const string shop_confirm_str = "确定";

    //商品数量
    private int itemNum = 0;

    //记录当前是商店哪个菜单
    public enum STORE_TYPE
    {
        STORE_TYPE_MUSIC = 1, //音乐
        STORE_TYPE_HORSE = 2, //坐骑
        STORE_TYPE_SKIN = 3, //皮肤		
    }
    /// <summary>
    /// Starts at the default value 0, which matches no member, so the first OnClickMeunFUS call
    /// from Start is not skipped by its early return.
    /// </summary>
    private STORE_TYPE currMenu;

    /// <summary>
    /// Keeps the ShowVisibleItem loop alive; OnDestroy clears it to end the loop.
    /// </summary>
    private bool IsRunShowVisibleItem = true;
    /// <summary>
    /// Forces the first pass of ShowVisibleItem to run even when the list has not moved.
    /// </summary>
    private bool isInitVisible = true;
    private const float fullColor = 255;
    /// <summary>
    /// Refilled by formPB on every selection and handed to the share window after a successful
    /// purchase, so it always describes the last selected entry.
    /// </summary>
    private SaveStoreItemShare saveStoreItemShare;



    /// <summary>
    /// Root for the right-side platform camera and every list camera, kept at scene root and across
    /// scene loads; OnDestroy destroys it explicitly.
    /// </summary>
    private GameObject store_role_obj;

    /// <summary>
    /// The currently selected shop entry; showItemList nulls it before rebuilding, and BuyItem
    /// refuses to act while it is null.
    /// </summary>
    Config.ShopItem saveItemInfo;
    /// <summary>
    /// List entry last clicked; OnClickItem ignores a second click on the same entry.
    /// </summary>
    public Transform SaveClickItemTran;
    /// <summary>
    /// Held so a repeated close click restarts the delay instead of starting a second one.
    /// </summary>
    Coroutine coroutineDelayHide;
    /// <summary>
    /// Last horizontal pointer position; TouchMoveModelRight turns the difference to the current
    /// one into a rotation.
    /// </summary>
    float touchX;
    Coroutine Coroutine_ShowVisibleItem;
    void Start()
    {
        saveStoreItemShare = new SaveStoreItemShare();

        // Created before any camera is reparented, because showItemList and the platform setup
        // below both move cameras under it.
        store_role_obj = new GameObject();
        GameObject.DontDestroyOnLoad(store_role_obj);
        store_role_obj.name = "store_role_obj";
        store_role_obj.transform.parent = null;
        store_role_obj.transform.localPosition = Vector3.zero;
        store_role_obj.transform.localEulerAngles = Vector3.zero;
        store_role_obj.transform.localScale = Vector3.one;

        // Orthographic only while this window exists; OnDestroy restores perspective.
        UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        UICamera.orthographic = true;
        //注册返回消息
        RegisterReturnEvent();

        Button btnGold = transform.Find("Top/gold").GetComponent<Button>();
        btnGold.onClick.RemoveAllListeners();
        btnGold.onClick.AddListener(OnClickChangeGold);

        //获取货币量
        moneyNum = btnGold.transform.Find("money_num").GetComponent<Text>();
        // Initial gold; RecvChangeNotify refreshes it later.
        moneyNum.text = "" + PlayerInfo.Instance.gold;
        transform.Find("Top/Close").GetComponent<Button>().onClick.AddListener(OnClickClose);

        //标签菜单
        haveitemnumtext1 = transform.Find("Left/bg/tip/text1").GetComponent<Text>();
        haveitemnumtext3 = transform.Find("Left/bg/tip/text3").GetComponent<Text>();

        fushi = transform.Find("Left/bg/menu/fushi").GetComponent<Button>();
        fushi.onClick.AddListener(OnClickMeunFUS);
        fashi = transform.Find("Left/bg/menu/fashi").GetComponent<Button>();
        fashi.onClick.AddListener(OnClickMeunFAS);
        zuoqi = transform.Find("Left/bg/menu/zuoqi").GetComponent<Button>();
        zuoqi.onClick.AddListener(OnClickMeunZQ);
        biaoqing = transform.Find("Left/bg/menu/biaoqing").GetComponent<Button>();
        biaoqing.onClick.AddListener(OnClickMeunBQ);

        scroll = transform.Find("Left/bg/scroll");
        list_view_shop = scroll.Find("list_view_shop");
        // Child 0 "temp" is the template that is cloned for each entry; showItemList and
        // ShowVisibleItem start at index 1 so it is never destroyed or toggled.
        item_clone = list_view_shop.Find("temp");

        item_role_name_text = transform.Find("right/tittle/name").GetComponent<Text>();
        item_role_tip_text = transform.Find("right/tips").GetComponent<Text>();
        shop_buy_text = transform.Find("right/btn/text").GetComponent<Text>();
        goldImgObj = transform.Find("right/btn/gold").gameObject;
        UnlockRight = transform.Find("right/unlock").gameObject;
        tipsText = transform.Find("right/tips").GetComponent<Text>();
        // The right-side camera leaves the window hierarchy, is scaled by 10 and parked at x =
        // -10000, opposite the list cameras, which start at x = 10000.
        platform = transform.Find("right/zhantai/role_camera_right");
        platform.parent = store_role_obj.transform;
        platform.localScale = Vector3.one * 10;
        platform.localPosition = new Vector3(-10000, 0, 0);
        GradeImgRight = new GameObject[]
        {
            transform.Find("right/grade/grade_putong").gameObject,
            transform.Find("right/grade/grade_jingliang").gameObject,
            transform.Find("right/grade/grade_shishi").gameObject
        };

        transform.Find("right/btn").GetComponent<Button>().onClick.AddListener(() =>
        {
            BuyItem();
        });
        //初始化菜单
        OnClickMeunFUS();
    }

    /// <summary>
    /// Static, so other windows can open the recharge window the same way.
    /// </summary>
    public static void OnClickChangeGold()
    {
        WindowManager.CreateWindow("ui", "rechargeinfo_jb", typeof(WinRechargeInfoJB), null, WindowManager.WindowLayer.NormalUI);
    }

    //显示道具列表
    private void showItemList(STORE_TYPE type, long currUseItemObjId)
    {
        // Counts the entries of the chosen type while building; showItemNum shows it as the total.
        itemNum = 0;
        //清除已有的
        for (int i = 1, icount = list_view_shop.childCount; i < icount; i++)
        {
            // Starts at 1 to keep the template, and icount is read once before any destroy.
            GameObject.Destroy(list_view_shop.GetChild(i).gameObject);
        }
        // Frees the previous list's cameras and render textures before new ones are made.
        ClearRoleCameras();
        // Cleared so showItemInfo does not auto-select an entry from the old list, and so
        // setDefaultChooseItem can tell whether the equipped item was found.
        saveItemInfo = null;
        Config.ShopItem tempFirstInfo = null;
        // Configs order decides list order and which entry becomes the fallback first entry.
        foreach (Config.ShopItem item in Config.ShopItem.Configs.Values)
        {
            //判断类型
            if (type != item.storetype)
            {
                continue;
            }
            itemNum++; //商品计数
            if (tempFirstInfo == null)
                tempFirstInfo = item;
            // The equipped item is matched by objectid, first match wins; because it is set before
            // showItemInfo runs for that entry, the check at the end of showItemInfo selects it at
            // once.
            if (saveItemInfo == null && currUseItemObjId == item.objectid)
                saveItemInfo = item;

            //展示该物品
            Transform obj = Clone(item_clone);

            Transform item_role = obj.Find("role_camera");

            // Each entry owns a 512x512 render texture with a 24-bit depth buffer, drawn by its
            // camera and shown in its "role" RawImage; ClearRoleCameras releases it.
            RenderTexture renderTexture = new RenderTexture(512, 512, 0);
            renderTexture.depth = 24;
            item_role.GetComponent<Camera>().targetTexture = renderTexture;
            obj.Find("role").GetComponent<RawImage>().texture = renderTexture;
            delModelAll(item_role);
            // The objectid, as a string, names the model to place under this entry's camera.
            CreateModel("ridecharacter", item.objectid + "", item_role, new Vector3(0, -1.25f, 0), new Vector3(0, -160, 0), Vector3.one * 0.75f, false, "Player");
            item_role.parent = store_role_obj.transform;
            roleCameraDic[obj] = item_role;
            item_role.localEulerAngles = Vector3.zero;
            item_role.localScale = Vector3.one;
            // Entries are spaced 10000 units apart on x by their 1-based count, so the third
            // matching entry sits at x = 30000.
            item_role.localPosition = new Vector3(itemNum * 10000, 0, 0);

            // Named by shop id so setDefaultChooseItem, OnClickItem and UpdateBuySuccessItem can
            // find it with Find.
            obj.name = item.id + "";
            //设置物品显示
            showItemInfo(item, obj.transform);
        }
        // Fallback selection for when the equipped object is not in this list.
        setDefaultChooseItem(tempFirstInfo);

    }

    //设置默认选项
    private void setDefaultChooseItem(Config.ShopItem saveItemInfoTemp)
    {
        // Acts only when nothing was selected and the type had at least one entry; for an empty
        // type the right panel keeps its previous content.
        if (saveItemInfo == null && saveItemInfoTemp != null)
        {
            saveItemInfo = saveItemInfoTemp;
            string name = string.Empty;
            string describe = string.Empty;
            int type = 0;
            // Same lookup as in showItemInfo: the store type picks the config table and objectid
            // is the key; type is the grade used for the badges.
            switch (saveItemInfo.storetype)
            {
                case STORE_TYPE.STORE_TYPE_MUSIC:
                    Config.MusicItem musicItem = Config.MusicItem.GetItem(saveItemInfo.objectid);
                    name = musicItem.name;
                    describe = musicItem.describe;
                    type = musicItem.type;
                    break;
                case STORE_TYPE.STORE_TYPE_HORSE:
                    Config.MountsItem mountsItem = Config.MountsItem.GetItem(saveItemInfo.objectid);
                    name = mountsItem.name;
                    describe = mountsItem.describe;
                    type = mountsItem.type;
                    break;
                case STORE_TYPE.STORE_TYPE_SKIN:
                    Config.RoleItem roleItem = Config.RoleItem.GetItem(saveItemInfo.objectid);
                    name = roleItem.name;
                    describe = roleItem.describe;
                    type = roleItem.type;
                    break;
            }
            // Looks the entry up by its shop id name under the list parent and selects it as if
            // clicked.
            OnClickItem(item_clone.parent.Find(saveItemInfo.id.ToString()), saveItemInfo, name, describe, type);
        }
    }

    public void showItemInfo(Config.ShopItem item, Transform tran)
    {
        string name = string.Empty;
        string describe = string.Empty;
        int type = 0;
        // The store type picks which config table supplies name, description and grade; grade
        // values 1 to 3 drive SetItemGradeStyle.
        switch (item.storetype)
        {
            case STORE_TYPE.STORE_TYPE_MUSIC:
                Config.MusicItem musicItem = Config.MusicItem.GetItem(item.objectid);
                name = musicItem.name;
                describe = musicItem.describe;
                type = musicItem.type;

                break;
            case STORE_TYPE.STORE_TYPE_HORSE:
                Config.MountsItem mountsItem = Config.MountsItem.GetItem(item.objectid);
                name = mountsItem.name;
                describe = mountsItem.describe;
                type = mountsItem.type;
                break;
            case STORE_TYPE.STORE_TYPE_SKIN:
                Config.RoleItem roleItem = Config.RoleItem.GetItem(item.objectid);
                name = roleItem.name;
                describe = roleItem.describe;
                type = roleItem.type;
                break;
        }

        tran.Find("name/text").GetComponent<Text>().text = name;

        // Clears the selection highlight; OnClickItem turns it on for the chosen entry.
        tran.Find("bg_choose").gameObject.SetActive(false);
        tran.Find("qiandao").gameObject.SetActive(false);
        // Entries the role does not own get the grey background and the lock icon.
        if (ownItem(item))
        {
            tran.Find("bg_hui").gameObject.SetActive(false);
            tran.Find("lock").gameObject.SetActive(false);
        }
        else
        {
            tran.Find("bg_hui").gameObject.SetActive(true);
            tran.Find("lock").gameObject.SetActive(true);
        }
        // Each listener captures this entry's item, name, description and grade, so clicks need no
        // further lookup.
        tran.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickItem(tran, item, name, describe, type);
        });

        SetItemGradeStyle(type, tran);

        // Selects the entry right away when it is the equipped item found in showItemList.
        if (saveItemInfo != null && saveItemInfo.id == item.id)
        {
            OnClickItem(tran, item, name, describe, type);
        }
    }

    /// <summary>
    /// After the delay it removes its own entry from MotionChangeDic before resetting, so the next
    /// motion change starts from a clean slot.
    /// </summary>
    IEnumerator RecoverRoleMotion(Transform tran, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        MotionChangeDic.Remove(tran);
        ChageRoleSelectMotion(tran, 0);
    }

    /// <summary>
    /// Finds the entry's camera, then its "showrole" model, hides all three faces, sets the
    /// Animator's idleaction and shows the matching face: 0 wink, 2 smile, 3 cry.
    /// </summary>
    private void ChageRoleSelectMotion(Transform tran, int idleaction)
    {
        if (tran == null)
            return;
        Transform roleCamera;
        if (!roleCameraDic.TryGetValue(tran, out roleCamera) || roleCamera == null)
            return;
        var role = roleCamera.Find("showrole");
        if (role == null)
            return;
        var wink = role.Find("wink");
        var smile = role.Find("smile");
        var cry = role.Find("cry");
        if (wink != null) wink.gameObject.SetActive(false);
        if (smile != null) smile.gameObject.SetActive(false);
        if (cry != null) cry.gameObject.SetActive(false);
        role.GetComponent<Animator>().SetInteger("idleaction", idleaction);
        // Stays 0 when the named clip is missing, so the return to idle is scheduled with no
        // delay.
        float motionTime = 0;
        switch (idleaction)
        {
            case 0:
                if (wink != null) wink.gameObject.SetActive(true);
                break;
            case 2:
                if (smile != null) smile.gameObject.SetActive(true);
                var clips1 = role.GetComponent<Animator>().runtimeAnimatorController.animationClips;
                for (var i = 0; i < clips1.Length; i++)
                {
                    if (clips1[i].name.Equals("kaixin"))
                    {
                        motionTime = clips1[i].length;
                        break;
                    }
                }
                break;
            case 3:
                if (cry != null) cry.gameObject.SetActive(true);
                var clips = role.GetComponent<Animator>().runtimeAnimatorController.animationClips;
                for (var i = 0; i < clips.Length; i++)
                {
                    if (clips[i].name.Equals("shengqi"))
                    {
                        motionTime = clips[i].length;
                        break;
                    }
                }
                break;
        }
        // Only non-idle actions schedule a return to 0, and a newer one replaces a pending one;
        // since the return uses action 0, it schedules nothing further.
        if (idleaction != 0)
        {
            if (MotionChangeDic.ContainsKey(tran))
            {
                StopCoroutine(MotionChangeDic[tran]);
                MotionChangeDic.Remove(tran);
            }
            MotionChangeDic.Add(tran, StartCoroutine(this.RecoverRoleMotion(tran, motionTime)));
        }
    }

    public void OnClickItem(Transform tran, Config.ShopItem item, string name, string describe, int type)
    {
        // Unity's object check means a destroyed entry counts as none here.
        if (SaveClickItemTran && SaveClickItemTran == tran)
            return;
        // The previous entry plays action 3 and the new one plays action 2; on the first selection
        // the previous entry is null and ChageRoleSelectMotion returns at once.
        ChageRoleSelectMotion(SaveClickItemTran, 3);
        SaveClickItemTran = tran;
        ChageRoleSelectMotion(SaveClickItemTran, 2);
        // Unhighlights the previous entry by its id before saveItemInfo is replaced.
        if (saveItemInfo != null)
        {
            list_view_shop.Find(saveItemInfo.id + "/bg_choose").gameObject.SetActive(false);
        }
        tran.Find("bg_choose").gameObject.SetActive(true);

        item_role_name_text.text = name;
        item_role_tip_text.text = describe;

        delModelAll(platform);
        saveItemInfo = item;
        // The right platform model is rebuilt for every selection, and CreateModelCompleted starts
        // its intro animation.
        CreateModel("ridecharacter", saveItemInfo.objectid + "", platform, new Vector3(0, -0.19f, 0), new Vector3(0, 180, 0), Vector3.one * 0.165f, false, "Player", CreateModelCompleted);

        string tipTittle = "";
        if (saveItemInfo.storetype == STORE_TYPE.STORE_TYPE_SKIN)
        {
            // Counts owned skins plus one, so with 4 owned skins the title names the fifth; other
            // types get an empty title.
            tipTittle = "恭喜您解锁第" + (getItemInfoToType(STORE_TYPE.STORE_TYPE_SKIN).Count + 1) + "个皮肤!";
        }
        // Snapshot for the share window that RecvStore opens after a purchase.
        saveStoreItemShare.formPB(name, type, tipTittle, saveItemInfo.objectid, transform);

        SetGradeStyleRight(type, GradeImgRight);

        tipsText.text = describe;
        // Owned entries show the confirm label and the description; others show the price and the
        // unlock panel.
        bool ishave = ownItem(item);
        string text = string.Empty;
        if (ishave)
        {
            text = shop_confirm_str;
            UnlockRight.SetActive(false);
            tipsText.gameObject.SetActive(true);
        }
        else
        {
            text = item.price.ToString();
            UnlockRight.SetActive(true);
            tipsText.gameObject.SetActive(false);
        }
        setBuyItemBtnText(ishave, text);
    }
    /// <summary>
    /// Plays idle action 4, then ChangeAnimatorState returns it to 0 after half a second.
    /// </summary>
    public void CreateModelCompleted(GameObject obj)
    {
        obj.GetComponent<Animator>().SetInteger("idleaction", 4);
        StartCoroutine(ChangeAnimatorState(obj));
    }
    IEnumerator ChangeAnimatorState(GameObject obj)
    {
        yield return new WaitForSeconds(0.5f);
        // Unity's null check skips models destroyed by a newer selection within that half second.
        if (obj != null)
        {
            obj.GetComponent<Animator>().SetInteger("idleaction", 0);
        }
    }
    /// <summary>
    /// Owned: centred label with no gold icon; not owned: the price is left-aligned at (37, 3)
    /// beside the gold icon.
    /// </summary>
    private void setBuyItemBtnText(bool ishave, string text)
    {
        shop_buy_text.text = text;
        if (ishave)
        {
            shop_buy_text.alignment = TextAnchor.MiddleCenter;
            shop_buy_text.transform.localPosition = Vector3.zero;
            goldImgObj.SetActive(false);
        }
        else
        {
            shop_buy_text.alignment = TextAnchor.MiddleLeft;
            shop_buy_text.transform.localPosition = new Vector3(37, 3);
            goldImgObj.SetActive(true);
        }
    }

    /// <summary>
    /// Grades 1 to 3 show one name badge and the matching EffectColors outline; any other grade
    /// only logs an error and leaves the badges as they were.
    /// </summary>
    private void SetItemGradeStyle(int type, Transform tran)
    {
        Outline outline = tran.Find("name/text").GetComponent<Outline>();
        outline.effectDistance = new Vector2(2f, -1f);
        if (type == 1)
        {
            tran.Find("name/putong").gameObject.SetActive(true);
            tran.Find("name/jingliang").gameObject.SetActive(false);
            tran.Find("name/shishi").gameObject.SetActive(false);
            outline.effectColor = EffectColors[0];
        }
        else if (type == 2)
        {
            tran.Find("name/putong").gameObject.SetActive(false);
            tran.Find("name/jingliang").gameObject.SetActive(true);
            tran.Find("name/shishi").gameObject.SetActive(false);
            outline.effectColor = EffectColors[1];
        }
        else if (type == 3)
        {
            tran.Find("name/putong").gameObject.SetActive(false);
            tran.Find("name/jingliang").gameObject.SetActive(false);
            tran.Find("name/shishi").gameObject.SetActive(true);
            outline.effectColor = EffectColors[2];
        }
        else
        {
            Logger.LogError("未知的商品品质类型！");
        }
    }

    /// <summary>
    /// Static and shares SetItemGradeStyle's grade mapping; Grade must hold at least three objects
    /// in grade order.
    /// </summary>
    public static void SetGradeStyleRight(int type, GameObject[] Grade)
    {
        if (type == 1)
        {
            Grade[0].SetActive(true);
            Grade[1].SetActive(false);
            Grade[2].SetActive(false);
        }
        else if (type == 2)
        {
            Grade[0].SetActive(false);
            Grade[1].SetActive(true);
            Grade[2].SetActive(false);
        }
        else if (type == 3)
        {
            Grade[0].SetActive(false);
            Grade[1].SetActive(false);
            Grade[2].SetActive(true);
        }
        else
        {
            Logger.LogError("未知的商品品质类型！");
        }
    }

    private void OnClickMeunFUS()
    {
        // Ignores clicks on the tab that is already open.
        if (currMenu == STORE_TYPE.STORE_TYPE_SKIN)
        {
            return;
        }
        currMenu = STORE_TYPE.STORE_TYPE_SKIN;
        setMenuButton(true, false, false, false);
        // Preselects the equipped skin, then shows owned count against listed count.
        showItemList(currMenu, User.Current.CurrentRole.baseinfo.useskin);
        showItemNum(getItemInfoToType(currMenu).Count, itemNum);
    }
    private void OnClickMeunFAS()
    {

    }

    /// <summary>
    /// No early return, so clicking this tab again rebuilds the list.
    /// </summary>
    private void OnClickMeunZQ()
    {
        currMenu = STORE_TYPE.STORE_TYPE_HORSE;
        setMenuButton(false, false, true, false);
        showItemList(currMenu, User.Current.CurrentRole.baseinfo.usehorse);
        showItemNum(getItemInfoToType(currMenu).Count, itemNum);
    }

    private void OnClickMeunBQ()
    {

    }
    /// <summary>
    /// A null entry counts as not owned.
    /// </summary>
    public static bool ownItem(Config.ShopItem itemInfo)
    {
        if (itemInfo == null)
        {
            return false;
        }
        return ownItem(itemInfo.objectid, itemInfo.storetype);
    }

    /// <summary>
    /// Ownership is membership of the objectid in the role's package list for the type.
    /// </summary>
    public static bool ownItem(long id, STORE_TYPE type)
    {
        return getItemInfoToType(type).Contains(id);
    }
    //根据类型返回物品列表
    public static List<long> getItemInfoToType(STORE_TYPE type)
    {
        Model.Role role = User.Current.CurrentRole;
        List<long> list;
        if (type == STORE_TYPE.STORE_TYPE_SKIN)
        {
            list = role.packageinfo.skins;
        }
        else if (type == STORE_TYPE.STORE_TYPE_HORSE)
        {
            list = role.packageinfo.horses;
        }
        else
        {
            list = role.packageinfo.musics;
        }
        return list;
    }
    //购买道具
    private void BuyItem()
    {
        if (saveItemInfo == null)
        {
            Logger.LogError("saveItemInfo null !!!");
            return;
        }
        // The label decides the path; an owned music entry matches neither branch and sends
        // nothing.
        if (shop_buy_text.text.Equals(shop_confirm_str))
        {
            if (saveItemInfo.storetype == STORE_TYPE.STORE_TYPE_SKIN)
            {
                sendSetSkinItem(saveItemInfo.objectid);
            }
            else if (saveItemInfo.storetype == STORE_TYPE.STORE_TYPE_HORSE)
            {
                sendSetHorseItem(saveItemInfo.objectid);
            }
        }
        else
        {
            MessageBox msgBox = MessageBox.ShowMessageBox("提示", "是否购买该商品吗？", MessageBox.ButtonType.MB_OKCANCEL);

            msgBox.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
            {
                // Gold is checked when OK is pressed, against the price of the entry selected at
                // that moment.
                if (PlayerInfo.Instance.gold >= saveItemInfo.price)
                {
                    sendBuyItem(saveItemInfo.objectid, saveItemInfo.storetype);
                }
                else
                {
                    WindowManager.ShowTip("提示", "金币不足，无法购买!", 2f);
                }
            });
        }
    }
    private void sendSetSkinItem(long id)
    {
        PB_Request request = new PB_Request();
        // Carries the object id to equip.
        request.userdata = id;
        Main.gameClient.SendPacket(NetPacket.NewPBPacket((int)PBMessage.PBMessageID.MSG_SET_USESKIN_REQUEST, request));
    }

    private void sendSetHorseItem(long id)
    {
        PB_Request request = new PB_Request();
        request.userdata = id;
        Main.gameClient.SendPacket(NetPacket.NewPBPacket((int)PBMessage.PBMessageID.MSG_SET_USEHORSE_REQUEST, request));
    }

    private void sendBuyItem(long m_itemid, STORE_TYPE type)
    {
        // Always buys a quantity of 1.
        sendInfo((int)PBMessage.PBMessageID.MSG_SHOPBUY_REQUEST, m_itemid, 1, type);
    }

    /// <summary>
    /// Paired with UnRegisterReturnEvent in OnDestroy, which removes the same three message ids and
    /// all listener subscriptions.
    /// </summary>
    private void RegisterReturnEvent()
    {
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SHOPBUY_RESPONSE, RecvStore);

        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SET_USESKIN_RESPONSE, RecvSetSkin);

        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SET_USEHORSE_RESPONSE, RecvSetHorse);

        listener.AddListener<PBMessage.PB_Package_Change_Notify>("MainRoleGoldChange", RecvChangeNotify);

        listener.AddListener<PB_Response>("MainRoleAddSkinItemChange", AddSkinItemChange);
    }

    private void UnRegisterReturnEvent()
    {
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SHOPBUY_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SET_USESKIN_RESPONSE);
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SET_USEHORSE_RESPONSE);

        listener.RemoveAllListener();
    }
    //购买商品返回
    private void RecvStore(NetPacket packet)
    {
        // A non-zero error code shows the matching tip and opens nothing.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode);
            return;
        }
        PBMessage.PB_ShopBuy_Response res = packet.DecodePB<PBMessage.PB_ShopBuy_Response>();
        WindowManager.ShowTip("提示", "购买道具成功!", 2);
        // The share window gets the last selection's snapshot; the list and button are refreshed
        // by the "MainRoleAddSkinItemChange" event, not here.
        WindowManager.CreateWindow("ui", "store_get", typeof(WinStoreItemShare), null, WindowManager.WindowLayer.NormalUI, (win) =>
        {
            WinStoreItemShare storeItemShare = win as WinStoreItemShare;
            if (storeItemShare)
            {
                storeItemShare.ShowUI(saveStoreItemShare);
            }
        });
    }

    /// <summary>
    /// Linear search by objectid that returns the first match, or null if none.
    /// </summary>
    Config.ShopItem GetItem(long objid)
    {
        foreach (Config.ShopItem item in Config.ShopItem.Configs.Values)
        {
            if (item.objectid == objid)
            {
                return item;
            }
        }
        return null;
    }
    void AddSkinItemChange(PBMessage.PB_Response notify)
    {
        UpdateBuySuccessItem(notify.userdata);
    }
    /// <summary>
    /// Flips the button to the owned state only when the bought object is the selected one, then
    /// refreshes the counts and unlocks its list entry by shop id.
    /// </summary>
    void UpdateBuySuccessItem(long id)
    {
        if (saveItemInfo.objectid == id)
        {
            setBuyItemBtnText(true, shop_confirm_str);
            UnlockRight.SetActive(false);
            tipsText.gameObject.SetActive(true);
        }

        if (currMenu == STORE_TYPE.STORE_TYPE_SKIN)
        {
            showItemNum(getItemInfoToType(STORE_TYPE.STORE_TYPE_SKIN).Count, itemNum);
        }
        else if (currMenu == STORE_TYPE.STORE_TYPE_HORSE)
        {
            showItemNum(getItemInfoToType(STORE_TYPE.STORE_TYPE_HORSE).Count, itemNum);
        }
        Config.ShopItem item = GetItem(id);
        if (item != null)
        {
            Transform itemTran = list_view_shop.Find((item.id + ""));
            if (itemTran)
            {
                itemTran.Find("bg_hui").gameObject.SetActive(false);
                itemTran.Find("lock").gameObject.SetActive(false);
            }
        }
    }
    //设置皮肤返回
    private void RecvSetSkin(NetPacket packet)
    {
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5f);
            return;
        }
        PBMessage.PB_Response res = packet.DecodePB<PBMessage.PB_Response>();
        Model.Role role = Model.User.Current.CurrentRole;
        // The role's equipped skin takes the id the server sent back; the hall player is rebuilt
        // before the window closes.
        role.baseinfo.useskin = res.userdata;
        SceneHall.ReloadMainScenePlayer();
        OnClickClose();
    }
    //设置坐骑返回
    private void RecvSetHorse(NetPacket packet)
    {
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode);
            return;
        }

        PBMessage.PB_Response res = packet.DecodePB<PBMessage.PB_Response>();
        Model.Role role = Model.User.Current.CurrentRole;
        // Same flow as RecvSetSkin, for the equipped horse.
        role.baseinfo.usehorse = res.userdata;
        SceneHall.ReloadMainScenePlayer();
        OnClickClose();
    }

    /// <summary>
    /// 主角货币发生变化
    /// </summary>
    /// <param name="notify"></param>
    void RecvChangeNotify(PBMessage.PB_Package_Change_Notify notify)
    {
        // The notify payload is not read; gold comes from PlayerInfo.
        moneyNum.text = "" + PlayerInfo.Instance.gold;
    }

    void OnClickClose()
    {
        if (coroutineDelayHide != null)
        {
            StopCoroutine(coroutineDelayHide);
        }
        // The 0.2 s delay matches the 0.2 s tweens, so the hall opens as they finish.
        coroutineDelayHide = StartCoroutine(CloseDelay());
        LeanTween.move(transform.Find("Top").GetComponent<RectTransform>(), new Vector3(0, 114, 0), 0.2f).setFrom(new Vector3(0, 0, 0));
        // For alpha, the x of setFrom is the start value, so these fade from 1 to 0.
        LeanTween.alpha(transform.Find("Top").GetComponent<RectTransform>(), 0f, 0.2f).setFrom(new Vector3(1, 0, 0));

        LeanTween.move(transform.Find("right/btn").GetComponent<RectTransform>(), new Vector3(180, 0, 0), 0.2f).setFrom(new Vector3(-153, 0, 0));
        LeanTween.alpha(transform.Find("right/btn").GetComponent<RectTransform>(), 0f, 0.2f).setFrom(new Vector3(1, 0, 0));

        LeanTween.alpha(transform.Find("bg").GetComponent<RectTransform>(), 0f, 0.2f).setFrom(new Vector3(1, 0, 0));
    }

    IEnumerator CloseDelay()
    {
        yield return new WaitForSeconds(0.2f);
        WindowManager.CreateWindow("ui", "hall", typeof(WinHall), transform, WindowManager.WindowLayer.NormalUI);
    }

    private void sendInfo(int id, long m_itemid, int m_itemnum, STORE_TYPE storetype)
    {
        PB_ShopBuy_Request request = new PB_ShopBuy_Request();
        // The store type value is sent as the shop type, so skins go as 3 and horses as 2.
        request.shoptype = (int)storetype;
        request.itemid = m_itemid;
        request.itemnum = m_itemnum;
        Main.gameClient.SendPacket(NetPacket.NewPBPacket(id, request));
    }

    public void setMenuButton(bool isfushi, bool isfashi, bool iszuoqi, bool isbiaoqing)
    {
        // The "yes" child of each tab marks it as selected.
        fushi.transform.Find("yes").gameObject.SetActive(isfushi);
        fashi.transform.Find("yes").gameObject.SetActive(isfashi);
        zuoqi.transform.Find("yes").gameObject.SetActive(iszuoqi);
        biaoqing.transform.Find("yes").gameObject.SetActive(isbiaoqing);
    }

    private void showItemNum(int num, int count)
    {
        // num is the owned count and count is the number of listed entries.
        haveitemnumtext1.text = "" + num;
        haveitemnumtext3.text = "" + count;

    }
    void LateUpdate()
    {
        // Runs after Update, so rotation uses this frame's touch state.
        TouchMoveModelRight();
    }
    /// <summary>
    /// 触摸右侧3D模型
    /// </summary>
    void TouchMoveModelRight()
    {
        // Only a single touch rotates; two or more fingers are ignored.
        if (Input.touchCount != 1)
            return;
        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            // Began and Canceled reset the anchor so a new drag does not jump.
            touchX = Input.mousePosition.x;
        }
        if (Input.GetTouch(0).phase == TouchPhase.Canceled)
        {
            touchX = Input.mousePosition.x;
        }
        if (Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            RaycastHit hit;

            Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            // The anchor moves only when the ray hits something; a miss keeps the old anchor for
            // the next Moved frame.
            if (Physics.Raycast(ray, out hit))
            {
                Logger.Log(hit.transform.name);
                float posX = 0;
                posX = Input.mousePosition.x;
                if (hit.transform.name == "right" && platform)
                {
                    var roleRoomObj = platform.GetChild(0);
                    if (roleRoomObj)
                    {
                        // Rotates the platform's first child about y by the pointer travel, so
                        // dragging 30 px right turns it by -30 degrees.
                        roleRoomObj.localEulerAngles = new Vector3(roleRoomObj.localEulerAngles.x, roleRoomObj.localEulerAngles.y + (touchX - posX), roleRoomObj.localEulerAngles.z);
                    }
                }
                touchX = posX;
            }
        }
    }

    float SaveListViewShopScreenPosY;
    float itemRectH;
    IEnumerator ShowVisibleItem()
    {
        // Entry height is measured from the template at child 0.
        itemRectH = list_view_shop.GetChild(0).gameObject.GetComponent<RectTransform>().rect.size.y;
        float scrollRectH = scroll.gameObject.GetComponent<RectTransform>().rect.size.y;
        while (IsRunShowVisibleItem)
        {
            Vector3 listViewShopScreenPos = UICamera.WorldToScreenPoint(list_view_shop.position);
            float posy = SaveListViewShopScreenPosY - listViewShopScreenPos.y;
            // Frames where the list moved less than 10 screen pixels since the last pass are
            // skipped, except on the first pass.
            if (posy < 10 && posy > -10 && !isInitVisible)
            {
                yield return null;
                continue;
            }
            if (isInitVisible)
            {
                isInitVisible = false;
            }
            Vector3 scrollPos = UICamera.WorldToScreenPoint(scroll.position);
            // Reads children 1 and 4, so the list must hold at least five children when this runs.
            Logger.Log("ceshi scroll.position=" + scroll.position + ",list_view_shop.position=" + list_view_shop.position + ",list_view_shop.GetChild(1)=" + list_view_shop.GetChild(1).position + ",list_view_shop.GetChild(4)=" + list_view_shop.GetChild(4).position + ",scrollRectH=" + scrollRectH + ",itemRectH=" + itemRectH);
            for (int i = 1; i < list_view_shop.childCount; i++)
            {
                Transform item = list_view_shop.GetChild(i);
                Vector3 itemPos = UICamera.WorldToScreenPoint(item.position);

                // An entry is hidden when its world y is above the absolute scroll y or more than
                // 2 units below the scroll y; otherwise it is shown.
                if (item.position.y > Mathf.Abs(scroll.position.y) || item.position.y < scroll.position.y - 2)
                {
                    item.gameObject.SetActive(false);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }
            }
            SaveListViewShopScreenPosY = listViewShopScreenPos.y;
        }

    }
    /// <summary>
    /// Detaches each render texture from its camera before releasing and destroying it, then
    /// destroys the camera object; destroyed cameras are skipped and the map is emptied.
    /// </summary>
    private void ClearRoleCameras()
    {
        foreach (Transform cam in roleCameraDic.Values)
        {
            if (cam == null)
                continue;
            Camera camera = cam.GetComponent<Camera>();
            RenderTexture rt = camera.targetTexture;
            camera.targetTexture = null;
            if (rt != null)
            {
                rt.Release();
                Destroy(rt);
            }
            Destroy(cam.gameObject);
        }
        roleCameraDic.Clear();
    }

    void OnDestroy()
    {
        // Frees the cameras and textures first, then undoes Start: perspective camera, loop
        // stopped, root destroyed, handlers removed, and the "ridecharacter" bundle and unused
        // assets unloaded.
        ClearRoleCameras();
        UICamera.orthographic = false;
        IsRunShowVisibleItem = false;
        if (store_role_obj)
            GameObject.Destroy(store_role_obj);
        if (Coroutine_ShowVisibleItem != null)
        {
            StopCoroutine(Coroutine_ShowVisibleItem);
        }

        UnRegisterReturnEvent();
        AssetBundles.AssetBundleManager.UnloadAssetBundle("ridecharacter");
        Resources.UnloadUnusedAssets();
    }
}
