// Stand-in for the Unity engine: the host API (frame loop, scenes, prefabs, messages, cloning) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour target; public string method; public double due; public float repeat; }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int? requestedScene;
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static List<Action> posts = new List<Action>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly HashSet<(int, int)> touching = new HashSet<(int, int)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly object Skip = new object();
        static bool live;
        static double fixedTime;
        // Exceptions thrown by game code in messages, invokes and posted actions (logged, then the frame goes on, as in Unity).
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); invokes.Clear(); destroys.Clear(); posts.Clear(); scenes.Clear(); touching.Clear(); exceptions.Clear();
            live = false; requestedScene = null; fixedTime = 0;
            Time.now = Time.levelStart = 0; Time.deltaTime = 0; Time.fixedDeltaTime = 0.02f;
            Input.Reset(); PlayerPrefs.Reset(); Application.Reset();
            // Seeds Random with 1 on every reset, so runs repeat the same numbers; Unity picks a
            // new seed each time the player starts.
            Random.InitState(1);
        }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);
        internal static int SceneIndex(string name) => scenes.Where(s => s.Value.name == name).Select(s => s.Key).DefaultIfEmpty(-1).First();
        internal static bool HasScene(int index) => scenes.ContainsKey(index);
        internal static string SceneName(int index) => scenes.TryGetValue(index, out var s) ? s.name : "";

        public static void LoadScene(string name)
        {
            int i = SceneIndex(name);
            if (i < 0) throw new ArgumentException("No scene registered with the name " + name);
            LoadScene(i);
        }
        public static void LoadScene(int buildIndex)
        {
            bool was = live;
            live = true;
            foreach (var go in SceneObjects()) if (go.transform.parent == null && !go.keep) DestroyNow(go);
            Application.loadedLevel = buildIndex;
            Time.levelStart = Time.now;
            live = false;
            try { if (scenes.TryGetValue(buildIndex, out var s)) s.build(); }
            finally { live = true; WakeAll(); live = was; }
        }

        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            go.transform.SetParent(null, true);
            return go;
        }

        public static void Post(Action a) => posts.Add(a);

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (double end = Time.now + seconds - 1e-6; Time.now < end;) Step(dt);
        }

        public static void Step(float dt = 1f / 30f)
        {
            live = true;
            try { Frame(dt); } finally { live = false; }
        }
        /// <summary>
        /// Each frame sends Start, FixedUpdate and Update but never LateUpdate, which Unity calls
        /// after Update.
        /// </summary>
        static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.now += dt;
            Input.BeginFrame();
            WakeAll();
            foreach (var b in Behaviours()) Run(b, null);
            var run = posts;
            posts = new List<Action>();
            foreach (var a in run) Guard(a);
            for (fixedTime += dt; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Behaviours()) Run(b, "FixedUpdate");
                CheckTriggers();
            }
            Time.deltaTime = dt;
            foreach (var b in Behaviours()) Run(b, "Update");
            RunInvokes();
            var due = destroys.Where(d => d.due <= Time.now + 1e-6).ToList();
            destroys.RemoveAll(d => d.due <= Time.now + 1e-6);
            foreach (var d in due) DestroyNow(d.obj);
            if (requestedScene is int scene) { requestedScene = null; LoadScene(scene); }
        }

        internal static List<GameObject> SceneObjects() => objects.Where(g => g.InScene).ToList();
        static List<MonoBehaviour> Behaviours() => SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        static bool CanRun(MonoBehaviour b) => !b.destroyed && !b.dying && !b.gameObject.dying && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        static void Run(MonoBehaviour b, string message)
        {
            if (!CanRun(b)) return;
            if (!b.started) { b.started = true; Send(b, "Start"); if (!CanRun(b)) return; }
            if (message != null) Send(b, message);
        }

        // Brings Awake/OnEnable/OnDisable in line with the object's state; deferred while the host builds (outside a Step).
        internal static void Refresh(GameObject go)
        {
            if (!live || go.destroyed || !go.InScene) return;
            foreach (var c in go.components.ToArray()) RefreshComponent(c);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }
        internal static void RefreshComponent(Component c)
        {
            if (!live || c.destroyed || !(c is MonoBehaviour m) || !c.gameObject.InScene) return;
            var go = c.gameObject;
            if (!m.awoken && go.activeInHierarchy) { m.awoken = true; Send(m, "Awake"); }
            bool want = m.awoken && !m.destroyed && m.enabled && go.activeInHierarchy;
            if (want != m.enabledSent) { m.enabledSent = want; Send(m, want ? "OnEnable" : "OnDisable"); }
        }
        static void WakeAll()
        {
            foreach (var go in SceneObjects()) foreach (var c in go.components.ToArray()) RefreshComponent(c);
        }

        static MethodInfo Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }
        internal static void Send(Component c, string message, object arg = null)
        {
            var m = Method(c.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            try { m.Invoke(c, arg == null ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }
        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Report(e); }
        }
        static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
            invokes.Add(new Invocation { target = target, method = method, due = Time.now + time, repeat = repeat });
        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.due <= Time.now + 1e-6).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat > 0 && !i.target.destroyed) i.due += i.repeat; else invokes.Remove(i);
                if (i.target.destroyed) continue;
                if (Method(i.target.GetType(), i.method, 0) == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else Send(i.target, i.method);
            }
        }

        /// <summary>
        /// A Transform is ignored without any message; Unity logs an error instead of destroying
        /// it.
        /// </summary>
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null || obj is Transform) return;
            if (t <= 0) obj.dying = true;
            destroys.Add((obj, Time.now + t));
        }
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                var tree = new List<GameObject>();
                void Collect(GameObject g) { tree.Add(g); foreach (var t in g.transform.children) Collect(t.gameObject); }
                Collect(go);
                foreach (var g in tree) foreach (var c in g.components.ToArray()) Disable(c);
                foreach (var g in tree) foreach (var c in g.components.ToArray()) if (c.awoken) Send(c, "OnDestroy");
                go.transform.parent?.children.Remove(go.transform);
                foreach (var g in tree) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); objects.Remove(g); }
            }
            else if (o is Component c && !(c is Transform))
            {
                Disable(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
            invokes.RemoveAll(i => i.target.destroyed);
        }
        static void Disable(Component c)
        {
            if (c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
        }

        /// <summary>
        /// Only GameObjects and components can be cloned; any other Object throws
        /// NotSupportedException, while Unity's Instantiate clones it.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool was = live;
            live = false;
            var root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map.ToList())
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            Transform t = root.transform, st = src.transform;
            if (parent == null || worldStays) { t.localPosition = st.position; t.localRotation = st.rotation; t.localScale = st.lossyScale; }
            t.SetParent(parent, worldStays);
            if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
            live = was;
            Refresh(root);
            return (T)map[original];
        }
        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            Transform st = src.transform, t = (Transform)Activator.CreateInstance(st.GetType(), true);
            var go = new GameObject(t, src.name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            go.SetActive(src.activeSelf);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform r) ((RectTransform)t).sizeDelta = r.sizeDelta;
            map[src] = go;
            map[st] = t;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in st.children) CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclared(t, src, dst, map);
            if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
            dst.hideFlags = src.hideFlags;
        }
        /// <summary>
        /// Copies every declared instance field, private ones without SerializeField too, whereas
        /// Unity's Instantiate carries over only serialized fields.
        /// </summary>
        static void CopyDeclared(Type t, object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var v = CopyValue(f.GetValue(src), map);
                if (v != Skip) f.SetValue(dst, v);
            }
        }
        // Values as Unity's serializer copies them: references into the cloned hierarchy go to the clones,
        // arrays, lists and [Serializable] classes (not System ones) are copied deeply; other objects keep the clone's own.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is Array a)
            {
                var r = (Array)a.Clone();
                if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map); if (e != Skip) r.SetValue(e, i); }
                return r;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) { var x = CopyValue(e, map); l.Add(x == Skip ? e : x); }
                return l;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true && !(v is Delegate))
            {
                if (map.TryGetValue(v, out var done)) return done;
                var c = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[v] = c;
                for (var b = type; b != null && b != typeof(object); b = b.BaseType) CopyDeclared(b, v, c, map);
                return c;
            }
            return Skip;
        }

        /// <summary>
        /// Only OnTriggerEnter2D is sent, never OnTriggerStay2D or OnTriggerExit2D, and no
        /// Rigidbody2D is needed for a pair to trigger, unlike Unity.
        /// </summary>
        static void CheckTriggers()
        {
            var cols = SceneObjects().Where(g => g.activeInHierarchy && !g.dying)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(int, int)>();
            var begun = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (!(a.isTrigger || b.isTrigger) || Related(a.transform, b.transform) || !a.Overlaps(b)) continue;
                    var key = (a.GetInstanceID(), b.GetInstanceID());
                    now.Add(key);
                    if (!touching.Contains(key)) begun.Add((a, b));
                }
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in begun)
            {
                if (!Touchable(a) || !Touchable(b)) continue;
                foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter2D", b);
                foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter2D", a);
            }
        }
        static bool Touchable(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;
        // Colliders on one object or on an object and its descendants belong to one body and never trigger each other.
        static bool Related(Transform a, Transform b)
        {
            for (var t = a; t != null; t = t.parent) if (ReferenceEquals(t, b)) return true;
            for (var t = b; t != null; t = t.parent) if (ReferenceEquals(t, a)) return true;
            return false;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Time advances only through Step's dt, never by the wall clock, so Time.time stands still
        /// between Steps.
        /// </summary>
        internal static double now, levelStart;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad => (float)(now - levelStart);
    }
}
