// Stands in for Unity's engine: PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_store;

        static string filePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store store
        {
            get
            {
                if (s_store == null)
                {
                    Reload();
                }
                return s_store;
            }
        }

        /// <summary>Reads the file again (EngineHost.Reset calls it), e.g. after persistentDataPath changed.</summary>
        internal static void Reload()
        {
            s_store = File.Exists(filePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(filePath)) : new Store();
        }

        /// <summary>Every change is written at once, so Save has nothing left to do but write again.</summary>
        public static void Save()
        {
            File.WriteAllText(filePath, JsonSerializer.Serialize(store));
        }

        public static bool HasKey(string key)
        {
            return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            s_store = new Store();
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(store.ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(store.floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(store.strings, key, defaultValue); }

        public static void SetInt(string key, int value) { Set(store.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(store.floats, key, value); }
        public static void SetString(string key, string value) { Set(store.strings, key, value); }

        static T Get<T>(Dictionary<string, T> values, string key, T defaultValue)
        {
            T v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }

        /// <summary>A key holds one value: setting it as one type drops it from the others, as in Unity.</summary>
        static void Set<T>(Dictionary<string, T> values, string key, T value)
        {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
            values[key] = value;
            Save();
        }
    }
}
