// Stand-in for the Unity engine's JsonUtility: public and [SerializeField] fields of plain classes, to and from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return obj == null ? "" : ToNode(obj).ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            object obj = New(type);
            Fill(obj, JsonNode.Parse(json) as JsonObject);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object target)
        {
            Fill(target, JsonNode.Parse(json) as JsonObject);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                    {
                        list.Insert(0, f);
                    }
                }
            }
            return list;
        }

        static JsonNode ToNode(object v)
        {
            switch (v)
            {
                case null:
                    return null;
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case Enum e:
                    return JsonValue.Create(System.Convert.ToInt32(e));
                case int or long or short or byte:
                    return JsonValue.Create(System.Convert.ToInt64(v));
                case float or double:
                    return JsonValue.Create(System.Convert.ToDouble(v));
                case IList list:
                    var arr = new JsonArray();
                    foreach (object o in list)
                    {
                        arr.Add(ToNode(o));
                    }
                    return arr;
            }
            var obj = new JsonObject();
            foreach (FieldInfo f in Fields(v.GetType()))
            {
                obj[f.Name] = ToNode(f.GetValue(v));
            }
            return obj;
        }

        static void Fill(object target, JsonObject json)
        {
            if (json == null)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (json.TryGetPropertyValue(f.Name, out JsonNode node))
                {
                    f.SetValue(target, FromNode(node, f.FieldType));
                }
            }
        }

        static object FromNode(JsonNode node, Type type)
        {
            if (node == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return node.GetValue<object>().ToString();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, node.GetValue<long>());
            }
            if (type == typeof(bool))
            {
                return node.GetValue<bool>();
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(node.GetValue<double>(), type);
            }
            if (type.IsArray && node is JsonArray arr)
            {
                Array a = Array.CreateInstance(type.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++)
                {
                    a.SetValue(FromNode(arr[i], type.GetElementType()), i);
                }
                return a;
            }
            if (typeof(IList).IsAssignableFrom(type) && node is JsonArray items)
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (JsonNode n in items)
                {
                    l.Add(FromNode(n, type.GetGenericArguments()[0]));
                }
                return l;
            }
            object obj = New(type);
            Fill(obj, node as JsonObject);
            return obj;
        }

        /// Like the engine, a class without a parameterless constructor is made without running one.
        static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
