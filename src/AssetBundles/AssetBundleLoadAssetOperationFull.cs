// Loads an asset out of a bundle. It waits, ticked by AssetBundleManager.Update, until the bundle is
// loaded, then starts the asset request; it is done when the request is, or when the bundle failed.
using System;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected string m_DownloadingError;
		protected Type m_Type;
		protected AssetBundleRequest m_Request = null;

		public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
			AssetBundleManager.LoadAssetBundle(bundleName);
			AssetBundleManager.m_InProgressOperations.Add(this);
		}

		public override T GetAsset<T>()
		{
			if (m_Request != null && m_Request.isDone)
				return m_Request.asset as T;
			return null;
		}

		/// <summary>
		/// Returns true while more ticks are needed.
		/// </summary>
		public override bool Update()
		{
			if (m_Request != null)
				return false;

			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
			if (bundle != null)
			{
				m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
				return false;
			}
			return m_DownloadingError == null;
		}

		public override bool IsDone()
		{
			if (m_Request == null && m_DownloadingError != null)
			{
				Debug.LogError(m_DownloadingError);
				return true;
			}
			return m_Request != null && m_Request.isDone;
		}
	}
}
