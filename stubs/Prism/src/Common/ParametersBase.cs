// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Common
{
    /// <summary>
    /// Named values handed to a navigation target or a dialog. A missing key reads as null (default).
    /// </summary>
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string key] => _values.TryGetValue(key, out object value) ? value : null;

        public int Count => _values.Count;

        public IEnumerable<string> Keys => _values.Keys;

        public void Add(string key, object value) => _values.Add(key, value);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            if (!_values.TryGetValue(key, out object stored))
                return false;
            if (stored is T typed)
                value = typed;
            else if (stored != null)
                value = (T)Convert.ChangeType(stored, typeof(T));
            return true;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
