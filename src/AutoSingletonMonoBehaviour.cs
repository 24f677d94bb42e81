/*
 * Lazily provides one component of type T: Instance reuses the cached T or the first one found in
 * the scene, and otherwise creates a GameObject to hold a new one. Awake removes any later
 * duplicate, and subclasses hook in through OnAwake and OnReleaseResource, which Awake and
 * OnDestroy call.
 */
using UnityEngine;

public class AutoSingletonMonoBehaviour<T> : MonoBehaviour where T : UnityEngine.Component
{
    private static T _instance;
    private static bool _isDestroyed = false;

    public bool Singleton = true;

    public virtual bool DontDestroy { get; set; }

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            if (_instance == null && !_isDestroyed)
            {
                GameObject newGameObject = new GameObject("~" + typeof(T).Name);
                _instance = newGameObject.AddComponent<T>();
            }
            return _instance;
        }
    }

    public static bool HasInstance
    {
        get
        {
            return _instance != null;
        }
    }

    public virtual void Awake()
    {

        if (_instance != null && _instance != this)
        {
            Debug.LogWarning("Instance Destroy:  " + typeof(T).Name);
            // Only this component is removed, not its GameObject, and OnAwake is skipped for it.
            Destroy(this);
            return;
        }

        else if (Singleton)
        {
            // Objects with Singleton cleared never become the cached instance.
            _instance = this as T;
        }

        if (Application.isPlaying && DontDestroy)
            DontDestroyOnLoad(gameObject);

        OnAwake();

    }



    public virtual void Init() { }

    protected void OnDestroy()
    {
        // _instance is not cleared here, but Unity's null check treats a destroyed object as null,
        // so Instance searches or creates again.
        OnReleaseResource();
    }

    // Once the application quits, the objects still being destroyed get no new instance.
    protected void OnApplicationQuit()
    {
        _isDestroyed = true;
    }


    protected virtual void OnAwake()
    {
    }

    protected virtual void OnReleaseResource()
    {

    }
}
