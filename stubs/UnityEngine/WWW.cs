// Stand-in for the Unity engine: WWW and WWWForm over HttpClient (and file:// reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.ConvertAll(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
    }

    // GAME_HOSTS_LOOPBACK=1: every http(s) request goes to 127.0.0.1, keeping the port and the path
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        volatile bool done;
        byte[] data = new byte[0];
        string err;
        long total = -1, received;
        AssetBundle bundle;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(() => Fetch(form));
        }
        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public float progress => done ? 1f : total > 0 ? (float)received / total : 0f;
        public string error => done ? err : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public AssetBundle assetBundle
        {
            get
            {
                if (!done || err != null) return null;
                if (bundle != null) return bundle;
                string path = LocalPath(url);
                if (path == null) { path = Path.Combine(Path.GetTempPath(), "www-" + Guid.NewGuid().ToString("N")); File.WriteAllBytes(path, data); }
                return bundle = AssetBundle.LoadFromFile(path);
            }
        }
        public void Dispose() { if (!done) cts.Cancel(); }
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s ?? "");
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s ?? "");

        static string LocalPath(string u) => u.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(u).LocalPath : null;

        async Task Fetch(WWWForm form)
        {
            try
            {
                string local = LocalPath(url);
                if (local != null) { data = await File.ReadAllBytesAsync(local, cts.Token); return; }
                var uri = new Uri(url);
                var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (Environment.GetEnvironmentVariable("GAME_HOSTS_LOOPBACK") == "1" && (uri.Scheme == "http" || uri.Scheme == "https"))
                    req.RequestUri = new UriBuilder(uri) { Host = "127.0.0.1" }.Uri;
                if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                foreach (var h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                foreach (var h in resp.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                total = resp.Content.Headers.ContentLength ?? -1;
                using var stream = await resp.Content.ReadAsStreamAsync(cts.Token);
                var ms = new MemoryStream();
                var buf = new byte[16384];
                int n;
                while ((n = await stream.ReadAsync(buf, 0, buf.Length, cts.Token)) > 0) { ms.Write(buf, 0, n); received += n; }
                data = ms.ToArray();
                if (!resp.IsSuccessStatusCode) err = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (Exception e)
            {
                err = e is OperationCanceledException ? "Request aborted" : e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message;
                if (string.IsNullOrEmpty(err)) err = "Unknown error";
            }
            finally { done = true; }
        }
    }
}
