// The static side of AssetBundleManager. It downloads a bundle by name from the bundle folder (the
// stand-in for the bundle server; setting: environment variable GAME_BUNDLES_PATH, else StreamingAssets/AssetBundles),
// keeps the download in a cache under persistentDataPath, loads it, and ticks the operations that wait on bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
	public static class AssetBundleManager
	{
		static readonly Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		static readonly Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
		static readonly Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
		internal static readonly List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

		public static AssetBundleManifest AssetBundleManifestObject { get; set; }

		/// <summary>
		/// Bundles fetched from the server rather than the cache in this run, by name.
		/// </summary>
		public static IDictionary<string, bool> IsFirstDownload = new Dictionary<string, bool>();

		public static string BundlesPath
		{
			get
			{
				return Environment.GetEnvironmentVariable("GAME_BUNDLES_PATH") ?? Path.Combine(Application.streamingAssetsPath, "AssetBundles");
			}
		}

		static string CachePath(string bundleName)
		{
			return Path.Combine(Application.persistentDataPath, "AssetBundles", bundleName);
		}

		public static bool IsBundleLoaded(string bundleName)
		{
			return m_LoadedAssetBundles.ContainsKey(bundleName);
		}

		public static bool IsBundleLoading(string bundleName)
		{
			return m_DownloadingWWWs.ContainsKey(bundleName);
		}

		public static bool IsBundleCached(string bundleName)
		{
			return File.Exists(CachePath(bundleName));
		}

		public static void DebugLoadedBundles()
		{
			Debug.Log("[AssetBundleManager] Loaded bundles: " + string.Join(", ", m_LoadedAssetBundles.Keys.ToArray()));
		}

		/// <summary>
		/// Starts loading a bundle: at once from the cache, else by a download that Update finishes. A bundle
		/// already loaded gains a reference.
		/// </summary>
		public static void LoadAssetBundle(string bundleName)
		{
			LoadedAssetBundle loaded;
			if (m_LoadedAssetBundles.TryGetValue(bundleName, out loaded))
			{
				loaded.m_ReferencedCount++;
				return;
			}
			if (m_DownloadingWWWs.ContainsKey(bundleName))
				return;

			m_DownloadingErrors.Remove(bundleName);
			if (IsBundleCached(bundleName))
			{
				Loaded(bundleName, AssetBundle.LoadFromFile(CachePath(bundleName)));
				return;
			}
			IsFirstDownload[bundleName] = true;
			m_DownloadingWWWs.Add(bundleName, new WWW("file://" + Path.Combine(BundlesPath, bundleName)));
		}

		static void Loaded(string bundleName, AssetBundle bundle)
		{
			if (bundle == null)
				m_DownloadingErrors[bundleName] = string.Format("{0} is not a valid asset bundle.", bundleName);
			else
				m_LoadedAssetBundles.Add(bundleName, new LoadedAssetBundle(bundle));
		}

		/// <summary>
		/// The loaded bundle, or null with the error of its download (null while it is still downloading).
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle(string bundleName, out string error)
		{
			m_DownloadingErrors.TryGetValue(bundleName, out error);
			LoadedAssetBundle loaded;
			m_LoadedAssetBundles.TryGetValue(bundleName, out loaded);
			return loaded;
		}

		/// <summary>
		/// Called each frame (by BundlesLoader): finished downloads are cached and loaded, and the operations
		/// waiting on bundles are ticked until they finish.
		/// </summary>
		public static void Update()
		{
			foreach (var pair in m_DownloadingWWWs.ToArray())
			{
				if (!pair.Value.isDone)
					continue;
				m_DownloadingWWWs.Remove(pair.Key);
				if (!string.IsNullOrEmpty(pair.Value.error))
				{
					m_DownloadingErrors[pair.Key] = string.Format("Failed downloading bundle {0} from {1}: {2}", pair.Key, pair.Value.url, pair.Value.error);
					Debug.LogError(m_DownloadingErrors[pair.Key]);
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(CachePath(pair.Key)));
				File.WriteAllBytes(CachePath(pair.Key), pair.Value.bytes);
				Loaded(pair.Key, AssetBundle.LoadFromFile(CachePath(pair.Key)));
			}

			for (int i = 0; i < m_InProgressOperations.Count;)
			{
				if (!m_InProgressOperations[i].Update())
					m_InProgressOperations.RemoveAt(i);
				else
					i++;
			}
		}
	}
}
