// Replacement for the dictionary service's model (VALRELIO.Runtime.Ioc.Dictionary.Model): a dictionary as the naming
// server stores it, and a root category with its dictionaries.
using System.Collections.Generic;

using VALRELIO.Runtime.Ioc.Dictionary.DTO;

namespace VALRELIO.Runtime.Ioc.Dictionary.Model
{
    public interface IDictionary
    {
        string DictGuidKey { get; }

        List<MultiLangInfo> MultiLangProperties { get; }

        List<StudioDataItem> AllRootDataItem { get; }
    }

    public interface IDictionaryModuleTree
    {
        string CatgGuid { get; }

        List<IDictionary> Dictionaries { get; }
    }

    public class DictionaryModuleTree : IDictionaryModuleTree
    {
        public string CatgGuid { get; set; }

        public List<IDictionary> Dictionaries { get; set; } = new List<IDictionary>();
    }
}
