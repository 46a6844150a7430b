// Replacement for the portal's page registration service (VALRELIO.Portal.Biz.Operate): the portal at each URL is
// kept in process, holding the pages registered on it by code.
using System.Collections.Concurrent;
using System.Collections.Generic;

using VALRELIO.Portal.Service;

namespace VALRELIO.Portal.Biz.Operate
{
    public interface IPageService
    {
        void RegisterPage(string url, List<PageInfo> pageInfos);
    }

    public class PageService : IPageService
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, PageInfo>> _portals =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, PageInfo>>();

        public void RegisterPage(string url, List<PageInfo> pageInfos)
        {
            IDictionary<string, PageInfo> portal = GetPages(url);
            foreach (PageInfo pageInfo in pageInfos)
            {
                portal[pageInfo.PageCode] = pageInfo;
            }
        }

        /// <summary>
        /// The pages that the portal at url holds, by code.
        /// </summary>
        public static IDictionary<string, PageInfo> GetPages(string url)
        {
            return _portals.GetOrAdd(url, key => new ConcurrentDictionary<string, PageInfo>());
        }
    }
}
