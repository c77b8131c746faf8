// Stand-in for Unity's engine part: the player loop (engine not available here), written for this project.
// The host drives frames with Engine.Step/Run; see notes/CONTRACT.md for the order inside a frame.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step advances time by this fixed amount, unlike Unity, where a frame lasts as long
        /// as it really takes.
        /// </summary>
        public const float FrameTime = 0.02f;

        public static int FrameCount { get; private set; }
        public static StringBuilder Log { get; } = new StringBuilder();
        public static string[] LayerNames { get; } = new string[32];
        public static GameObject PrefabRoot { get; private set; }
        public static IEnumerable<GameObject> SceneRoots
        {
            get { foreach (var t in roots.ToArray()) if (!t.destroyed) yield return t.go; }
        }

        public static event Action Updated;
        public static event Action Resetting;

        // Set by the physics/animator stand-ins of this assembly (module initializer).
        internal static Action<float> PhysicsStep;
        internal static Action<float> AnimatorStep;

        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<Transform> prefabRoots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, double time)> timedDestroy = new List<(Object, double)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int activationSuspended;
        static double fixedAccumulator;
        static bool creatingPrefabRoot;

        static Engine() { ResetLayerNames(); CreatePrefabRoot(); }

        static void ResetLayerNames()
        {
            for (int i = 0; i < 32; i++) LayerNames[i] = "";
            LayerNames[0] = "Default"; LayerNames[1] = "TransparentFX"; LayerNames[2] = "Ignore Raycast";
            LayerNames[4] = "Water"; LayerNames[5] = "UI";
        }

        static void CreatePrefabRoot()
        {
            creatingPrefabRoot = true;
            PrefabRoot = new GameObject("PrefabRoot");
            creatingPrefabRoot = false;
            PrefabRoot.SetActive(false);
        }

        // ---- scene roots ----
        internal static void AddRoot(Transform t)
        {
            if (creatingPrefabRoot) prefabRoots.Add(t);
            else roots.Add(t);
        }
        internal static void RemoveRoot(Transform t) { if (!roots.Remove(t)) prefabRoots.Remove(t); }
        internal static List<Transform> RootList(Transform t) => prefabRoots.Contains(t) ? prefabRoots : roots;

        // Visits the components of type `type` (GameObjects too) in the scene, parents first.
        internal static void FindAll(Type type, bool includeInactive, Action<Object> found, bool firstOnly)
        {
            bool wantGo = type == typeof(GameObject);
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var g = t.go;
                if (g.destroyed || (!includeInactive && !g.activeSelf)) continue;
                if (wantGo) { found(g); if (firstOnly) return; }
                else
                    foreach (var c in g.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed) { found(c); if (firstOnly) return; }
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        // ---- reset ----
        public static void Reset()
        {
            // As when the player quits: the scene's behaviours get OnDisable before everything goes.
            foreach (var t in roots.ToArray()) if (!t.go.destroyed && t.go.activeSelf) t.go.SetActive(false);
            // Objects are only flagged as destroyed, so OnDestroy never runs on reset, whereas
            // Unity calls OnDestroy on its objects when the player quits.
            foreach (var t in roots.ToArray()) MarkDestroyed(t.go);
            foreach (var t in prefabRoots.ToArray()) MarkDestroyed(t.go);
            roots.Clear(); prefabRoots.Clear(); behaviours.Clear(); pendingStart.Clear(); pendingDestroy.Clear();
            timedDestroy.Clear(); coroutines.Clear();
            activationSuspended = 0; fixedAccumulator = 0; FrameCount = 0;
            Log.Clear();
            ResetLayerNames();
            Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); QualitySettings.Reset(); Random.InitState(0);
            SceneManagement.SceneManager.Reset();
            CreatePrefabRoot();
            Resetting?.Invoke();
        }

        static void MarkDestroyed(GameObject g)
        {
            foreach (var ch in g._transform.children) MarkDestroyed(ch.go);
            foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) mb.coroutines.Clear(); }
            g.destroyed = true;
        }

        // ---- frames ----
        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        public static void Step()
        {
            FrameCount++;
            SceneManagement.SceneManager.ProcessPendingLoads();
            Time.BeginFrame(FrameTime);

            RunPendingStarts();

            fixedAccumulator += FrameTime * Time.timeScale;
            float fdt = Time.fixedDeltaTime;
            // Nothing limits how many fixed steps one frame may run; Unity caps the time fed into
            // a frame with Time.maximumDeltaTime.
            while (fdt > 0f && fixedAccumulator >= fdt - 1e-7)
            {
                fixedAccumulator -= fdt;
                Time.BeginFixed(fdt);
                CallAll(i => i.FixedUpdate);
                Guard(() => PhysicsStep?.Invoke(fdt));
                Time.EndFixed();
                ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            }

            RunPendingStarts();
            CallAll(i => i.Update);
            ResumeCoroutines(Coroutine.Wait.Frame);
            Guard(() => AnimatorStep?.Invoke(Time.deltaTime));
            if (Updated != null) foreach (Action a in Updated.GetInvocationList()) Guard(a);
            CallAll(i => i.LateUpdate);
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            // Destroy requests are carried out after the end-of-frame coroutines have resumed;
            // Unity carries them out before rendering, so before WaitForEndOfFrame code runs.
            ExecuteDestroys();
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in batch)
                {
                    if (b.started || !b.isOn || b.destroyed) continue;
                    b.started = true;
                    var m = b.info.Start;
                    if (m == null) continue;
                    var r = Messages.Call(b, m);
                    if (r is System.Collections.IEnumerator e && !b.destroyed && b.go.activeInHierarchy) b.StartCoroutine(e);
                }
            }
        }

        static void CallAll(Func<Messages.Info, System.Reflection.MethodInfo> pick)
        {
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToArray())
            {
                var m = pick(b.info);
                if (m != null && b.isOn && b.started && !b.destroyed) Messages.Call(b, m);
            }
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.ReadyIn(phase)) c.Advance();
        }

        // ---- destroy ----
        internal static void QueueTimedDestroy(Object o, float t) => timedDestroy.Add((o, Time.timeAsDouble + t));

        static void ExecuteDestroys()
        {
            for (int i = timedDestroy.Count - 1; i >= 0; i--)
                if (Time.timeAsDouble >= timedDestroy[i].time - 1e-6)
                {
                    var o = timedDestroy[i].obj;
                    timedDestroy.RemoveAt(i);
                    Object.Destroy(o);
                }
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject g:
                    if (g == PrefabRoot) return;
                    Deactivate(g);
                    CallOnDestroy(g);
                    var t = g._transform;
                    if (t._parent != null) t._parent.children.Remove(t); else RemoveRoot(t);
                    MarkGone(g);
                    break;
                case Component c:
                    if (c.go == null) { c.destroyed = true; return; }
                    c.dying = true;
                    if (c is Behaviour b)
                    {
                        b.RefreshState();
                        if (b is MonoBehaviour mb && mb.awoken && mb.info.OnDestroy != null) Messages.Call(mb, mb.info.OnDestroy);
                    }
                    c.go.components.Remove(c);
                    c.destroyed = true;
                    if (c is MonoBehaviour m2) m2.StopAllCoroutines();
                    c.EngineDestroyed();
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        // OnDisable for everything that is on in the tree (`dying` makes RefreshState turn it off).
        static void Deactivate(GameObject g)
        {
            g.dying = true;
            foreach (var c in g.components.ToArray())
                if (c is Behaviour b) { b.dying = true; b.RefreshState(); }
            foreach (var ch in g._transform.children.ToArray()) Deactivate(ch.go);
        }

        static void CallOnDestroy(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.info.OnDestroy != null) Messages.Call(mb, mb.info.OnDestroy);
            foreach (var ch in g._transform.children.ToArray()) CallOnDestroy(ch.go);
        }

        static void MarkGone(GameObject g)
        {
            foreach (var ch in g._transform.children.ToArray()) MarkGone(ch.go);
            foreach (var c in g.components.ToArray())
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                c.EngineDestroyed();
            }
            g.destroyed = true;
        }

        // Runs `build` with Awake/OnEnable held back, then activates what it made (as a scene load does).
        public static void BuildSuspended(Action build)
        {
            activationSuspended++;
            try { build(); }
            finally { activationSuspended--; }
            if (activationSuspended == 0)
                foreach (var t in roots.ToArray()) if (!t.destroyed) t.go.UpdateActiveState();
        }
    }
}
