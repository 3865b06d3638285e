// Stand-in of the Unity engine: which fields the engine serializes, used by Instantiate's copy and by JsonUtility.
// Script fields count when public or [SerializeField], not static, readonly or [NonSerialized], and of a
// serializable type; the stand-in's own components keep all their state fields but [NonSerialized] ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Picks the serializable fields of a type by reflection, for Instantiate's copy and for
    /// JsonUtility. Fields that hold Unity objects are left out of the JSON here, whereas Unity's
    /// JsonUtility writes such references as instance IDs.
    /// </summary>
    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool own = t.Assembly == typeof(Object).Assembly;
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!f.IsNotSerialized && !f.IsInitOnly && (own || marked) && IsSerializable(f.FieldType)) list.Add(f);
                }
            return cache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly;
        }

        /// <summary>Copies the serialized fields; references to objects of the copied tree point at their copies.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        /// <summary>
        /// A null field of a plain serializable class stays null in this copy. Unity does not keep
        /// such nulls and fills them with a new default instance.
        /// </summary>
        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.Assembly == typeof(Object).Assembly) return value;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }

        internal static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case IList list: return new JsonArray(list.Cast<object>().Select(ToNode).ToArray());
            }
            if (value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            var node = new JsonObject();
            foreach (var f in Fields(value.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType)) node[f.Name] = ToNode(f.GetValue(value));
            return node;
        }

        internal static object FromNode(JsonElement json, Type type, object into)
        {
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, json.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
            if (type.IsArray || type.IsGenericType)
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = json.EnumerateArray().Select(j => FromNode(j, element, null)).ToArray();
                var array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            var result = into ?? Activator.CreateInstance(type, true);
            foreach (var f in Fields(type))
                if (json.TryGetProperty(f.Name, out var property) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(result, FromNode(property, f.FieldType, null));
            return result;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => Serialization.ToNode(obj).ToJsonString();

        public static T FromJson<T>(string json)
        {
            using var document = JsonDocument.Parse(json);
            return (T)Serialization.FromNode(document.RootElement, typeof(T), null);
        }
    }
}
