// Stand-in for the Unity engine: the player loop (life-cycle messages, coroutines, Invoke, Destroy, Instantiate, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string name, float due, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static bool inEndOfFrame;

        internal static void Reset()
        {
            foreach (var r in roots.ToArray()) { try { DestroyNow(r); } catch (Exception e) { Debug.LogException(e); } }
            roots.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
        }

        // ---------- messages ----------
        sealed class Messages { public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy; }
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return methodCache[(type, name)] = m;
        }
        static Messages Msg(MonoBehaviour mb)
        {
            var type = mb.GetType();
            if (!messageCache.TryGetValue(type, out var m))
                messageCache[type] = m = new Messages
                {
                    Awake = FindMethod(type, "Awake"), Start = FindMethod(type, "Start"), Update = FindMethod(type, "Update"),
                    LateUpdate = FindMethod(type, "LateUpdate"), FixedUpdate = FindMethod(type, "FixedUpdate"),
                    OnEnable = FindMethod(type, "OnEnable"), OnDisable = FindMethod(type, "OnDisable"), OnDestroy = FindMethod(type, "OnDestroy"),
                };
            return m;
        }
        internal static object Call(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // ---------- activation ----------
        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.m_GameObject.activeInHierarchy) Wake(mb);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                if (!mb.m_Registered) { mb.m_Registered = true; behaviours.Add(mb); }
                Call(mb, Msg(mb).Awake);
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                if (!mb.m_Started) pendingStart.Add(mb);
                Call(mb, Msg(mb).OnEnable);
            }
        }
        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Call(mb, Msg(mb).OnDisable);
        }
        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (var ch in go.transform.m_Children.ToArray())
                if (go.activeInHierarchy && ch.m_GameObject.m_ActiveSelf) Activate(ch.m_GameObject);
        }
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) { Sleep(mb); StopCoroutines(mb, null); }
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go); else if (was && !now) Deactivate(go);
        }
        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Wake(mb); else Sleep(mb);
        }
        internal static void Reparent(GameObject go, Transform p)
        {
            var t = go.transform;
            if (t.m_Parent == p) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError("SetParent: cannot parent an object to its own child"); return; }
            bool was = go.activeInHierarchy;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else roots.Remove(go);
            t.m_Parent = p;
            if (p != null) p.m_Children.Add(t);
            else if (go.m_InScene) roots.Add(go);
            if (p != null && p.m_GameObject.m_InScene != go.m_InScene) SetInScene(go, p.m_GameObject.m_InScene);
            ActiveChanged(go, was);
        }
        static void SetInScene(GameObject go, bool v)
        {
            go.m_InScene = v;
            foreach (var ch in go.transform.m_Children) SetInScene(ch.m_GameObject, v);
        }
        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.m_GameObject : target as GameObject;
            if (go == null) return;
            if (go.transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            // Only a flag is set, which LoadScene later honours; Unity moves the object into its
            // own DontDestroyOnLoad scene.
            go.m_DontDestroy = true;
        }

        // ---------- find ----------
        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            var segs = name.Trim('/').Split('/');
            foreach (var r in roots.ToArray())
            {
                var hit = FindFrom(r, segs, rooted);
                if (hit != null) return hit;
            }
            return null;
        }
        static GameObject FindFrom(GameObject go, string[] segs, bool rooted)
        {
            if (!go.activeInHierarchy) return null;
            if (go.m_Name == segs[0])
            {
                var t = go.transform;
                for (int i = 1; i < segs.Length && t != null; i++)
                {
                    Transform next = null;
                    foreach (var c in t.m_Children) if (c.m_GameObject.m_Name == segs[i] && c.m_GameObject.activeInHierarchy) { next = c; break; }
                    t = next;
                }
                if (t != null) return t.m_GameObject;
            }
            if (rooted) return null;
            foreach (var ch in go.transform.m_Children.ToArray())
            {
                var hit = FindFrom(ch.m_GameObject, segs, false);
                if (hit != null) return hit;
            }
            return null;
        }

        // ---------- destroy ----------
        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
            destroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                var t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                    if (mb.m_Awoken) Call(mb, Msg(mb).OnDestroy);
                    Forget(mb);
                }
                c.m_GameObject?.components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }
        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, Msg(mb).OnDestroy);
            foreach (var ch in go.transform.m_Children.ToArray()) CallOnDestroy(ch.m_GameObject);
        }
        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) Forget(mb);
            }
            foreach (var ch in go.transform.m_Children) MarkDestroyed(ch.m_GameObject);
        }
        static void Forget(MonoBehaviour mb)
        {
            mb.m_Destroyed = true;
            if (mb.m_Registered) { behaviours.Remove(mb); mb.m_Registered = false; }
            StopCoroutines(mb, null);
            CancelInvoke(mb, null);
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (var co in coroutines) if (co.owner == mb && (routine == null || co.root == routine)) co.done = true;
        }
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                co.resumeFrame = Time.frameCount + 1;
                co.waitOn = null;
                switch (y)
                {
                    case WaitForSeconds w: co.kind = 1; co.until = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.kind = 2; co.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; return;
                    case Coroutine c: if (c.done) continue; co.kind = 3; co.waitOn = c; co.resumeFrame = 0; return;
                    case AsyncOperation _: case CustomYieldInstruction _: co.kind = 4; co.waitOn = y; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: co.kind = 0; return;
                }
            }
        }
        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.resumeFrame) return false;
            switch (co.kind)
            {
                case 1: return Time.time >= co.until;
                case 2: return inEndOfFrame;
                case 3: return ((Coroutine)co.waitOn).done;
                case 4: return co.waitOn is AsyncOperation a ? a.isDone : !((CustomYieldInstruction)co.waitOn).keepWaiting;
                default: return true;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.m_Destroyed || !co.owner.m_GameObject.activeInHierarchy) { co.done = true; continue; }
                if ((co.kind == 2) != endOfFrame) continue;
                bool ready;
                try { ready = Ready(co); } catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
                if (ready) Step(co);
            }
            inEndOfFrame = false;
            coroutines.RemoveAll(c => c.done);
        }

        // ---------- invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (FindMethod(mb.GetType(), name) == null) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{name} couldn't be called."); return; }
            invokes.Add((mb, name, Time.time + time, rate));
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Exists(i => i.mb == mb && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.mb.m_Destroyed) continue;
                if (inv.rate > 0) invokes.Add((inv.mb, inv.name, inv.due + inv.rate, inv.rate));
                Call(inv.mb, FindMethod(inv.mb.GetType(), inv.name));
            }
        }

        // ---------- frame ----------
        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in list)
                {
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_EnableCalled) continue;
                    mb.m_Started = true;
                    if (Call(mb, Msg(mb).Start) is IEnumerator e && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, e);
                }
            }
        }
        static void Broadcast(Func<Messages, MethodInfo> pick)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnableCalled) continue;
                var m = pick(Msg(mb));
                if (m != null) Call(mb, m);
            }
        }
        internal static void Frame()
        {
            Time.frameCount++;
            Time.timeD += Time.deltaTime;
            Assets.RunPending();
            Input.NewFrame();
            RunStarts();
            float dt = Time.deltaTime;
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast(m => m.FixedUpdate);
                Time.deltaTime = dt;
                RunStarts();
            }
            Broadcast(m => m.Update);
            RunInvokes();
            RunCoroutines(false);
            Broadcast(m => m.LateUpdate);
            RunCoroutines(true);
            foreach (var d in destroyQueue.ToArray())
                if (d.due <= Time.time + 1e-5f) { destroyQueue.Remove(d); DestroyNow(d.obj); }
        }

        // ---------- instantiate ----------
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                // Assets are cloned shallowly, so reference-type fields are shared with the
                // original; Unity's Instantiate copies the serialized data.
                var copy = original.CloneShallow();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var go = CopyHierarchy(srcGo, map);
            go.m_Name = srcGo.m_Name + "(Clone)";
            var t = go.transform;
            if (at.HasValue) { t.m_LocalPosition = at.Value.pos; t.m_LocalRotation = at.Value.rot; }
            Place(go, parent, worldStays || at.HasValue);
            return original is GameObject ? go : map[original];
        }
        // copies a hierarchy outside the scene (no messages)
        internal static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = CopyObjects(src, map);
            foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            return go;
        }
        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, false) { m_ActiveSelf = src.m_ActiveSelf };
            map[src] = go;
            var st = (RectTransform)src.transform; var t = (RectTransform)go.transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            t.m_SizeDelta = st.m_SizeDelta; t.m_AnchorMin = st.m_AnchorMin; t.m_AnchorMax = st.m_AnchorMax; t.m_Pivot = st.m_Pivot;
            map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc;
                try { nc = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch { nc = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(c.GetType()); }
                nc.m_GameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.m_Children)
            {
                var cgo = CopyObjects(ch.m_GameObject, map);
                cgo.transform.m_Parent = t;
                t.m_Children.Add(cgo.transform);
            }
            return go;
        }
        internal static void Place(GameObject go, Transform parent, bool worldStays)
        {
            if (parent != null && parent.m_GameObject.m_InScene)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
                if (worldStays) go.transform.m_LocalPosition -= parent.position;
            }
            else roots.Add(go);
            SetInScene(go, true);
            if (go.activeInHierarchy) Activate(go);
        }

        static readonly object Skip = new object();
        static readonly Dictionary<Type, List<(FieldInfo f, bool engine)>> fieldCache = new Dictionary<Type, List<(FieldInfo, bool)>>();
        static List<(FieldInfo f, bool engine)> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var l)) return l;
            l = new List<(FieldInfo, bool)>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    l.Add((f, engine));
                }
            }
            return fieldCache[type] = l;
        }
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var (f, engine) in Fields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, engine);
                if (v != Skip) f.SetValue(dst, v);
            }
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                // A fresh, empty event replaces the original, so listeners are not carried over;
                // Unity's Instantiate copies persistent listeners.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case string _: return v;
                case Delegate _: return Skip;
                case Array a:
                    {
                        var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) { var x = CopyValue(a.GetValue(i), map, engine); na.SetValue(x == Skip ? null : x, i); }
                        return na;
                    }
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var x in list) { var y = CopyValue(x, map, engine); nl.Add(y == Skip ? null : y); }
                        return nl;
                    }
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (engine && v is IDictionary d)
            {
                var nd = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry kv in d) nd[kv.Key] = kv.Value;
                return nd;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                try { n = Activator.CreateInstance(type, true); } catch { }
                CopyFields(v, n, map);
                return n;
            }
            return Skip;
        }

        // ---------- scenes ----------
        internal static void LoadScene(List<GameObject> sceneRoots, bool additive)
        {
            if (!additive)
                foreach (var r in roots.ToArray()) if (!r.m_DontDestroy) DestroyNow(r);
            var copies = new List<GameObject>();
            foreach (var r in sceneRoots)
            {
                var go = CopyHierarchy(r, new Dictionary<Object, Object>());
                roots.Add(go);
                copies.Add(go);
            }
            foreach (var go in copies) SetInScene(go, true);
            foreach (var go in copies) if (go.activeInHierarchy && !go.m_Destroyed) Activate(go);
        }
    }
}
