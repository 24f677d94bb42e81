// Engine stand-in: JsonUtility on Newtonsoft.Json with Unity's field rules (public or [SerializeField] fields, no properties, no object references).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        class FieldRules : DefaultContractResolver
        {
            static readonly HashSet<Type> s_stop = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(ValueType) };
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                // Unity writes a field that holds an engine object as its instance ID, but this
                // stub leaves such fields out, along with delegates and dictionaries.
                for (Type t = type; t != null && !s_stop.Contains(t); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => Object.IsSerialized(f) && !f.IsInitOnly && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                                    && !typeof(System.Collections.IDictionary).IsAssignableFrom(f.FieldType)));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract) c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldRules(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace, MissingMemberHandling = MissingMemberHandling.Ignore
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, s_settings);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
        }
    }
}
