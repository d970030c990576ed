// Stand-in for the Unity player loop (plain, headless, not Unity API): scene load, the frame loop,
// message dispatch by name, coroutines and deferred destruction. The start drives it with Step()/Run().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 0.02f;
        public static event Action OnFrame;

        internal static bool sceneLoaded;
        internal static double time, unscaledTime;
        internal static readonly List<Object> all = new();
        static readonly List<(Component c, Func<object, object> f)> updaters = new(), fixedUpdaters = new(), lateUpdaters = new();
        static List<Component> pendingStart = new();
        static List<Coroutine> coroutines = new();
        static readonly List<(Object obj, double at)> pendingDestroy = new();
        static bool anyDestroyed;

        // ---- host API ----
        public static void LoadScene(params Assembly[] scriptAssemblies)
        {
            var asms = scriptAssemblies.Append(typeof(Engine).Assembly).Distinct().ToArray();
            var before = new List<MethodInfo>(); var after = new List<MethodInfo>();
            foreach (var asm in asms)
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is { } a && !m.ContainsGenericParameters)
                            (a.loadType == RuntimeInitializeLoadType.AfterSceneLoad ? after : before).Add(m);
            }
            // Every load type other than AfterSceneLoad runs here in one batch, in the order
            // reflection lists the methods. Unity instead runs SubsystemRegistration,
            // AfterAssembliesLoaded, BeforeSplashScreen and BeforeSceneLoad as separate,
            // successive phases.
            foreach (var m in before) Call(m, null, null);
            sceneLoaded = true;
            for (int i = 0; i < all.Count; i++)
                if (all[i] is Component c && !c.awoken && !c.destroyed && c.m_GameObject.activeInHierarchy) Awaken(c);
            foreach (var m in after) Call(m, null, null);
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>
        /// Each step is one frame of fixed length with exactly one FixedUpdate and one physics
        /// step. In Unity, the number of fixed steps in a frame follows the time that has passed.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            time += FrameStep * Time.timeScale;
            unscaledTime += FrameStep;
            Input.BeginFrame();

            var starting = pendingStart; pendingStart = new();
            foreach (var c in starting)
            {
                if (c.destroyed) continue;
                if (!c.m_GameObject.activeInHierarchy || !IsEnabled(c)) { pendingStart.Add(c); continue; }
                c.started = true;
                if (Call(Messages.Of(c.GetType()).Start, c) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            // FixedUpdate and Physics.Simulate run even when Time.timeScale is zero, and physics
            // always advances by the unscaled FrameStep. Unity runs fewer fixed steps as timeScale
            // shrinks, and none at zero.
            RunList(fixedUpdaters);
            Physics.Simulate(FrameStep);
            RunList(updaters);
            TickCoroutines();
            if (OnFrame != null) foreach (Action a in OnFrame.GetInvocationList()) try { a(); } catch (Exception e) { Report(e); }
            RunList(lateUpdaters);

            for (int i = 0; i < pendingDestroy.Count; i++)
                if (pendingDestroy[i].at <= time + 1e-5) { var o = pendingDestroy[i].obj; pendingDestroy.RemoveAt(i--); DestroyNow(o); }
            if (anyDestroyed)
            {
                anyDestroyed = false;
                all.RemoveAll(o => o.destroyed);
                updaters.RemoveAll(e => e.c.destroyed); fixedUpdaters.RemoveAll(e => e.c.destroyed); lateUpdaters.RemoveAll(e => e.c.destroyed);
            }
        }

        static void RunList(List<(Component c, Func<object, object> f)> list)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                var (c, f) = list[i];
                if (c.started && !c.destroyed && IsEnabled(c) && c.m_GameObject.activeInHierarchy) Call(f, c);
            }
        }

        // ---- objects and messages ----
        internal static void Register(Object o) => all.Add(o);

        internal static bool Findable(Object o, bool includeInactive)
        {
            if (o.destroyed) return false;
            var g = o as GameObject ?? (o as Component)?.m_GameObject;
            if (g == null) return true;
            return includeInactive || g.activeInHierarchy;
        }

        internal static bool IsEnabled(Component c) => c is not Behaviour b || b.enabled;

        // First activation of a component: Awake, then OnEnable if enabled.
        internal static void Awaken(Component c)
        {
            c.awoken = true;
            var m = Messages.Of(c.GetType());
            if (m.Update != null) updaters.Add((c, m.Update));
            if (m.FixedUpdate != null) fixedUpdaters.Add((c, m.FixedUpdate));
            if (m.LateUpdate != null) lateUpdaters.Add((c, m.LateUpdate));
            pendingStart.Add(c);
            Call(m.Awake, c);
            Enable(c);
        }

        static void Enable(Component c)
        {
            if (!c.destroyed && !c.enabledCalled && IsEnabled(c) && c.m_GameObject.activeInHierarchy) { c.enabledCalled = true; Call(Messages.Of(c.GetType()).OnEnable, c); }
        }

        // The object just became live (active in the scene): Awake/OnEnable through its active hierarchy.
        internal static void OnActivated(GameObject g)
        {
            if (!sceneLoaded || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c.destroyed) continue;
                if (!c.awoken) Awaken(c); else Enable(c);
            }
            foreach (var ch in g.transform.children.ToArray()) if (ch.gameObject.m_ActiveSelf) OnActivated(ch.gameObject);
        }

        // The object stopped being live: OnDisable through its hierarchy, and its coroutines stop.
        internal static void OnDeactivated(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Disable(c);
            foreach (var ch in g.transform.children.ToArray()) if (ch.gameObject.m_ActiveSelf) OnDeactivated(ch.gameObject);
        }

        internal static void QueueDestroy(Object o, float t)
        {
            foreach (var p in pendingDestroy) if (ReferenceEquals(p.obj, o) && p.at <= time + t) return;
            pendingDestroy.Add((o, time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            anyDestroyed = true;
            if (o is GameObject g)
            {
                var gos = new List<GameObject>();
                Object.Collect(g, gos);
                foreach (var x in gos) foreach (var c in x.components.ToArray()) Disable(c);
                foreach (var x in gos) foreach (var c in x.components.ToArray()) if (c.awoken && !c.destroyed) Call(Messages.Of(c.GetType()).OnDestroy, c);
                g.transform.m_Parent?.children.Remove(g.transform);
                foreach (var x in gos) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                Disable(c);
                if (c.awoken) Call(Messages.Of(c.GetType()).OnDestroy, c);
                c.m_GameObject.components.Remove(c);
                c.destroyed = true;
            }
            else { Send(o, "OnDisable"); Send(o, "OnDestroy"); o.destroyed = true; }
        }

        static void Disable(Component c)
        {
            if (c.enabledCalled) { c.enabledCalled = false; Call(Messages.Of(c.GetType()).OnDisable, c); }
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        // Calls a message by name (1-argument form if one is given and declared, else the parameterless one).
        internal static void Send(object target, string name, object arg = null)
        {
            var m = Messages.Of(target.GetType()).Find(name, arg, true);
            if (m != null) Call(m, target, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        internal static object Call(Func<object, object> f, object target)
        {
            if (f == null) return null;
            try { return f(target); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Report(e); return null; }
        }

        static void Report(Exception e)
        {
            Debug.LogError($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");
        }

        // ---- coroutines ----
        internal static void StartRoutine(Coroutine co)
        {
            coroutines.Add(co);
            Advance(co);
        }

        static void TickCoroutines()
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = coroutines[i];
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.m_GameObject.activeInHierarchy) { co.done = true; continue; }
                if (Time.frameCount < co.resumeFrame) continue;
                if (co.resumeAt > time + 1e-5) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.waitInstr != null && Keep(co, co.waitInstr)) continue;
                co.waitFor = null; co.waitInstr = null; co.resumeAt = 0;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Keep(Coroutine co, CustomYieldInstruction y)
        {
            try { return y.keepWaiting; } catch (Exception e) { Report(e); co.done = true; return true; }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); } catch (Exception e) { Report(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        var w = co.waiter; // a coroutine waiting on this one goes on at once, like Unity
                        if (w != null && !w.done && w.waitFor == co) { w.waitFor = null; w.resumeAt = 0; Advance(w); }
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.resumeAt = time + w.m_Seconds; co.resumeFrame = Time.frameCount + 1; return;
                    case CustomYieldInstruction y: if (Keep(co, y)) { co.waitInstr = y; co.resumeFrame = Time.frameCount + 1; return; } continue;
                    case Coroutine other: if (other.done) continue; co.waitFor = other; other.waiter = co; co.resumeFrame = Time.frameCount + 1; return;
                    case IEnumerator inner: co.stack.Push(inner); continue;
                    // Any other yielded value waits one frame and resumes after Update. Unity
                    // gives WaitForFixedUpdate and WaitForEndOfFrame their own resume points
                    // instead.
                    default: co.resumeFrame = Time.frameCount + 1; return; // null, anything else: next frame
                }
            }
        }
    }

    // Script messages of one type, found by name on the most-derived type first (private ones too); cached.
    sealed class Messages
    {
        static readonly Dictionary<Type, Messages> cache = new();
        readonly Type type;
        readonly Dictionary<string, MethodInfo[]> byName = new();
        public readonly Func<object, object> Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnDestroy;

        Messages(Type t)
        {
            type = t;
            Awake = Compile(Find("Awake", null, false)); OnEnable = Compile(Find("OnEnable", null, false)); OnDisable = Compile(Find("OnDisable", null, false));
            Start = Compile(Find("Start", null, false)); Update = Compile(Find("Update", null, false)); FixedUpdate = Compile(Find("FixedUpdate", null, false));
            LateUpdate = Compile(Find("LateUpdate", null, false)); OnDestroy = Compile(Find("OnDestroy", null, false));
        }

        // A parameterless message as a fast open delegate (reflection's Invoke is slow for per-frame calls).
        static Func<object, object> Compile(MethodInfo m)
        {
            if (m == null) return null;
            var p = Expression.Parameter(typeof(object));
            Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
            call = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : Expression.Convert(call, typeof(object));
            return Expression.Lambda<Func<object, object>>(call, p).Compile();
        }

        public static Messages Of(Type t)
        {
            if (!cache.TryGetValue(t, out var m)) cache[t] = m = new Messages(t);
            return m;
        }

        // The first type (walking from the most derived) that declares the name decides; among its overloads the
        // one taking the argument wins, else the parameterless one.
        public MethodInfo Find(string name, object arg, bool withArg)
        {
            if (!byName.TryGetValue(name, out var ms))
            {
                ms = Array.Empty<MethodInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= 1).ToArray();
                    if (ms.Length > 0) break;
                }
                byName[name] = ms;
            }
            MethodInfo none = null, one = null;
            foreach (var m in ms)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none = m;
                else if (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)) one = m;
            }
            return !withArg ? none : arg != null ? one ?? none : none ?? one;
        }
    }
}
