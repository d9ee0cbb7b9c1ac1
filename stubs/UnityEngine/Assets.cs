// Stand-in for the Unity engine: assets (Resources, AssetBundle, TextAsset, Sprite, Texture, AudioClip...), text views (.prefab/.scene), PNG and webcam.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; m_Name = name; }
        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
    }

    public class Texture : Object
    {
        internal int m_Width = 2, m_Height = 2;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        internal Color32[] m_Pixels;
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color32[width * height]; }
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        /// <summary>
        /// An array of the wrong length is silently ignored here and the old pixels stay, unlike
        /// Unity, which raises an error.
        /// </summary>
        public void SetPixels32(Color32[] colors) { if (colors.Length == m_Pixels.Length) m_Pixels = (Color32[])colors.Clone(); }
        /// <summary>
        /// Apply does nothing in this stub, since the pixel array is the only copy of the image; in
        /// Unity it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public int depth { get; set; }
        /// <summary>
        /// Release does nothing here; in Unity it frees the texture's GPU memory.
        /// </summary>
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Texture2D texture { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimationClip : Object { public float length { get; internal set; } = 1f; }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; internal set; } = new AnimationClip[0]; }

    public class Material : Object
    {
        internal Material(string name) { m_Name = name; }
    }

    public sealed class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            string dir = Assets.ResolveDir(Path.Combine(Application.dataPath, "Resources"), Path.GetDirectoryName(path));
            var obj = Assets.LoadFrom(dir == null ? new string[0] : Assets.Matches(Directory.GetFiles(dir), Path.GetFileName(path)), type, Assets.resourcesCache);
            // A path with no loadable file gives a placeholder here (a 2x2 texture or sprite, an
            // empty clip, material or controller), unlike Unity, where Resources.Load returns
            // null; only other types, GameObject and Object among them, still come back null.
            return obj ?? Assets.Placeholder(Path.GetFileName(path), type, false);
        }
        /// <summary>
        /// The operation is already complete when returned and nothing is unloaded, unlike Unity,
        /// which unloads unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public sealed class AssetBundle : Object
    {
        internal string dir;
        internal bool unloaded;
        string[] files;
        internal readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        string[] Files => files ??= dir != null && Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : new string[0];

        // a bundle is a folder (or a zip of one); a missing folder is an empty bundle whose assets all come back as placeholders
        public static AssetBundle LoadFromFile(string path)
        {
            // A folder that is still loaded, matched by path regardless of case, gives back the
            // same bundle here, unlike Unity, which returns null and logs an error for a bundle
            // loaded twice.
            foreach (var b in loaded) if (string.Equals(b.dir, path, StringComparison.OrdinalIgnoreCase) && !b.unloaded) return b;
            var bundle = new AssetBundle { m_Name = Path.GetFileName(path.TrimEnd('/', '\\')), dir = path };
            if (File.Exists(path))
            {
                try
                {
                    var info = new FileInfo(path);
                    var target = Path.Combine(Path.GetTempPath(), "unity-bundles", $"{bundle.m_Name}-{info.Length}-{info.LastWriteTimeUtc.Ticks}");
                    if (!Directory.Exists(target)) ZipFile.ExtractToDirectory(path, target, true);
                    bundle.dir = target;
                }
                catch (Exception e) { Debug.LogError($"AssetBundle {path} is not a folder or zip: {e.Message}"); bundle.dir = null; }
            }
            loaded.Add(bundle);
            return bundle;
        }
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var matches = Assets.Matches(Files, name);
            // A name with no loadable file gives a placeholder cached in this bundle here, such as
            // a 2x2 texture, an empty clip, or a GameObject with an Animator for Object or
            // GameObject, unlike Unity, which returns null.
            return Assets.LoadFrom(matches, type, cache) ?? Assets.Placeholder(name, type, true, cache);
        }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { asset = LoadAsset(name, type) };
            // The asset is loaded synchronously before this returns, and only the completion waits
            // for the next RunPending pass, whereas Unity loads the asset in the background.
            Assets.NextFrame(r.Complete);
            return r;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
            m_Destroyed = true;
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var o in cache.Values) Engine.DestroyNow(o);
            cache.Clear();
        }
        internal string FindScene(string level) => Assets.Matches(Files, level).FirstOrDefault(f => f.EndsWith(".scene", StringComparison.OrdinalIgnoreCase));
    }

    public sealed class AssetBundleManifest : Object { }

    internal static class Assets
    {
        internal static readonly Dictionary<string, Object> resourcesCache = new Dictionary<string, Object>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly string[] textExt = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".lua" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp" };
        static readonly string[] audioExt = { ".mp3", ".wav", ".ogg", ".aif", ".aiff" };

        internal static void Reset()
        {
            resourcesCache.Clear();
            lock (nextFrame) nextFrame.Clear();
            foreach (var b in AssetBundle.loaded.ToArray()) b.Unload(false);
            typeIndex = null;
            typeCache.Clear();
        }
        internal static void NextFrame(Action a) { lock (nextFrame) nextFrame.Add(a); }
        internal static void RunPending()
        {
            Action[] list;
            lock (nextFrame) { list = nextFrame.ToArray(); nextFrame.Clear(); }
            foreach (var a in list) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        }

        internal static string ResolveDir(string root, string rel)
        {
            string dir = root;
            if (!Directory.Exists(dir)) return null;
            foreach (var seg in (rel ?? "").Split('/', '\\'))
            {
                if (seg.Length == 0) continue;
                var next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), seg, StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                dir = next;
            }
            return dir;
        }
        internal static string[] Matches(string[] files, string name) => files.Where(f =>
            string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).ToArray();

        internal static Object LoadFrom(string[] files, Type type, Dictionary<string, Object> cache)
        {
            foreach (var f in files)
            {
                string key = f + "|" + type.FullName;
                if (!cache.TryGetValue(key, out var obj) || obj == null)
                {
                    try { obj = Produce(f, type); } catch (Exception e) { Debug.LogException(e); obj = null; }
                    if (obj is null) continue;
                    cache[key] = obj;
                }
                if (type.IsInstanceOfType(obj)) return obj;
            }
            return null;
        }
        static Object Produce(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            if (textExt.Contains(ext)) return new TextAsset(File.ReadAllBytes(file), name);
            if (ext == ".prefab")
            {
                var roots = ParseView(File.ReadAllText(file), file);
                if (roots.Count == 0) return null;
                if (roots.Count > 1) Debug.LogWarning($"{file}: a prefab has one root; using '{roots[0].m_Name}'");
                return typeof(Component).IsAssignableFrom(type) ? roots[0].GetComponent(type) : roots[0];
            }
            if (imageExt.Contains(ext))
            {
                var tex = Png.Load(file) ?? new Texture2D(2, 2);
                tex.m_Name = name;
                if (typeof(Texture).IsAssignableFrom(type)) return tex;
                return new Sprite { texture = tex, m_Name = name };
            }
            if (audioExt.Contains(ext)) return new AudioClip { m_Name = name };
            if (ext == ".mat") return new Material(name);
            if (ext == ".anim") return new AnimationClip { m_Name = name };
            if (ext == ".controller") return new RuntimeAnimatorController { m_Name = name };
            return null;
        }
        internal static Object Placeholder(string name, Type type, bool inBundle, Dictionary<string, Object> cache = null)
        {
            string key = "placeholder|" + name.ToLowerInvariant() + "|" + type.FullName;
            Object o = null;
            if (cache != null && cache.TryGetValue(key, out o) && o != null) return o;
            if (type == typeof(Sprite)) o = new Sprite { m_Name = name, texture = new Texture2D(2, 2) { m_Name = name } };
            else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(2, 2) { m_Name = name };
            else if (type == typeof(AudioClip)) o = new AudioClip { m_Name = name };
            else if (type == typeof(Material)) o = new Material(name);
            else if (type == typeof(AnimationClip)) o = new AnimationClip { m_Name = name };
            else if (type == typeof(RuntimeAnimatorController)) o = new RuntimeAnimatorController { m_Name = name };
            else if (inBundle && (type == typeof(Object) || type == typeof(GameObject)))
            {
                var go = new GameObject(name, false);
                go.AddComponentInternal(typeof(Animator));
                o = go;
            }
            if (o != null && cache != null) cache[key] = o;
            return o;
        }

        // ---------- views ----------
        static Dictionary<string, List<Type>> typeIndex;
        static int indexedAssemblies;
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        internal static Type ComponentType(string name)
        {
            if (typeCache.TryGetValue(name, out var hit)) return hit;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (typeIndex == null || asms.Length != indexedAssemblies)
            {
                typeIndex = new Dictionary<string, List<Type>>();
                indexedAssemblies = asms.Length;
                foreach (var a in asms)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); } catch { continue; }
                    foreach (var t in types)
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                            (typeIndex.TryGetValue(t.Name, out var l) ? l : typeIndex[t.Name] = new List<Type>()).Add(t);
                }
            }
            if (!typeIndex.TryGetValue(name, out var cands)) return null;
            return typeCache[name] = cands.FirstOrDefault(t => t.Namespace == null)
                ?? cands.FirstOrDefault(t => t.Assembly == typeof(Object).Assembly)
                ?? cands.FirstOrDefault(t => !t.IsNested) ?? cands[0];
        }

        // one line per object: PATH[: Component ... [inactive] [field=child path, an inspector reference] [Text=the rest of the line]]
        internal static List<GameObject> ParseView(string text, string source)
        {
            var roots = new List<GameObject>();
            var refs = new List<(GameObject go, string field, string path, int line)>();
            int lineNo = 0;
            foreach (var raw in text.Split('\n'))
            {
                lineNo++;
                var line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                string path = (colon < 0 ? line : line.Substring(0, colon)).Trim(), rest = colon < 0 ? "" : line.Substring(colon + 1);
                var go = Node(roots, path.Split('/'));
                int pos = 0;
                while (pos < rest.Length)
                {
                    while (pos < rest.Length && char.IsWhiteSpace(rest[pos])) pos++;
                    if (pos >= rest.Length) break;
                    if (string.CompareOrdinal(rest, pos, "Text=", 0, 5) == 0)
                    {
                        var t = go.GetComponent<UI.Text>() ?? (UI.Text)go.AddComponentInternal(typeof(UI.Text));
                        t.m_Text = rest.Substring(pos + 5).Replace("\\n", "\n");
                        break;
                    }
                    int end = pos;
                    while (end < rest.Length && !char.IsWhiteSpace(rest[end])) end++;
                    string word = rest.Substring(pos, end - pos);
                    pos = end;
                    if (word == "inactive") { go.m_ActiveSelf = false; continue; }
                    int eq = word.IndexOf('=');
                    if (eq > 0) { refs.Add((go, word.Substring(0, eq), word.Substring(eq + 1), lineNo)); continue; }
                    var type = ComponentType(word);
                    if (type == null) { Debug.LogWarning($"{source}:{lineNo}: unknown component '{word}'"); continue; }
                    if (typeof(Transform).IsAssignableFrom(type) || go.GetComponent(type) != null) continue;
                    go.AddComponentInternal(type);
                }
            }
            foreach (var (go, field, path, line) in refs)
            {
                var comp = go.components.FirstOrDefault(c => c.GetType().GetField(field) != null);
                var f = comp?.GetType().GetField(field);
                var target = go.transform.Find(path);
                if (f == null || target == null) { Debug.LogWarning($"{source}:{line}: can't set '{field}' to '{path}'"); continue; }
                f.SetValue(comp, f.FieldType == typeof(GameObject) ? target.gameObject : typeof(Transform).IsAssignableFrom(f.FieldType) ? target : (object)target.GetComponent(f.FieldType));
            }
            return roots;
        }
        static GameObject Node(List<GameObject> roots, string[] segs)
        {
            var go = roots.FirstOrDefault(r => r.m_Name == segs[0]);
            if (go == null) { go = new GameObject(segs[0], false); roots.Add(go); }
            for (int i = 1; i < segs.Length; i++)
            {
                var t = go.transform.Find(segs[i]);
                if (t == null)
                {
                    var child = new GameObject(segs[i], false);
                    child.transform.m_Parent = go.transform;
                    go.transform.m_Children.Add(child.transform);
                    t = child.transform;
                }
                go = t.m_GameObject;
            }
            return go;
        }

        internal static AsyncOperation LoadSceneAsync(string level, bool additive)
        {
            string file = null;
            foreach (var b in AssetBundle.loaded) if ((file = b.FindScene(level)) != null) break;
            if (file == null)
            {
                Debug.LogError($"Scene '{level}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation { m_Progress = 0.9f };
            NextFrame(() =>
            {
                try { Engine.LoadScene(ParseView(File.ReadAllText(file), file), additive); }
                catch (Exception e) { Debug.LogException(e); }
                op.Complete();
            });
            return op;
        }
    }

    // PNG reader: 8-bit gray, gray+alpha, RGB, RGBA, non-interlaced; rows bottom to top as Unity keeps them
    internal static class Png
    {
        internal static Texture2D Load(string file)
        {
            try { return Decode(File.ReadAllBytes(file)); } catch { return null; }
        }
        static int BE(byte[] b, int o) => (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
        internal static Texture2D Decode(byte[] png)
        {
            if (png.Length < 8 || png[0] != 0x89 || png[1] != 'P') return null;
            int w = 0, h = 0, depth = 0, ctype = 0, interlace = 0;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= png.Length;)
            {
                int len = BE(png, p); string type = Encoding.ASCII.GetString(png, p + 4, 4);
                if (type == "IHDR") { w = BE(png, p + 8); h = BE(png, p + 12); depth = png[p + 16]; ctype = png[p + 17]; interlace = png[p + 20]; }
                else if (type == "IDAT") idat.Write(png, p + 8, len);
                else if (type == "IEND") break;
                p += 12 + len;
            }
            int ch = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 4 ? 2 : ctype == 6 ? 4 : 0;
            if (depth != 8 || ch == 0 || interlace != 0 || w <= 0 || h <= 0) return null;
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] data = raw.ToArray();
            int stride = w * ch;
            var prev = new byte[stride]; var cur = new byte[stride];
            var tex = new Texture2D(w, h);
            for (int y = 0; y < h; y++)
            {
                int f = data[y * (stride + 1)];
                Buffer.BlockCopy(data, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0;
                    int pred = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + pred);
                }
                for (int x = 0; x < w; x++)
                {
                    int i = x * ch;
                    Color32 px = ch == 1 ? new Color32(cur[i], cur[i], cur[i], 255) : ch == 2 ? new Color32(cur[i], cur[i], cur[i], cur[i + 1])
                        : ch == 3 ? new Color32(cur[i], cur[i + 1], cur[i + 2], 255) : new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]);
                    tex.m_Pixels[(h - 1 - y) * w + x] = px;
                }
                (prev, cur) = (cur, prev);
            }
            return tex;
        }
        static int Paeth(int a, int b, int c) { int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c); return pa <= pb && pa <= pc ? a : pb <= pc ? b : c; }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        Texture2D image;
        static string ImageFile => Environment.GetEnvironmentVariable("UNITY_WEBCAM_IMAGE");
        /// <summary>
        /// Unity lists the machine's real cameras; here one device appears only when the
        /// UNITY_WEBCAM_IMAGE environment variable names an existing file, and Play shows that PNG
        /// as a still frame.
        /// </summary>
        public static WebCamDevice[] devices => !string.IsNullOrEmpty(ImageFile) && File.Exists(ImageFile) ? new[] { new WebCamDevice { name = "StandInCamera" } } : new WebCamDevice[0];
        public WebCamTexture() { m_Width = m_Height = 16; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this() { this.deviceName = deviceName; }
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public void Play()
        {
            image = ImageFile != null ? Png.Load(ImageFile) : null;
            if (image == null) { Debug.LogError("WebCamTexture: no camera image (UNITY_WEBCAM_IMAGE)"); return; }
            m_Width = image.width; m_Height = image.height; isPlaying = true;
        }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        /// <summary>
        /// Before Play succeeds, this returns a blank array sized to the 16x16 default rather than
        /// a camera frame.
        /// </summary>
        public Color32[] GetPixels32() => image != null ? image.GetPixels32() : new Color32[m_Width * m_Height];
    }
}
