// Stand-in for Unity's UnityEngine.PlayerPrefs: typed values kept in a JSON file in persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Data
        {
            get
            {
                if (store == null) store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        private static T Get<T>(Dictionary<string, T> values, string key, T defaultValue)
        {
            T v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }

        private static void Set<T>(Dictionary<string, T> values, string key, T value)
        {
            Remove(key);
            values[key] = value;
            // The file is rewritten on every set; Unity keeps changes in memory until
            // PlayerPrefs.Save or a normal quit.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(store));
        }

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(Data.ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(Data.floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(Data.strings, key, defaultValue); }
        public static void SetInt(string key, int value) { Set(Data.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(Data.floats, key, value); }
        public static void SetString(string key, string value) { Set(Data.strings, key, value); }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        /// <summary>Forgets the values held in memory; the next read loads the file again (a restart).</summary>
        internal static void Reset() { store = null; }
    }
}
