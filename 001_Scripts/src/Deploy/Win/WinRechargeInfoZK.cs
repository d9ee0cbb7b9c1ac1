/*
 * Detail window for the week-card recharge item. InitInfo shows the price and two numbered notes
 * and binds close and buy. Buy follows the same order flow as the diamond window, paying through
 * WinRecharge.DoPayItem on code 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;

//周卡购买类
public class WinRechargeInfoZK : Window {
    // Use this for initialization
    void Start() { }

    public void InitInfo(Config.RechargeItem item) {
        //取消
        Button btn_close = transform.Find("bg/close").GetComponent<Button>();
        btn_close.onClick.RemoveAllListeners();
        btn_close.onClick.AddListener(OnClickClose);

        //购买
        Button btn_buy = transform.Find("bg/buy").GetComponent<Button>();
        btn_buy.onClick.RemoveAllListeners();
        btn_buy.onClick.AddListener(() => OnClickBuyItem(item));

        //价格
        btn_buy.transform.Find("money").GetComponent<Text>().text = "￥" + item.rmb;

        //描述
        transform.Find("bg/list/temp0/note").GetComponent<Text>().text = "1." + item.describe2 + "\n2." + item.describe3;
    }
    
    //点击取消
    void OnClickClose() {
        Destroy(gameObject);
    }

    //点击购买物品
    void OnClickBuyItem(Config.RechargeItem item) {
        
        // On a network error the window stays open. Once a response is parsed, the window closes
        // whether or not the order was created.
        ApiRequest.SendCreateOrderRequest(new RechargeData(item), (WWW www, LitJson.JsonData json) => {
            if (!www.isDone || www.error != null) {
                WindowManager.ShowTip("提示", "网络错误！", 2);
                return;
            }
            RechargeOrderInfo info = new RechargeOrderInfo(json);
            if (info.code == 0) {
                WindowManager.ShowTip("提示", "创建订单成功！", 2);
                WinRecharge.DoPayItem(info);
            }
            else {
                WindowManager.ShowTip("提示", "创建订单失败！code=" + info.code, 2);
            }

            OnClickClose();
        });
    }

    void OnDestroy() { }
}
