// Working stand-in for the Firebase Realtime Database (namespace Firebase.Database): a small in-process server
// holding one JSON tree for the run, with references, writes, reads and snapshots as the real client has them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    /// <summary>
    /// Keeps one JSON tree in a static field behind one lock, so every DatabaseReference made from
    /// GetReference, RootReference or Child reads and writes the same data for the whole run. A
    /// write converts the value to JSON and normalizes it: arrays become objects keyed by index,
    /// nulls and empty objects are dropped, and keys are checked. It then replaces the node at its
    /// path, creating parent objects or pruning ones left empty. A read walks the path and wraps a
    /// deep copy of the node in a DataSnapshot, which turns objects with index keys back into
    /// lists. FailNext arms a single failure that the next read or write takes and clears.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The server: the tree is static, shared by every reference, and kept for the run. As on the real server,
    /// arrays are stored as objects keyed "0", "1", ..., null and empty nodes are never stored, and a write
    /// replaces the node at its path, creating or pruning the nodes above it.
    /// </summary>
    public class FirebaseDatabase
    {
        static readonly FirebaseDatabase defaultInstance = new FirebaseDatabase();
        static readonly object gate = new object();
        static JsonNode root;
        static string failNext;

        public static FirebaseDatabase DefaultInstance
        {
            get { return defaultInstance; }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(new string[0]); }
        }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(DatabaseReference.SplitPath(path));
        }

        /// <summary>Empties the tree and drops a pending failure (for tests).</summary>
        internal static void Clear()
        {
            lock (gate)
            {
                root = null;
                failNext = null;
            }
        }

        /// <summary>Makes the next read or write fail with this reason (for tests).</summary>
        internal static void FailNext(string why)
        {
            lock (gate)
            {
                failNext = why ?? "The operation failed.";
            }
        }

        internal static Task Write(string[] path, JsonNode value)
        {
            lock (gate)
            {
                DatabaseException failure = TakeFailure();
                if (failure != null)
                {
                    return Task.FromException(failure);
                }
                if (path.Length == 0)
                {
                    root = value;
                }
                else if (value == null)
                {
                    Remove(path);
                }
                else
                {
                    if (!(root is JsonObject))
                    {
                        root = new JsonObject();
                    }
                    JsonObject node = (JsonObject)root;
                    for (int i = 0; i < path.Length - 1; i++)
                    {
                        JsonObject next = node[path[i]] as JsonObject;
                        if (next == null)
                        {
                            next = new JsonObject();
                            node[path[i]] = next;
                        }
                        node = next;
                    }
                    node[path[path.Length - 1]] = value;
                }
                // The task is already complete when it is returned, unlike the real client, whose
                // write task finishes only once the server has confirmed the write.
                return Task.CompletedTask;
            }
        }

        internal static Task<DataSnapshot> Read(string[] path)
        {
            lock (gate)
            {
                DatabaseException failure = TakeFailure();
                if (failure != null)
                {
                    return Task.FromException<DataSnapshot>(failure);
                }
                JsonNode node = root;
                foreach (string key in path)
                {
                    JsonObject obj = node as JsonObject;
                    node = obj == null ? null : obj[key];
                }
                string name = path.Length == 0 ? null : path[path.Length - 1];
                // The snapshot comes back in an already finished task, while the real client
                // completes GetValueAsync only after it has fetched the data from the server.
                return Task.FromResult(new DataSnapshot(name, node == null ? null : node.DeepClone()));
            }
        }

        static DatabaseException TakeFailure()
        {
            if (failNext == null)
            {
                return null;
            }
            DatabaseException e = new DatabaseException(failNext);
            failNext = null;
            return e;
        }

        /// <summary>Removes the node and every object above it that is left empty.</summary>
        static void Remove(string[] path)
        {
            List<JsonObject> parents = new List<JsonObject>();
            JsonNode node = root;
            foreach (string key in path)
            {
                JsonObject obj = node as JsonObject;
                if (obj == null || !obj.ContainsKey(key))
                {
                    return;
                }
                parents.Add(obj);
                node = obj[key];
            }
            parents[parents.Count - 1].Remove(path[path.Length - 1]);
            for (int i = parents.Count - 1; i > 0; i--)
            {
                if (parents[i].Count == 0)
                {
                    parents[i - 1].Remove(path[i - 1]);
                }
            }
            if (parents[0].Count == 0)
            {
                root = null;
            }
        }
    }

    public class DatabaseReference
    {
        readonly string[] path;

        internal DatabaseReference(string[] path)
        {
            this.path = path;
        }

        /// <summary>The last part of the path; null for the root.</summary>
        public string Key
        {
            get { return path.Length == 0 ? null : path[path.Length - 1]; }
        }

        public DatabaseReference Child(string pathString)
        {
            string[] more = SplitPath(pathString);
            string[] joined = new string[path.Length + more.Length];
            path.CopyTo(joined, 0);
            more.CopyTo(joined, path.Length);
            return new DatabaseReference(joined);
        }

        /// <summary>
        /// Stores the value here: numbers, strings, bools, dictionaries and lists (any depth); null removes the node.
        /// </summary>
        public Task SetValueAsync(object value)
        {
            JsonNode node = FromObject(value);
            return FirebaseDatabase.Write(path, node == null ? null : Normalize(JsonNode.Parse(node.ToJsonString())));
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            JsonNode node;
            try
            {
                node = string.IsNullOrEmpty(jsonValue) ? null : JsonNode.Parse(jsonValue);
            }
            catch (JsonException e)
            {
                throw new DatabaseException("Invalid JSON: " + e.Message);
            }
            return FirebaseDatabase.Write(path, Normalize(node));
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return FirebaseDatabase.Read(path);
        }

        internal static string[] SplitPath(string pathString)
        {
            if (pathString == null)
            {
                throw new DatabaseException("The path must not be null.");
            }
            string[] parts = pathString.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                CheckKey(part);
            }
            return parts;
        }

        static void CheckKey(string key)
        {
            if (key.Length == 0 || key.IndexOfAny(new[] { '.', '#', '$', '[', ']', '/' }) >= 0)
            {
                throw new DatabaseException("Invalid key '" + key + "': keys must be non-empty and hold none of . # $ [ ] /");
            }
        }

        static JsonNode FromObject(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case int or long or short or sbyte or byte or ushort or uint:
                    return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                case float or double or decimal:
                    double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    if (double.IsNaN(d) || double.IsInfinity(d))
                    {
                        throw new DatabaseException("Invalid number: " + d);
                    }
                    return JsonValue.Create(d);
                case IDictionary dict:
                    JsonObject obj = new JsonObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = FromObject(entry.Value);
                    }
                    return obj;
                case IEnumerable list:
                    JsonArray array = new JsonArray();
                    foreach (object item in list)
                    {
                        array.Add(FromObject(item));
                    }
                    return array;
                default:
                    throw new DatabaseException("Unsupported type: " + value.GetType().FullName);
            }
        }

        /// <summary>The stored form: arrays become index-keyed objects; nulls and empty objects go.</summary>
        static JsonNode Normalize(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (node is JsonObject obj)
            {
                JsonObject result = new JsonObject();
                foreach (KeyValuePair<string, JsonNode> kv in obj)
                {
                    CheckKey(kv.Key);
                    JsonNode child = Normalize(kv.Value);
                    if (child != null)
                    {
                        result[kv.Key] = child;
                    }
                }
                return result.Count == 0 ? null : result;
            }
            if (node is JsonArray array)
            {
                JsonObject result = new JsonObject();
                for (int i = 0; i < array.Count; i++)
                {
                    JsonNode child = Normalize(array[i]);
                    if (child != null)
                    {
                        result[i.ToString(CultureInfo.InvariantCulture)] = child;
                    }
                }
                return result.Count == 0 ? null : result;
            }
            return node.GetValueKind() == JsonValueKind.Null ? null : node.DeepClone();
        }
    }

    public class DataSnapshot
    {
        readonly JsonNode node;

        internal DataSnapshot(string key, JsonNode node)
        {
            Key = key;
            this.node = node;
        }

        public string Key { get; private set; }

        public bool Exists
        {
            get { return node != null; }
        }

        /// <summary>
        /// long for whole numbers, double, string, bool, Dictionary&lt;string, object&gt; for objects and
        /// List&lt;object&gt; for objects whose keys are array indexes (as the real client reads them); null when missing.
        /// </summary>
        public object Value
        {
            get { return ToValue(node); }
        }

        public DataSnapshot Child(string path)
        {
            JsonNode n = node;
            string[] parts = DatabaseReference.SplitPath(path);
            foreach (string key in parts)
            {
                JsonObject obj = n as JsonObject;
                n = obj == null ? null : obj[key];
            }
            return new DataSnapshot(parts.Length == 0 ? Key : parts[parts.Length - 1], n);
        }

        /// <summary>The node as JSON text, arrays written as arrays; null when missing.</summary>
        public string GetRawJsonValue()
        {
            return node == null ? null : JsonSerializer.Serialize(ToValue(node));
        }

        public override string ToString()
        {
            return "DataSnapshot { key = " + Key + ", value = " + (node == null ? "null" : GetRawJsonValue()) + " }";
        }

        static object ToValue(JsonNode n)
        {
            if (n == null)
            {
                return null;
            }
            if (n is JsonObject obj)
            {
                if (IsArray(obj))
                {
                    int max = -1;
                    foreach (KeyValuePair<string, JsonNode> kv in obj)
                    {
                        max = Math.Max(max, int.Parse(kv.Key, CultureInfo.InvariantCulture));
                    }
                    List<object> list = new List<object>();
                    for (int i = 0; i <= max; i++)
                    {
                        list.Add(ToValue(obj[i.ToString(CultureInfo.InvariantCulture)]));
                    }
                    return list;
                }
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (KeyValuePair<string, JsonNode> kv in obj)
                {
                    dict[kv.Key] = ToValue(kv.Value);
                }
                return dict;
            }
            JsonValue value = (JsonValue)n;
            switch (value.GetValueKind())
            {
                case JsonValueKind.String:
                    return value.GetValue<string>();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    long l;
                    if (value.TryGetValue(out l))
                    {
                        return l;
                    }
                    double d = value.GetValue<double>();
                    if (Math.Floor(d) == d && d >= long.MinValue && d <= long.MaxValue)
                    {
                        return (long)d;
                    }
                    return d;
                default:
                    return null;
            }
        }

        /// <summary>The real client's rule: every key a whole number from 0, and at least half the slots used.</summary>
        static bool IsArray(JsonObject obj)
        {
            if (obj.Count == 0)
            {
                return false;
            }
            int max = -1;
            foreach (KeyValuePair<string, JsonNode> kv in obj)
            {
                int index;
                if (!int.TryParse(kv.Key, NumberStyles.None, CultureInfo.InvariantCulture, out index)
                    || index.ToString(CultureInfo.InvariantCulture) != kv.Key)
                {
                    return false;
                }
                max = Math.Max(max, index);
            }
            return max < 2 * obj.Count;
        }
    }
}
