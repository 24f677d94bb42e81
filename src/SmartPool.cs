/*
 * Pools GameObjects by prefab name so that objects are reused instead of recreated. Spawn and
 * Despawn find the pool whose name equals the object's name, creating one with its own root on
 * first use. Instances keep the prefab's name, which lets a despawned instance find its pool
 * again. The overloads place, parent and scale the result after a plain Spawn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SmartPool : AutoSingletonMonoBehaviour<SmartPool>
{
    List<Pool> pools = new List<Pool>();

    /// <summary>
    /// Always reports true, and assignments are ignored.
    /// </summary>
    public override bool DontDestroy
    {
        get
        {
            return true;
        }

        set
        {
        }
    }

    Pool FindTargetPool( GameObject prefab )
    {
        // Matching is by name, not by reference, so distinct prefabs that share a name share a
        // pool.
        return pools.FirstOrDefault( pool => pool.poolName == prefab.name );
    }

    public GameObject Spawn( GameObject prefab )
    {
        if( prefab == null )
        {
            Debug.LogError( "Trying spawn NULL" );

            return null;
        }

        var pool = FindTargetPool( prefab ) ?? AddPool( prefab );

        if( pool == null )
            return null;

        return pool.Spawn( prefab );
    }

    [System.Obsolete("Not Realized Yet")]
    public T Spawn<T>( T prefab )
    {
        return default(T);
    }


    public bool IsSpawned( GameObject go )
    {
        // Checks every pool's spawned list, so the result is false for idle objects or objects the
        // pool never tracked.
        return pools.Any( pool => pool.spawned.Contains( go ) );
    }

    public GameObject Spawn( GameObject prefab, Vector3 position, Quaternion rotation = default(Quaternion) )
    {
        if( prefab == null )
        {
            Debug.LogError( "[SmartPool] -> Trying spawn NULL" );
            return null;
        }

        var spawned = Spawn( prefab ).transform;
        spawned.position = position;
        spawned.rotation = rotation;

        return spawned.gameObject;
    }

    public GameObject Spawn( GameObject prefab, Transform parent, Vector3 localScale )
    {
        if( prefab == null )
        {
            Debug.LogError( "Trying spawn NULL" );

            return null;
        }

        var spawned = Spawn( prefab ).transform;

        // Warns but still reparents; a null parent moves the object to the scene root.
        if( parent == null )
        {
            Debug.LogWarning( "Null parent" );
        }

        spawned.SetParent( parent );
        spawned.localScale = localScale;

        return spawned.gameObject;
    }

    public GameObject Spawn( GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, Vector3 localScale )
    {
        if( prefab == null )
        {
            Debug.LogError( "Trying spawn NULL" );

            return null;
        }
        var spawned = Spawn( prefab, position, rotation ).transform;
        spawned.SetParent( parent );
        spawned.localScale = localScale;

        return spawned.gameObject;
    }


    IEnumerator DespCor( GameObject instance, float time )
    {
        yield return new WaitForSeconds( time );
        Despawn( instance );
    }

    public void Despawn( GameObject instance )
    {
        if( instance == null )
        {
            Debug.LogError( "TRY TO DESPAWN NULL" );

            return;
        }

        // An object whose name matches no pool gets a new pool, so objects this class never made
        // can still be stored.
        var pool = FindTargetPool( instance ) ?? AddPool( instance );
        pool.Despawn( instance );
    }

    public void Despawn( GameObject instance, float time )
    {
        // The delay runs as a coroutine on this object, so it uses scaled time and stops if this
        // GameObject is deactivated or destroyed.
        StartCoroutine( DespCor( instance, time ) );
    }

    public void DespawnAll()
    {
        foreach( var pool in pools.ToArray() )
        {
            pool.DespawnAll();
        }
    }

    public void DespawnAll( Transform parent )
    {
        foreach( var pool in pools.ToArray() )
        {
            pool.DespawnAll( parent );
        }
    }

    public void DespawnAll( List<GameObject> list )
    {
        // An empty list skips the scans of every pool.
        if( list.Count == 0 )
            return;
        foreach( var pool in pools )
        {
            pool.DespawnAll( list );
        }
    }

    Pool AddPool( GameObject prefab )
    {
        if( prefab == null )
            return null;

        // Each pool's root is a child of this object named after the prefab, which keeps idle
        // instances grouped.
        var root = new GameObject( prefab.name ).transform;
        root.SetParent( transform );

        var newPool = new Pool( prefab, root );
        pools.Add( newPool );

        return newPool;
    }
}
