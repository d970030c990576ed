// Replacement for the maker's SDK KeyValueStore (real logic): named key-value stores, one JSON file
// each, <Application.persistentDataPath>/<name>.json. Values are kept as JSON (System.Text.Json);
// Color is written as {"r":..,"g":..,"b":..,"a":..}.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace HyperCasual.Storages
{
    public class KeyValueStore
    {
        static readonly Dictionary<string, KeyValueStore> stores = new Dictionary<string, KeyValueStore>();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            Converters = { new ColorConverter() },
        };

        readonly string path;
        readonly SortedDictionary<string, JsonElement> values;

        // Saves on every Set / RemoveAll while true.
        public bool AutoSave { get; set; } = true;

        // The same store object per name within a process; read from its file on first use.
        public static KeyValueStore Get(string name)
        {
            if (!stores.TryGetValue(name, out var store)) stores[name] = store = new KeyValueStore(name);
            return store;
        }

        KeyValueStore(string name)
        {
            path = Path.Combine(Application.persistentDataPath, name + ".json");
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<SortedDictionary<string, JsonElement>>(File.ReadAllText(path))
                : new SortedDictionary<string, JsonElement>();
        }

        public bool HasKey(string key) => values.ContainsKey(key);

        // default(T) when the key is missing.
        public T Get<T>(string key) => values.TryGetValue(key, out var v) ? v.Deserialize<T>(options) : default;

        public int GetInt(string key, int defaultValue) => HasKey(key) ? Get<int>(key) : defaultValue;
        public float GetFloat(string key, float defaultValue) => HasKey(key) ? Get<float>(key) : defaultValue;
        public bool GetBool(string key, bool defaultValue) => HasKey(key) ? Get<bool>(key) : defaultValue;

        public void Set<T>(string key, T value)
        {
            values[key] = JsonSerializer.SerializeToElement(value, options);
            if (AutoSave) Save();
        }

        internal void Remove(string key)
        {
            values.Remove(key);
            if (AutoSave) Save();
        }

        public void RemoveAll()
        {
            values.Clear();
            if (AutoSave) Save();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(values, options));
        }

        class ColorConverter : JsonConverter<Color>
        {
            public override Color Read(ref Utf8JsonReader reader, System.Type type, JsonSerializerOptions o)
            {
                var c = JsonSerializer.Deserialize<Dictionary<string, float>>(ref reader);
                return new Color(c["r"], c["g"], c["b"], c["a"]);
            }

            public override void Write(Utf8JsonWriter writer, Color c, JsonSerializerOptions o)
            {
                writer.WriteStartObject();
                writer.WriteNumber("r", c.r);
                writer.WriteNumber("g", c.g);
                writer.WriteNumber("b", c.b);
                writer.WriteNumber("a", c.a);
                writer.WriteEndObject();
            }
        }
    }
}
