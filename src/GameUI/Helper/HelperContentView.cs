/*
 * Data holders for the helper overlay. BinderData lists the objects bound to a helper message, and
 * BinderCache stores one object's transform placement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameUI.Helper
{
	[Serializable]
	public sealed class BinderData
	{
		public bool CanCloseHelperWindow;

		public HelperSystem.HelperMessageType MessageType;

		public List<GameObject> Objects;

		/// <summary>
		/// Unity's serializer does not serialize Dictionary fields, so this map is not persisted
		/// with the rest of the class.
		/// </summary>
		public Dictionary<int, BinderCache> CachedData;

		public List<UnityEngine.Component> AddedUIComponents;
	}

	/// <summary>
	/// All fields are readonly and set only in the constructor, so a cache entry cannot change
	/// after it is created.
	/// </summary>
	public sealed class BinderCache
	{
		public readonly Transform ObjectParent;

		public readonly int SiblingID;

		public readonly Vector3 Scale;

		public readonly Vector3 AnchoredPosition;

		public BinderCache(Transform parent, int siblingID, Vector3 scale, Vector3 anchoredPosition)
		{
			ObjectParent = parent;
			SiblingID = siblingID;
			Scale = scale;
			AnchoredPosition = anchoredPosition;
		}
	}
}
