/*
 * Shows a detail popup for one bag item. InitInfo fills in the title, owned count, icon and
 * description from the config entry; for items whose canuse is 0 it also wires a quantity selector
 * and a use button that sends a use request to the server. The field num holds the chosen
 * quantity, shared by the buttons and UpdatePageInfo. InitInfo must be called after creation
 * (WinBag does this from the CreateWindow callback), because it is also where the server reply
 * handler and the item change listener are registered, and OnDestroy removes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Messenger;

public class WinBagUse : Window
{
    private Config.ObjectPic save_item;
    private long num;

    private Transform bottom;
    private InputField Inputnum;
    private Text note_text;
    private Text won_num;
    /// <summary>
    /// Rich text template; {0} is filled with the current owned count.
    /// </summary>
    private string won_num_str = "已拥有：<color=#fffc00>{0}</color>";

    private Messenger.Listener listener = new Messenger.Listener();

    void Start()
    {
    }

    /// <summary>
    /// item is dereferenced right away, so it must not be null. Clearing the listeners before
    /// adding them keeps each button from firing twice if InitInfo is called again.
    /// </summary>
    public void InitInfo(Config.ObjectPic item)
    {
        save_item = item;
        Button close_btn = transform.Find("bg/top/close").GetComponent<Button>();
        close_btn.onClick.RemoveAllListeners();
        close_btn.onClick.AddListener(OnClickClose);

        Text title = transform.Find("bg/top/title").GetComponent<Text>();
        title.text = "" + save_item.name;

        bottom = transform.Find("bg/bottom/bg");
        string num_str = string.Format(won_num_str, Model.User.Current.CurrentRole.packageinfo.GetItemCount(save_item.id));
        won_num = transform.Find("bg/bottom/own").GetComponent<Text>();
        won_num.text = num_str;

        Image icon = transform.Find("bg/center/icon").GetComponent<Image>();
        // The config's icon file name, minus ".png", is passed to ChangeSprite under "guard".
        ChangeSprite("guard", ("" + save_item.objecticon).Replace(".png", ""), icon);
        note_text = transform.Find("bg/center/note").GetComponent<Text>();
        // Only canuse 0 gets the quantity controls; any other value shows the plain description
        // and hides the bottom panel.
        if (save_item.canuse == 0)
        {
            Button reduce = transform.Find("bg/bottom/bg/reduce").GetComponent<Button>();
            reduce.onClick.RemoveAllListeners();
            reduce.onClick.AddListener(OnClickReduce);

            Button add = transform.Find("bg/bottom/bg/add").GetComponent<Button>();
            add.onClick.RemoveAllListeners();
            add.onClick.AddListener(OnClickAdd);

            Button num_max = transform.Find("bg/bottom/bg/max").GetComponent<Button>();
            num_max.onClick.RemoveAllListeners();
            num_max.onClick.AddListener(OnClickMax);

            Button use = transform.Find("bg/bottom/bg/use").GetComponent<Button>();
            use.onClick.RemoveAllListeners();
            use.onClick.AddListener(OnClickUseBag);

            Inputnum = transform.Find("bg/bottom/bg/Inputnum").GetComponent<InputField>();

            num = 1;
            UpdatePageInfo(num);
            bottom.gameObject.SetActive(true);
        }
        else
        {
            note_text.text = "" + save_item.describe;
            bottom.gameObject.SetActive(false);
        }

        RegisterReturnEvent();
    }

    /// <summary>
    /// Lowers the quantity, never below 1.
    /// </summary>
    void OnClickReduce()
    {
        if (num <= 1)
        {
            num = 1;
        }
        else
        {
            num--;
        }
        UpdatePageInfo(num);
    }

    /// <summary>
    /// Clamps to the owned count. With 5 owned and num 5 it stays 5; with num 7 (after items were
    /// consumed elsewhere) it drops to 5; with 0 or 1 owned it becomes 1.
    /// </summary>
    void OnClickAdd()
    {
        long max_num = Model.User.Current.CurrentRole.packageinfo.GetItemCount(save_item.id);
        if (max_num <= 1)
        {
            num = 1;
        }
        else
        {
            if (num < max_num)
            {
                num++;
            }
            if (num > max_num)
            {
                num = max_num;
            }
        }
        UpdatePageInfo(num);
    }

    /// <summary>
    /// With nothing owned, num becomes 1, so the later use click fails the count check and shows
    /// the shortage tip.
    /// </summary>
    void OnClickMax()
    {
        long max_num = Model.User.Current.CurrentRole.packageinfo.GetItemCount(save_item.id);
        num = max_num;
        if (num < 1)
        {
            num = 1;
        }
        UpdatePageInfo(num);
    }

    /// <summary>
    /// The parameter shadows the field. The description acts as a format string with {0} as the
    /// quantity, and a format error is only logged. num changes only through the buttons, because
    /// the input field is written here but never read back.
    /// </summary>
    void UpdatePageInfo(long num)
    {
        if (Inputnum)
        {
            Inputnum.text = "" + num;
        }
        if (save_item != null)
        {
            if (save_item.canuse == 0)
            {
                if (note_text)
                {
                    try
                    {
                        note_text.text = string.Format("" + save_item.describe, num);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex.Message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Owned count is checked again at click time; the shortage tip lasts 2 s.
    /// </summary>
    void OnClickUseBag()
    {
        long max_num = Model.User.Current.CurrentRole.packageinfo.GetItemCount(save_item.id);
        if (max_num < num)
        {
            if (save_item != null)
            {
                WindowManager.ShowTip("提示", save_item.name + " 不足！", 2);
            }
            else
            {
                WindowManager.ShowTip("提示", "消耗品不足！", 2);
            }
        }
        else
        {
            SendUseBagItem(save_item.id, num);
        }
    }

    void OnClickClose()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Refreshes only the owned label for the matching item; num is not re-clamped here.
    /// </summary>
    private void RecvBagItemChangeNotify(long itemid, long itemnum, long dlt)
    {
        if (save_item != null)
        {
            if (save_item.id == itemid)
            {
                if (won_num)
                {
                    string num_str = string.Format(won_num_str, Model.User.Current.CurrentRole.packageinfo.GetItemCount(save_item.id));
                    won_num.text = num_str;
                }
            }
        }
    }

    /// <summary>
    /// The reply handler is keyed by message id, so the removal in UnRegisterReturnEvent drops
    /// whatever handler sits under that id.
    /// </summary>
    private void RegisterReturnEvent()
    {
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_USEITEM_RESPONSE, RecvUseBagItem);
        listener.AddListener<long, long, long>("MainRoleItemChange".ToString(), (itemid, itemnum, dlt) => { RecvBagItemChangeNotify(itemid, itemnum, dlt); });
    }

    private void UnRegisterReturnEvent()
    {
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_USEITEM_RESPONSE);
        listener.RemoveAllListener();
    }

    private void SendUseBagItem(long m_itemid, long m_itemnum)
    {
        PBMessage.PB_ItemBase useItemBase = new PBMessage.PB_ItemBase() { objid = m_itemid, objnum = m_itemnum };
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_USEITEM_REQUEST, useItemBase));
    }

    /// <summary>
    /// A nonzero errcode shows the error-config tip for 5 s and stops; otherwise a success tip
    /// shows for 2 s.
    /// </summary>
    private void RecvUseBagItem(Net.NetPacket packet)
    {
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5);
            return;
        }
        PBMessage.PB_ItemBase useItemBase = packet.DecodePB<PBMessage.PB_ItemBase>();
        if (save_item != null)
        {
            WindowManager.ShowTip("提示", "使用 " + save_item.name + " 成功！", 2);
        }
        else
        {
            WindowManager.ShowTip("提示", "使用道具成功！", 2);
        }
    }

    /// <summary>
    /// Runs on every destruction, including the close button, so the handler and listener never
    /// outlive the window.
    /// </summary>
    void OnDestroy()
    {
        UnRegisterReturnEvent();
    }
}
