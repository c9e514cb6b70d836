// Stand-in for the Unity engine's player loop, which the console host steps one frame at a time:
// messages found by name (private ones too), coroutines, destroys, trigger overlaps and scene loads.
// Also the host's helpers that do what a scene file does (Set a serialized field, Prefab, Build).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Action> posted = new List<Action>();
        static List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<AsyncOperation> loads = new List<AsyncOperation>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static int building;
        internal static string sceneName = "";

        public static float frameTime = 1f / 60f;
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Reset(string dataPath)
        {
            foreach (var g in roots.ToList()) foreach (var o in Tree(g).ToList()) Drop(o);
            roots.Clear(); coroutines.Clear(); posted.Clear(); destroys.Clear(); scenes.Clear(); loads.Clear();
            touching.Clear(); Errors.Clear(); building = 0; sceneName = "";
            Analytics.Analytics.Events.Clear();
            Application.OpenedURLs.Clear();
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Unload();
            Input.EndFrame();
            Input.SetMouse(false, Vector3.zero);
            Screen.SetResolution(1080, 1920, true);
            Screen.orientation = ScreenOrientation.Portrait;
            Social.Active = null;
            Time.time = 0; Time.frameCount = 0;
            Time.deltaTime = Time.fixedDeltaTime = frameTime;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void Build(Action build)
        {
            building++;
            try { build(); } finally { building--; }
            if (building > 0) return;
            foreach (var b in SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) Wake(b);
        }

        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name) { asset = true };
            roots.Remove(g);
            return g;
        }

        public static void Set(object target, string field, object value)
        {
            var f = Field(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
            if (value is IEnumerable items && !(value is string) && f.FieldType.IsGenericType && !f.FieldType.IsInstanceOfType(value))
            {
                var list = (IList)Activator.CreateInstance(f.FieldType);
                foreach (var i in items) list.Add(i);
                value = list;
            }
            f.SetValue(target, value);
        }
        public static T Get<T>(object target, string field) => (T)Field(target.GetType(), field).GetValue(target);
        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            return null;
        }

        public static void Post(Action action) => posted.Add(action);
        public static void Send(string objectName, string message) => GameObject.Find(objectName)?.SendMessage(message);
        public static void Quit()
        {
            foreach (var b in Behaviours()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Seconds(float s) => Frames(Mathf.CeilToInt(s / frameTime - 1e-3f));

        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = Time.fixedDeltaTime = frameTime;
            Time.time += frameTime;
            var now = posted; posted = new List<Action>();
            foreach (var a in now) Guard(a);
            foreach (var d in destroys.Where(d => d.at > 0 && d.at <= Time.time).ToList()) { destroys.Remove(d); DestroyNow(d.obj); }
            foreach (var b in Behaviours().Where(b => !b.started && b.awoken).ToList())
                if (Live(b)) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, with fixedDeltaTime equal to the frame
            // time. Unity runs it zero or more times per frame on its own fixed step.
            Phase("FixedUpdate");
            Physics();
            Phase("Update");
            foreach (var c in coroutines.ToList())
                if (!c.done && c.frame < Time.frameCount && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy && c.Ready()) Step(c);
            coroutines.RemoveAll(c => c.done);
            Phase("LateUpdate");
            GUI.Labels.Clear();
            Phase("OnGUI");
            foreach (var d in destroys.Where(d => d.at == 0).ToList()) { destroys.Remove(d); DestroyNow(d.obj); }
            foreach (var op in loads.ToList())
                if (op.allowSceneActivation) { loads.Remove(op); Load(op.sceneName); op.isDone = true; }
            Input.EndFrame();
        }

        static void Phase(string message)
        {
            foreach (var b in Behaviours().ToList())
                if (b.started && Live(b)) Call(b, message);
        }

        static void Load(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("No scene builder for " + name);
            foreach (var g in roots.Where(g => !g.kept).ToList()) DestroyNow(g);
            touching.Clear();
            sceneName = name;
            Build(build);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        internal static IEnumerable<GameObject> SceneObjects() =>
            roots.ToList().SelectMany(Tree).Where(g => g.activeInHierarchy);
        static IEnumerable<MonoBehaviour> Behaviours() => SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>());
        static bool InScene(GameObject g) => !g.destroyed && !g.transform.root.gameObject.asset;
        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && InScene(b.gameObject);

        static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || b.awoken || !b.gameObject.activeInHierarchy || !InScene(b.gameObject)) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed) Call(b, "OnEnable");
        }

        internal static void Added(Component c)
        {
            if (building == 0 && c is MonoBehaviour b) Wake(b);
        }

        internal static void ActiveChanged(GameObject g, List<GameObject> before)
        {
            if (building > 0 || !InScene(g)) return;
            var after = Tree(g).Where(o => o.activeInHierarchy).ToList();
            foreach (var b in after.Except(before).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                if (!b.awoken) Wake(b); else if (b.enabled) Call(b, "OnEnable");
            foreach (var b in before.Except(after).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList())
            {
                StopCoroutines(b);
                if (b.enabled) Call(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour c)
        {
            if (building > 0 || !(c is MonoBehaviour b) || !b.awoken || !b.gameObject.activeInHierarchy || !InScene(b.gameObject)) return;
            Call(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        public static void Call(MonoBehaviour b, string message, object arg = null)
        {
            int n = arg == null ? 0 : 1;
            var key = (b.GetType(), message, n);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == n);
                methods[key] = m;
            }
            if (m == null) return;
            Guard(() =>
            {
                var result = m.Invoke(b, n == 0 ? null : new[] { arg });
                if (result is IEnumerator e) b.StartCoroutine(e);
            });
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Console.Error.WriteLine("Exception: " + e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.ForEach(c => { if (c.owner == owner) c.done = true; });

        static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            c.wait = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved = false;
                Guard(() => moved = top.MoveNext());
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e && !(y is CustomYieldInstruction)) { c.stack.Push(e); continue; }
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                c.wait = y;
                return;
            }
        }

        public static void Destroy(Object o, float t)
        {
            if (o != null) destroys.Add((o, t > 0 ? Time.time + t : 0));
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                Drop(c);
                return;
            }
            var g = (o as Component)?.gameObject ?? (GameObject)o;
            var all = Tree(g).ToList();
            foreach (var b in all.SelectMany(x => x.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList())
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            g.transform.SetParent(null, false);
            roots.Remove(g);
            foreach (var x in all) Drop(x);
        }

        static void Drop(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g) foreach (var c in g.components) c.destroyed = true;
            coroutines.ForEach(c => { if (c.owner.destroyed) c.done = true; });
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = (original as Component)?.gameObject ?? original as GameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            roots.Add(copy);
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var c in map.Values.OfType<Component>().ToList()) Relink(c, map);
            if (building == 0 && copy.activeInHierarchy)
                foreach (var b in Tree(copy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) Wake(b);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var g = (GameObject)source.Clone();
            g.asset = g.kept = false;
            g.components = new List<Component>();
            map[source] = g;
            foreach (var c in source.components)
            {
                var k = (Component)c.Clone();
                k.gameObject = g;
                if (k is MonoBehaviour b) b.awoken = b.started = false;
                g.components.Add(k);
                map[c] = k;
            }
            g.transform = (Transform)g.components[0];
            g.transform.children = new List<Transform>();
            g.transform.parentT = null;
            foreach (var child in source.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void Relink(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "parentT" || f.Name == "children" || f.FieldType.IsValueType) continue;
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var m)) f.SetValue(c, m);
                    else if (v is IList list && !(v is Array a && a.Length == 0))
                    {
                        var copy = v is Array arr ? (IList)arr.Clone() : (IList)Activator.CreateInstance(v.GetType(), list);
                        for (int i = 0; i < copy.Count; i++)
                            if (copy[i] is Object e && map.TryGetValue(e, out var me)) copy[i] = me;
                        f.SetValue(c, copy);
                    }
                    else if (v is IDictionary dict) f.SetValue(c, Activator.CreateInstance(v.GetType(), dict));
                }
        }

        static void Physics()
        {
            float dt = Time.fixedDeltaTime;
            // Bodies move only by added force and their velocity here, with no gravity, drag or
            // collision response. In Unity a Rigidbody falls under gravity by default.
            foreach (var r in SceneObjects().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                r.velocity += r.force / r.mass * dt;
                r.force = Vector3.zero;
                r.position += r.velocity * dt;
            }
            // Only trigger overlaps are reported here, and only through OnTriggerEnter, with no
            // OnTriggerStay, OnTriggerExit or collision messages. Layers are not checked and no
            // Rigidbody is needed. Unity requires a Rigidbody on at least one side for trigger
            // events.
            var colliders = SceneObjects().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    a.gameObject.SendMessage("OnTriggerEnter", b);
                    b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            touching = now;
        }
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
        internal bool Ready() => wait switch
        {
            WaitForSeconds _ => Time.time >= until - 1e-4f,
            Coroutine c => c.done,
            CustomYieldInstruction y => !y.keepWaiting,
            AsyncOperation op => op.isDone,
            _ => true,
        };
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Host.sceneName };
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName };
            Host.loads.Add(op);
            return op;
        }
    }
}
