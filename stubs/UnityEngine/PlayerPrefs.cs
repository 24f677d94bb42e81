// Engine stand-in: PlayerPrefs kept in PlayerPrefs.json in persistentDataPath (written on each change, reloaded when the folder changes).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static Store s_store;
        static string s_file;

        static Store Data
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_store == null || file != s_file)
                {
                    s_file = file;
                    s_store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
                }
                return s_store;
            }
        }
        internal static void Reload() { s_store = null; }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each set, and each delete that removes a key, rewrites the whole file at once in this
        /// stub, while Unity keeps changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { DeleteKey(key, false); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { DeleteKey(key, false); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { DeleteKey(key, false); Data.strings[key] = value; Save(); }
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) => DeleteKey(key, true);
        static void DeleteKey(string key, bool save)
        {
            var d = Data;
            if ((d.ints.Remove(key) | d.floats.Remove(key) | d.strings.Remove(key)) && save) Save();
        }
        public static void DeleteAll() { var d = Data; d.ints.Clear(); d.floats.Clear(); d.strings.Clear(); Save(); }
        public static void Save()
        {
            var d = Data;
            File.WriteAllText(s_file, JsonConvert.SerializeObject(d, Formatting.Indented));
        }
    }
}
