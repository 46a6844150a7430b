// Replacement for the module-tree web-service client of the maker's common services
// (VALRELIO.Services.Common.TreeClient): the tree server at each URL is kept in process, holding each node sent to
// it by full name, a later one replacing an earlier.
using System.Collections.Concurrent;
using System.Collections.Generic;

using VALRELIO.Runtime.Metadata.ModelTree;

namespace VALRELIO.Services.Common.TreeClient
{
    public class TreeClient
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, IModelTreeNode>> _servers =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, IModelTreeNode>>();

        public void InsertModelTree(string url, IModelTreeNode[] nodes)
        {
            IDictionary<string, IModelTreeNode> server = GetNodes(url);
            foreach (IModelTreeNode node in nodes)
            {
                server[node.FullName] = node;
            }
        }

        /// <summary>
        /// The nodes that the tree server at url holds, by full name.
        /// </summary>
        public static IDictionary<string, IModelTreeNode> GetNodes(string url)
        {
            return _servers.GetOrAdd(url, key => new ConcurrentDictionary<string, IModelTreeNode>());
        }
    }
}
