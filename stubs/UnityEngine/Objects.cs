// Stand-in for the game engine (not the engine; renders nothing): Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Engine objects are kept in memory, and each one registers itself with World when it is
    /// constructed or cloned. Destruction, activation, enabling, coroutines and adding components
    /// are all handed to World, while these classes hold the flags it reads and sets. A destroyed
    /// object compares equal to null, and component lookups walk each GameObject's component list
    /// and its transform's parent and child links.
    /// </summary>
    public enum FindObjectsInactive { Exclude = 0, Include = 1 }
    public enum FindObjectsSortMode { None = 0, InstanceID = 1 }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public class Object
    {
        [NonSerialized] string m_Name = "";
        [NonSerialized] internal int m_InstanceID;
        [NonSerialized] internal bool m_Destroyed;

        public Object() { World.Register(this); }

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.m_Destroyed, yNull = y is null || y.m_Destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other is null && m_Destroyed);
        public override int GetHashCode() => m_InstanceID;

        // ---- instantiate
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        // ---- destroy (deferred to the end of the frame)
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) World.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) World.DestroyNow(obj); }

        // ---- find
        public static T FindAnyObjectByType<T>() where T : Object => World.Find<T>(false).FirstOrDefault();
        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => World.Find<T>(findObjectsInactive == FindObjectsInactive.Include).FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => World.Find<T>(false).FirstOrDefault();
        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => World.Find<T>(findObjectsInactive == FindObjectsInactive.Include).FirstOrDefault();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var found = World.Find<T>(findObjectsInactive == FindObjectsInactive.Include);
            return sortMode == FindObjectsSortMode.InstanceID ? found.OrderBy(o => o.m_InstanceID).ToArray() : found.ToArray();
        }

        internal virtual Object CloneObject()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_Destroyed = false;
            World.Register(copy);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_Destroying;
        [NonSerialized] string m_Tag = "Untagged";
        [NonSerialized] int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && components.Any(t => t != null && typeof(RectTransform).IsAssignableFrom(t));
            World.AddComponentRaw(this, rect ? typeof(RectTransform) : typeof(Transform));
            if (components != null)
                foreach (Type t in components)
                    if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        /// <summary>
        /// Any integer is stored here, unlike Unity, which accepts only layers 0 to 31 and reports
        /// an error otherwise.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        public string tag
        {
            get => m_Tag;
            set
            {
                // Only a null or empty tag is rejected, and any other string is accepted, unlike
                // Unity, which throws for every tag not defined in the project's tag list.
                if (string.IsNullOrEmpty(value)) throw new UnityException("Tag: " + value + " is not defined.");
                m_Tag = value;
            }
        }
        /// <summary>
        /// An undefined tag simply compares unequal here, whereas Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) World.Activate(this);
            else if (was && !now) World.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => World.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => ChildrenOf<T>(m_Transform, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ChildrenOf<T>(m_Transform, includeInactive).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => ParentsOf<T>(m_Transform, includeInactive).FirstOrDefault();

        static IEnumerable<T> ChildrenOf<T>(Transform t, bool includeInactive)
        {
            if (t == null || (!includeInactive && !t.m_GameObject.activeInHierarchy)) yield break;
            foreach (Component c in t.m_GameObject.m_Components.ToArray()) if (c is T x) yield return x;
            foreach (Transform child in t.m_Children.ToArray())
                foreach (T x in ChildrenOf<T>(child, includeInactive)) yield return x;
        }
        static IEnumerable<T> ParentsOf<T>(Transform t, bool includeInactive)
        {
            for (; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components.ToArray()) if (c is T x) yield return x;
            }
        }

    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal long m_Seq;
        [NonSerialized] internal bool m_Awoken, m_EnableCalled, m_Started;

        public Component() { m_GameObject = World.s_PendingOwner; }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject != null ? m_GameObject.m_Transform : null;
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; World.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
        // Engine-side reactions of built-in behaviours (scripts get OnEnable/OnDisable messages instead).
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        [NonSerialized] internal bool m_EnableCalled;
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            World.InitScriptable(so);
            return so;
        }
    }
}
