/*
 * Passes game requests through to ChannelSDK and routes SDK callbacks back into the game. The
 * static constructor sets ChannelSDK.Callback to OnSdkMessage. C# runs it before the first use of
 * any Interface member, so callbacks arrive only after the game has touched Interface at least
 * once. OnSdkMessage maps a method name to one of the four SDKListener delegate fields that game
 * code assigns. SDKUserData turns role fields into a JSON object string.
 */
using System;

// 游戏与渠道 SDK 之间的桥 (手机上是原生插件, 这里交给 ChannelSDK)
public static class Interface
{
    static Interface()
    {
        ChannelSDK.Callback = OnSdkMessage;
    }

    public static string Dispatch(string method, string param = "")
    {
        return ChannelSDK.Dispatch(method, param);
    }

    /// <summary>
    /// Trims and lowercases before comparing, so " TRUE " gives true; null and any other text give
    /// false.
    /// </summary>
    public static bool stringToBool(string value)
    {
        return value != null && value.Trim().ToLower() == "true";
    }

    //SDK 的回调转给 SDKListener
    private static void OnSdkMessage(string method, string param)
    {
        Action<string> handler = null;
        switch (method)
        {
            case "AccountLoginSuccess": handler = SDKListener.AccountLoginSuccessHandler; break;
            case "AccountLoginFailed": handler = SDKListener.AccountLoginFailedHandler; break;
            case "AccountLoginOut": handler = SDKListener.AccountLoginOutHandler; break;
            case "SwitchAccount": handler = SDKListener.SwitchAccountHandler; break;
        }
        // Unknown method names and handlers the game never assigned are dropped without error.
        if (handler != null)
            handler(param);
    }
}

public static class SDKListener
{
    public static Action<string> AccountLoginSuccessHandler;
    public static Action<string> AccountLoginFailedHandler;
    public static Action<string> AccountLoginOutHandler;
    public static Action<string> SwitchAccountHandler;
}

public class SDKUserData
{
    public string sceneType;
    public int roleId;
    public string roleName;

    public string toJson()
    {
        LitJson.JsonData data = new LitJson.JsonData();
        data["sceneType"] = sceneType;
        data["roleId"] = roleId;
        data["roleName"] = roleName;
        return data.ToJson();
    }
}
