// Stand-in for the game engine (not the engine; renders nothing): shaders and materials as property tables,
// textures/sprites as blank data, renderers (material instancing, bounds), cameras, lights, screen size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Registered = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        internal readonly HashSet<string> m_Properties;

        /// Stand-in only: registers a shader under name that declares these material properties.
        public Shader(string name, params string[] propertyNames)
        {
            this.name = name;
            m_Properties = new HashSet<string>(propertyNames ?? new string[0]);
            s_Registered[name ?? ""] = this;
        }
        public static Shader Find(string name) => name != null && s_Registered.TryGetValue(name, out Shader s) && s ? s : null;
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) { id = s_Names.Count; s_Ids[name] = id; s_Names.Add(name); }
            return id;
        }
        internal static string NameOf(int id) => id >= 0 && id < s_Names.Count ? s_Names[id] : "";
        internal static void ResetStatics() => s_Registered.Clear();
    }

    public class Material : Object
    {
        Shader m_Shader;
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;

        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            CopyPropertiesFromMaterial(source);
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
        }
        internal override Object CloneObject() => new Material(this);

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public bool HasProperty(string nameID) => m_Shader != null && nameID != null && m_Shader.m_Properties.Contains(nameID);
        public bool HasProperty(int nameID) => HasProperty(Shader.NameOf(nameID));
        string MainColor => HasProperty("_Color") || !HasProperty("_BaseColor") ? "_Color" : "_BaseColor";
        string MainTex => HasProperty("_MainTex") || !HasProperty("_BaseMap") ? "_MainTex" : "_BaseMap";
        public Color color { get => GetColor(MainColor); set => SetColor(MainColor, value); }
        public Texture mainTexture { get => GetTexture(MainTex); set => SetTexture(MainTex, value); }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }

        T Get<T>(string n, T unset) => !HasProperty(n) ? default : m_Values.TryGetValue(n, out object v) && v is T t ? t : unset;
        void Set(string n, object v) { if (HasProperty(n)) m_Values[n] = v; }
        public Color GetColor(string name) => Get(name, Color.white);
        public Color GetColor(int nameID) => GetColor(Shader.NameOf(nameID));
        public void SetColor(string name, Color value) => Set(name, value);
        public void SetColor(int nameID, Color value) => Set(Shader.NameOf(nameID), value);
        public float GetFloat(string name) => Get(name, 0f);
        public float GetFloat(int nameID) => GetFloat(Shader.NameOf(nameID));
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetFloat(int nameID, float value) => Set(Shader.NameOf(nameID), value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public Vector4 GetVector(int nameID) => GetVector(Shader.NameOf(nameID));
        public void SetVector(string name, Vector4 value) => Set(name, value);
        public void SetVector(int nameID, Vector4 value) => Set(Shader.NameOf(nameID), value);
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int nameID) => GetTexture(Shader.NameOf(nameID));
        public void SetTexture(string name, Texture value) => Set(name, value);
        public void SetTexture(int nameID, Texture value) => Set(Shader.NameOf(nameID), value);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var kv in mat.m_Values) m_Values[kv.Key] = kv.Value;
            m_Keywords.Clear();
            m_Keywords.UnionWith(mat.m_Keywords);
        }
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }
    public sealed class RenderTexture : Texture
    {
        bool m_Created;
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public bool Create() { m_Created = true; return true; }
        public void Release() => m_Created = false;
        public bool IsCreated() => m_Created;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] Bounds m_LocalBounds = new Bounds(Vector3.zero, Vector3.one);
        [NonSerialized] readonly HashSet<Material> m_Instances = new HashSet<Material>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }
        /// The renderer's own copy of its first material, named "<name> (Instance)", made on first access.
        public Material material
        {
            get => InstanceAt(0);
            set { sharedMaterial = value; if (value != null) m_Instances.Add(value); }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) InstanceAt(i); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; foreach (Material m in m_Materials) if (m != null) m_Instances.Add(m); }
        }
        Material InstanceAt(int i)
        {
            if (i >= m_Materials.Length) return null;
            Material m = m_Materials[i];
            if (m == null || m_Instances.Contains(m)) return m;
            var instance = new Material(m) { name = m.name + " (Instance)" };
            m_Instances.Add(instance);
            return m_Materials[i] = instance;
        }
        /// Box in local space (engine: the mesh bounds); the stand-in defaults it to a one-unit cube.
        public Bounds localBounds { get => m_LocalBounds; set => m_LocalBounds = value; }
        /// Stand-in only: size of the local box (centre kept).
        public Vector3 localBoundsSize { get => m_LocalBounds.size; set => m_LocalBounds.size = value; }
        /// World-space axis-aligned box around the local box as placed by the transform.
        public Bounds bounds
        {
            get
            {
                Vector3 c = m_LocalBounds.center, e = m_LocalBounds.extents;
                var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }
    public class MeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public bool orthographic;

        /// First enabled, active camera tagged "MainCamera" (looked up on every access).
        public static Camera main => World.Find<Camera>(false).FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// Copies the other camera's settings, its transform's position and rotation, and its layer.
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            depth = other.depth; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            cullingMask = other.cullingMask; targetTexture = other.targetTexture; orthographic = other.orthographic;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
            gameObject.layer = other.gameObject.layer;
        }
    }

    public sealed class FlareLayer : Behaviour { }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Rectangle = 3, Disc = 4 }
    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public static class Screen
    {
        static int s_Width = 1920, s_Height = 1080;
        public static int width => s_Width;
        public static int height => s_Height;
        /// Sets the screen size (the stand-in's way to resize the window); back to 1920×1080 on Player.EnterPlayMode.
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = Math.Max(1, width); s_Height = Math.Max(1, height); }
        internal static void ResetStatics() { s_Width = 1920; s_Height = 1080; }
    }
}
