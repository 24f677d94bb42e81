/*
 * Resolves the component of type T for a collider and caches the result by the collider's instance
 * ID. Colliders that have no T are remembered too, so later lookups for them return null at once.
 * Nothing removes entries from either collection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HelperSystem.Data
{
    public class HelperDetectionData<T> where T: Component
    {
        private List<int> _ignored;                 //instanceId
        private Dictionary<int, T> _cachedResources; //instanceId -> T
        private T _tempRes;

        public HelperDetectionData()
        {
            _ignored = new List<int>();
            _cachedResources = new Dictionary<int, T>();
        }

        public T GetResource(Collider col)
        {
            if (_ignored.Contains(col.GetInstanceID()))
                return null;
            
            // On a cache miss, look on the collider's own object first, then up its parents.
            if (!_cachedResources.TryGetValue(col.GetInstanceID(), out _tempRes))
            {               
                _tempRes = col.GetComponent<T>();
                if (_tempRes == null)
                    _tempRes = col.GetComponentInParent<T>();
                    
                if (_tempRes == null)
                {
                    // A collider without T is recorded in the ignore list, so it is not searched
                    // again even if T is added to it later.
                    _ignored.Add(col.GetInstanceID());
                    return null;
                }
                _cachedResources.Add(col.GetInstanceID(), _tempRes);
            }

            return _tempRes;
        }
    }
}
