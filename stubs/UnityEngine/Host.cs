// Stand-in for the Unity engine: the host's side of the player (set-up, frame loop, typed commands standing in for the phone's screen and touch).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Host
{
    public static class Player
    {
        static readonly Stopwatch real = Stopwatch.StartNew();
        static double lastFrame, frameTime;
        static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
        static GameObject pressed;
        static Vector2 pressPos;
        const int FramesAfterInput = 5;

#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void RegisterEncodings() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        public static bool Paced { get; set; } = true;
        public static bool QuitRequested => Application.quitRequested;
        public static string Clipboard => TextEditor.clipboard;

        public static void Setup(string dataPath, string persistentDataPath)
        {
            Engine.Reset();
            Application.m_DataPath = Path.GetFullPath(dataPath);
            persistentDataPath ??= Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(persistentDataPath)) persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player-" + Guid.NewGuid().ToString("N"));
            Application.m_PersistentDataPath = Path.GetFullPath(persistentDataPath);
            Directory.CreateDirectory(Application.m_PersistentDataPath);
            Debug.OpenLog(Path.Combine(Application.m_PersistentDataPath, "Player.log"));
            Application.quitRequested = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); QualitySettings.Reset(); SystemInfo.Reset(); Assets.Reset();
            Random.rng = new System.Random();
            AudioListener.pause = false;
            Screen.sleepTimeout = -2;
            TextEditor.clipboard = "";
            pressed = null;
            while (mainQueue.TryDequeue(out _)) { }
            lastFrame = real.Elapsed.TotalSeconds;
            // UNITY_FRAME_RATE: paced frames per real second (a slow phone); by default one frame per deltaTime
            frameTime = float.TryParse(Environment.GetEnvironmentVariable("UNITY_FRAME_RATE"), NumberStyles.Float, CultureInfo.InvariantCulture, out var rate) && rate > 0 ? 1.0 / rate : 0;
        }

        public static void RunOnMainThread(Action action) => mainQueue.Enqueue(action);

        public static void Frame()
        {
            if (Paced)
            {
                double wait = lastFrame + (frameTime > 0 ? frameTime : Time.deltaTime) - real.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                lastFrame = real.Elapsed.TotalSeconds;
            }
            while (mainQueue.TryDequeue(out var a)) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
            try { Engine.Frame(); } catch (Exception e) { Debug.LogException(e); }
        }

        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        // timeoutSeconds is game time (real time when Paced)
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = Time.timeD + timeoutSeconds;
            while (true)
            {
                if (condition()) return true;
                if (Time.timeD >= end || QuitRequested) return false;
                Frame();
            }
        }

        public static void Loop(TextReader input, TextWriter output)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                try { string l; while ((l = input.ReadLine()) != null) lines.Add(l); } catch (Exception) { }
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "player-input" };
            reader.Start();
            while (!QuitRequested)
            {
                Frame();
                while (!QuitRequested && lines.TryTake(out var line))
                {
                    if (line.Trim().Length == 0) continue;
                    output.Write(Execute(line));
                    output.Flush();
                }
                if (lines.IsCompleted) break;
            }
        }

        // ---------- typed commands ----------
        public static string Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            int sp = line.IndexOf(' ');
            string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant(), args = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "": return "";
                    case "screen": return ScreenText();
                    case "click": return Pointer(args, true, true);
                    case "down": return Pointer(args, true, false);
                    case "up": return Pointer(args, false, true);
                    case "drag": return Drag(args);
                    case "type": return Type(args);
                    case "key":
                        if (!Enum.TryParse<KeyCode>(args, true, out var key)) return $"error: unknown key '{args}'\n";
                        Input.Press(key);
                        Run(FramesAfterInput * Time.deltaTime);
                        return $"ok: key {key}\n";
                    case "wait":
                        if (!float.TryParse(args, NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) return "error: wait SECONDS\n";
                        Run(s);
                        return $"ok: waited {s.ToString(CultureInfo.InvariantCulture)} s\n";
                    case "quit": Application.quitRequested = true; return "ok: quit\n";
                    case "help": return "commands: screen | click PATH [X Y] | down PATH [X Y] | up PATH | drag PATH DX DY | type PATH TEXT | key NAME | wait SECONDS | quit\n";
                    default: return $"error: unknown command '{cmd}'\n";
                }
            }
            catch (Exception e) { Debug.LogException(e); return "error: " + e.Message + "\n"; }
        }

        static string PathOf(GameObject go) => go.transform.m_Parent == null ? go.m_Name : PathOf(go.transform.m_Parent.m_GameObject) + "/" + go.m_Name;
        static IEnumerable<GameObject> ActiveObjects(GameObject go)
        {
            if (!go.activeInHierarchy) yield break;
            yield return go;
            foreach (var ch in go.transform.m_Children.ToArray())
                foreach (var x in ActiveObjects(ch.m_GameObject)) yield return x;
        }
        static List<GameObject> Candidates(string path)
        {
            path = path.Trim().Trim('"').Trim('/');
            // "PATH#N": the N-th (from 1) of the objects PATH names, for rows cloned under one name
            int hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int n))
                return Candidates(path.Substring(0, hash)).Skip(n - 1).Take(n > 0 ? 1 : 0).ToList();
            var all = Engine.roots.ToArray().SelectMany(ActiveObjects).ToList();
            var exact = all.Where(g => PathOf(g) == path).ToList();
            return exact.Count > 0 ? exact : all.Where(g => PathOf(g).EndsWith("/" + path, StringComparison.Ordinal)).ToList();
        }
        static GameObject Resolve(string path, out string error)
        {
            var c = Candidates(path);
            error = c.Count == 1 ? null : c.Count == 0 ? $"error: no active object '{path}'\n"
                : $"error: ambiguous path '{path}': {string.Join(", ", c.Take(8).Select(PathOf))}{(c.Count > 8 ? ", ..." : "")}\n";
            return c.Count == 1 ? c[0] : null;
        }
        // "PATH [n n]": trailing numbers are split off
        static string SplitNumbers(string args, int count, out float[] nums)
        {
            var words = args.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            nums = null;
            if (words.Count > count)
            {
                var tail = words.Skip(words.Count - count).ToArray();
                var parsed = new float[count];
                if (tail.Select((w, i) => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed[i])).All(b => b))
                {
                    nums = parsed;
                    words.RemoveRange(words.Count - count, count);
                }
            }
            return string.Join(" ", words);
        }

        static Vector2 ScreenPos(GameObject go) { var p = go.transform.position; return new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f); }
        static PointerEventData Data(GameObject target, Vector2 pos)
        {
            var canvas = target != null ? target.GetComponentInParent<Canvas>() : null;
            return new PointerEventData(EventSystem.current)
            {
                position = pos, pressPosition = pressPos, button = PointerEventData.InputButton.Left,
                pressEventCamera = canvas?.worldCamera,
            };
        }
        static bool Live(Component c) => !(c is Behaviour b) || b.isActiveAndEnabled;
        static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.components.Any(c => c is T && Live(c))) return t.m_GameObject;
            return null;
        }
        static int Send<T>(GameObject go, Action<T> call) where T : class
        {
            int n = 0;
            if (go == null) return 0;
            foreach (var c in go.components.ToArray())
                if (c is T h && Live(c)) { n++; try { call(h); } catch (Exception e) { Debug.LogException(e); } }
            return n;
        }
        static bool Clickable(Component c) => (c is Button || c is Toggle || c is InputField || c is IPointerClickHandler) && Live(c);
        static string Click(GameObject go, Vector2 pos)
        {
            GameObject target = null;
            for (var t = go.transform; t != null && target == null; t = t.m_Parent)
                if (t.m_GameObject.components.Any(Clickable)) target = t.m_GameObject;
            if (target == null) return "nothing clickable";
            var data = Data(target, pos);
            var done = new List<string>();
            foreach (var c in target.components.ToArray())
            {
                if (!Live(c)) continue;
                try
                {
                    switch (c)
                    {
                        case Button b: if (b.Usable) { b.Press(); done.Add("Button"); } else done.Add("Button not interactable"); break;
                        case Toggle tg: if (tg.Usable) { tg.Press(); done.Add("Toggle " + (tg.isOn ? "on" : "off")); } else done.Add("Toggle not interactable"); break;
                        case InputField f: if (f.Usable) { f.ActivateInputField(); done.Add("InputField"); } break;
                    }
                    if (c is IPointerClickHandler h) { h.OnPointerClick(data); done.Add(c.GetType().Name); }
                }
                catch (Exception e) { Debug.LogException(e); }
            }
            return $"clicked {PathOf(target)} ({string.Join(", ", done.Distinct())})";
        }

        static string Pointer(string args, bool down, bool up)
        {
            var path = SplitNumbers(args, 2, out var xy);
            GameObject go = null;
            if (path.Length > 0 || down) { go = Resolve(path, out var err); if (go == null) return err; }
            var pos = xy != null ? new Vector2(xy[0], xy[1]) : new Vector2(Screen.width / 2f, Screen.height / 2f);
            var report = new List<string>();
            if (down)
            {
                Input.mousePosition = pos;
                pressPos = pos;
                // When no ancestor has a pointer-down handler, the press falls back to the named
                // object itself, while Unity falls back to the nearest click handler in the
                // hierarchy.
                pressed = HandlerOf<IPointerDownHandler>(go) ?? go;
                var data = Data(pressed, pos);
                int n = Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
                report.Add($"down on {PathOf(pressed)}" + (n == 0 ? " (no handler)" : ""));
                if (up) Frame();
            }
            if (up)
            {
                if (!down && xy == null) pos = Input.mousePosition;
                var target = pressed ?? HandlerOf<IPointerUpHandler>(go) ?? go;
                if (target == null) return "error: nothing is pressed\n";
                var data = Data(target, pos);
                Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
                report.Add($"up on {PathOf(target)}");
                // Unity sends a click only when the release resolves to the same click handler
                // that took the press; here it is enough that the released and pressed objects are
                // the same or either contains the other.
                if (go != null && (pressed == null || pressed == go || go.transform.IsChildOf(pressed.transform) || pressed.transform.IsChildOf(go.transform)))
                    report.Add(Click(go, pos));
                Send<IPointerExitHandler>(HandlerOf<IPointerExitHandler>(target), h => h.OnPointerExit(data));
                pressed = null;
            }
            Run(FramesAfterInput * Time.deltaTime);
            return "ok: " + string.Join("; ", report) + "\n";
        }

        static string Drag(string args)
        {
            var path = SplitNumbers(args, 2, out var d);
            if (d == null) return "error: drag PATH DX DY\n";
            var go = Resolve(path, out var err);
            if (go == null) return err;
            var target = HandlerOf<IDragHandler>(go) ?? HandlerOf<IBeginDragHandler>(go);
            if (target == null) return $"error: nothing draggable at '{path}'\n";
            var pos = ScreenPos(target);
            pressPos = pos;
            Input.mousePosition = pos;
            var press = HandlerOf<IPointerDownHandler>(go);
            var data = Data(target, pos);
            Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            // Begin-drag fires at once, with no initialize-potential-drag call and no drag
            // threshold, unlike Unity's input module, which starts a drag only after the pointer
            // moves past the threshold.
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            const int steps = 5;
            var step = new Vector2(d[0] / steps, d[1] / steps);
            for (int i = 0; i < steps; i++)
            {
                Frame();
                pos += step;
                Input.mousePosition = pos;
                data.position = pos; data.delta = step;
                Send<IDragHandler>(target, h => h.OnDrag(data));
            }
            Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            Run(FramesAfterInput * Time.deltaTime);
            return $"ok: dragged {PathOf(target)} by {d[0].ToString(CultureInfo.InvariantCulture)} {d[1].ToString(CultureInfo.InvariantCulture)}\n";
        }

        static string Type(string args)
        {
            string path = null, text = null; GameObject go = null;
            if (args.StartsWith("\""))
            {
                int q = args.IndexOf('"', 1);
                if (q < 0) return "error: type PATH TEXT\n";
                path = args.Substring(1, q - 1); text = args.Substring(q + 1).TrimStart();
                go = Resolve(path, out var err);
                if (go == null) return err;
            }
            else
            {
                var words = args.Split(' ');
                for (int i = 1; i <= words.Length && go == null; i++)
                {
                    path = string.Join(" ", words.Take(i));
                    var c = Candidates(path).Where(g => g.GetComponent<InputField>() != null).ToList();
                    if (c.Count == 1) { go = c[0]; text = string.Join(" ", words.Skip(i)); }
                }
                if (go == null) return $"error: no unique InputField at the start of '{args}'\n";
            }
            var field = go.GetComponent<InputField>();
            if (field == null || !field.isActiveAndEnabled) return $"error: no active InputField at '{PathOf(go)}'\n";
            if (!field.interactable) return $"error: InputField '{PathOf(go)}' is not interactable\n";
            field.ActivateInputField();
            field.text = text;
            field.EndEdit();
            Run(FramesAfterInput * Time.deltaTime);
            return $"ok: typed into {PathOf(go)}\n";
        }

        // ---------- screen ----------
        static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
        static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (var c in go.components)
            {
                if (c is Behaviour b && !b.enabled) continue;
                switch (c)
                {
                    case InputField f: parts.Add("InputField " + Quote(f.text) + (f.interactable ? "" : " (not interactable)")); break;
                    case Text t: parts.Add("Text " + Quote(t.text)); break;
                    case Image i: parts.Add(i.sprite != null ? "Image " + i.sprite.name : "Image"); break;
                    case RawImage r: parts.Add(r.texture != null ? "RawImage " + r.texture.name : "RawImage"); break;
                    case Button bt: parts.Add(bt.interactable ? "Button" : "Button (not interactable)"); break;
                    case Toggle tg: parts.Add("Toggle " + (tg.isOn ? "on" : "off") + (tg.interactable ? "" : " (not interactable)")); break;
                    case Slider s: parts.Add($"Slider {s.value.ToString("0.##", CultureInfo.InvariantCulture)}/{s.maxValue.ToString("0.##", CultureInfo.InvariantCulture)}"); break;
                }
                if (c is IEventSystemHandler) parts.Add(c.GetType().Name);
            }
            return parts.Count == 0 ? "" : " [" + string.Join("] [", parts) + "]";
        }
        static bool Node(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return false;
            var children = new StringBuilder();
            foreach (var ch in go.transform.m_Children.ToArray()) Node(ch.m_GameObject, depth + 1, children);
            var desc = Describe(go);
            if (desc.Length == 0 && children.Length == 0) return false;
            sb.Append(' ', depth * 2).Append(go.m_Name).Append(desc).Append('\n').Append(children);
            return true;
        }
        static string ScreenText()
        {
            var sb = new StringBuilder();
            foreach (var r in Engine.roots.ToArray()) Node(r, 0, sb);
            return sb.Length == 0 ? "(nothing on screen)\n" : sb.ToString();
        }
    }
}
