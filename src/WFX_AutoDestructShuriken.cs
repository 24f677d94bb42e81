/*
 * Every half second, checks whether the particle system and its children have stopped; once they
 * have, it either deactivates the game object or destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class WFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;

	void OnEnable()
	{
		StartCoroutine( "CheckIfAlive" );
	}

	IEnumerator CheckIfAlive()
	{
		while( true )
		{
			yield return new WaitForSeconds( 0.5f );
			if( !GetComponent<ParticleSystem>().IsAlive( true ) )
			{
				if( OnlyDeactivate )
				{
					this.gameObject.SetActive( false );
				}
				else
					GameObject.Destroy( gameObject );
				break;
			}
		}
	}
}
