/*
 * Builds payment-order and analytics requests and sends them over HTTP with Unity's WWW, parsing
 * the JSON replies with LitJson. RechargeData fills the order fields from the current role and a
 * recharge config item. SendCreateOrderRequest posts those fields to the "pay" path and keeps
 * IsPaying true while the request is in flight. RechargeOrderInfo turns the JSON reply into fields
 * and can render them back as an array or a JSON string. Every request goes through the SendHttp
 * coroutine started on Main.Instance. That coroutine polls until the request is done or timed out,
 * then hands the callback the WWW and either the parsed JSON or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Every field is text and is sent unchanged as a form field by SendCreateOrderRequest.
/// </summary>
public class RechargeData
{
    public string access_token;
    /*
	平台登录返回的accessToken,充值验证网关需要此accessToken来获取用户ID

	 */
    public string app_user_id;
    /*
	 *用户标识 
	 */
    public string amount;
    /*
	 * 充值金额 充值金额（单位（元）四舍五入保留2位小数）
	 */
    public string app_subject;
    /*
	 *商品名称
	 */
    public string app_description;
    /*
	 *商品描述，商品描述，用户支付时可以显示，请使用简短语言描述您的商品，告知支付用户 
	 */
    public string plat_os;
    /*
	 *操作系统平台，安卓ANDROID,IOS,H5(h5游戏)OTHER，分别对应手机类型 
	 */
    public string account_id;
    /*
	 * 角色账号
        如果平台是H5，必须传账号字段，根据账户多少来收分成即扣率
	 */
    public string role_name;
    /*
	 *角色名称 角色名称 
	 */
    public string item_id;
    /*
	 *商品唯一标识 商品唯一标识，参与充值数据上报 
	 */
	public RechargeData(Config.RechargeItem item)
	{
		// Prefixing string.Empty converts each value to text, and a null value becomes an empty
		// string. The amount is the item's rmb value as text, with no rounding or formatting
		// applied here.
		access_token = string.Empty + Model.User.Current.CurrentRole.accesstoken;
		app_user_id = string.Empty + Model.User.Current.CurrentRole.user_id;
		amount = string.Empty + item.rmb;
		app_subject = item.name;
		app_description =  item.describe1;
		// The platform is fixed to "ANDROID" whatever the running device is.
		plat_os = "ANDROID";
		// account_id carries the same user id as app_user_id.
		account_id = string.Empty + Model.User.Current.CurrentRole.user_id;
		role_name = string.Empty + Model.User.Current.CurrentRole.name;
		item_id = string.Empty + item.id;
	}
}

public class RechargeOrderInfo
{ 
	/*
	 返回结果码 返回结果码，成功返回0，失败返回详见
	 */
	public int code;
	/*
	 * 平台订单号 CP可以不用做任何处理，等玩家充值成功后，平台会每10s后去回调渠道方的通知
	 */
	public string serial;
	/*
	 * 平台回调CP方充值情况通知地址 平台每10秒后会将订单情况同步CP服务器进行充值操作即元宝入金 
	 */
	public string notify_url;
	
	/*
	 * 充值金额 充值金额（单位（元）四舍五入保留2位小数）
	 */
	public string amount;
	/*
	 *CP支付给平台金额，结算的费用 
	 */
	public string cost;
	
	/*
	 * 应用订单号 游戏平台自定义的订单号，便于两个平台之前订单核对  
	 */
	public string app_order_id;
	/*
	 * 用户标识  
	 */
	public string app_user_id;
	
	/*
        * 商品名称
		*/
	public string app_subject;
	/*
        * 商品描述，商品描述，用户支付时可以显示，请使用简短语言描述您的商品，告知支付用户
		*/
	public string app_description;
    /*
        * 扩展字段1
		 * 扩展字段会在服务器通知时带回，长度限制128字符 
		*/
	public string app_ext1;
	/*
        * 扩展字段2
		 * 扩展字段会在服务器通知时带回，长度限制128字符 
		*/
	public string app_ext2;


	/// <summary>
	/// A null reply sets code to -1 and leaves every other field null. Otherwise code comes from
	/// the "code" entry. A code that fails to parse is logged and treated as 0, so the data block
	/// is still read. Fields are filled only when code is 0.
	/// </summary>
	public RechargeOrderInfo(JsonData hh)
	{
		if(hh == null)
		{
			code = -1;
			Debug.LogError("错误 订单json 为 null ！");
			return;
		}
		int c = 0;
		try
		{
			// The entry is converted to text before parsing, so both a JSON number 0 and a JSON
			// string "0" give 0.
			c = int.Parse(string.Empty + hh["code"]);
		}catch(Exception e)
		{
            Debug.LogError("错误 string 转 int 失败 ！" + e.Message);
            c = 0;
		}
		code = c;
		if(c == 0)
		{
            object temp = null;
            // Each data entry is copied as text only when it is non-null. Otherwise the field
            // keeps its default of null.
            temp = hh["data"]["serial"];
            if (temp != null)
			    serial = temp.ToString();
            temp = hh["data"]["notify_url"];
            if (temp != null)
			    notify_url = temp.ToString();
            temp = hh["data"]["amount"];
            if (temp != null)
			amount = temp.ToString();
            temp = hh["data"]["cost"];
            if (temp != null)
			    cost = temp.ToString();
            temp = hh["data"]["app_order_id"];
            if (temp != null)
			    app_order_id = temp.ToString();
            temp = hh["data"]["app_user_id"];
            if (temp != null)
			    app_user_id = temp.ToString();
            temp = hh["data"]["app_subject"];
            if (temp != null)
                app_subject = temp.ToString();
            temp = hh["data"]["app_description"];
            if (temp != null)
                app_description = temp.ToString();
            temp = hh["data"]["app_ext1"];
            if (temp != null)
			    app_ext1 = temp.ToString();
            temp = hh["data"]["app_ext2"];
            if (temp != null)
			    app_ext2 = temp.ToString();
		}
	}

	/// <summary>
	/// Returns the ten data fields in a fixed order from serial to app_ext2. The result code is not
	/// included.
	/// </summary>
	public string[] ToStringArray()
	{
		return new string[10]{serial , notify_url , amount , cost , app_order_id , app_user_id, app_subject , app_description , app_ext1, app_ext2};
	}

	/// <summary>
	/// Writes the same ten fields under their own names. The result code is not included.
	/// </summary>
	public string ToStringJSON()
	{
		JsonData hh = new JsonData();
		hh["serial"] = serial;
		hh["notify_url"] = notify_url;
		hh["amount"] = amount;
		hh["cost"] = cost;
		hh["app_order_id"] = app_order_id;
		hh["app_user_id"] = app_user_id;
		hh["app_subject"] = app_subject;
		hh["app_description"] = app_description;
		hh["app_ext1"] = app_ext1;
		hh["app_ext2"] = app_ext2;
		return hh.ToJson();
	}
}

public class ApiRequest {

    /// <summary>
    /// 正式服baseurl
    /// </summary>
    public const string ApiBasePath = "http://api.service.example:36000/api/";

    /// <summary>
    /// 低采样上报请求的概率
    /// </summary>
    public const float lowrate = 0.01f;

    /// <summary>
    /// 发送请求
    /// </summary>
    /// <param name="path">the request api path</param>
    /// <param name="form">the form fields</param>
    /// <param name="callBack">the callback methord</param>
    private static IEnumerator SendHttp(string path, WWWForm form, Action<WWW, JsonData> callBack, float timeout = 8f)
    {
        // The path is appended with no separator, so the trailing slash of the base path supplies
        // it (for example "pay").
        string url = string.Format("{0}{1}", ApiBasePath, path);
        WWW www = null;
        if (form == null)
        {
            www = new WWW(url);
        }
        else
        {
            www = new WWW(url, form);
        }

        // The timeout uses Time.time, which is scaled game time, so the wait stretches or pauses
        // with Time.timeScale. Example: an 8-second timeout started at time 100 gives up at 108 if
        // the request is not done. The callback then gets null JSON while isDone is still false.
        float timeoutime = Time.time + timeout;
        while (Time.time < timeoutime && !www.isDone)
        {
            yield return null;
        }

        // Without a callback the reply is never read, but the request itself still runs.
        if (callBack == null)
            yield break;

        // The reply is parsed only when the request finished without an error. A parse failure is
        // logged and the callback gets null. Because the callback runs inside the try block, an
        // exception thrown by the callback also leads to a second call with null.
        if (www.isDone && www.error == null)
        {
            try
            {
                var js = www.text;
                var json = JsonMapper.ToObject(js);
                callBack(www, json);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("ApiRequest Error:{0}", e
                    );
                callBack(www, null);
            }
        }
        else
        {
            callBack(www, null);
        }
    }

    /// <summary>
    /// GET and POST both use a fixed 8-second timeout.
    /// </summary>
    public static void Get(string path, Action<WWW, JsonData> callBack)
    {
        Main.Instance.StartCoroutine(SendHttp(path, null, callBack, 8f));
    }


    public static void PostForm(string path, WWWForm form, Action<WWW, JsonData> callBack)
    {
        Main.Instance.StartCoroutine(SendHttp(path, form, callBack, 8f));
    }


    /// <summary>
    /// Set to true before the order is posted and back to false in the wrapper callback. The
    /// wrapper runs on success, error and timeout alike, because it is never null.
    /// </summary>
    public static bool IsPaying = false;

    /// <summary>
    /// 购买，创建订单
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callBack"></param>
    public static void SendCreateOrderRequest( RechargeData data, Action<WWW, JsonData> callBack)
    {
        IsPaying = true;
        WWWForm form = new WWWForm();
        form.AddField("access_token", data.access_token);
        form.AddField("app_user_id", data.app_user_id);
        form.AddField("amount", data.amount);
        form.AddField("app_subject",data.app_subject);
        form.AddField("app_description", data.app_description);
        form.AddField("plat_os", data.plat_os);
        form.AddField("account_id",  data.account_id);
        form.AddField("role_name", data.role_name);
        form.AddField("item_id", data.item_id);
		form.AddField("server_id", Main.Instance.serverInfo.id);

        PostForm("pay", form, (www, json) =>
        {
            IsPaying = false;
            if (callBack != null)
                callBack(www, json);
        });
    }
    /// <summary>
    /// 发送打点
    /// </summary>
    /// <param name="key"></param>
    /// <param name="label"></param>
    /// <param name="data"></param>
    /// <param name="rate"></param>
    public static void SendEvent(string key, string label, Dictionary<string, string> data = null, float rate = 1f)
    {
        // Sampling: Random.Range(0f, 1f) includes both ends, so a rate of 1 always sends. With
        // lowrate (0.01) about one event in a hundred is sent.
        if (UnityEngine.Random.Range(0f, 1f) > rate)
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        form.AddField("user_id", Main.MyUserId.ToString());
        form.AddField("event_key", key);
        form.AddField("label", label);
        form.AddField("game_id", "GAME_ID_PLACEHOLDER");
        if (data != null)
        {
            // The optional data dictionary becomes a flat JSON object in event_data. With no
            // dictionary the field is left out.
            var ext = new JsonData();
            var enumr = data.GetEnumerator();
            while (enumr.MoveNext())
            {
                ext[enumr.Current.Key] = enumr.Current.Value;
            }
            form.AddField("event_data", ext.ToJson());
        }
        // No callback is passed, so the reply is never read.
        PostForm("event", form, null);
     }
}
