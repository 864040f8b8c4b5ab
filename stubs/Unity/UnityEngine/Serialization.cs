// Stand-in for Unity's serializer rules (which fields are serialized: public or [SerializeField],
// not [NonSerialized], static, readonly, delegates, interfaces, dictionaries or types without
// [Serializable]) and for UnityEngine.JsonUtility, done with Newtonsoft.Json over those fields.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Which fields a saved scene holds; Instantiate copies them, and the player's scene building
    /// fills them.
    /// </summary>
    public static class SerializedFields
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> cache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>The serialized instance fields of a type, base class fields first.</summary>
        public static FieldInfo[] Of(Type type) => cache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (var c = t; c != null && c != typeof(object) && c != typeof(Object); c = c.BaseType) chain.Insert(0, c);
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType))
                .ToArray();
        });

        public static Type ElementType(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsSealed && t != typeof(Object) || t == typeof(object)) return false;
            var e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsSerializable(e);
            if (Nullable.GetUnderlyingType(t) != null) return false;
            if (t.IsGenericType && !t.IsDefined(typeof(SerializableAttribute), false)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    /// <summary>Newtonsoft contract over Unity's serialized fields; Unity object references are skipped.</summary>
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        static bool IsObjectRef(Type t) => typeof(Object).IsAssignableFrom(t) || SerializedFields.ElementType(t) is Type e && typeof(Object).IsAssignableFrom(e);

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (objectType.IsPrimitive || objectType == typeof(string) || SerializedFields.ElementType(objectType) != null) return base.GetSerializableMembers(objectType);
            return SerializedFields.Of(objectType).Where(f => !IsObjectRef(f.FieldType)).Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }

        /// <summary>Unity objects keep their fields even when they are also collections.</summary>
        protected override JsonContract CreateContract(Type objectType) =>
            typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var c = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                c.OverrideCreator = null;
                c.CreatorParameters.Clear();
                c.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
                c.DefaultCreatorNonPublic = false;
            }
            else if (!objectType.IsValueType && !objectType.IsAbstract)
            {
                c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
            }
            return c;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, UnityContractResolver.Settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Only ScriptableObject types throw here; other Object types, MonoBehaviours among
            // them, are created and filled, whereas Unity's FromJson throws for any class derived
            // from UnityEngine.Object.
            if (typeof(ScriptableObject).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = typeof(Object).IsAssignableFrom(type) || type.IsValueType ? Activator.CreateInstance(type, true)
                : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true)
                : FormatterServices.GetUninitializedObject(type);
            if (type.IsValueType) return JsonConvert.DeserializeObject(json, type, UnityContractResolver.Settings);
            JsonConvert.PopulateObject(json, obj, UnityContractResolver.Settings);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, UnityContractResolver.Settings);
        }
    }
}
