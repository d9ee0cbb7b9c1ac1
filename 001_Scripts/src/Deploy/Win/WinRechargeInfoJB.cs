/*
 * Gold exchange window that spends jewels in whole multiples of the price of ChargeGiveItem 1,
 * each multiple giving that item's number of gold. Start sets up the buttons and one unit, and the
 * reduce, add and max buttons change diamondnum. Buy sends a shop exchange request; its response
 * handler is registered in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Message;
using Config;
using Model;
//金币购买类
public class WinRechargeInfoJB : Window
{
    InputField Inputnum;

    /// <summary>
    /// Jewel cost of the current order. Every handler keeps it a multiple of price and at least one
    /// price; units = diamondnum / price and gold = number * units.
    /// </summary>
    long diamondnum;
    private ChargeGiveItem chargeGiveItem;

    Text money_text;
    Text gold_num_text;
    // Use this for initialization
    void Start()
    {
        //基础配置
        chargeGiveItem =  ChargeGiveItem.GetItem(1);

        //取消
        Button btn_backGo = transform.Find("bg/top/close").GetComponent<Button>();
        btn_backGo.onClick.RemoveAllListeners();
        btn_backGo.onClick.AddListener(OnClickClose);
        
        //购买
        Button btn_buy = transform.Find("bg/bottom/buy").GetComponent<Button>();
        btn_buy.onClick.RemoveAllListeners();
        btn_buy.onClick.AddListener(OnClickBuyItem);

        //价格
        money_text = btn_buy.transform.Find("money").GetComponent<Text>();
        money_text.text = "" + chargeGiveItem.price;

        Inputnum = transform.Find("bg/bottom/Inputnum").GetComponent<InputField>();
        //InputField
        Button btn_reduce = transform.Find("bg/bottom/reduce").GetComponent<Button>();
        btn_reduce.onClick.RemoveAllListeners();
        btn_reduce.onClick.AddListener(OnClickReduce);

        Button btn_add = transform.Find("bg/bottom/add").GetComponent<Button>();
        btn_add.onClick.RemoveAllListeners();
        btn_add.onClick.AddListener(OnClickAdd);

        Button btn_max = transform.Find("bg/bottom/max").GetComponent<Button>();
        btn_max.onClick.RemoveAllListeners();
        btn_max.onClick.AddListener(OnClickMax);
        
        gold_num_text = transform.Find("bg/center/gold/num").GetComponent<Text>();
        gold_num_text.text = "" + chargeGiveItem.number;

        //填充数据       
        diamondnum = chargeGiveItem.price;
        Inputnum.text = "" + diamondnum / chargeGiveItem.price;
        gold_num_text.text = "" + chargeGiveItem.number * (diamondnum / chargeGiveItem.price);
        money_text.text = "" + diamondnum;

        RegisterReturnEvent();
    }

    //点击取消
    void OnClickClose()
    {
        Destroy(gameObject);
    }

    //点击购买
    void OnClickBuyItem()
    {
        // Rechecks the balance at buy time, since it may have dropped after the amount was chosen.
        if (PlayerInfo.Instance.jewel < diamondnum)
        {
            WindowManager.ShowTip("提示", "宝石数量不足！", 2);
            return;
        }
        // Exchange id 1 matches the config item read in Start, and the count sent is the number of
        // units.
        sendBuyItem(1, diamondnum / chargeGiveItem.price);
    }

    //点击减号
    void OnClickReduce()
    {
        // Never goes below one unit: at one unit, diamondnum is reset to one price.
        long diamond = diamondnum / chargeGiveItem.price;
        if (diamond <= 1) {
            diamondnum = chargeGiveItem.price;
        }
        else {
            diamondnum -= chargeGiveItem.price;
        }
        Inputnum.text = "" + diamondnum / chargeGiveItem.price;

        gold_num_text.text = "" + chargeGiveItem.number * (diamondnum / chargeGiveItem.price);

        money_text.text = "" + diamondnum;
    }

    //点击加号
    void OnClickAdd()
    {
        // Adds a unit only if the balance covers it; otherwise the labels are redrawn with the
        // same values.
        if (diamondnum + chargeGiveItem.price <= PlayerInfo.Instance.jewel)
        {
            diamondnum += chargeGiveItem.price;
        }
        Inputnum.text = "" + diamondnum / chargeGiveItem.price;
        gold_num_text.text = "" + chargeGiveItem.number * (diamondnum / chargeGiveItem.price);
        money_text.text = "" + diamondnum;
    }

    //点击最大数量
    void OnClickMax()
    {
        // Rounds the balance down to whole units, with a minimum of one. Example with price 10: 37
        // jewels give 30 (3 units), while 5 jewels give 10, which buy then refuses.
        diamondnum = PlayerInfo.Instance.jewel / chargeGiveItem.price * chargeGiveItem.price;
        if (diamondnum < chargeGiveItem.price ) {
            diamondnum = chargeGiveItem.price;
        }
        Inputnum.text = "" + diamondnum / chargeGiveItem.price;
        gold_num_text.text = "" + chargeGiveItem.number * (diamondnum / chargeGiveItem.price);

        money_text.text = "" + diamondnum;

    }

    void sendBuyItem(long m_itemid, long m_itemnum)
    {
        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_SHOPEXCHANGE_REQUEST, new PBMessage.PB_ShopExchange
        {
            exchangeid = m_itemid,
            itemNum = m_itemnum
        }));
    }

    void RegisterReturnEvent()
    {
        Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_SHOPEXCHANGE_RESPONSE, RecvBuyGold);
    }
    void UnRegisterReturnEvent()
    {
        Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_SHOPEXCHANGE_RESPONSE);
    }

    void RecvBuyGold(Net.NetPacket packet)
    {
        // A non-zero error code is shown as a coded tip; success shows a plain tip.
        if (packet.errcode != 0)
        {
            WindowManager.ShowTip((int)packet.errcode, 5);
            return;
        }
        WindowManager.ShowTip("提示", "购买金币成功", 2);
    }

    void OnDestroy()
    {
        UnRegisterReturnEvent();
    }
}
