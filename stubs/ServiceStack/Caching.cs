// Stands in for the ServiceStack framework (not served): the cache client that holds the user
// sessions. Only the members the device code uses.
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;

namespace ServiceStack.Caching
{
    /// <summary>A cache of values by key.</summary>
    public interface ICacheClient
    {
        T Get<T>(string key);

        bool Set<T>(string key, T value);

        bool Set<T>(string key, T value, System.DateTime expiresAt);

        bool Remove(string key);
    }

    /// <summary>A cache in this process's memory.</summary>
    public class MemoryCacheClient : ICacheClient
    {
        private readonly ConcurrentDictionary<string, object> entries = new ConcurrentDictionary<string, object>();
        private readonly ConcurrentDictionary<string, System.DateTime> expiries = new ConcurrentDictionary<string, System.DateTime>();

        public T Get<T>(string key)
        {
            System.DateTime expiresAt;
            if (expiries.TryGetValue(key, out expiresAt) && expiresAt <= System.DateTime.UtcNow)
            {
                Remove(key);
            }
            object value;
            return entries.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public bool Set<T>(string key, T value)
        {
            System.DateTime expiresAt;
            expiries.TryRemove(key, out expiresAt);
            entries[key] = value;
            return true;
        }

        /// <summary>Keeps the value until expiresAt (UTC).</summary>
        public bool Set<T>(string key, T value, System.DateTime expiresAt)
        {
            entries[key] = value;
            expiries[key] = expiresAt.ToUniversalTime();
            return true;
        }

        public bool Remove(string key)
        {
            object value;
            System.DateTime expiresAt;
            expiries.TryRemove(key, out expiresAt);
            return entries.TryRemove(key, out value);
        }

        /// <summary>Removes the entries whose key matches the pattern, where '*' stands for any text.</summary>
        public void RemoveByPattern(string pattern)
        {
            var regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$");
            foreach (var key in entries.Keys.Where(k => regex.IsMatch(k)).ToList())
            {
                Remove(key);
            }
        }
    }
}
