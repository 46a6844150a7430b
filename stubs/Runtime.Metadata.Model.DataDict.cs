// Stand-in for the VALRELIO platform's data-dictionary metadata (VALRELIO.Runtime.Metadata.Model.DataDict): a
// dictionary with its items and their sub-items.
using System.Collections.Generic;

namespace VALRELIO.Runtime.Metadata.Model.DataDict
{
    public interface IDataDictInfo : IRootMetadataObject
    {
        string Category { get; }

        IMultilingualField Description { get; }

        IList<IDataDictItemInfo> Items { get; }
    }

    public interface IDataDictItemInfo
    {
        string Name { get; }

        IMultilingualField Alias { get; set; }

        IMultilingualField Description { get; }

        IList<IDataDictItemInfo> Children { get; }
    }

    public class DataDictInfo : RootMetadataObject, IDataDictInfo
    {
        public override RootObjectType ObjectType
        {
            get { return RootObjectType.DataDict; }
        }

        public string Category { get; set; } = string.Empty;

        public IMultilingualField Description { get; set; } = new MultilingualField();

        public IList<IDataDictItemInfo> Items { get; set; } = new List<IDataDictItemInfo>();
    }

    public class DataDictItemInfo : IDataDictItemInfo
    {
        public string Name { get; set; }

        public IMultilingualField Alias { get; set; } = new MultilingualField();

        public IMultilingualField Description { get; set; } = new MultilingualField();

        public IList<IDataDictItemInfo> Children { get; set; } = new List<IDataDictItemInfo>();
    }
}
