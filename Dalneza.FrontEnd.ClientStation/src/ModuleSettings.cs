using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The saved state of a module, or a module's default settings: values by key, stored in the
    /// workspace.
    /// </summary>
    [Serializable]
    public class ModuleSettings : ICloneable
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public IEnumerable<string> Keys
        {
            get { return _data.Keys; }
        }

        public int Count
        {
            get { return _data.Count; }
        }

        /// <summary>
        /// The values with their keys, for listing them.
        /// </summary>
        public IEnumerable<SettingItem> SettingItems
        {
            get
            {
                foreach (var pair in _data)
                {
                    yield return new SettingItem(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// The value stored under <paramref name="key"/>, or null.
        /// </summary>
        public object GetData(string key)
        {
            object value;
            return _data.TryGetValue(key, out value) ? value : null;
        }

        public void SetData(string key, object value)
        {
            _data[key] = value;
        }

        /// <summary>
        /// A copy with its own list of values; the values themselves are shared.
        /// </summary>
        public object Clone()
        {
            var clone = new ModuleSettings();
            foreach (var pair in _data)
            {
                clone._data.Add(pair.Key, pair.Value);
            }
            return clone;
        }

        /// <summary>
        /// A value stored in the settings, with its key as Id.
        /// </summary>
        public sealed class SettingItem
        {
            public SettingItem(string id, object data)
            {
                Id = id;
                Data = data;
            }

            public string Id { get; private set; }

            public object Data { get; private set; }
        }
    }
}
