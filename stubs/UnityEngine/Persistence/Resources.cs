// Stand-in for UnityEngine.Resources: a ScriptableObject comes from
// <AppContext.BaseDirectory>/Resources/<path>.json (object fields there hold Resources paths),
// a GameObject or Component from the prefab the host registered under the path, and any other
// asset (art) is a blank placeholder. One instance per path until Engine.Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static Resources()
        {
            Engine.ResetHooks += assets.Clear;
        }

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Every data asset of type T under the folder (and its subfolders), in path order. The files
        // carry no type, so one not loaded yet counts as a T when all its keys are fields of T.
        public static T[] LoadAll<T>(string path) where T : ScriptableObject
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            var names = new HashSet<string>(JsonFields.Fields(typeof(T)).Select(f => f.Name));
            return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories)
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
                .OrderBy(p => p, StringComparer.Ordinal)
                .Where(p => assets.ContainsKey(p) || JsonNode.Parse(File.ReadAllText(Path.Combine(Root, p + ".json"))) is JsonObject o && o.All(kv => names.Contains(kv.Key)))
                .Select(p => Load(p, typeof(T)) as T)
                .Where(a => a != null)
                .ToArray();
        }

        internal static string LastSegment(string path) => path.Substring(path.LastIndexOf('/') + 1);

        static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (type == typeof(GameObject)) return Engine.GetPrefab(path);
            if (typeof(Component).IsAssignableFrom(type)) return Engine.GetPrefab(path)?.GetComponent(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return LoadData(path, type);

            // Art: a blank placeholder of the asked type.
            var key = type.FullName + "|" + path;
            if (!assets.TryGetValue(key, out var art))
            {
                if (type.IsAbstract) return null;
                art = (Object)Activator.CreateInstance(type, true);
                art.name = LastSegment(path);
                assets[key] = art;
            }
            return art;
        }

        static Object LoadData(string path, Type type)
        {
            if (assets.TryGetValue(path, out var cached)) return type.IsInstanceOfType(cached) ? cached : null;
            var file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file) || type.IsAbstract) return null;
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = LastSegment(path);
            // Cached before it is filled, so assets that refer to each other load once.
            assets[path] = asset;
            JsonFields.ReadObject(JsonNode.Parse(File.ReadAllText(file)), type, asset, Load);
            return asset;
        }
    }
}
