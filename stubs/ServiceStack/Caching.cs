// Stands in for the ServiceStack framework (not served): the cache client that holds the user
// sessions. Only the members the device code uses.
using System.Collections.Concurrent;

namespace ServiceStack.Caching
{
    /// <summary>A cache of values by key.</summary>
    public interface ICacheClient
    {
        T Get<T>(string key);

        bool Set<T>(string key, T value);

        bool Remove(string key);
    }

    /// <summary>A cache in this process's memory.</summary>
    public class MemoryCacheClient : ICacheClient
    {
        private readonly ConcurrentDictionary<string, object> entries = new ConcurrentDictionary<string, object>();

        public T Get<T>(string key)
        {
            object value;
            return entries.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public bool Set<T>(string key, T value)
        {
            entries[key] = value;
            return true;
        }

        public bool Remove(string key)
        {
            object value;
            return entries.TryRemove(key, out value);
        }
    }
}
