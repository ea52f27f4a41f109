// Stand-in for UnityEngine.PlayerPrefs: a JSON file in Application.persistentDataPath, written on
// each change, read again when that folder changes and forgotten on Engine.Reset.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        // Ints and strings are kept apart, as Unity does: GetInt on a string key gives the default.
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string storePath;

        static PlayerPrefs()
        {
            Engine.ResetHooks += () => { store = null; storePath = null; };
        }

        static Store Current
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, FileName);
                if (store == null || storePath != path)
                {
                    storePath = path;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        static void Write()
        {
            File.WriteAllText(storePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Remove(Store s, string key)
        {
            s.ints.Remove(key);
            s.strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0) => Current.ints.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            var s = Current;
            Remove(s, key);
            s.ints[key] = value;
            // Every change is written to disk at once here, whereas Unity's PlayerPrefs writes to
            // disk on Save or when the application quits.
            Write();
        }

        public static string GetString(string key, string defaultValue = "") => Current.strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            var s = Current;
            Remove(s, key);
            s.strings[key] = value ?? "";
            Write();
        }
    }
}
