// Stand-in for the Unity engine's player loop: the objects of the running scene, lifecycle messages
// (Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy), coroutines, Destroy and scene
// loads. Not the engine. World.Reset, World.RunFrames, World.RunSeconds and World.Prefab are the
// stand-in-only entries through which a host (the example, the tests) plays the engine's part.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class World
    {
        /// <summary>
        /// Every frame hands this fixed step to Time.Advance, however long the frame really took,
        /// where the engine measures each frame.
        /// </summary>
        const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static long counter;
        static float fixedAccumulator;
        internal static string pendingScene;
        internal static string activeScene = "Main";

        static long Frame { get; set; }

        /// <summary>Empties the world as a new process would: the old objects destroyed (fake null, no
        /// messages), scene Main, time reset, empty PlayerPrefs, empty log.</summary>
        public static void Reset(string scene = "Main")
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            activeScene = scene;
            SceneManager.ClearLoaded();
            Frame = 0;
            fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            PlayerPrefs.Clear();
            Debug.Logged.Clear();
            AndroidJavaObject.Calls.Clear();
            Random.InitState(Environment.TickCount);
        }

        /// <summary>Makes an asset object outside every scene: no callbacks, not found; Instantiate copies it.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            MarkAsset(go);
            return go;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Step();
        }

        public static void RunSeconds(float seconds) => RunFrames(Mathf.CeilToInt(seconds / FrameTime - 0.001f));

        internal static void Register(GameObject go)
        {
            go.order = counter++;
            objects.Add(go);
        }

        internal static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Transform c in go.transform) MarkAsset(c.gameObject);
        }

        /// <summary>Stand-in-only reading: the objects of the running scene, in creation order.</summary>
        public static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToList())
                foreach (var g in Tree(c.gameObject)) yield return g;
        }

        internal static HashSet<GameObject> ActiveSet(GameObject go) => Tree(go).Where(g => g.activeInHierarchy).ToHashSet();

        internal static void ActiveChanged(HashSet<GameObject> before, HashSet<GameObject> after)
        {
            foreach (var g in before.Where(g => !after.Contains(g)).ToList())
                foreach (var c in g.components.OfType<MonoBehaviour>().ToList())
                    if (c.awoken && c.enabled) Call(c, "OnDisable", null);
            foreach (var g in after.Where(g => !before.Contains(g)).ToList())
                foreach (var c in g.components.ToList())
                    if (g.activeInHierarchy) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (c is not MonoBehaviour m || c.destroyed) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake", null);
            }
            if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnEnable", null);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var mi)) return mi;
            for (var t = type; t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = mi;
        }

        /// <summary>Sends a message by name, as the engine does; an exception is logged and the frame goes on.</summary>
        internal static void Call(MonoBehaviour m, string name, object arg)
        {
            var mi = Method(m.GetType(), name);
            if (mi == null) return;
            try
            {
                var result = mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine) m.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            pendingDestroy.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var g in Tree(go).Reverse())
                {
                    foreach (var c in g.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (c.awoken && c.enabled && g.activeInHierarchy) Call(c, "OnDisable", null);
                        if (c.awoken) Call(c, "OnDestroy", null);
                    }
                }
                foreach (var g in Tree(go).ToList())
                {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour m && m.awoken)
                {
                    if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnDisable", null);
                    Call(m, "OnDestroy", null);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                bool moved;
                try
                {
                    moved = co.stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                switch (co.stack.Peek().Current)
                {
                    case WaitForSeconds w:
                        co.wait = w.seconds;
                        co.readyFrame = Frame + 1;
                        return;
                    case IEnumerator inner:
                        co.stack.Push(inner);
                        continue;
                    // Any other value, null or a Coroutine among them, resumes the routine on the
                    // next frame; Unity instead waits for a yielded Coroutine to finish.
                    default:
                        co.wait = 0;
                        co.readyFrame = Frame + 1;
                        return;
                }
            }
            co.done = true;
        }

        static List<MonoBehaviour> Behaviours() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;

        /// <summary>Destroys what is due; a host's call between frames counts as made in the frame before.</summary>
        static void DestroyDue()
        {
            foreach (var d in pendingDestroy.Where(d => d.time <= Time.time + 1e-5f).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
        }

        static void Step()
        {
            DestroyDue();
            Frame++;
            Time.Advance(FrameTime);

            for (var pending = Behaviours().Where(m => !m.started && Runs(m)).ToList(); pending.Count > 0;
                 pending = Behaviours().Where(m => !m.started && Runs(m)).ToList())
            {
                foreach (var m in pending)
                    if (Runs(m) && !m.started)
                    {
                        m.started = true;
                        Call(m, "Start", null);
                    }
            }

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (var m in Behaviours()) if (Runs(m) && m.started) Call(m, "FixedUpdate", null);
                Physics2D.Step(Live().Where(g => g.activeInHierarchy).ToList());
            }

            foreach (var m in Behaviours()) if (Runs(m) && m.started) Call(m, "Update", null);

            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Frame < co.readyFrame) continue;
                if (co.wait > 0)
                {
                    co.wait -= Time.deltaTime;
                    if (co.wait > 1e-5f) continue;
                }
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (var m in Behaviours()) if (Runs(m) && m.started) Call(m, "LateUpdate", null);

            Input.EndFrame();
            DestroyDue();
            PlayerPrefs.Flush();

            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                foreach (var g in objects.Where(g => g.transform.parentT == null).ToList()) DestroyNow(g);
                coroutines.Clear();
                pendingDestroy.Clear();
                activeScene = name;
                SceneManager.RaiseLoaded();
            }
        }
    }
}
