// Not part of Unity's API: the host's driver of this UnityEngine stand-in. The console host and the
// other stand-ins use it to register scenes and resources, load scenes, run frames, send messages
// and feed inputs. It also holds the engine's inner workings (the frame loop, the lifecycle of
// behaviours, coroutines, Invoke, deferred Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- public driver ----

        /// <summary>Registers a scene builder; the index (OnLevelWasLoaded) is the registration order.</summary>
        public static void RegisterScene(string name, Action build) =>
            scenes[name] = (scenes.TryGetValue(name, out var s) ? s.index : scenes.Count, build);

        /// <summary>An asset answered by Resources.Load(path).</summary>
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        /// <summary>A new GameObject outside every scene, under a hidden inactive holder kept across loads:
        /// not found by Find, its components get no messages; Instantiate makes live copies.</summary>
        public static GameObject Prefab(string name)
        {
            if (holder is null)
            {
                holder = new GameObject("(prefabs)") { active = false };
                roots.Remove(holder);
            }
            return new GameObject(name, holder.transform);
        }

        /// <summary>Loads a scene at once: destroys the roots not kept, runs the builder (Awake/OnEnable held back
        /// until it returns), then sends OnLevelWasLoaded(index) to every active behaviour.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var scene))
            {
                Report(new ArgumentException("Scene '" + name + "' is not registered"));
                return;
            }
            foreach (var g in roots.ToArray()) if (!g.kept) DestroyNow(g);
            SceneName = name;
            building = true;
            try { scene.build(); }
            catch (Exception e) { Report(e); }
            finally { building = false; }
            foreach (var mb in behaviours.ToArray())
                if (mb.heldBack) { mb.heldBack = false; Sync(mb); }
            Broadcast("OnLevelWasLoaded", scene.index);
        }

        public static string SceneName { get; private set; }

        /// <summary>The root objects of the loaded scene and the kept ones.</summary>
        public static List<GameObject> Roots() => roots.Where(g => !g.destroyed).ToList();

        /// <summary>One frame (1/30 s): scene loads, Post actions, FrameStarted, Start, Update, Invoke,
        /// coroutines, LateUpdate, end of frame (WaitForEndOfFrame, deferred Destroy).</summary>
        public static void Step()
        {
            FrameCount++;
            now = FrameCount * (double)Time.Frame;
            inFrame = true;
            keysDown = keysPressed;
            keysPressed = new HashSet<KeyCode>();
            try
            {
                while (loads.Count > 0)
                {
                    var op = loads[0];
                    if (!op.allowSceneActivation) { op.progress = 0.9f; break; }
                    loads.RemoveAt(0);
                    LoadScene(op.scene);
                    op.progress = 1;
                    op.isDone = true;
                }
                List<Action> actions;
                lock (posts) { actions = posts.ToList(); posts.Clear(); }
                foreach (var a in actions) Guard(a);
                if (FrameStarted != null)
                    foreach (Action a in FrameStarted.GetInvocationList()) Guard(a);

                var list = behaviours.ToArray();
                foreach (var mb in list)
                    if (Running(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
                foreach (var mb in list) if (Running(mb) && mb.started) Call(mb, "Update");
                RunInvokes();
                RunCoroutines(false);
                foreach (var mb in list) if (Running(mb) && mb.started) Call(mb, "LateUpdate");
                atEnd = true;
                RunCoroutines(true);
                for (int round = 0; pendingDestroy.Count > 0 && round < 100; round++)
                {
                    var doomed = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (var o in doomed) DestroyNow(o);
                }
            }
            finally
            {
                behaviours.RemoveAll(b => b.destroyed);
                coroutines.RemoveAll(c => c.done);
                keysDown.Clear();
                inFrame = atEnd = false;
            }
        }

        /// <summary>As many frames as the seconds take.</summary>
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / Time.Frame - 1e-3); n > 0; n--) Step();
        }

        public static int FrameCount { get; private set; }

        /// <summary>Runs the action once at the start of the next frame.</summary>
        public static void Post(Action action) { lock (posts) posts.Add(action); }

        /// <summary>Raised at the start of every frame, after the Post actions.</summary>
        public static event Action FrameStarted;

        /// <summary>Sends a message to every active, enabled behaviour.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in behaviours.ToArray()) if (Running(mb)) Call(mb, message, args);
        }

        /// <summary>Sends a message to the behaviours of one object (any access level; missing = ignored).</summary>
        public static void Send(GameObject target, string message, params object[] args)
        {
            foreach (var mb in target.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) Call(mb, message, args);
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key) => keysPressed.Add(key);

        /// <summary>Application.internetReachability (true by default).</summary>
        public static bool Reachable { get; set; } = true;

        /// <summary>Exceptions thrown by messages, coroutines, Invoke and Post actions (also written to stderr).</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        // ---- inner workings ----

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static GameObject holder;
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static double now;
        static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        static readonly List<Action> posts = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool building, inFrame, atEnd;

        internal sealed class Invocation
        {
            public MonoBehaviour owner; public string method; public double due; public float rate; public int frame;
        }

        internal static void Report(Exception e)
        {
            Console.Error.WriteLine(e);
            Errors.Add(e);
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Report(e); } }

        static bool Running(MonoBehaviour mb) => !mb.destroyed && !mb.heldBack && mb.enabledField && mb.go.activeInHierarchy;

        /// <summary>Active objects of the loaded scene and the kept ones, depth first.</summary>
        internal static IEnumerable<GameObject> ActiveObjects() => roots.ToArray().SelectMany(r => Tree(r, true));

        internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
        {
            if (g.destroyed || activeOnly && !g.active) yield break;
            yield return g;
            foreach (var child in g.transform.children.ToArray())
                foreach (var x in Tree(child.go, activeOnly)) yield return x;
        }

        /// <summary>A new component: behaviours made while a scene builds are held back until it returns.</summary>
        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.heldBack = building;
                behaviours.Add(mb);
            }
        }

        /// <summary>Brings a behaviour's lifecycle in line with its object's state: Awake the first time the
        /// object is active, OnEnable/OnDisable as it becomes active and enabled or not; an inactive object's
        /// coroutines stop.</summary>
        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.heldBack) return;
            bool live = mb.go.activeInHierarchy;
            if (live && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                live = mb.go.activeInHierarchy;
            }
            bool on = live && mb.enabledField;
            if (on && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
            else if (!on && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            if (!live) mb.StopAllCoroutines();
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var mb in Tree(g, false).SelectMany(x => x.components).OfType<MonoBehaviour>().ToArray()) Sync(mb);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = Tree(g, false).ToList();
                var mbs = all.SelectMany(x => x.components).OfType<MonoBehaviour>().ToList();
                foreach (var mb in mbs) if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                foreach (var mb in mbs) if (mb.awoken) Call(mb, "OnDestroy");
                foreach (var x in all) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
                foreach (var mb in mbs) Forget(mb);
                var up = g.transform.up;
                if (up is null) roots.Remove(g); else up.children.Remove(g.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the Transform component is not allowed");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            mb.CancelInvoke();
        }

        /// <summary>The message method: most-derived declaration, any access level, taking the arguments given
        /// (else one object[] taking them all, else none).</summary>
        internal static MethodInfo Lookup(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found)) return found;
            int best = 0;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    int fit = ps.Length == argc ? 3 : ps.Length == 1 && ps[0].ParameterType == typeof(object[]) ? 2 : ps.Length == 0 ? 1 : 0;
                    if (fit > best) { best = fit; found = m; }
                }
            return methods[(type, name, argc)] = found;
        }

        /// <summary>Calls a message if the behaviour declares it; a returned IEnumerator runs as a coroutine.
        /// Exceptions are reported, and the frame goes on.</summary>
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            args ??= new object[] { null };
            var m = Lookup(mb.GetType(), name, args.Length);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] pass = ps.Length == 0 ? null
                : ps.Length == 1 && ps[0].ParameterType == typeof(object[]) && !(args.Length == 1 && args[0] is object[]) ? new object[] { args }
                : args;
            try
            {
                if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, pass, null) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Report(e); }
        }

        internal static void Schedule(MonoBehaviour mb, string method, float time, float rate) =>
            invokes.Add(new Invocation { owner = mb, method = method, due = now + time, rate = rate, frame = FrameCount });

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.frame >= FrameCount || now + 1e-6 < i.due || !invokes.Contains(i)) continue;
                if (i.rate < 0) invokes.Remove(i); else i.due += Math.Max(i.rate, 1e-6);
                var m = Lookup(i.owner.GetType(), i.method, 0);
                if (m == null || m.GetParameters().Length > 0)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, i.method);
            }
        }

        /// <summary>Steps a coroutine until it yields something to wait for, or ends.</summary>
        internal static void Advance(Coroutine c)
        {
            c.waitOn = null; c.atEndOfFrame = false; c.resumeAt = 0; c.readyFrame = 0;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    foreach (var waiter in coroutines.ToArray())
                        if (waiter.waitOn == c && !waiter.done) Advance(waiter);
                    return;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case Coroutine other: if (other.done) continue; c.waitOn = other; return;
                    case AsyncOperation op: if (op.isDone) continue; c.waitOn = op; return;
                    case WaitForSeconds w: c.resumeAt = now + w.seconds; c.readyFrame = FrameCount + 1; return;
                    case WaitForEndOfFrame _: c.atEndOfFrame = true; c.readyFrame = inFrame && !atEnd ? FrameCount : FrameCount + 1; return;
                    default: c.readyFrame = FrameCount + 1; return;
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.atEndOfFrame != endOfFrame || c.readyFrame > FrameCount || now + 1e-6 < c.resumeAt) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if (c.waitOn is Coroutine other && !other.done || c.waitOn is AsyncOperation op && !op.isDone) continue;
                Advance(c);
            }
        }
    }
}
