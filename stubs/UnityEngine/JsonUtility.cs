// Stand-in for Unity's UnityEngine.JsonUtility over Newtonsoft.Json, with Unity's rules: the
// serialized members are fields (public or [SerializeField], not static, readonly or
// [NonSerialized]), never properties; nested classes need [Serializable]; absent fields keep
// their defaults; lists and arrays work, dictionaries do not.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Maps JsonUtility onto Newtonsoft.Json. A contract resolver picks the fields that Unity's
    /// serialization rules allow, and one shared settings object is used for both reading and
    /// writing.
    /// </summary>
    public static class JsonUtility
    {
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) break;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsStatic || f.IsInitOnly || f.IsLiteral || SerializedFields.IsNonSerialized(f)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializable(f.FieldType)) continue;
                        if (names.Add(f.Name)) members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                // Fields only: a class's own constructor attributes must not change that.
                c.MemberSerialization = MemberSerialization.Fields;
                return c;
            }

            static bool IsSerializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (typeof(Delegate).IsAssignableFrom(t)) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
                if (t.IsGenericType || t.IsInterface || t.IsAbstract) return false;
                if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Quaternion)
                    || t == typeof(Color) || t == typeof(Color32) || t == typeof(Rect)) return true;
                if (typeof(Object).IsAssignableFrom(t)) return false;
                return t.IsDefined(typeof(SerializableAttribute), false);
            }

            static bool IsElement(Type t)
            {
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
                return IsSerializable(t);
            }
        }

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MaxDepth = 64,
            // Strings stay strings (no date parsing), floats stay as written.
            DateParseHandling = DateParseHandling.None,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsPrimitive || type == typeof(string) || type.IsArray || (type.IsGenericType && !type.IsValueType))
                throw new ArgumentException("JSON must represent an object type.");
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }
    }
}
