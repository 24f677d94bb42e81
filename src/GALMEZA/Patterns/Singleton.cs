/*
 * MonoBehaviour singleton that registers itself in Awake, overwriting the cache with the waking
 * object, so the last T to awake wins. When nothing is cached, Instance searches the scene and
 * then creates a GameObject named after the type.
 */
using UnityEngine;

namespace GALMEZA.Patterns
{
    //http://wiki.unity3d.com/index.php?title=Singleton

    public abstract class Singleton<T> : MonoBehaviour where T: MonoBehaviour
    {
        private static T _instance;

        //you must not call awake() from childrens!
        public virtual void Awake()
        {
            // There is no duplicate check: an earlier instance stays alive but stops being the
            // cached one.
            _instance = this as T;
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {                        
                        _instance = new GameObject().AddComponent<T>();
                        _instance.gameObject.name = _instance.GetType().Name;                        
                    }
                }

                return _instance;
            }
        }

        public static bool HasInstance
        {
            get
            {
                return !IsDestroyed;
            }
        }
        public static bool IsDestroyed
        {
            get
            {
                return _instance == null;
            }
        }

        private static bool applicationIsQuitting = false;

        protected virtual void OnDestroy()
        {
            // Clears the cache whichever T is destroyed, so the next Instance call searches or
            // creates again.
            _instance = null;
            Singleton<T>.applicationIsQuitting = true;
        }

        protected virtual void OnApplicationQuit()
        {
            _instance = null;
            Singleton<T>.applicationIsQuitting = true;
        }
    }
}
