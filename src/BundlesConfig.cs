/*
 * Serializable data holding a version, base bundle names, manifest bundle name and size.
 */
using System;

[Serializable]
public class BundlesConfig
{
    public int version;
    public string[] BaseBundles;
    public string ManifestBundlesName = "Android";
    public string Size = "56.8";
}
