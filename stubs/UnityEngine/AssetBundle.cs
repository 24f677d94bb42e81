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
        public void Unload(bool unloadAllLoadedObjects) { m_bytes = null; DestroyImmediate(this); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
    }
}
