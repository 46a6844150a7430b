// Replacement for the dictionary service's script generator (VALRELIO.Services.Dictionary): GSQL for dictionaries,
// their items and sub-items and their language rows, either in an id range or replacing each row by key.
using System.Collections.Generic;

using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Ioc.Dictionary.DTO;

namespace VALRELIO.Services.Dictionary
{
    public static class DictionaryFactory
    {
        private const string DictionaryTable = "T_DICTIONARY";
        private const string ItemTable = "T_DICTIONARY_ITEM";
        private const string LanguageTable = "T_DICTIONARY_LANG";

        /// <summary>
        /// Clears the id range of the tables and numbers the rows from minID; OverflowException past maxID.
        /// </summary>
        public static string GetDictionaryGsql(List<StudioDictionary> dictionaries, int minID, int maxID)
        {
            return WriteDictionaries(new GSqlRowWriter(minID, maxID, DictionaryTable, ItemTable, LanguageTable), dictionaries);
        }

        public static string GetPublishDictionaryGsql(List<StudioDictionary> dictionaries)
        {
            return WriteDictionaries(new GSqlRowWriter(), dictionaries);
        }

        private static string WriteDictionaries(GSqlRowWriter writer, List<StudioDictionary> dictionaries)
        {
            foreach (StudioDictionary dictionary in dictionaries)
            {
                writer.Insert(DictionaryTable, "F_KEY, F_ALIAS_KEY, F_CATEGORY, F_DOMAIN, F_KEY_TYPE, F_VALUE_TYPE",
                    dictionary.DictGuidKey, dictionary.DictAliaskey, dictionary.CatgGuid, dictionary.DomainName, dictionary.DictKeyType, dictionary.DictValueType);
                WriteLanguages(writer, dictionary.DictGuidKey, dictionary.MultiLangProperties);
                WriteItems(writer, dictionary.DictGuidKey, null, dictionary.AllRootDataItem);
            }

            return writer.Builder.ToString();
        }

        private static void WriteItems(GSqlRowWriter writer, string dictionaryKey, string parentGuid, List<StudioDataItem> items)
        {
            foreach (StudioDataItem item in items)
            {
                writer.Insert(ItemTable, "F_GUID, F_DICT_KEY, F_PARENT_GUID, F_ITEM_KEY", item.DictItemGuid, dictionaryKey, parentGuid, item.ItemKey);
                WriteLanguages(writer, item.DictItemGuid, item.MultiLangProperties);
                WriteItems(writer, dictionaryKey, item.DictItemGuid, item.AllRootSubDataItem);
            }
        }

        private static void WriteLanguages(GSqlRowWriter writer, string ownerKey, List<MultiLangInfo> languages)
        {
            foreach (MultiLangInfo language in languages)
            {
                writer.Insert(LanguageTable, "F_KEY, F_OWNER_KEY, F_LANG, F_VALUE, F_DESC",
                    ownerKey + "@" + language.LangName, ownerKey, language.LangName, language.Value, language.Desc);
            }
        }
    }
}
