/*
 * Shows a network-latency readout, a millisecond text plus one of four signal icons, refreshed
 * from Update. During a battle the latency comes from Battle.GameBattle's ping fields and is
 * sampled every 0.1 s. Elsewhere a UnityEngine.Ping to ip is reissued and read every 3 s. A
 * latency above 4000 ms closes the active client, and CreateWIFI builds the widget asynchronously
 * and attaches this component.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

class WinNetDelay : MWindow
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently created indicator.
    /// </summary>
    public static WinNetDelay Instance = null;

    public bool isPing = false;
    public Transform myTran;

    public GameObject wifi_good;
    public GameObject wifi_normal;
    public GameObject wifi_poor;
    public GameObject wifi_not;
    public Text txt_ping;
    public string ip;
    public RectTransform UI_effect_wifi;

    /// <summary>
    /// 网络类型
    /// </summary>
    public string[] networker = new string[]
    {
        "不可用",
        "3G/4G",
        "WIFI",
    };

    /// <summary>
    /// Outstanding Ping to ip; it is replaced only once it reports isDone.
    /// </summary>
    Ping ping;
    /// <summary>
    /// Starts at -10 so the first Update passes the throttle at once.
    /// </summary>
    private float lasttime = -10;
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        myTran = transform;
        txt_ping = myTran.Find("txt_ping").GetComponent<Text>();
        wifi_good = myTran.Find("wifi_good").gameObject;
        wifi_normal = myTran.Find("wifi_normal").gameObject;
        wifi_poor = myTran.Find("wifi_poor").gameObject;
        wifi_not = myTran.Find("wifi_not").gameObject;
        // All icons stay hidden until the first Update picks one.
        wifi_good.SetActive(false);
        wifi_normal.SetActive(false);
        wifi_poor.SetActive(false);
        wifi_not.SetActive(false);

        UI_effect_wifi = transform.Find("UI_effect_wifi").GetComponent<RectTransform>();
        UI_effect_wifi.gameObject.SetActive(false);
    }

    //网络状态文本
    public string getNetWorkTxt()
    {
        // Maps Unity's reachability onto the networker labels, falling back to index 0 for any
        // other value.
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                return networker[0];
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return networker[1];
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return networker[2];
        }

        return networker[0];
    }
    void Update()
    {
        float now= Time.realtimeSinceStartup;
        // Throttle: runs every 0.1 s while a battle exists, otherwise every 3 s.
        if (now < lasttime + ( Battle.GameBattle.Instance!=null? 0.1f : 3))
            return;
        lasttime = Time.realtimeSinceStartup;
        // Kept as the shown value when no finished result is available.
        long delay = 30;
        if (Battle.GameBattle.Instance != null)
        {
            delay = Battle.GameBattle.Instance.pingtime;
            if (!Battle.GameBattle.Instance.pingreturned)
            {
                // An unanswered battle ping counts its elapsed time: with pingtime 80 and a send
                // 0.5 s ago, timeout is 500, so 500 ms is shown.
                long timeout = (long)((Time.realtimeSinceStartup - Battle.GameBattle.Instance.pingsendtime) * 1000);
                if (timeout > delay)
                    delay = timeout;
            }
        }
        else
        {
            // Read the finished ping before starting the next one, so each Ping is sampled once.
            if (ping != null && ping.isDone)
                delay = ping.time;
            if(ping==null|| ping.isDone)
                ping = new Ping(ip);
        }
        // Negative values, such as a failed ping's -1, fall to the timeout branch below.
        if (delay>-1)
        {
            txt_ping.text = (delay) + "ms";
            // Bands: under 100 good, 100–199 normal, 200–999 poor, 1000 and above none; 150 lights
            // wifi_normal.
            if (delay < 100)
            {
                wifi_good.SetActive(true);
                wifi_normal.SetActive(false);
                wifi_poor.SetActive(false);
                wifi_not.SetActive(false);
            }
            else if (delay < 200)
            {
                wifi_good.SetActive(false);
                wifi_normal.SetActive(true);
                wifi_poor.SetActive(false);
                wifi_not.SetActive(false);
            }
            else if (delay < 1000)
            {
                wifi_good.SetActive(false);
                wifi_normal.SetActive(false);
                wifi_poor.SetActive(true);
                wifi_not.SetActive(false);
            }
            else
            {
                wifi_good.SetActive(false);
                wifi_normal.SetActive(false);
                wifi_poor.SetActive(false);
                wifi_not.SetActive(true);
            }
            // Past 4000 ms the battle client is closed if a battle exists, otherwise the main game
            // client.
            if (delay > 4000)
            {
                if (Battle.GameBattle.Instance != null)
                {
                    if (Battle.GameBattle.Instance.battleClient != null)
                    {
                        Battle.GameBattle.Instance.battleClient.Close();
                    }
                }
                else
                {
                    if (Main.gameClient != null)
                        Main.gameClient.Close();
                }
            }

            // Only the instance named battle_wifi shows the warning effect, from 200 ms upward.
            if (transform.name.Equals("battle_wifi"))
            {
                if (delay < 200)
                {
                    UI_effect_wifi.gameObject.SetActive(false);
                }
                else
                {
                    UI_effect_wifi.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // Shows the timeout text with the no-signal icon.
            txt_ping.text = "超时";
            wifi_good.SetActive(false);
            wifi_normal.SetActive(false);
            wifi_poor.SetActive(false);
            wifi_not.SetActive(true);
        }

    }

    /// <summary>
    /// 创建wifi小图标
    /// </summary>
    /// <param name="ip">需要Ping的服务器IP</param>
    ///<param name="parent">所属父对象</param>
    ///<param name="pos">位置</param>
    public static void CreateWIFI(string ip,Transform parent,Vector3 pos,string tranname = "wifi",bool isbg = true)
    {
        // Keeps only the host part of "host:port", since Ping is given the host alone.
        if(ip.Contains(":"))
        {
            ip = ip.Split(':')[0];
        }

        // Runs on Main's coroutine, so the load continues regardless of the caller's lifetime.
        Main.Instance.StartCoroutine(
                BundleLoader.LoadAssetAsync("ui", "wifi",
                delegate (UnityEngine.Object obj)
                {
                    GameObject wifi = GameObject.Instantiate(obj as GameObject);
                    if (wifi)
                    {
                        wifi.name = tranname;
                        wifi.transform.SetParent(parent, false);
                        wifi.transform.localPosition = pos;
                        // With isbg false the root Image is disabled, leaving only icons and text.
                        if (!isbg)
                        {
                            Image img = wifi.transform.GetComponent<Image>();
                            if (img)
                                img.enabled = false;
                        }
                        // ip is assigned before Start and the first Update can run, so the first
                        // Ping uses it.
                        WinNetDelay delay = wifi.AddComponent<WinNetDelay>();
                        delay.ip = ip;
                    }
                })
            );
    }
}
