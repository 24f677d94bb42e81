/*
 * Wraps asset bundle loading in objects that a coroutine can yield on, each reporting through
 * IsDone whether it has finished. A simulated operation already holds its object and is done at
 * once. The manifest operation publishes the loaded manifest to AssetBundleManager when its
 * request completes. LoadedAssetBundle pairs a bundle with a reference count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GALMEZA.Patterns;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update();

		public abstract bool IsDone();

		public object Current
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Unity keeps a yielding coroutine waiting while this returns true; only IsDone is polled,
		/// and Update is never called from here.
		/// </summary>
		public bool MoveNext()
		{
			return !IsDone();
		}

		public void Reset()
		{
		}
	}

	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		private UnityEngine.Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>()
		{
			return m_SimulatedObject as T;
		}

		public override bool Update()
		{
			return false;
		}

		public override bool IsDone()
		{
			return true;
		}
	}


	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
			: base(bundleName, assetName, type)
		{
		}

		public override bool Update()
		{
			base.Update();

			// Returns true while the request is still loading; once it is done, it stores the
			// manifest and returns false.
			if (m_Request != null && m_Request.isDone)
			{
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				return false;
			}

			return true;
		}
	}

	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle(AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
			// Starts at 1 because creating the holder counts as the first reference.
			m_ReferencedCount = 1;
		}
	}
}
