// Engine stand-in: an asset bundle is the bytes it was made from; the stand-in reads no asset or scene out of them.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        byte[] m_bytes;
        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null || binary.Length == 0 ? null : new AssetBundle { m_bytes = binary, name = "" };
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { m_bytes = File.ReadAllBytes(path), name = Path.GetFileName(path) } : null;

        public Object LoadAsset(string name, Type type) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { asset = LoadAsset(name, type) };
            r.Complete();
            return r;
        }
        public string[] GetAllScenePaths() => new string[0];
        public void Unload(bool unloadAllLoadedObjects) { m_bytes = null; DestroyImmediate(this); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() => new string[0];
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }
}
