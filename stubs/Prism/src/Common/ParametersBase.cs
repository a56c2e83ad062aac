// Stand-in for the Prism library, written from this project's callers.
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

        public void Add(string key, object value) => _values.Add(key, value);

        public T GetValue<T>(string key) => this[key] is T value ? value : default;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
