// Replacement for the dictionary service's transfer objects (VALRELIO.Runtime.Ioc.Dictionary.DTO), a product of the
// maker's that can't be had here: a dictionary, its items and sub-items and their language rows as the designer sends them.
using System.Collections.Generic;

using VALRELIO.Runtime.Ioc.Dictionary.Model;

namespace VALRELIO.Runtime.Ioc.Dictionary.DTO
{
    public class StudioDictionary : IDictionary
    {
        public string DictGuidKey { get; set; }

        public string DomainName { get; set; }

        public string DictAliaskey { get; set; }

        public int DictKeyType { get; set; }

        public int DictValueType { get; set; }

        public string CatgGuid { get; set; }

        public List<MultiLangInfo> MultiLangProperties { get; set; } = new List<MultiLangInfo>();

        public List<StudioDataItem> AllRootDataItem { get; set; } = new List<StudioDataItem>();
    }

    public class StudioDataItem
    {
        public string DictItemGuid { get; set; }

        public string ItemKey { get; set; }

        public List<MultiLangInfo> MultiLangProperties { get; set; } = new List<MultiLangInfo>();

        public List<StudioDataItem> AllRootSubDataItem { get; set; } = new List<StudioDataItem>();
    }

    public class MultiLangInfo
    {
        public string LangName { get; set; }

        public string Value { get; set; }

        public string Desc { get; set; }
    }
}
