/*
 * Detail window for one diamond recharge item. InitInfo fills the title, price, note and icon and
 * binds the buttons. The buy button requests an order from the server and passes a successful
 * order to WinRecharge.DoPayItem.
 */
using UnityEngine;
using UnityEngine.UI;

//钻石购买类
public class WinRechargeInfoBS : Window {
    // Use this for initialization
    void Start() { }

    public void InitInfo(Config.RechargeItem item) {
        //填充数据
        transform.Find("bg/tittle").GetComponent<Text>().text = "" + item.name;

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
        bool isHaveItem = WinRecharge.IsHaveItem(item.id);
        // Items already bought show describe3 and the others show describe2, using the same
        // purchase check as the shop grid.
        transform.Find("bg/show/note").GetComponent<Text>().text = "" + (isHaveItem ? item.describe3 : item.describe2);

        //图片
        if (item.type == 0) {
        }
        else if (item.type == 1) {
            ChangeSprite("diamondpic", ("" + item.icon).Replace(".png", ""), transform.Find("bg/show/bg/icon").GetComponent<Image>());
        }
    }

    //点击取消
    void OnClickClose() {
        Destroy(gameObject);
    }

    //点击购买物品
    void OnClickBuyItem(Config.RechargeItem item) {
        // A network failure shows a tip and leaves the window open. Any parsed response, success
        // or non-zero code, closes the window after its tip.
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
