// Working replacement for the Easy Save 2 library: the static ES2 with Init, Save, Load, Exists and Delete
// on paths "file.es?tag=..&encrypt=true&encryptiontype=obfuscate&password=..", several tags a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// A save file is a JSON object with one entry a tag: {"tag": {"value": ...}} or, for an obfuscated tag,
/// {"tag": {"obfuscated": "base64"}}, where the value's JSON text is XORed with the password's bytes and then
/// base64 encoded. A path without a tag stands for the whole file: Save without a tag writes a file holding that
/// one value, Exists and Delete without a tag act on the file. Relative paths are taken from SaveFolder.
/// </summary>
public static class ES2
{
    const string UntaggedKey = "";

    /// <summary>The folder relative save paths are taken from. Tests point it elsewhere.</summary>
    public static string SaveFolder = AppContext.BaseDirectory;

    static bool initialised_;

    public static bool initialised
    {
        get { return initialised_; }
    }

    public static void Init()
    {
        initialised_ = true;
    }

    public static void Save<T>(T value, string path)
    {
        EnsureInit();
        ES2Path p = ES2Path.Parse(path);
        string json = JsonSerializer.Serialize(value);
        JsonObject entry = new JsonObject();
        if (p.obfuscate)
        {
            entry["obfuscated"] = Convert.ToBase64String(Obfuscate(Encoding.UTF8.GetBytes(json), p.password));
        }
        else
        {
            entry["value"] = JsonNode.Parse(json);
        }

        // Saving without a tag replaces the whole file; with a tag only that tag changes.
        JsonObject file = p.tag == null ? new JsonObject() : ReadFile(p.file) ?? new JsonObject();
        file[p.tag ?? UntaggedKey] = entry;
        WriteFile(p.file, file);
    }

    public static T Load<T>(string path)
    {
        EnsureInit();
        ES2Path p = ES2Path.Parse(path);
        JsonObject file = ReadFile(p.file);
        if (file == null)
        {
            throw new FileNotFoundException("Easy Save 2: could not load from " + p.file + ": the file does not exist.", FullPath(p.file));
        }
        string key = p.tag ?? UntaggedKey;
        JsonObject entry = file[key] as JsonObject;
        if (entry == null)
        {
            throw new KeyNotFoundException("Easy Save 2: tag '" + key + "' was not found in " + p.file + ".");
        }

        string json;
        if (entry.ContainsKey("obfuscated"))
        {
            if (!p.obfuscate)
            {
                throw new InvalidDataException("Easy Save 2: tag '" + key + "' in " + p.file + " is obfuscated, but the path gives no password.");
            }
            byte[] data = Convert.FromBase64String((string)entry["obfuscated"]);
            json = Encoding.UTF8.GetString(Obfuscate(data, p.password));
        }
        else
        {
            if (p.obfuscate)
            {
                throw new InvalidDataException("Easy Save 2: tag '" + key + "' in " + p.file + " was not saved obfuscated.");
            }
            JsonNode node = entry["value"];
            json = node == null ? "null" : node.ToJsonString();
        }

        try
        {
            return JsonSerializer.Deserialize<T>(json);
        }
        catch (JsonException e)
        {
            throw new InvalidDataException("Easy Save 2: tag '" + key + "' in " + p.file + " does not hold a " + typeof(T).Name + " (wrong password or type).", e);
        }
    }

    public static bool Exists(string path)
    {
        EnsureInit();
        ES2Path p = ES2Path.Parse(path);
        if (p.tag == null)
        {
            return File.Exists(FullPath(p.file));
        }
        JsonObject file = ReadFile(p.file);
        return file != null && file.ContainsKey(p.tag);
    }

    public static void Delete(string path)
    {
        EnsureInit();
        ES2Path p = ES2Path.Parse(path);
        if (p.tag == null)
        {
            string full = FullPath(p.file);
            if (File.Exists(full))
            {
                File.Delete(full);
            }
            return;
        }
        JsonObject file = ReadFile(p.file);
        if (file != null && file.Remove(p.tag))
        {
            WriteFile(p.file, file);
        }
    }

    static void EnsureInit()
    {
        if (!initialised_)
        {
            Init();
        }
    }

    /// <summary>XOR with the password's bytes, repeated; applying it twice gives the data back.</summary>
    static byte[] Obfuscate(byte[] data, string password)
    {
        byte[] key = Encoding.UTF8.GetBytes(password);
        byte[] result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            result[i] = (byte)(data[i] ^ key[i % key.Length]);
        }
        return result;
    }

    static string FullPath(string file)
    {
        // Relative paths resolve against SaveFolder, which defaults to the program's base
        // directory; Easy Save 2 itself resolves them against Application.persistentDataPath.
        return Path.IsPathRooted(file) ? file : Path.Combine(SaveFolder, file);
    }

    static JsonObject ReadFile(string file)
    {
        string full = FullPath(file);
        if (!File.Exists(full))
        {
            return null;
        }
        string text = File.ReadAllText(full);
        try
        {
            return JsonNode.Parse(text) as JsonObject ?? throw new InvalidDataException("Easy Save 2: " + file + " is not a save file.");
        }
        catch (JsonException e)
        {
            throw new InvalidDataException("Easy Save 2: " + file + " is not a save file.", e);
        }
    }

    static void WriteFile(string file, JsonObject content)
    {
        string full = FullPath(file);
        string dir = Path.GetDirectoryName(full);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        // The file is written as indented JSON text, not in Easy Save 2's own binary format, so
        // neither can read a file saved by the other.
        File.WriteAllText(full, content.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>A save path split into its file and its settings.</summary>
    sealed class ES2Path
    {
        internal string file;
        internal string tag;
        internal bool obfuscate;
        internal string password;

        internal static ES2Path Parse(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Easy Save 2: the path is empty.");
            }
            ES2Path p = new ES2Path();
            int q = path.IndexOf('?');
            p.file = q < 0 ? path : path.Substring(0, q);
            if (p.file.Length == 0)
            {
                throw new ArgumentException("Easy Save 2: the path " + path + " names no file.");
            }
            bool encrypt = false;
            string encryptionType = "obfuscate";
            if (q >= 0)
            {
                foreach (string part in path.Substring(q + 1).Split('&'))
                {
                    int eq = part.IndexOf('=');
                    string name = eq < 0 ? part : part.Substring(0, eq);
                    string value = eq < 0 ? "" : part.Substring(eq + 1);
                    switch (name.ToLowerInvariant())
                    {
                        case "tag":
                            p.tag = value;
                            break;
                        case "encrypt":
                            encrypt = value.ToLowerInvariant() == "true";
                            break;
                        case "encryptiontype":
                            encryptionType = value.ToLowerInvariant();
                            break;
                        case "password":
                            p.password = value;
                            break;
                    }
                }
            }
            if (encrypt)
            {
                if (encryptionType != "obfuscate")
                {
                    throw new NotSupportedException("Easy Save 2: encryption type '" + encryptionType + "' is not supported here; use obfuscate.");
                }
                if (string.IsNullOrEmpty(p.password))
                {
                    throw new ArgumentException("Easy Save 2: encrypt=true needs a password in " + path + ".");
                }
                p.obfuscate = true;
            }
            return p;
        }
    }
}
