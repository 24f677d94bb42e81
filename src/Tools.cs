/*
 * Serializable helper pairs: a generic key/value pair, and a mapping from an ambient sound state
 * to its sound zones.
 */
using System;
using UnityEngine;

[Serializable]
public class Pair<K, V>
{
	public K key;

	public V value;
}

[Serializable]
public class Pair_AmbientState_SoundZones
{
	public AmbientSoundState state;

	public SoundZone[] zones;
}
