// Stand-in for the game engine's serializer: which fields it keeps, the defaults it fills in,
// Instantiate's deep copy, and JSON for Resources and JsonUtility. See README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The fields the engine keeps: public or [SerializeField] ones of a serializable type.
        /// The engine's own components keep all their state but what is marked [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (IsEngineType(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)))
                        yield return f;
                }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (IsEngineType(t) && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute)))) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsPlainSerializableClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
        }

        /// <summary>Fills null serialized fields as the engine does: empty strings, arrays and lists,
        /// and new instances of serializable classes.</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (IsEngineType(f.DeclaringType) && target is Object) continue;
                var value = f.GetValue(target);
                var t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string)) value = string.Empty;
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                    else if (IsPlainSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                    f.SetValue(target, value);
                }
                if (value != null && IsPlainSerializableClass(t)) ApplyDefaults(value, depth + 1);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
            }
            var t = value.GetType();
            if (t.IsValueType) return value;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(CloneValue(item, map));
                return list;
            }
            if (!IsSerializable(t)) return value;
            var clone = Activator.CreateInstance(t, true);
            CopyFields(value, clone, map);
            return clone;
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            // Anything other than a ScriptableObject, GameObject or Component fails this cast and
            // throws, whereas Unity's Instantiate also copies assets such as materials.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            EngineLoop.Suspended(() =>
            {
                root = CopyTree(source, parent, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            });
            root.name = source.name + "(Clone)";
            EngineLoop.Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            map[src.transform] = go.transform;
            CopyFields(src.transform, go.transform, map);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed).ToList())
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        // ------------------------------------------------------------------ JSON

        internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            DateParseHandling = DateParseHandling.None,
        };

        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields(objectType).Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            /// <summary>A ScriptableObject also carries its name, as the engine's assets do.</summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = base.CreateProperties(type, memberSerialization);
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                    properties.Add(base.CreateProperty(typeof(Object).GetProperty("name"), memberSerialization));
                return properties;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var t = ((FieldInfo)member).FieldType;
                var element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(t)) p.Converter = ObjectReference.Instance;
                else if (element != null && typeof(Object).IsAssignableFrom(element)) p.ItemConverter = ObjectReference.Instance;
                return p;
            }
        }

        /// <summary>Engine objects in data: a name (an asset the host registered, or a resource path for
        /// a ScriptableObject), or a ScriptableObject written inline.</summary>
        sealed class ObjectReference : JsonConverter
        {
            internal static readonly ObjectReference Instance = new ObjectReference();
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String)
                {
                    var name = (string)reader.Value;
                    if (name.Length == 0) return null;
                    return typeof(ScriptableObject).IsAssignableFrom(objectType) ? Resources.Load(name, objectType) : Resources.FindAsset(name, objectType);
                }
                var so = ScriptableObject.CreateInstance(objectType);
                serializer.Populate(reader, so);
                return so;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // A reference is written as the object's name, or as null for a null or destroyed
                // object, whereas Unity's JsonUtility writes an instance ID for an object
                // reference.
                if (value is Object o && o) writer.WriteValue(o.name);
                else writer.WriteNull();
            }
        }
    }
}
