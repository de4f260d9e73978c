// Stand-in for the Unity engine: the player loop (scenes, life cycle messages, frames) and SceneManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Call { internal MonoBehaviour owner; internal MethodInfo method; internal float time; }

        internal static int lastId, hold, frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static string sceneName = "", pendingScene;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static bool quitRequested;
        public static List<string> log = new List<string>();

        public static void Log(string line)
        {
            log.Add(line);
            Console.WriteLine(line);
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it was not registered.");
                return;
            }
            foreach (var o in objects.ToArray())
                if (!o.destroyed && o.transform.up == null && !o.keep) Kill(o);
            sceneName = name;
            hold++;
            try { build(); }
            finally { hold--; }
            foreach (var b in components.OfType<Behaviour>().ToArray()) Sync(b);
            DestroyPending();
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            // Time moves on only by the deltaTime the caller passes, not by the real clock as in
            // Unity.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Behaviours())
                if (b.live && !b.started && !Pending(b)) { b.started = true; Send(b, "Start"); }
            Physics2D.Step();
            // Only Start and Update reach scripts each frame: FixedUpdate and LateUpdate, which
            // Unity also calls, never run here, and physics steps once per frame rather than on a
            // fixed timestep.
            foreach (var b in Behaviours())
                if (b.live && b.started && !Pending(b)) Send(b, "Update");
            foreach (var c in routines.ToArray())
                if (!c.stopped && frame >= c.frame && Time.time + 1e-4f >= c.until) c.Step();
            routines.RemoveAll(c => c.stopped);
            var due = invokes.Where(i => i.time <= Time.time + 1e-4f).OrderBy(i => i.time).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (var i in due)
                if (!i.owner.destroyed) Invoke(i.owner, i.method);
            DestroyPending();
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in Behaviours()) if (b.awoken) Send(b, "OnApplicationPause", paused);
        }

        public static void SendApplicationQuit()
        {
            foreach (var b in Behaviours()) if (b.awoken) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            hold = 0;
            foreach (var o in objects.ToArray())
                if (!o.destroyed && o.transform.up == null) Kill(o);
            objects.Clear();
            components.Clear();
            doomed.Clear();
            invokes.Clear();
            routines.Clear();
            Physics2D.contacts.Clear();
            sceneName = "";
            pendingScene = null;
            Time.time = Time.deltaTime = 0;
            frame = 0;
            Input.Reset();
            PlayerPrefs.Reset();
            quitRequested = false;
            log.Clear();
        }

        internal static MonoBehaviour[] Behaviours() => components.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToArray();
        static bool Pending(Component c) => c.pending || c.gameObject.pending;

        internal static void Refresh(GameObject g)
        {
            if (hold > 0 || g.destroyed) return;
            foreach (var b in g.components.OfType<Behaviour>().ToArray()) Sync(b);
            foreach (var child in g.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Sync(Behaviour behaviour)
        {
            if (hold > 0 || behaviour.destroyed) return;
            if (behaviour is AudioSource a) a.Wake();
            if (behaviour is not MonoBehaviour b) return;
            if (!b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            bool active = b.gameObject.activeInHierarchy;
            if (!active) foreach (var c in routines) if (ReferenceEquals(c.owner, b)) c.stopped = true;
            bool on = b.awoken && active && b.on && !b.destroyed;
            if (on == b.live) return;
            b.live = on;
            Send(b, on ? "OnEnable" : "OnDisable");
        }

        static void DestroyPending()
        {
            while (doomed.Count > 0)
            {
                var o = doomed[0];
                doomed.RemoveAt(0);
                Kill(o);
            }
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            var g = o as GameObject;
            var all = g != null ? Tree(g).SelectMany(x => x.components).ToList() : new List<Component> { (Component)o };
            foreach (var b in all.OfType<MonoBehaviour>())
                if (b.live) { b.live = false; Send(b, "OnDisable"); }
            foreach (var b in all.OfType<MonoBehaviour>())
                if (b.awoken) Send(b, "OnDestroy");
            foreach (var c in all) c.destroyed = true;
            if (g != null)
            {
                foreach (var x in Tree(g)) x.destroyed = true;
                g.transform.up?.children.RemoveAll(t => ReferenceEquals(t, g.transform));
                objects.RemoveAll(x => x.destroyed);
            }
            else ((Component)o).gameObject.components.RemoveAll(c => c.destroyed);
            components.RemoveAll(c => c.destroyed);
            foreach (var c in routines) if (c.owner.destroyed) c.stopped = true;
        }

        static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToArray().SelectMany(t => Tree(t.gameObject)));

        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name)] = m;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(Declared).Where(x => x.IsPublic && !x.IsDefined(typeof(NonSerializedAttribute)) || x.IsDefined(typeof(SerializeField))));
            return fields[type] = list.ToArray();
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = Method(b.GetType(), message, args.Length);
            if (m != null) Invoke(b, m, args);
        }

        static void Invoke(MonoBehaviour b, MethodInfo m, params object[] args)
        {
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
            => Log(string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"))));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Only the name is kept, while Unity's Scene also has members such as buildIndex and
        /// isLoaded.
        /// </summary>
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
