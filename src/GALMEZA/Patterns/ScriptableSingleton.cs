/*
 * Lazy ScriptableObject singleton: Instance loads the Resources asset named after the type. When
 * no such asset exists, it creates an in-memory instance with CreateInstance, which is not saved
 * as an asset.
 */
using UnityEngine;

namespace GALMEZA.Patterns
{
    public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Instance required for the first time, we look for it
                if (_instance == null)
                {
                    _instance = Resources.Load<T>(typeof(T).Name);
                }

                // Not found from Resources, then creating
                if (_instance == null)
                {
                    _instance = CreateInstance<T>();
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
                // Uses Unity's null check, so an object destroyed elsewhere also reads as missing.
                return _instance == null;
            }
        }

        private static bool applicationIsQuitting = false;

        protected virtual void OnDestroy()
        {
            // Clearing the cache makes the next Instance access load or create again.
            _instance = null;
            ScriptableSingleton<T>.applicationIsQuitting = true;
        }
    }
}
