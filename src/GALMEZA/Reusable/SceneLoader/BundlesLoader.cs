// Loads a scene out of an asset bundle. LoadSceneAnync is yielded on: it has AssetBundleManager fetch
// the bundle (download or cache), then loads the scene it holds and calls back. Update ticks AssetBundleManager.
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GALMEZA.Reusable.SceneLoader
{
	public class BundlesLoader : SingletonMonoBehaviour<BundlesLoader>
	{
		void Update()
		{
			AssetBundleManager.Update();
		}

		public IEnumerator LoadSceneAnync(string sceneName, string bundleName, LoadSceneMode mode, Action onLoaded = null)
		{
			AssetBundleManager.LoadAssetBundle(bundleName);
			string error;
			while (AssetBundleManager.GetLoadedAssetBundle(bundleName, out error) == null && error == null)
			{
				yield return null;
			}
			if (error != null)
			{
				Debug.LogError("[BundlesLoader] " + error);
				yield break;
			}

			var operation = SceneManager.LoadSceneAsync(sceneName, mode);
			if (operation == null)
			{
				Debug.LogError(string.Format("[BundlesLoader] Bundle {0} holds no scene {1}", bundleName, sceneName));
				yield break;
			}
			yield return operation;

			if (onLoaded != null)
				onLoaded();
		}
	}
}
