// Stand-in for the game's web hosts, each a small HTTP/1.1 server on 127.0.0.1 (the engine stand-in's WWW sends
// every request to 127.0.0.1, keeping the port):
//   update-server.example:40000  /update/checkupdates.php → version JSON built from www/update/<resVersion>/;
//                                /update/<resVersion>/<path> → that file; /update/app/<name>.apk → the app package
//   notice.example:36000         /uploads/<file> → www/notice/<file>
//   api.service.example:36000    POST /api/event (recorded) and POST /api/pay (an order, as the game's order service answers)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>A pay order created by /api/pay.</summary>
    public class PayOrder
    {
        public string Serial, AppOrderId, UserId, ItemId, ServerId, Subject, Description, Amount;
        public Dictionary<string, string> Form;
        public long Time;
    }

    public static class WebHosts
    {
        public const int UpdatePort = 40000;
        public const int NoticeApiPort = 36000;

        // ---- settings a test can change ----
        /// <summary>Versions announced by checkupdates; null = the ones of www/update/version.json.</summary>
        public static string AppVersion, ResVersion;
        /// <summary>An error text for checkupdates to announce (null = none, or the file's "error").</summary>
        public static string UpdateError;
        /// <summary>The update host refuses connections (unreachable).</summary>
        public static bool UpdateOffline { get { return update.Offline; } set { update.Offline = value; } }
        /// <summary>The notice and api host (port 36000) refuses connections.</summary>
        public static bool NoticeApiOffline { get { return noticeApi.Offline; } set { noticeApi.Offline = value; } }

        // ---- what the hosts received ----
        static readonly List<Dictionary<string, string>> events = new List<Dictionary<string, string>>();
        static readonly List<PayOrder> orders = new List<PayOrder>();
        /// <summary>The analytics events received by /api/event (form fields), oldest first.</summary>
        public static Dictionary<string, string>[] Events { get { lock (events) return events.ToArray(); } }
        /// <summary>The orders created by /api/pay, oldest first.</summary>
        public static PayOrder[] Orders { get { lock (orders) return orders.ToArray(); } }
        public static void ClearRecords()
        {
            lock (events) events.Clear();
            lock (orders) orders.Clear();
        }

        /// <summary>Back to the defaults: versions of version.json, no error, hosts reachable, no records.</summary>
        public static void ResetSettings()
        {
            AppVersion = ResVersion = UpdateError = null;
            UpdateOffline = NoticeApiOffline = false;
            ClearRecords();
        }

        static readonly HttpHost update = new HttpHost(UpdatePort, RouteUpdate);
        static readonly HttpHost noticeApi = new HttpHost(NoticeApiPort, RouteNoticeApi);
        static int orderCount;

        public static void Start()
        {
            update.Start();
            noticeApi.Start();
        }

        public static void Stop()
        {
            update.Stop();
            noticeApi.Stop();
        }

        // ---- update host ----

        static string UpdateDir { get { return Path.Combine(Paths.Www, "update"); } }

        /// <summary>The version JSON (ServerVersion): versions from the settings, files (size, MD5) from www/update/&lt;resVersion&gt;/.</summary>
        public static JObject VersionJson()
        {
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(UpdateDir, "version.json")));
            string app = AppVersion ?? (string)settings["appVersion"];
            string res = ResVersion ?? (string)settings["resVersion"];
            var files = new JArray();
            string dir = Path.Combine(UpdateDir, res);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(dir, f).Replace('\\', '/');
                    if (rel == "checkversion.json")
                        continue;
                    files.Add(new JObject { ["path"] = rel, ["size"] = new FileInfo(f).Length, ["hash"] = Md5(File.ReadAllBytes(f)) });
                }
            }
            var v = new JObject
            {
                ["appVersion"] = app,
                ["resVersion"] = res,
                ["appURL"] = (string)settings["appURL"] ?? "http://update-server.example:40000/update/app/paomaquandi.apk",
                ["resBaseURL"] = "update",
                ["downloadServer"] = "http://update-server.example:" + UpdatePort,
                ["files"] = files,
            };
            string error = UpdateError ?? (string)settings["error"];
            if (error != null)
                v["error"] = error;
            return v;
        }

        public static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
        }

        static HttpResponse RouteUpdate(HttpRequest req)
        {
            if (req.Path == "/update/checkupdates.php")
            {
                StandIns.Log("[update-host] checkupdates channel=" + req.Query("channel") + " platform=" + req.Query("platform"));
                return HttpResponse.Json(VersionJson().ToString(Newtonsoft.Json.Formatting.None));
            }
            // The .apk route answers with a short UTF-8 text body under the Android package
            // content type, not an installable app package as a real update host would serve, so a
            // client that downloads it gets only that text.
            if (req.Path.StartsWith("/update/app/") && req.Path.EndsWith(".apk"))
                return new HttpResponse(200, "application/vnd.android.package-archive", Encoding.UTF8.GetBytes("stand-in app package " + req.Path));
            if (req.Path.StartsWith("/update/"))
            {
                string rel = req.Path.Substring("/update/".Length);
                string[] parts = rel.Split('/');
                if (parts.Length >= 2 && parts[1] == "checkversion.json" && parts.Length == 2)
                {
                    // the last file of a resource update: the version it brought, cached by the client
                    var v = VersionJson();
                    v["resVersion"] = parts[0];
                    return HttpResponse.Json(v.ToString(Newtonsoft.Json.Formatting.None));
                }
                return ServeFile(UpdateDir, rel);
            }
            return HttpResponse.NotFound();
        }

        static HttpResponse ServeFile(string dir, string rel)
        {
            string full = Path.GetFullPath(Path.Combine(dir, rel));
            if (!full.StartsWith(Path.GetFullPath(dir) + Path.DirectorySeparatorChar) || !File.Exists(full))
                return HttpResponse.NotFound();
            string type = full.EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream";
            return new HttpResponse(200, type, File.ReadAllBytes(full));
        }

        // ---- notice and api host ----

        static HttpResponse RouteNoticeApi(HttpRequest req)
        {
            if (req.Path.StartsWith("/uploads/"))
                return ServeFile(Path.Combine(Paths.Www, "notice"), req.Path.Substring("/uploads/".Length));
            if (req.Path == "/api/event")
            {
                var form = req.Form();
                lock (events) events.Add(form);
                StandIns.Log("[api-host] event " + Get(form, "event_key") + " " + Get(form, "label"));
                return HttpResponse.Json("{\"code\":0}");
            }
            if (req.Path == "/api/pay")
                return HttpResponse.Json(Pay(req.Form()).ToString(Newtonsoft.Json.Formatting.None));
            return HttpResponse.NotFound();
        }

        static string Get(Dictionary<string, string> form, string key)
        {
            string v;
            return form.TryGetValue(key, out v) ? v : "";
        }

        /// <summary>An order for a recharge pack: the token must be a logged-in role's, the pack and amount those of dynamic_act_charge.</summary>
        static JObject Pay(Dictionary<string, string> form)
        {
            string token = Get(form, "access_token"), user = Get(form, "app_user_id"), item = Get(form, "item_id");
            var game = StandIns.Game;
            RoleData role = null;
            Config.RechargeItem pack = null;
            if (game != null)
            {
                lock (game.Lock)
                {
                    role = game.Roles.Values.FirstOrDefault(r => r.AccessToken != null && r.AccessToken == token);
                    pack = game.Tables.Recharge.FirstOrDefault(x => x.id.ToString() == item);
                }
            }
            decimal amount;
            if (role == null || role.Id.ToString() != user)
                return new JObject { ["code"] = 1001, ["msg"] = "access_token无效" };
            if (pack == null || !decimal.TryParse(Get(form, "amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount != pack.rmb)
                return new JObject { ["code"] = 1002, ["msg"] = "商品或金额错误" };
            int n = System.Threading.Interlocked.Increment(ref orderCount);
            var order = new PayOrder
            {
                Serial = "SP" + DateTime.Now.ToString("yyyyMMddHHmmss") + n.ToString("D4"),
                AppOrderId = Get(form, "server_id") + "_" + user + "_" + item + "_" + GameServer.Now + "_" + n,
                UserId = user,
                ItemId = item,
                ServerId = Get(form, "server_id"),
                Subject = Get(form, "app_subject"),
                Description = Get(form, "app_description"),
                Amount = amount.ToString("0.00", CultureInfo.InvariantCulture),
                Form = form,
                Time = GameServer.Now,
            };
            lock (orders) orders.Add(order);
            StandIns.Log("[api-host] pay order " + order.Serial + " item " + item + " amount " + order.Amount);
            return new JObject
            {
                ["code"] = 0,
                ["data"] = new JObject
                {
                    ["serial"] = order.Serial,
                    ["notify_url"] = "http://api.service.example:" + NoticeApiPort + "/api/notify",
                    ["amount"] = order.Amount,
                    ["cost"] = order.Amount,
                    ["app_order_id"] = order.AppOrderId,
                    ["app_user_id"] = user,
                    ["app_subject"] = order.Subject,
                    ["app_description"] = order.Description,
                    ["app_ext1"] = item,
                    ["app_ext2"] = order.ServerId,
                },
            };
        }
    }

    public class HttpRequest
    {
        public string Method, Path, QueryString = "";
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Query(string key)
        {
            string v;
            return ParseUrlEncoded(QueryString).TryGetValue(key, out v) ? v : null;
        }

        /// <summary>The posted form: urlencoded or multipart/form-data (as WWWForm sends either).</summary>
        public Dictionary<string, string> Form()
        {
            string type;
            Headers.TryGetValue("Content-Type", out type);
            type = type ?? "";
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                return ParseMultipart(type);
            return ParseUrlEncoded(Encoding.UTF8.GetString(Body));
        }

        public static Dictionary<string, string> ParseUrlEncoded(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (string pair in s.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                d[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return d;
        }

        Dictionary<string, string> ParseMultipart(string type)
        {
            var d = new Dictionary<string, string>();
            string boundary = type.Split(';').Select(x => x.Trim()).Where(x => x.StartsWith("boundary=")).Select(x => x.Substring(9).Trim('"')).FirstOrDefault();
            if (boundary == null)
                return d;
            string text = Encoding.UTF8.GetString(Body);
            foreach (string part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0) continue;
                string head = part.Substring(0, split);
                int n = head.IndexOf("name=");
                if (n < 0) continue;
                string name = head.Substring(n + 5).Split(';', '\r', '\n')[0].Trim().Trim('"');
                string value = part.Substring(split + 4);
                if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                d[name] = value;
            }
            return d;
        }
    }

    public class HttpResponse
    {
        public int Status;
        public string ContentType;
        public byte[] Body;

        public HttpResponse(int status, string contentType, byte[] body)
        {
            Status = status;
            ContentType = contentType;
            Body = body;
        }

        public static HttpResponse Json(string json) { return new HttpResponse(200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json)); }
        public static HttpResponse NotFound() { return new HttpResponse(404, "text/plain", Encoding.UTF8.GetBytes("not found")); }
    }

    /// <summary>A minimal HTTP/1.1 server on 127.0.0.1:port: one request per connection, then close.</summary>
    public class HttpHost
    {
        readonly int port;
        readonly Func<HttpRequest, HttpResponse> route;
        TcpListener listener;
        bool running, offline;

        public HttpHost(int port, Func<HttpRequest, HttpResponse> route)
        {
            this.port = port;
            this.route = route;
        }

        public bool Offline
        {
            get { return offline; }
            set
            {
                lock (this)
                {
                    offline = value;
                    if (running) { Close(); if (!offline) Open(); }
                }
            }
        }

        public void Start()
        {
            lock (this)
            {
                running = true;
                if (!offline) Open();
            }
        }

        public void Stop()
        {
            lock (this)
            {
                running = false;
                Close();
            }
        }

        void Open()
        {
            if (listener != null) return;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var l = listener;
            Task.Run(() => AcceptLoop(l));
            StandIns.Log("[web-host] listening on 127.0.0.1:" + port);
        }

        void Close()
        {
            if (listener == null) return;
            listener.Stop();
            listener = null;
        }

        async Task AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try { c = await l.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(c));
            }
        }

        void Handle(TcpClient c)
        {
            using (c)
            {
                try
                {
                    var stream = c.GetStream();
                    var req = Read(stream);
                    if (req == null) return;
                    HttpResponse resp;
                    try { resp = route(req); }
                    catch (Exception e)
                    {
                        StandIns.Log("[web-host] " + req.Path + ": " + e);
                        resp = new HttpResponse(500, "text/plain", Encoding.UTF8.GetBytes("error"));
                    }
                    string reason = resp.Status == 200 ? "OK" : resp.Status == 404 ? "Not Found" : "Error";
                    string head = "HTTP/1.1 " + resp.Status + " " + reason + "\r\nContent-Type: " + resp.ContentType +
                                  "\r\nContent-Length: " + resp.Body.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] h = Encoding.ASCII.GetBytes(head);
                    stream.Write(h, 0, h.Length);
                    if (req.Method != "HEAD")
                        stream.Write(resp.Body, 0, resp.Body.Length);
                    stream.Flush();
                }
                catch (Exception e)
                {
                    StandIns.Log("[web-host] connection: " + e.Message);
                }
            }
        }

        static HttpRequest Read(Stream s)
        {
            string line = ReadLine(s);
            if (string.IsNullOrEmpty(line)) return null;
            string[] first = line.Split(' ');
            if (first.Length < 2) return null;
            var req = new HttpRequest { Method = first[0].ToUpperInvariant() };
            string target = first[1];
            if (target.StartsWith("http://") || target.StartsWith("https://"))   // absolute form (a proxy-style request)
            {
                int slash = target.IndexOf('/', target.IndexOf("//") + 2);
                target = slash < 0 ? "/" : target.Substring(slash);
            }
            int q = target.IndexOf('?');
            req.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            req.QueryString = q < 0 ? "" : target.Substring(q + 1);
            while (!string.IsNullOrEmpty(line = ReadLine(s)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) req.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string v;
            var body = new MemoryStream();
            if (req.Headers.TryGetValue("Transfer-Encoding", out v) && v.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                while (true)
                {
                    int size = Convert.ToInt32(ReadLine(s).Split(';')[0].Trim(), 16);
                    if (size == 0) { while (!string.IsNullOrEmpty(ReadLine(s))) { } break; }
                    CopyExactly(s, body, size);
                    ReadLine(s);
                }
            }
            else if (req.Headers.TryGetValue("Content-Length", out v))
                CopyExactly(s, body, int.Parse(v));
            req.Body = body.ToArray();
            return req;
        }

        static void CopyExactly(Stream s, Stream to, int count)
        {
            var buf = new byte[count];
            s.ReadExactly(buf, 0, count);
            to.Write(buf, 0, count);
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (b == '\n') break;
                if (b != '\r') sb.Append((char)b);
            }
            return sb.ToString();
        }
    }
}
