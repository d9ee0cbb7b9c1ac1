// Stand-in for the Unity engine: Application, Time, Input, Debug, PlayerPrefs, JsonUtility, settings and small services.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's runtime services in-process, with fixed screen and network values, a
    /// one-frame key queue, optional file logging, and PlayerPrefs and device id kept under
    /// persistentDataPath.
    /// </summary>
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum ShadowmaskMode { Shadowmask, DistanceShadowmask }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public static class Application
    {
        internal static string m_DataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets"), m_PersistentDataPath = Path.GetTempPath();
        internal static bool quitRequested;
        public static string dataPath => m_DataPath;
        public static string persistentDataPath => m_PersistentDataPath;
        public static string streamingAssetsPath => Path.Combine(m_DataPath, "StreamingAssets");
        /// <summary>
        /// Always reports a LAN connection, unlike Unity, which queries the device.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only logs and sets quitRequested instead of closing the player as Unity does.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit()"); quitRequested = true; }
        public static AsyncOperation LoadLevelAsync(string levelName) => Assets.LoadSceneAsync(levelName, false);
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => Assets.LoadSceneAsync(levelName, true);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280x720, whereas Unity reports the real screen size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        static string id;
        internal static void Reset() => id = null;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                // Unlike Unity's hardware-derived id, this comes from UNITY_DEVICE_ID, else a
                // device_id file, else a new GUID written there.
                id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                if (string.IsNullOrEmpty(id))
                {
                    var f = Path.Combine(Application.persistentDataPath, "device_id");
                    try { id = File.Exists(f) ? File.ReadAllText(f).Trim() : null; } catch { }
                    if (string.IsNullOrEmpty(id)) { id = Guid.NewGuid().ToString("N"); try { File.WriteAllText(f, id); } catch { } }
                }
                return id;
            }
        }
    }

    public static class QualitySettings
    {
        static int level;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, 5);
        /// <summary>
        /// applyExpensiveChanges is ignored, and levels clamp to 0–5 rather than to the project's
        /// configured quality levels.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int vSyncCount { get; set; } = 1;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ShadowmaskMode shadowmaskMode { get; set; } = ShadowmaskMode.Shadowmask;
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static float shadowDistance { get; set; } = 40f;
        internal static void Reset() { level = 3; antiAliasing = 0; masterTextureLimit = 0; vSyncCount = 1; shadowResolution = ShadowResolution.Medium; shadowmaskMode = ShadowmaskMode.Shadowmask; realtimeReflectionProbes = true; shadowDistance = 40f; }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double t, ft;
        public static float time { get => (float)t; internal set => t = value; }
        internal static double timeD { get => t; set => t = value; }
        public static float fixedTime { get => (float)ft; internal set => ft = value; }
        internal static double fixedTimeD { get => ft; set => ft = value; }
        public static float deltaTime { get; internal set; } = 0.02f;
        /// <summary>
        /// Defaults to 0.05 s, while Unity's default fixed timestep is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.05f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        internal static void Reset() { t = 0; ft = 0; frameCount = 0; deltaTime = 0.02f; fixedDeltaTime = 0.05f; }
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        static readonly List<KeyCode> queued = new List<KeyCode>();
        public static Vector3 mousePosition { get; internal set; } = new Vector3(640, 360, 0);
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => default;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        internal static void Press(KeyCode key) { lock (queued) queued.Add(key); }
        /// <summary>
        /// A queued key is down and held for exactly one frame and up on the next, e.g. Press(A),
        /// NewFrame makes GetKey(A) true and a second NewFrame leaves only GetKeyUp(A), whereas
        /// Unity keeps a key held until release.
        /// </summary>
        internal static void NewFrame()
        {
            up.Clear(); up.UnionWith(held); held.Clear(); down.Clear();
            lock (queued) { down.UnionWith(queued); queued.Clear(); }
            up.ExceptWith(down);
            held.UnionWith(down);
        }
        internal static void Reset() { down.Clear(); up.Clear(); held.Clear(); lock (queued) queued.Clear(); mousePosition = new Vector3(640, 360, 0); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
    }

    public interface ILogger
    {
        void LogFormat(LogType logType, string format, params object[] args);
    }

    public static class Debug
    {
        sealed class UnityLogger : ILogger
        {
            public void LogFormat(LogType logType, string format, params object[] args) => Write(logType, Format(format, args));
        }
        static readonly object gate = new object();
        static StreamWriter file;
        static readonly bool toStderr = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        public static ILogger unityLogger { get; } = new UnityLogger();

        internal static void OpenLog(string path)
        {
            lock (gate)
            {
                file?.Dispose(); file = null;
                try { file = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite), new UTF8Encoding(false)) { AutoFlush = true }; }
                catch (Exception e) { Console.Error.WriteLine("Player.log: " + e.Message); }
            }
        }
        static string Format(string format, object[] args)
        {
            try { return string.Format(format, args); } catch (FormatException) { return format + " " + string.Join(", ", args ?? new object[0]); }
        }
        static void Write(LogType type, string text)
        {
            string line = type == LogType.Log ? text : type + ": " + text;
            lock (gate)
            {
                // Lines reach only a file opened by OpenLog and stderr when UNITY_LOG is 1, or
                // else are dropped, unlike Unity's Player.log.
                file?.WriteLine(line);
                if (toStderr) Console.Error.WriteLine(line);
            }
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString());
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string[]> Data
        {
            get
            {
                if (data != null) return data;
                try { data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) : null; }
                catch (Exception e) { Debug.LogException(e); }
                return data ??= new Dictionary<string, string[]>();
            }
        }
        internal static void Reset() => data = null;
        /// <summary>
        /// Every set rewrites the JSON file, whereas Unity defers writing until Save or quit.
        /// </summary>
        static void Set(string key, string type, string value) { Data[key] = new[] { type, value }; Save(); }
        static string Get(string key, string type) => Data.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, "i", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s", value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => int.TryParse(Get(key, "i"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => float.TryParse(Get(key, "f"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "s") ?? defaultValue;
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            try { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
        };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public sealed class Ping
    {
        volatile bool done;
        int ms = -1;
        public bool isDone => done;
        public int time => done ? ms : -1;
        public Ping(string address)
        {
            Task.Run(() => { try { ms = Measure(address); } catch { ms = -1; } done = true; });
        }
        static int Measure(string address)
        {
            if (!IPAddress.TryParse(address, out var ipa)) return -1;
            if (IPAddress.IsLoopback(ipa))
            {
                using var s = new Socket(ipa.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                s.Bind(new IPEndPoint(ipa, 0));
                s.ReceiveTimeout = 2000;
                var sw = Stopwatch.StartNew();
                // Loopback times a UDP datagram sent to the socket itself, not the ICMP echo
                // Unity's Ping sends.
                s.SendTo(new byte[32], s.LocalEndPoint);
                var buf = new byte[64];
                s.Receive(buf);
                return (int)Math.Round(sw.Elapsed.TotalMilliseconds);
            }
            using var p = new System.Net.NetworkInformation.Ping();
            var r = p.Send(ipa, 2000);
            return r.Status == System.Net.NetworkInformation.IPStatus.Success ? (int)r.RoundtripTime : -1;
        }
    }

    public class TextEditor
    {
        internal static string clipboard = "";
        public string text = "";
        public void OnFocus() { }
        public void SelectAll() { }
        public void Copy() => clipboard = text ?? "";
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        /// <summary>
        /// Returns default without reaching Java, while Unity calls the Java method on Android.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
