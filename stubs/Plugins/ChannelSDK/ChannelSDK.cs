// Stand-in for the channel SDK (the platform's sign-in and billing): not rebuilt, only what the game's Interface asks of it.
// Settings: GAME_SDK_CHANNEL names the channel (default "_test_"); GAME_SDK_LOGIN=1 turns SDK sign-in on.
// Billing answers unpaid: an order is recorded and nothing is paid. Only a test's own call sets TestPaid; then the
// order is paid and PaidNotify hears of it, as the platform's notify reaches the game's order service.
using System;
using System.Collections.Generic;

public static class ChannelSDK
{
    // (method, payload): the SDK's messages back to the game, as the native SDK sends them to Unity
    public static Action<string, string> Callback;
    public static readonly List<string> Orders = new List<string>();
    public static readonly List<string> Calls = new List<string>();
    public static bool TestPaid;
    public static Action<string> PaidNotify;

    public static string Channel
    {
        get { return Environment.GetEnvironmentVariable("GAME_SDK_CHANNEL") ?? "_test_"; }
    }

    public static bool LoginEnabled
    {
        get { return Environment.GetEnvironmentVariable("GAME_SDK_LOGIN") == "1"; }
    }

    public static string Dispatch(string method, string param)
    {
        Calls.Add(method + " " + param);
        switch (method)
        {
            case "GetSdkChannel":
                return Channel;
            case "Login":
                if (!LoginEnabled)
                    return "false";
                Send("AccountLoginSuccess", "sdk-" + Environment.UserName + "|" + Channel);
                return "true";
            case "SwitchAccount":
                Send("SwitchAccount", "");
                return "true";
            case "sdkExit":
            case "restart":
                UnityEngine.Application.Quit();
                return "true";
            case "ReCharge":
                Orders.Add(param);
                if (!TestPaid)
                    return "false";
                if (PaidNotify != null)
                    PaidNotify(param);
                return "true";
            case "Install":
                return "false";
            default:
                return "";
        }
    }

    private static void Send(string method, string payload)
    {
        if (Callback != null)
            Callback(method, payload);
    }
}
