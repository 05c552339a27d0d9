// Stand-in for the game engine (not the engine; renders nothing): the player loop — object registry, lifecycle
// messages, frames, time, coroutines, deferred destruction, play-mode reset. Driven by the host API in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// World holds every registered object, plus the behaviours sorted by execution order and then
    /// by creation sequence. Each Step advances the clocks and sends Start to awoken, active
    /// behaviours that have not started. It then runs up to sixteen fixed steps of FixedUpdate and
    /// fixed-wait coroutines, followed by Update, frame and seconds coroutines, LateUpdate and any
    /// destroys that are due. Adding a component to an active object sends Awake and OnEnable at
    /// once, while activation walks the active hierarchy sorted by execution order. Coroutines are
    /// stacks of enumerators, advanced until one yields a wait, and Reset clears all shared state
    /// and reruns the start-up initializers.
    /// </summary>
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime, s_FixedAccum;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time => s_InFixed ? (float)s_FixedTime : (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0f || value > 100f || float.IsNaN(value)) Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); else s_TimeScale = value; }
        }
        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_FixedAccum = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f; s_FrameCount = 0; s_TimeScale = 1f; s_InFixed = false;
            fixedDeltaTime = 0.02f;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Unscaled + waitTime;
                bool wait = Time.s_Unscaled + World.Eps < m_Until;
                if (!wait) Reset();
                return wait;
            }
        }
        public override void Reset() { m_Until = -1; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, Other }
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        internal int m_ResumeFrame;
        internal long m_ResumeFixed;
        internal double m_ResumeTime;
        internal Coroutine m_WaitingOn;
        internal bool m_Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }
    }

    // Message methods a script declares (private ones included, found on base classes too), and its execution order.
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        /// <summary>
        /// Only these nine messages are ever dispatched; Unity also sends others, such as
        /// OnValidate, OnGUI and the physics callbacks, which this stub never calls.
        /// </summary>
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnApplicationQuit;
        public int Order;
        public static Messages For(Type type)
        {
            if (s_Cache.TryGetValue(type, out Messages m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), OnDisable = Find(type, "OnDisable"),
                Start = Find(type, "Start"), Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"),
                FixedUpdate = Find(type, "FixedUpdate"), OnDestroy = Find(type, "OnDestroy"), OnApplicationQuit = Find(type, "OnApplicationQuit"),
                Order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
            };
            s_Cache[type] = m;
            return m;
        }
        static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null && !mi.IsAbstract && !mi.ContainsGenericParameters) return mi;
            }
            return null;
        }
    }

    internal static class World
    {
        internal const double Eps = 1e-6;
        internal static readonly List<Object> s_Objects = new List<Object>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static GameObject s_PendingOwner;
        internal static bool s_InFrame;
        static int s_NextId, s_Destroyed;
        static long s_NextSeq, s_FixedSteps;
        static bool s_AfterSceneLoadPending = true;

        internal static void Register(Object o) { o.m_InstanceID = ++s_NextId; s_Objects.Add(o); }

        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                if (!(s_Objects[i] is T t) || t.m_Destroyed) continue;
                if (t is Component c && (c.m_GameObject == null || (!includeInactive && !c.m_GameObject.activeInHierarchy))) continue;
                if (!includeInactive && t is GameObject g && !g.activeInHierarchy) continue;
                yield return t;
            }
        }

        internal static object Send(Object target, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }

        // ---- components
        internal static Component AddComponentRaw(GameObject go, Type type)
        {
            GameObject prev = s_PendingOwner;
            s_PendingOwner = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { s_PendingOwner = prev; }
            c.m_GameObject = go;
            c.m_Seq = ++s_NextSeq;
            if (c is Transform t)
            {
                Transform old = go.m_Transform;
                go.m_Transform = t;
                if (old == null) go.m_Components.Insert(0, t);
                else
                {
                    // A RectTransform takes the plain Transform's place, its values, parent and children.
                    go.m_Components[go.m_Components.IndexOf(old)] = t;
                    t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
                    t.m_Parent = old.m_Parent;
                    if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
                    t.m_Children = old.m_Children;
                    foreach (Transform child in t.m_Children) child.m_Parent = t;
                    old.m_Children = new List<Transform>(); old.m_Parent = null; MarkDestroyed(old);
                }
            }
            else go.m_Components.Add(c);
            if (c is MonoBehaviour mb) InsertBehaviour(mb);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type '" + type.FullName + "'");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.m_Transform)) return go.m_Transform;
                return type == typeof(RectTransform) ? AddComponentRaw(go, type) : null;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.IsDefined(typeof(DisallowMultipleComponent), false) && go.GetComponent(t) != null)
                {
                    Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                    return null;
                }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            Component c = AddComponentRaw(go, type);
            if (go.activeInHierarchy) AwakeAndEnable(c);
            return c;
        }

        static void InsertBehaviour(MonoBehaviour mb)
        {
            int order = Messages.For(mb.GetType()).Order;
            int lo = 0, hi = s_Behaviours.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                MonoBehaviour o = s_Behaviours[mid];
                int oo = Messages.For(o.GetType()).Order;
                if (oo < order || (oo == order && o.m_Seq < mb.m_Seq)) lo = mid + 1; else hi = mid;
            }
            s_Behaviours.Insert(lo, mb);
        }

        // ---- activation
        static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour) Send(c, Messages.For(c.GetType()).Awake);
            }
            if (c is Behaviour b && b.enabled && !b.m_EnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                if (b is MonoBehaviour) Send(b, Messages.For(b.GetType()).OnEnable); else b.EngineEnable();
            }
        }
        static void Disable(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            if (b is MonoBehaviour) Send(b, Messages.For(b.GetType()).OnDisable); else b.EngineDisable();
        }
        static List<Component> CollectActive(GameObject root)
        {
            var list = new List<Component>();
            void Walk(Transform t, bool isRoot)
            {
                if (!isRoot && !t.m_GameObject.m_ActiveSelf) return;
                list.AddRange(t.m_GameObject.m_Components);
                foreach (Transform child in t.m_Children.ToArray()) Walk(child, false);
            }
            Walk(root.m_Transform, true);
            return list;
        }
        internal static void Activate(GameObject root)
        {
            foreach (Component c in CollectActive(root).OrderBy(c => c is MonoBehaviour ? Messages.For(c.GetType()).Order : 0))
                AwakeAndEnable(c);
        }
        internal static void Deactivate(GameObject root)
        {
            foreach (Component c in CollectActive(root))
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour mb) StopCoroutines(mb, null, null);
            }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null || !b.m_Awoken || !b.m_GameObject.activeInHierarchy) return;
            if (b.enabled) AwakeAndEnable(b); else Disable(b);
        }
        internal static void InitScriptable(ScriptableObject so)
        {
            Messages m = Messages.For(so.GetType());
            Send(so, m.Awake);
            if (so.m_Destroyed) return;
            so.m_EnableCalled = true;
            Send(so, m.OnEnable);
        }

        // ---- destruction
        internal static void ScheduleDestroy(Object o, float t) => s_PendingDestroy.Add(new KeyValuePair<Object, double>(o, Time.s_Time + Math.Max(0f, t)));
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform tr:
                    Debug.LogError("Can't destroy Transform component of '" + tr.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c is Behaviour b) Disable(b);
                    if (c is MonoBehaviour mb) { StopCoroutines(mb, null, null); if (mb.m_Awoken) Send(mb, Messages.For(mb.GetType()).OnDestroy); }
                    c.m_GameObject.m_Components.Remove(c);
                    MarkDestroyed(c);
                    break;
                case ScriptableObject so:
                    if (so.m_EnableCalled) { so.m_EnableCalled = false; Send(so, Messages.For(so.GetType()).OnDisable); }
                    Send(so, Messages.For(so.GetType()).OnDestroy);
                    MarkDestroyed(so);
                    break;
                default: MarkDestroyed(o); break;
            }
        }
        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroying) return;
            var all = new List<GameObject>();
            void Walk(Transform t) { all.Add(t.m_GameObject); foreach (Transform c in t.m_Children) Walk(c); }
            Walk(go.m_Transform);
            foreach (GameObject g in all) g.m_Destroying = true;
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is Behaviour b) Disable(b);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, null, null);
                }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Send(mb, Messages.For(mb.GetType()).OnDestroy);
            go.m_Transform.AttachRaw(null);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) MarkDestroyed(c);
                MarkDestroyed(g);
            }
        }
        static void MarkDestroyed(Object o)
        {
            if (o.m_Destroyed) return;
            o.m_Destroyed = true;
            s_Destroyed++;
            if (o is MonoBehaviour mb) s_Behaviours.Remove(mb);
        }
        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 10000; guard++)
            {
                int i = s_PendingDestroy.FindIndex(p => p.Value <= Time.s_Time + Eps);
                if (i < 0) break;
                Object o = s_PendingDestroy[i].Key;
                s_PendingDestroy.RemoveAt(i);
                DestroyNow(o);
            }
            if (s_Destroyed > 512) { s_Objects.RemoveAll(o => o.m_Destroyed); s_Destroyed = 0; }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
                return null;
            }
            var c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.m_Wait = Coroutine.Wait.Frame;
                c.m_ResumeFrame = Time.s_FrameCount + 1;
                c.m_WaitingOn = null;
                switch (y)
                {
                    case WaitForSeconds w: c.m_Wait = Coroutine.Wait.Seconds; c.m_ResumeTime = Time.s_Time + w.m_Seconds; break;
                    case WaitForFixedUpdate _: c.m_Wait = Coroutine.Wait.Fixed; c.m_ResumeFixed = s_FixedSteps + 1; break;
                    case Coroutine other: if (!other.m_Done) { c.m_Wait = Coroutine.Wait.Other; c.m_WaitingOn = other; } break;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                }
                return;
            }
        }
        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            foreach (Coroutine w in s_Coroutines.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Other && w.m_WaitingOn == c) { w.m_WaitingOn = null; Advance(w); }
        }
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine co)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && (co != null ? c == co : routine == null || ReferenceEquals(c.m_Root, routine)))
                    Finish(c);
        }
        static void RunCoroutines(params Coroutine.Wait[] kinds)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || Array.IndexOf(kinds, c.m_Wait) < 0) continue;
                if (c.m_Owner.m_Destroyed) { Finish(c); continue; }
                switch (c.m_Wait)
                {
                    case Coroutine.Wait.Frame: if (Time.s_FrameCount < c.m_ResumeFrame) continue; break;
                    case Coroutine.Wait.Seconds: if (Time.s_FrameCount < c.m_ResumeFrame || Time.s_Time + Eps < c.m_ResumeTime) continue; break;
                    case Coroutine.Wait.Fixed: if (s_FixedSteps < c.m_ResumeFixed) continue; break;
                }
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- frame
        static void Dispatch(Func<Messages, MethodInfo> pick)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                MethodInfo m = pick(Messages.For(b.GetType()));
                if (m != null && !b.m_Destroyed && b.m_Started && b.isActiveAndEnabled) Send(b, m);
            }
        }
        internal static void Step()
        {
            if (s_InFrame) throw new InvalidOperationException("Player.Step cannot run inside a frame.");
            s_InFrame = true;
            try
            {
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = Player.FrameTime;
                Time.s_DeltaTime = Player.FrameTime * Time.timeScale;
                Time.s_Unscaled += Player.FrameTime;
                Time.s_Time += Time.s_DeltaTime;
                if (s_AfterSceneLoadPending) { s_AfterSceneLoadPending = false; RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad); }
                for (int pass = 0; pass < 16; pass++)
                {
                    bool any = false;
                    foreach (MonoBehaviour b in s_Behaviours.ToArray())
                    {
                        if (b.m_Started || b.m_Destroyed || !b.m_Awoken || !b.isActiveAndEnabled) continue;
                        b.m_Started = any = true;
                        if (Send(b, Messages.For(b.GetType()).Start) is IEnumerator routine && b.isActiveAndEnabled) StartCoroutine(b, routine);
                    }
                    if (!any) break;
                }
                Time.s_FixedAccum += Time.s_DeltaTime;
                // Catch-up is capped at sixteen fixed steps per frame, and any backlog above one
                // step is then dropped; Unity bounds catch-up with Time.maximumDeltaTime instead,
                // which this stub's Time lacks.
                for (int n = 0; Time.fixedDeltaTime > 0f && Time.s_FixedAccum + Eps >= Time.fixedDeltaTime && n < 16; n++)
                {
                    Time.s_FixedAccum -= Time.fixedDeltaTime;
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    s_FixedSteps++;
                    Time.s_InFixed = true;
                    try { Dispatch(m => m.FixedUpdate); } finally { Time.s_InFixed = false; }
                    RunCoroutines(Coroutine.Wait.Fixed);
                }
                if (Time.s_FixedAccum > Time.fixedDeltaTime) Time.s_FixedAccum = 0;
                Dispatch(m => m.Update);
                RunCoroutines(Coroutine.Wait.Frame, Coroutine.Wait.Seconds);
                Dispatch(m => m.LateUpdate);
                ProcessDestroys();
            }
            finally { s_InFrame = false; }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Awoken) Send(b, Messages.For(b.GetType()).OnApplicationQuit);
            PlayerPrefs.Save();
        }

        // ---- play mode
        internal static void Reset()
        {
            if (s_InFrame) throw new InvalidOperationException("Player.EnterPlayMode cannot run inside a frame.");
            for (int pass = 0; pass < 4; pass++)
            {
                List<Object> live = s_Objects.Where(o => !o.m_Destroyed).ToList();
                if (live.Count == 0) break;
                if (pass < 3)
                {
                    foreach (Object o in live)
                    {
                        if (o is Behaviour b) Disable(b);
                        else if (o is ScriptableObject so && so.m_EnableCalled) { so.m_EnableCalled = false; Send(so, Messages.For(so.GetType()).OnDisable); }
                    }
                    foreach (Coroutine c in s_Coroutines.ToArray()) c.m_Done = true;
                    foreach (Object o in live)
                        if ((o is MonoBehaviour mb && mb.m_Awoken) || o is ScriptableObject) Send(o, Messages.For(o.GetType()).OnDestroy);
                }
                foreach (Object o in live) { if (o is GameObject g) g.m_Destroying = true; o.m_Destroyed = true; }
            }
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_PendingDestroy.Clear();
            s_Destroyed = 0; s_FixedSteps = 0; s_AfterSceneLoadPending = true;
            Time.Reset();
            EventSystem.ResetStatics();
            Shader.ResetStatics();
            Resources.ResetStatics();
            Screen.ResetStatics();
            PlayerPrefs.Drop();
            Player.ResetStatics();
            RunInitializers(RuntimeInitializeLoadType.SubsystemRegistration);
            RunInitializers(RuntimeInitializeLoadType.AfterAssembliesLoaded);
            RunInitializers(RuntimeInitializeLoadType.BeforeSplashScreen);
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
        }

        static readonly Dictionary<Assembly, List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>>> s_Initializers = new Dictionary<Assembly, List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>>>();
        static void RunInitializers(RuntimeInitializeLoadType when)
        {
            Assembly engine = typeof(Object).Assembly;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || (asm != engine && !asm.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name))) continue;
                if (!s_Initializers.TryGetValue(asm, out var list))
                {
                    list = new List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>>();
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in types)
                    {
                        if (t.ContainsGenericParameters) continue;
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                            if (a != null && m.GetParameters().Length == 0) list.Add(new KeyValuePair<MethodInfo, RuntimeInitializeLoadType>(m, a.loadType));
                        }
                    }
                    s_Initializers[asm] = list;
                }
                foreach (var entry in list)
                    if (entry.Value == when)
                        try { entry.Key.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null); }
                        catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
