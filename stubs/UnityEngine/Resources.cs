// Engine stand-in: Resources.Load from files under <app folder>/Resources (TextAsset from any file, ScriptableObject from JSON);
// another asset type with no file is a blank placeholder named after the path (a GameObject one is a template outside every scene).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            // Unity's Resources.Load gives null when nothing is at the path. Here a missing asset
            // of most types comes back as a new blank instance, and an untyped Load of an existing
            // file is always a TextAsset.
            Type type = systemTypeInstance == typeof(Object) ? (file != null ? typeof(TextAsset) : typeof(GameObject)) : systemTypeInstance;
            if (s_loaded.TryGetValue((path, type), out var cached) && cached != null) return cached;
            Object asset = Make(path, type, file);
            if (asset != null) { asset.name = Path.GetFileName(path); s_loaded[(path, type)] = asset; }
            return asset;
        }

        static Object Make(string path, Type type, string file)
        {
            if (type == typeof(TextAsset)) return file == null ? null : new TextAsset(File.ReadAllBytes(file));
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                if (file != null) JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                return so;
            }
            if (type == typeof(GameObject)) return new GameObject(Path.GetFileName(path), false);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(Path.GetFileName(path), false).AddComponent(type);
            return type.IsAbstract ? null : Object.NewInstance(type);
        }

        static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).FirstOrDefault(f => Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name);
        }

        internal static void Reset() => s_loaded.Clear();
    }
}
