// Replacement for the dictionary service's naming-server client (VALRELIO.Runtime.Ioc.Dictionary): the naming server
// at each URL is kept in process, holding the dictionaries added to it by full name.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using VALRELIO.Runtime.Ioc.Dictionary.DTO;
using VALRELIO.Runtime.Ioc.Dictionary.Model;

namespace VALRELIO.Runtime.Ioc.Dictionary
{
    public static class RemoteDictionaryFactory
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, StudioDictionary>> _servers =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, StudioDictionary>>();

        public static void AddDictionary(string url, StudioDictionary dictionary)
        {
            Server(url)[dictionary.DictGuidKey] = dictionary;
        }

        /// <summary>
        /// The root categories of the dictionaries that the naming server at url holds, each with its dictionaries.
        /// </summary>
        public static List<IDictionaryModuleTree> GetAllRootCategory(string url)
        {
            return Server(url).Values.GroupBy(d => d.CatgGuid)
                .Select(g => (IDictionaryModuleTree)new DictionaryModuleTree { CatgGuid = g.Key, Dictionaries = g.ToList<IDictionary>() })
                .ToList();
        }

        public static IDictionary GetDictionary(string url, string fullName)
        {
            StudioDictionary dictionary;
            return Server(url).TryGetValue(fullName, out dictionary) ? dictionary : null;
        }

        private static ConcurrentDictionary<string, StudioDictionary> Server(string url)
        {
            return _servers.GetOrAdd(url, key => new ConcurrentDictionary<string, StudioDictionary>());
        }
    }
}
