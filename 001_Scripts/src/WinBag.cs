/*
 * Bag window that lists every configured item whose screen is 1 or 2 as a clone of a template row
 * under grid. Rows are created once and then only shown or hidden by owned count and the current
 * tab. Each row is named after its item id, which UpdateItemInfo and ShowBag(type) use to find it
 * again. Start wires the buttons, fills the gold and jewel labels, builds the rows and registers
 * Messenger listeners that refresh currency labels and changed rows. message_tips appears when no
 * row is visible, and clicking a row opens WinBagUse for that item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Messenger;

public class WinBag : Window
{
    /// <summary>
    /// Tab filter used by SetItemVisible: ALL shows any owned item, ITEMS only screen 1, GIFTS only
    /// screen 2.
    /// </summary>
    public enum ITEM_TYPE : int
    {
        ALL = 0,
        ITEMS = 1,
        GIFTS = 2,

    }

    /// <summary>
    /// Read by SetItemVisible, so it must be set before rows are built or refreshed.
    /// </summary>
    private ITEM_TYPE curr_item_type;

    private Button allMenuBtn;
    private Button itemsMenuBtn;
    private Button giftsMenuBtn;
    private Text gold_num;
    private Text diamond_num;

    private Transform grid;
    private Transform item_clone;
    private Transform message_tips;

    private Messenger.Listener listener = new Messenger.Listener();
    
    /// <summary>
    /// Starts on ALL without calling setMenuButton, so the tab markers keep whatever state the
    /// prefab has.
    /// </summary>
    void Start()
    {        
        allMenuBtn = transform.Find("Left/stat/ToggleGroup/all").GetComponent<Button>();
        allMenuBtn.onClick.RemoveAllListeners();
        allMenuBtn.onClick.AddListener(() => { OnClickAllMenu(); });

        itemsMenuBtn = transform.Find("Left/stat/ToggleGroup/items").GetComponent<Button>();
        itemsMenuBtn.onClick.RemoveAllListeners();
        itemsMenuBtn.onClick.AddListener(() => { OnClickItemsMenu(); });

        giftsMenuBtn = transform.Find("Left/stat/ToggleGroup/gifts").GetComponent<Button>();
        giftsMenuBtn.onClick.RemoveAllListeners();
        giftsMenuBtn.onClick.AddListener(() => { OnClickGiftsMenu(); });
        
        Button close_btn = transform.Find("Top/Close").GetComponent<Button>();
        close_btn.onClick.RemoveAllListeners();
        close_btn.onClick.AddListener(() => { OnClickClose(); });

        Button gold_btn = transform.Find("Top/money").GetComponent<Button>();
        gold_btn.onClick.RemoveAllListeners();
        gold_btn.onClick.AddListener(() => { OnClickBuyGold(); });
        gold_num = gold_btn.transform.Find("number").GetComponent<Text>();
        gold_num.text = "" + Model.PlayerInfo.Instance.gold;

        Button diamond_btn = transform.Find("Top/diamond").GetComponent<Button>();
        diamond_btn.onClick.RemoveAllListeners();
        diamond_btn.onClick.AddListener(() => { OnClickRecharge(); });
        diamond_num = diamond_btn.transform.Find("num").GetComponent<Text>();
        diamond_num.text = "" + Model.PlayerInfo.Instance.jewel;

        grid = transform.Find("Mid/bg/scroll/grid");
        item_clone = grid.Find("temp");

        message_tips = transform.Find("message_tips");

        curr_item_type = ITEM_TYPE.ALL;
        ShowBag();
        RegisterReturnEvent();
    }

    void OnClickBuyGold()
    {
        // Opens the gold window in NormalUI without closing the bag.
        WindowManager.CreateWindow("ui", "rechargeinfo_jb", typeof(WinRechargeInfoJB), null, WindowManager.WindowLayer.NormalUI, null);
    }

    void OnClickRecharge()
    {
        // The callback receives the added WinRecharge component and initialises it after it has
        // been parented.
        WindowManager.CreateWindow("ui", "recharge", typeof(WinRecharge), null, WindowManager.WindowLayer.NormalUI,
            (UnityEngine.Object  obj)=> {
                WinRecharge winrecharge = obj as WinRecharge;
                winrecharge.InitInfo(false);
            });
    }

    private void RegisterReturnEvent()
    {
        listener.AddListener<PBMessage.PB_Package_Change_Notify>("MainRoleGoldChange", RecvChangeGoldNotify);
        listener.AddListener<PBMessage.PB_Package_Change_Notify>("MainRoleJewelChange", RecvChangeJewelNotify);
        // Item changes arrive as item id, new count and delta; only the id is used.
        listener.AddListener<long, long, long>("MainRoleItemChange".ToString(), (itemid, itemnum, dlt) => { RecvBagItemChangeNotify(itemid, itemnum, dlt); });
    }

    private void UnRegisterReturnEvent()
    {
        listener.RemoveAllListener();
    }

    private void RecvChangeGoldNotify(PBMessage.PB_Package_Change_Notify notify)
    {
        //金币同步  
        if (gold_num)
        {
            gold_num.text = "" + Model.PlayerInfo.Instance.gold;
        }
    }

    private void RecvChangeJewelNotify(PBMessage.PB_Package_Change_Notify notify)
    {
        diamond_num.text = "" + Model.PlayerInfo.Instance.jewel;
    }

    /// <summary>
    /// Refreshes just the changed row, then re-checks whether the empty message is needed.
    /// </summary>
    private void RecvBagItemChangeNotify(long itemid, long itemnum, long dlt)
    {
        UpdateItemInfo(itemid);
        ShowMessageTips();
    }

    void OnClickAllMenu()
    {
        curr_item_type = ITEM_TYPE.ALL;
        setMenuButton(true, false, false);
        ShowBag(curr_item_type);
    }

    void OnClickItemsMenu()
    {
        curr_item_type = ITEM_TYPE.ITEMS;
        setMenuButton(false, true, false);
        ShowBag(curr_item_type);
    }

    void OnClickGiftsMenu()
    {
        curr_item_type = ITEM_TYPE.GIFTS;
        setMenuButton(false, false, true);
        ShowBag(curr_item_type);
    }

    /// <summary>
    /// Passing this transform makes CreateWindow destroy the bag only after the hall has loaded, so
    /// the bag stays on screen until then.
    /// </summary>
    void OnClickClose()
    {
        WindowManager.CreateWindow("ui", "hall", typeof(WinHall), transform, WindowManager.WindowLayer.NormalUI, null);
    }
   
    void OnDestroy()
    {
        UnRegisterReturnEvent();
    }

    /// <summary>
    /// Child 0 is the template and is kept. DestroyImmediate is needed because a deferred Destroy
    /// would leave childCount unchanged and the loop would never end. Rows are later found through
    /// grid by id, so each clone is expected under grid.
    /// </summary>
    void ShowBag()
    {
        while (grid.childCount > 1)
        {
            Transform item_grid = grid.GetChild(1);
            if (item_grid)
            {
                DestroyImmediate(item_grid.gameObject);
            }
        }

        foreach (var item in Config.ObjectPic.Configs.Values)
        {
            if (item.screen == 1 || item.screen == 2)
            {
                Transform item_grid = Clone(item_clone, false);
                item_grid.name = "" + item.id;
                SetItemVisible(item_grid, item);
                ShowItemInfo(item_grid, item);
            }
        }
        ShowMessageTips();
    }

    /// <summary>
    /// Does not rebuild anything: it walks the existing rows from index 1, parses each name back to
    /// an id and refreshes it. The filter comes from curr_item_type, which the tab handlers set
    /// just before calling this. A name that does not parse is logged and skipped.
    /// </summary>
    public void ShowBag(ITEM_TYPE type)
    {
        if (grid)
        {
            for (int i = 1; i < grid.childCount; i++)
            {
                Transform item_grid = grid.GetChild(i);
                if (item_grid)
                {
                    long id = 0;
                    try
                    {
                        id = System.Int64.Parse(item_grid.name);
                        UpdateItemInfo(id);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("" + ex.Message);
                    }
                }
            }
        }
        ShowMessageTips();
    }
    
    /// <summary>
    /// The empty message shows exactly when no row is visible.
    /// </summary>
    public void ShowMessageTips()
    {
        message_tips.gameObject.SetActive(!IsItemVisible());
    }

    /// <summary>
    /// Index 0, the template, is skipped. A missing grid counts as visible so the empty message
    /// stays hidden.
    /// </summary>
    public bool IsItemVisible()
    {
        if (grid)
        {
            for (int i = 1; i < grid.childCount; i++)
            {
                Transform item_grid = grid.GetChild(i);
                if (item_grid && item_grid.gameObject.activeSelf)
                {
                    return true;
                }
            }
        }
        else
        {
            Debug.LogError("IsItemVisible grid is null!");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing if the item has no row (its screen is not 1 or 2) or no config entry.
    /// </summary>
    public void UpdateItemInfo(long id)
    {
        Transform item_grid = grid.Find("" + id);
        Config.ObjectPic item = Config.ObjectPic.GetItem(id);
        if (item_grid && item != null)
        {
            SetItemVisible(item_grid, item);
            ShowItemInfo(item_grid, item);
        }
    }

    /// <summary>
    /// Example: 3 owned with screen 2 is hidden on ITEMS and shown on GIFTS and ALL; 0 owned is
    /// hidden on every tab.
    /// </summary>
    public void SetItemVisible(Transform tran, Config.ObjectPic item)
    {
        if (tran == null || item == null)
        {
            Debug.LogError("SetItemVisible tran or item is null! ");
            return;
        }

        bool visible = false;
        long num = Model.User.Current.CurrentRole.packageinfo.GetItemCount(item.id);
        if (num <= 0)
        {
            visible = false;
        }
        else
        {
            if (curr_item_type == ITEM_TYPE.ALL)
            {
                visible = true;
            }
            else if (curr_item_type == ITEM_TYPE.ITEMS)
            {
                if (item.screen == 1)
                {
                    visible = true;
                }
                else
                {
                    visible = false;
                }
            }
            else if (curr_item_type == ITEM_TYPE.GIFTS)
            {
                if (item.screen == 2)
                {
                    visible = true;
                }
                else
                {
                    visible = false;
                }
            }
        }
        tran.gameObject.SetActive(visible);
    }

    public void ShowItemInfo(Transform tran, Config.ObjectPic item)
    {
        if (tran == null || item == null)
        {
            return;
        }

        Text name_text = tran.Find("name").GetComponent<Text>();
        name_text.text = "" + item.name;

        Image icon_image = tran.Find("icon").GetComponent<Image>();
        ChangeSprite("guard", ("" + item.objecticon).Replace(".png", ""), icon_image);

        Text num_text = tran.Find("num").GetComponent<Text>();
        num_text.text = "拥有:" + Model.User.Current.CurrentRole.packageinfo.GetItemCount(item.id);

        // Listeners are cleared on every refresh; otherwise each refresh would add another and one
        // click would open several WinBagUse windows.
        Button btn = tran.GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            OnClickItem(tran, item);
        });
    }
    /// <summary>
    /// Turns on the "yes" marker of the chosen tab and turns off the other two.
    /// </summary>
    public void setMenuButton(bool isall, bool items, bool gifts)
    {
        allMenuBtn.transform.Find("yes").gameObject.SetActive(isall);
        itemsMenuBtn.transform.Find("yes").gameObject.SetActive(items);
        giftsMenuBtn.transform.Find("yes").gameObject.SetActive(gifts);
    }
    void OnClickItem(Transform tran, Config.ObjectPic item)
    {
        // Opens the popup over the bag without closing it; InitInfo runs in the callback, after
        // the window has been created and parented.
        WindowManager.CreateWindow("ui", "bag_use", typeof(WinBagUse), null, WindowManager.WindowLayer.NormalUI,
            (UnityEngine.Object obj)=> {
                WinBagUse winbaguse = obj as WinBagUse;
                winbaguse.InitInfo(item);
            });
    }
}
