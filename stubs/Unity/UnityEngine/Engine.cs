// Stand-in for Unity's player loop: the scene, lifecycle messages, the frame loop, Invoke, Destroy and the
// loop-thread SynchronizationContext. The host (example/) loads the scene and runs frames through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly LoopContext context = new LoopContext();
        private static readonly List<GameObject> builtPrefabs = new List<GameObject>();
        private static Action<string> sceneBuilder;
        private static string sceneToLoad;
        internal static bool building;

        /// <summary>Runs each frame after Update: for the stand-in's own services (tweens, event system).</summary>
        internal static event Action FrameUpdate;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Name of the scene the host builds.</summary>
        public static string SceneName { get; private set; } = "";

        /// <summary>Replaces the scene with the one the host's builder creates, then fills the empty references.</summary>
        public static void LoadScene(string sceneName, Action<string> builder)
        {
            QuitRequested = false;
            Load(sceneName, builder);
        }

        private static void Load(string sceneName, Action<string> builder)
        {
            sceneBuilder = builder;
            SceneName = sceneName;
            InstallContext();
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keepOnLoad) DestroyNow(root);
            }
            List<GameObject> kept = roots.ToList();
            building = true;
            builtPrefabs.Clear();
            try
            {
                builder(sceneName);
                Serialization.FillScene(SceneObjects(true).Except(kept.SelectMany(k => k.Descendants(true)))
                    .Concat(builtPrefabs.SelectMany(p => p.Descendants(true))).ToList());
            }
            finally
            {
                building = false;
            }
            foreach (GameObject root in roots.ToArray())
            {
                if (!kept.Contains(root) && root.activeSelf) Activate(root);
            }
        }

        internal static void RequestSceneLoad(string sceneName) { sceneToLoad = sceneName; }

        /// <summary>Makes an object outside the scene (a prefab): it has no lifecycle until it is cloned.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var prefab = new GameObject(name, true, components);
            if (building) builtPrefabs.Add(prefab);
            return prefab;
        }

        /// <summary>Hands an action to the loop thread; it runs in the next frame.</summary>
        public static void Post(Action action) { context.Post(_ => action(), null); }

        /// <summary>Runs frames for the given real time, about 60 a second.</summary>
        public static void Run(double seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (!QuitRequested && clock.Elapsed.TotalSeconds < end)
            {
                double frameStart = clock.Elapsed.TotalSeconds;
                Step();
                int sleep = (int)((frameStart + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0) Thread.Sleep(sleep);
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            InstallContext();
            Time.BeginFrame();
            context.RunPending();
            RunStarts();
            // FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
            // frame on a fixed timestep.
            ForEachBehaviour("FixedUpdate");
            ForEachBehaviour("Update");
            FrameUpdate?.Invoke();
            RunCoroutines(false);
            RunInvokes();
            context.RunPending();
            ForEachBehaviour("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
            if (sceneToLoad != null)
            {
                string s = sceneToLoad;
                sceneToLoad = null;
                Load(s, sceneBuilder);
            }
        }

        private static void InstallContext()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        #region Scene

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            return roots.ToArray().SelectMany(r => r.Descendants(includeInactive));
        }

        private static IEnumerable<Behaviour> ActiveBehaviours()
        {
            return SceneObjects(false).SelectMany(g => g.components.OfType<Behaviour>().ToArray()).ToList();
        }

        #endregion

        #region Lifecycle

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            messageCache[(type, name)] = m;
            return m;
        }

        internal static object SendMessage(Component c, string name)
        {
            MethodInfo m = FindMessage(c.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        private static void Wake(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                SendMessage(b, "OnEnable");
                if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
            }
        }

        private static void Sleep(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                SendMessage(b, "OnDisable");
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (GameObject g in go.Descendants(false).ToList())
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (g.activeInHierarchy) Wake(c);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (GameObject g in DescendantsWithActiveSelf(go).ToList())
            {
                foreach (Component c in g.components.ToArray())
                {
                    Sleep(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        private static IEnumerable<GameObject> DescendantsWithActiveSelf(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (!child.gameObject.activeSelf) continue;
                foreach (GameObject g in DescendantsWithActiveSelf(child.gameObject)) yield return g;
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        internal static void ComponentAdded(Component c)
        {
            if (building || !c.gameObject.activeInHierarchy) return;
            Wake(c);
        }

        /// <summary>Brings a freshly cloned tree into the running scene.</summary>
        internal static void Entered(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            Activate(go);
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in batch)
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    object r = SendMessage(b, "Start");
                    if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
        }

        private static void ForEachBehaviour(string message)
        {
            foreach (Behaviour b in ActiveBehaviours())
            {
                if (!b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                if (FindMessage(b.GetType(), message) != null) SendMessage(b, message);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.Owner.destroyed)
                {
                    co.Stop();
                    continue;
                }
                if (co.Ready(endOfFrame)) co.Step();
            }
        }

        #endregion

        #region Invoke

        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float repeat;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.timeAsDouble + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == (object)target && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.timeAsDouble < i.due) continue;
                if (i.target.destroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.repeat > 0) i.due += i.repeat;
                else invokes.Remove(i);
                MethodInfo m = FindMessage(i.target.GetType(), i.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else SendMessage(i.target, i.method);
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> d in pendingDestroy.ToArray())
            {
                if (Time.timeAsDouble < d.Value) continue;
                pendingDestroy.Remove(d);
                if (!d.Key.destroyed) DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> all = go.Descendants(true).ToList();
                    if (go.activeInHierarchy) Deactivate(go);
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.components.ToArray()) DestroyComponent(c, false);
                        g.destroyed = true;
                    }
                    go.transform.DetachForDestroy();
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    DestroyComponent(c, true);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c, bool alone)
        {
            if (alone && c.gameObject.activeInHierarchy) Sleep(c);
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
            }
            if (c is Behaviour b && b.awoken && !c.destroyed)
            {
                SendMessage(c, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            pendingStart.Remove(c as Behaviour);
        }

        #endregion

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Current == this)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() { return this; }

            public void RunPending()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out KeyValuePair<SendOrPostCallback, object> item))
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
