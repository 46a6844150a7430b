// Stand-in for the VALRELIO platform's metadata model (VALRELIO.Runtime.Metadata.Model), which can't be had here:
// root object types, multilingual fields and the base of the plain metadata classes a caller builds metadata with.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Runtime.Metadata.Model
{
    public enum RootObjectType
    {
        BizComponent,
        BizForm,
        DataDict,
        DataTable,
        Entity
    }

    public interface IMultilingualField : IEnumerable<KeyValuePair<CultureInfo, string>>
    {
        string GetValue(CultureInfo culture);

        void SetValue(CultureInfo culture, string value);
    }

    public class MultilingualField : IMultilingualField
    {
        private readonly Dictionary<CultureInfo, string> _values = new Dictionary<CultureInfo, string>();

        public string GetValue(CultureInfo culture)
        {
            string value;
            return _values.TryGetValue(culture, out value) ? value : null;
        }

        public void SetValue(CultureInfo culture, string value)
        {
            _values[culture] = value;
        }

        /// <summary>
        /// The current culture's value, else the first value, else "".
        /// </summary>
        public override string ToString()
        {
            return GetValue(CultureInfo.CurrentCulture) ?? _values.Values.FirstOrDefault() ?? string.Empty;
        }

        public IEnumerator<KeyValuePair<CultureInfo, string>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IRootMetadataObject
    {
        RootObjectType ObjectType { get; }

        string FullName { get; }

        string Name { get; }

        IMultilingualField Alias { get; set; }

        IExtendDataList ExtData { get; }
    }

    /// <summary>
    /// Base of the plain metadata classes: a new object starts with an empty alias and ExtData.
    /// </summary>
    public abstract class RootMetadataObject : IRootMetadataObject
    {
        public abstract RootObjectType ObjectType { get; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public IMultilingualField Alias { get; set; } = new MultilingualField();

        public IExtendDataList ExtData { get; set; } = new ExtendDataList();
    }

    public class RefMetadataObject
    {
        public RootObjectType ObjectType { get; set; }

        public string MetadataObjectName { get; set; }

        public IRootMetadataObject Target { get; set; }
    }
}
