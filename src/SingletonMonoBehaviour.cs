/// <summary>
/// Singleton class. Use "Instance" to this class if only one instance exists or called from itself by "this.Instance".
/// </summary>
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : UnityEngine.Component
{
    public bool DontDestroy; // Determines if the instance must persist in the same game. Called in the "Awake" method.

    private static T _instance;
    private static bool _isDestroyed = false;

    public bool Singleton = true; // If this is ok uncheck it. This happens when it is not necessary to instantiate new objects.

    /// <summary>
    /// Returns the instance.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    //Because in Unity it is not possible to know if there is any instance.
    public static bool HasInstance
    {
        get
        {
            return _instance != null;
        }
    }

    /// <summary>
    /// Called when the instance is loaded
    /// </summary>
    public virtual void Awake()
    {
        if (_instance != null && _instance != this) // If there is an instance and the instance is not itself => there are 2. delete it.
        {
            Debug.LogWarning("[" + typeof(T).Name + "]   Destroy(this)");
            Destroy(this);
            return;
        }
        else if (Singleton)
        {
            _instance = this as T;
        }

        if (Application.isPlaying && DontDestroy)
            DontDestroyOnLoad(gameObject);

        OnAwake();
    }

    /// <summary>
    /// Used to initialize something.
    /// </summary>
    public virtual void Init() { }

    /// <summary>
    /// Called when is destroyed
    /// </summary>
    protected void OnDestroy()
    {
        _isDestroyed = true;
        if (_instance == this)
            _instance = null;
        OnReleaseResource();
    }

    /// <summary>
    /// Called at the end of Awake
    /// </summary>
    protected virtual void OnAwake()
    {
    }

    // Called when is destroyed
    protected virtual void OnReleaseResource()
    {

    }
}
