/*
 * Caches values made by a creator function per key, building each one on first request. Reads go
 * straight to the current dictionary without locking. Additions happen under a lock, and once a
 * dictionary exists each new key goes into a copy that then replaces the reference, so an existing
 * dictionary object is not modified.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    internal class ThreadSafeStore<TKey, TValue>
    {
        private Dictionary<TKey, TValue> _store;
        private readonly object _lock = new object();
        private readonly Func<TKey, TValue> _creator;

        public ThreadSafeStore(Func<TKey, TValue> creator)
        {
            if (creator == null) throw new ArgumentNullException(nameof(creator));
            _creator = creator;
        }

        public TValue Get(TKey key)
        {
            if (_store == null)
            {
                return AddValue(key);
            }

            if (!_store.TryGetValue(key, out TValue value))
            {
                return AddValue(key);
            }
            return value;
        }

        private TValue AddValue(TKey key)
        {
            var value = _creator(key);
            lock (_lock)
            {
                if (_store == null)
                {
                    _store = new Dictionary<TKey, TValue>();
                    _store[key] = value;
                }
                else
                {
                    // The creator runs outside the lock, so concurrent first calls for one key may
                    // each create a value; this check returns whichever value was stored first and
                    // drops the other.
                    if (_store.TryGetValue(key, out TValue v))
                    {
                        return v;
                    }
                    var currentStore = new Dictionary<TKey, TValue>(_store);
                    currentStore[key] = value;
                    _store = currentStore;
                }
                return value;
            }
        }
    }
}
