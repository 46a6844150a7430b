// Stand-in for the VALRELIO platform's extend data list (VALRELIO.Runtime.DataObject.Entity): the key/value
// ExtData that metadata objects and model-tree nodes carry.
using System.Collections.Generic;

namespace VALRELIO.Runtime.DataObject.Entity
{
    public interface IExtendDataList
    {
        bool HasExtendData(string key);

        string GetValue(string key);

        void SetValue(string key, string value);
    }

    public class ExtendDataList : IExtendDataList
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public bool HasExtendData(string key)
        {
            return _values.ContainsKey(key);
        }

        public string GetValue(string key)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public void SetValue(string key, string value)
        {
            _values[key] = value;
        }
    }
}
