// Stand-in for the game engine (not the engine; renders nothing): the engine's field-serialization rules, used by
// Instantiate (hierarchy copy with reference re-pointing) and by JsonUtility (handed on to System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        internal static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields (inherited ones too) of serializable types; never properties,
        // statics, readonly, const or [NonSerialized]. The engine's own component types keep their private data too.
        internal static FieldInfo[] Of(Type type)
        {
            if (s_Cache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            var list = new List<FieldInfo>();
            var names = new HashSet<string>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    bool engine = f.DeclaringType.Assembly == Engine;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    if (!IsSerializable(f.FieldType) || !names.Add(f.Name)) continue;
                    list.Add(f);
                }
            return s_Cache[type] = list.ToArray();
        }

        internal static bool IsCollection(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        internal static bool IsSerializable(Type t)
        {
            if ((t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (IsCollection(t)) return (!t.IsArray || t.GetArrayRank() == 1) && !IsCollection(ElementType(t)) && IsSerializable(ElementType(t));
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
        // A [Serializable] plain class or struct (not an engine object, string or collection).
        internal static bool IsPlain(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                                                && !typeof(UnityEventBase).IsAssignableFrom(t) && !IsCollection(t) && IsSerializable(t);
        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }
        // What the engine's serializer writes for a null field: an empty string, collection or default plain object.
        internal static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsCollection(t)) return Activator.CreateInstance(t);
            if (IsPlain(t) && !t.IsValueType && depth < 10) return Create(t);
            return null;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, parent, worldSpace, position, rotation, out _);
            if (original is Component c)
            {
                CloneHierarchy(c.gameObject, parent, worldSpace, position, rotation, out var map);
                return map[c];
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)SerializedFields.Create(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
                copy.name = so.name + "(Clone)";
                World.InitScriptable(copy);
                return copy;
            }
            Object o = original.CloneObject();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Build(src, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null) rt.AttachRaw(parent);
            if (position.HasValue) { rt.rotation = rotation ?? Quaternion.identity; rt.position = position.Value; }
            else if (worldSpace)
            {
                Transform st = src.transform;
                rt.rotation = st.rotation; rt.position = st.position;
                Vector3 s = st.lossyScale, ps = parent != null ? parent.lossyScale : Vector3.one;
                rt.localScale = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
            }
            root.SetActive(src.activeSelf);   // Awake/OnEnable on the copies now, if active in the hierarchy
            return root;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.m_ActiveSelf = parent != null && src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            if (parent != null) go.transform.AttachRaw(parent);
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform) continue;
                Component d = World.AddComponentRaw(go, c.GetType());
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.transform.m_Children.ToArray()) Build(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(src.GetType()))
            {
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    // Listeners added at run time are not serialized: the copy gets its own empty event.
                    if (f.GetValue(dst) == null) f.SetValue(dst, SerializedFields.Create(f.FieldType));
                    continue;
                }
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return SerializedFields.DefaultFor(declared, depth);
            if (v is Object o) return !o.m_Destroyed && map.TryGetValue(o, out Object m) ? m : o;
            if (v is UnityEventBase) return SerializedFields.Create(v.GetType());
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                var src = (Array)v;
                Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return arr;
            }
            if (SerializedFields.IsCollection(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                Type et = SerializedFields.ElementType(t);
                foreach (object e in (IList)v) list.Add(CopyValue(e, et, map, depth + 1));
                return list;
            }
            if (t.IsValueType && t.Assembly == SerializedFields.Engine) return v;
            object copy = SerializedFields.Create(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions s_Write, s_Pretty, s_Read;

        static JsonSerializerOptions Options(bool writing, bool pretty, Action<JsonTypeInfo> extra = null)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(ti => Modify(ti, writing));
            if (extra != null) resolver.Modifiers.Add(extra);
            return new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                IncludeFields = true,
                WriteIndented = pretty,
                IndentSize = 4,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
        }

        // Engine field rules: serialized fields only, engine object references and events left out.
        static IEnumerable<FieldInfo> Fields(Type t) => SerializedFields.Of(t).Where(f =>
            !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(UnityEventBase).IsAssignableFrom(f.FieldType)
            && !(SerializedFields.IsCollection(f.FieldType) && typeof(Object).IsAssignableFrom(SerializedFields.ElementType(f.FieldType)))
            && !(f.DeclaringType.Assembly == SerializedFields.Engine && typeof(Object).IsAssignableFrom(f.DeclaringType)));

        static void Modify(JsonTypeInfo ti, bool writing)
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            Type type = ti.Type;
            ti.Properties.Clear();
            // Fields of engine object type, lists of them and events are dropped here. Unity's
            // JsonUtility instead writes an object reference as an object holding its instance ID.
            foreach (FieldInfo f in Fields(type))
            {
                FieldInfo field = f;
                JsonPropertyInfo p = ti.CreateJsonPropertyInfo(field.FieldType, field.Name);
                if (writing) p.Get = o => field.GetValue(o) ?? SerializedFields.DefaultFor(field.FieldType, 0);
                else p.Get = o => field.GetValue(o);
                p.Set = (o, v) => field.SetValue(o, v);
                if (!writing && SerializedFields.IsPlain(field.FieldType) && !field.FieldType.IsValueType)
                    p.ObjectCreationHandling = JsonObjectCreationHandling.Populate;
                ti.Properties.Add(p);
            }
            if (!type.IsValueType && !typeof(Object).IsAssignableFrom(type)) ti.CreateObject = () => SerializedFields.Create(type);
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t.IsEnum || obj is string || SerializedFields.IsCollection(t)) return "{}";
            JsonSerializerOptions o = prettyPrint ? (s_Pretty ??= Options(true, true)) : (s_Write ??= Options(true, false));
            return JsonSerializer.Serialize(obj, t, o);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            try { return JsonSerializer.Deserialize(json, type, s_Read ??= Options(false, false)); }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NotSupportedException)
            { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            Type type = objectToOverwrite.GetType();
            if (type.IsValueType) throw new ArgumentException("Cannot overwrite a value type; use FromJson instead.");
            bool used = false;
            JsonSerializerOptions o = Options(false, false, ti =>
            {
                if (ti.Type == type) ti.CreateObject = () => { if (used) return SerializedFields.Create(type); used = true; return objectToOverwrite; };
            });
            try { JsonSerializer.Deserialize(json, type, o); }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NotSupportedException)
            { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }
}
