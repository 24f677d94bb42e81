/*
 * Axis-aligned box zones tag areas with an ambient sound state. Each zone registers itself with
 * the SoundZoneManager singleton when enabled. The manager returns every zone that contains a
 * position, or the smallest one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SoundZone : MonoBehaviour
{
	public AmbientSoundState state;

	public Vector3 Pivot;

	public Bounds Bounds;

	[ContextMenu("InitializeBounds")]
	public void InitializeBounds()
	{
		// The pivot offset is scaled per axis and rotation is ignored. With position (10,0,0),
		// pivot (0.5,0,0) and lossyScale (4,2,2), the center is (12,0,0) and the size is (4,2,2).
		Bounds.center = transform.position + Vector3.Scale(Pivot, transform.lossyScale);
		Bounds.size = transform.lossyScale;
	}

	public bool Check(Vector3 position)
	{
		return Bounds.Contains(position);
	}

	public void OnEnable()
	{
		SingletonMonoBehaviour<SoundZoneManager>.Instance.AddZone(this);
	}

	/// <summary>
	/// The bounds are recomputed whenever the component is edited in the inspector.
	/// </summary>
	public void OnValidate()
	{
		InitializeBounds();
	}
}

public class SoundZoneManager : SingletonMonoBehaviour<SoundZoneManager>
{
	public List<SoundZone> SoundZones = new List<SoundZone>();

	/// <summary>
	/// A zone added twice, for example after being re-enabled, stays in the list only once.
	/// </summary>
	public void AddZone(SoundZone zone)
	{
		if (!SoundZones.Contains(zone))
		{
			SoundZones.Add(zone);
		}
	}

	public SoundZone[] CheckZones(Vector3 position)
	{
		return SoundZones.Where((SoundZone x) => x.Check(position)).ToArray();
	}

	public SoundZone GetZone(Vector3 position)
	{
		return GetSmalest(SoundZones.Where((SoundZone x) => x.Check(position)));
	}

	/// <summary>
	/// The method compares the squared length of lossyScale, not volume. A scale of (4,1,1) gives
	/// 18 and beats (3,3,3), which gives 27. On ties the first zone is kept, and empty input
	/// returns null.
	/// </summary>
	public SoundZone GetSmalest(IEnumerable<SoundZone> zones)
	{
		float smallestSize = float.MaxValue;
		SoundZone smallest = null;
		foreach (SoundZone zone in zones)
		{
			float sqrMagnitude = zone.transform.lossyScale.sqrMagnitude;
			if (sqrMagnitude < smallestSize)
			{
				smallest = zone;
				smallestSize = sqrMagnitude;
			}
		}
		return smallest;
	}
}
