// Engine stand-in: an asset bundle is a file that names the scenes it holds, one a line. While it is loaded,
// SceneManager loads those scenes as it loads the build's; the stand-in reads no other asset out of it (blank answers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
        byte[] m_bytes;
        string[] m_scenes;

        static AssetBundle Open(byte[] binary, string name)
        {
            if (binary == null || binary.Length == 0) return null;
            var scenes = System.Text.Encoding.UTF8.GetString(binary).Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            var bundle = new AssetBundle { m_bytes = binary, m_scenes = scenes, name = name };
            s_loaded.Add(bundle);
            return bundle;
        }
        public static AssetBundle LoadFromMemory(byte[] binary) => Open(binary, "");
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? Open(File.ReadAllBytes(path), Path.GetFileName(path)) : null;

        /// <summary>The stand-in's own: whether a loaded bundle holds the scene.</summary>
        internal static bool HoldsScene(string sceneName) => s_loaded.Any(b => b.m_scenes.Contains(sceneName));
        internal static void Reset() => s_loaded.Clear();

        public Object LoadAsset(string name, Type type) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
            request.Complete();
            return request;
        }
        public void Unload(bool unloadAllLoadedObjects) { s_loaded.Remove(this); m_bytes = null; DestroyImmediate(this); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
    }
}
