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
        internal readonly HashSet<string> m_Properties;

        /// Stand-in only: registers a shader under name that declares these material properties.
        public Shader(string name, params string[] propertyNames)
        {
            this.name = name;
            m_Properties = new HashSet<string>(propertyNames ?? new string[0]);
            s_Registered[name ?? ""] = this;
        }
        public static Shader Find(string name) => name != null && s_Registered.TryGetValue(name, out Shader s) && s ? s : null;
        internal static void ResetStatics() => s_Registered.Clear();
    }

    public class Material : Object
    {
        Shader m_Shader;
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            CopyPropertiesFromMaterial(source);
            name = source.name;
        }
        internal override Object CloneObject() => new Material(this);

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public bool HasProperty(string nameID) => m_Shader != null && nameID != null && m_Shader.m_Properties.Contains(nameID);
        string MainColor => HasProperty("_Color") || !HasProperty("_BaseColor") ? "_Color" : "_BaseColor";
        public Color color { get => GetColor(MainColor); set => SetColor(MainColor, value); }

        /// <summary>
        /// A property the shader declares but that was never set reads as the given fallback (white
        /// for colours, 0 for floats), not as the shader's own default value as in Unity; an
        /// undeclared name reads as default(T), e.g. a colour of all zeros.
        /// </summary>
        T Get<T>(string n, T unset) => !HasProperty(n) ? default : m_Values.TryGetValue(n, out object v) && v is T t ? t : unset;
        void Set(string n, object v) { if (HasProperty(n)) m_Values[n] = v; }
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetColor(string name, Color value) => Set(name, value);
        public float GetFloat(string name) => Get(name, 0f);
        public void SetFloat(string name, float value) => Set(name, value);

        void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var kv in mat.m_Values) m_Values[kv.Key] = kv.Value;
        }
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's Texture, which exposes width, height and sampling
    /// settings.
    /// </summary>
    public class Texture : Object
    {
    }
    public sealed class RenderTexture : Texture { }

    /// A 2D image; the stand-in keeps none of its pixels.
    public sealed class Sprite : Object { }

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

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub and reset to those values; in Unity, Screen.width and
        /// Screen.height report the current window or display size.
        /// </summary>
        static int s_Width = 1920, s_Height = 1080;
        public static int width => s_Width;
        public static int height => s_Height;
        internal static void ResetStatics() { s_Width = 1920; s_Height = 1080; }
    }
}
