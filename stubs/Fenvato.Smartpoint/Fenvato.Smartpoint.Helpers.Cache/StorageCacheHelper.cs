// Stand-in for the host's per-terminal value cache.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Helpers.Cache
{
    public class StorageCacheHelper
    {
        private readonly ConditionalWeakTable<TEControl, Dictionary<string, object>> caches = new ConditionalWeakTable<TEControl, Dictionary<string, object>>();

        public static StorageCacheHelper Instance { get; } = new StorageCacheHelper();

        private Dictionary<string, object> For(TEControl control) => caches.GetOrCreateValue(control);

        public bool KeyExistsInCache(TEControl control, string key) => For(control).ContainsKey(key);

        public void StoreValueInCache(TEControl control, string key, object value) => For(control)[key] = value;

        public void RemoveValueFromCache(TEControl control, string key) => For(control).Remove(key);

    }
}
