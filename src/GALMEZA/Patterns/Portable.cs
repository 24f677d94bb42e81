/*
 * Lazy MonoBehaviour singleton: Instance returns the cached T, or else the first T in the scene,
 * or else a fresh T on a new GameObject named after the type. Once the application quits, it
 * returns null instead of creating objects during shutdown.
 */
using UnityEngine;

namespace GALMEZA.Patterns
{
    public abstract class Portable<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        private static bool applicationIsQuitting = false;


        public static T Instance
        {
            get
            {
                if (Portable<T>.applicationIsQuitting == true)
                {
                    return null;
                }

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
                // Relies on Unity's null check, so a destroyed instance reads as missing; reading
                // this never triggers a lookup.
                return _instance == null;
            }
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance clears the cache, so destroying a duplicate leaves it
            // intact.
            if (_instance == this)
                _instance = null;
        }

        protected virtual void OnApplicationQuit()
        {
            _instance = null;
            Portable<T>.applicationIsQuitting = true;
        }
    }
}
