/*
 * Gives a hit object its visual reaction based on ObjectType. ApplyEffector lowers a rock below
 * its first recorded position according to the percentage it receives. SpawnParticles places the
 * matching particle prefab at a raycast hit, oriented by the surface normal, through the shared
 * SmartPool and returns it after five seconds.
 */
using UnityEngine;

public class BaseEffector: MonoBehaviour,IEffector
{
	Vector3 _startPosition = Vector3.zero;
	
	public GameObject animalParticle;

	public GameObject stoneParticle;

	public GameObject treeParticle;

	public GameItems.DamageType ObjectType = GameItems.DamageType.Tree;

	private readonly float _maxHigh = 0.5f;
	
	public void ApplyEffector(float percents)
	{
		switch (ObjectType)
		{
			case GameItems.DamageType.Rock:
				if (_startPosition == Vector3.zero)
				{
					_startPosition = transform.position;
				}
				
				// A zero _startPosition means the position has not been captured yet. With
				// percents 0.4, offset is 0.2 and the rock sits 0.3 below rest along its up axis.
				var offset = _maxHigh * percents;
				transform.position = _startPosition - transform.up * (_maxHigh - offset);
				break;
			
			case GameItems.DamageType.Tree:
				if (percents <= 0)
				{
					
				}
				break;
		}
	}

	public void SpawnParticles(RaycastHit hit)
	{
		switch (ObjectType)
		{
			case GameItems.DamageType.Tree:
				if (treeParticle != null)
				{
					SmartPool.Instance.Despawn(SmartPool.Instance.Spawn(treeParticle, hit.point, Quaternion.LookRotation(Vector3.up, hit.normal)),5f);
				}
				break;
			case GameItems.DamageType.Rock:
				if (stoneParticle != null)
				{
					SmartPool.Instance.Despawn(SmartPool.Instance.Spawn(stoneParticle, hit.point, Quaternion.LookRotation(Vector3.up, hit.normal)),5f);
				}
				break;
			case GameItems.DamageType.Animal:
				if (animalParticle != null)
				{
					SmartPool.Instance.Despawn(SmartPool.Instance.Spawn(animalParticle, hit.point, Quaternion.LookRotation(Vector3.up, hit.normal)),5f);
				}
				break;
		}
	}
}
