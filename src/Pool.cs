/*
 * Tracks the instances of one prefab in two lists, active and idle. Spawn reuses an idle instance
 * with a matching name or instantiates a new one named after the pool, then activates it. Despawn
 * deactivates the object, moves it to the idle list and parents it under the pool's root.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pool
{
    public GameObject prefab;
    public Transform root;
    public List<GameObject> spawned = new List<GameObject>();
    public List<GameObject> despawned = new List<GameObject>();
    string _poolName = string.Empty;

    public Pool( GameObject prefab, Transform root )
    {
        this.root = root;
        this.prefab = prefab;
        // The name is cached here; the getter recomputes it only when it is empty.
        this._poolName = prefab.name;
    }

    public string poolName
    {
        get
        {
            if( _poolName == string.Empty )
            {
                _poolName = prefab == null ? "None" : prefab.name;
            }

            return _poolName;
        }
    }

    public GameObject Spawn( GameObject prefab )
    {
        // Reuse is matched by name, so the argument only decides which name to look for, and it is
        // copied when no idle instance matches.
        var instance = Find( prefab, despawned ) ?? AddewObject( prefab );

        despawned.Remove( instance );
        spawned.Add( instance );

        instance.SetActive( true );
        return instance;
    }

    static T Find<T>( T prefab, List<T> source )
        where T : UnityEngine.Object
    {
        // Filters on a copy: destroyed objects compare equal to null in Unity, so they are skipped
        // here but stay in the real list.
        source = source.Where( x => x != null ).ToList();
        return source.FirstOrDefault( obj => obj.name == prefab.name );
    }

    public void Despawn( GameObject instance )
    {
        instance.SetActive( false );
        despawned.Add( instance );
        spawned.Remove( instance );
        // Returns the idle object under root even if it was spawned under another parent.
        instance.transform.SetParent( root );
    }

    public void DespawnAll()
    {
        var spawnedNow = spawned.ToArray();

        foreach( var instance in spawnedNow )
        {
            Despawn( instance );
        }
    }

    public void DespawnAll( Transform parent )
    {
        if( parent == null )
        {
            Debug.LogError( "Cant Despawn by Null Parent." );
            return;
        }

        var spawnedNow = spawned.ToArray();
        for( var i = 0; i < spawnedNow.Length; i++ )
        {
            // Only direct children of the parent match; deeper descendants stay spawned.
            if( spawnedNow[i] != null && spawnedNow[i].transform.parent == parent )
                Despawn( spawnedNow[i] );
        }
    }

    public void DespawnAll( List<GameObject> objects )
    {
        if( objects == null )
        {
            Debug.LogError( "Cant Despawn by Null Parent." );
            return;
        }

        var spawnedNow = spawned.ToArray();
        for( var i = 0; i < spawnedNow.Length; i++ )
        {
            if( objects.Contains( spawnedNow[i] ) )
                Despawn( spawnedNow[i] );
        }
    }

    GameObject AddewObject( GameObject go )
    {
        if( go == null )
            return null;

        var newGO = Object.Instantiate( go );
        // Replaces the name Instantiate gives the copy, so later name lookups in Find and
        // SmartPool still match.
        newGO.name = poolName;
        return newGO;
    }

    T AddewObject<T>( T go )
        where T : MonoBehaviour
    {
        var newGO = Object.Instantiate( prefab ).GetComponent<T>();
        newGO.gameObject.name = poolName;

        return newGO;
    }
}
