/*
 * Helpers for searching, flattening and converting module trees. Recursive searches walk
 * HasChildren and Children depth-first, putting each node before its descendants. Dotted full
 * names such as "a.b.c" are turned into one ModuleTree per path prefix. Root metadata objects are
 * wrapped in the lightweight FakeModelTreeNode, so they take the same node form as tree nodes.
 * Tree nodes become ModuleTree records named by their alias. Null or empty collections mostly give
 * an empty array or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Metadata.ModelTree;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Integration.Common
{
    public static class ModelTreeUtils
    {
        /// <summary>
        /// 根据元数据全名生成模块树节点对象
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static ModuleTree[] CreateModelTreeNodes(string fullName)
        {
            // Null, empty or whitespace names produce no nodes.
            if (string.IsNullOrWhiteSpace(fullName))
            {
                return new ModuleTree[0];
            }
            List<ModuleTree> nodes = new List<ModuleTree>();
            var codes = fullName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            string temp = fullName;
            // Segments are visited from last to first while temp loses one trailing segment per
            // step. For "a.b.c" this yields (c, "a.b.c"), then (b, "a.b"), then (a, "a").
            for (int i = codes.Length - 1; i >= 0; i--)
            {
                var node = new ModuleTree()
                {
                    Code = codes[i],
                    FullCode = temp,
                    Name = codes[i],
                    IsLeaf = false,
                    IsBizComponent = false,
                    IsSystem = true,
                };
                // The duplicate check relies on ModuleTree's own equality.
                if (!nodes.Contains(node))
                    nodes.Add(node);

                // When temp has no dot left (the final, first segment), it is kept as is, so the
                // loop ends on the top-level code.
                if (temp.LastIndexOf('.') > 0)
                    temp = temp.Remove(temp.LastIndexOf('.'));
            }
            // Sorting by FullCode puts ancestors before descendants, because a prefix sorts before
            // longer strings starting with it. "a.b.c" gives a, a.b, a.b.c.
            return nodes.OrderBy(c => c.FullCode).ToArray();
        }

        /// <summary>
        /// 获取模块树节点
        /// </summary>
        /// <param name="modelTree">模块树</param>
        /// <param name="predicate">查询条件</param>
        /// <returns></returns>
        public static IModelTreeNode[] Select(IModelTree modelTree, Func<IModelTreeNode, bool> predicate)
        {
            // A whole-tree search is always recursive from the root level.
            return Select(modelTree.Nodes, predicate, true);
        }

        /// <summary>
        /// 获取模块树下的节点
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="predicate"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public static IModelTreeNode[] Select(IEnumerable<IModelTreeNode> nodes, Func<IModelTreeNode, bool> predicate, bool recursive = false)
        {
            var result = new List<IModelTreeNode>();

            foreach (var node in nodes)
            {
                // A null predicate matches nothing, but the tree is still walked. Matches come out
                // in pre-order, each parent before its matching descendants.
                if (predicate != null && predicate(node))
                    result.Add(node);

                // Without recursive, only the given level is tested.
                if (recursive && node.HasChildren)
                    result.AddRange(Select(node.Children, predicate, true));
            }

            return result.ToArray();
        }

        /// <summary>
        /// 获取模块树中的节点
        /// </summary>
        /// <param name="modelTree"></param>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static IModelTreeNode GetNode(IModelTree modelTree, string fullName)
        {
            return GetNode(modelTree.Nodes, fullName);
        }

        /// <summary>
        /// 获取模块树中的节点
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static IModelTreeNode GetNode(IEnumerable<IModelTreeNode> nodes, string fullName)
        {
            // Null or empty input returns null rather than throwing.
            if (nodes == null || nodes.Count() == 0)
                return null;

            IModelTreeNode result = null;
            foreach (var node in nodes)
            {
                // Equals here is ordinal and case-sensitive. The first match found depth-first
                // wins.
                if (node.FullName.Equals(fullName))
                {
                    result = node;
                    break;
                }

                // Each child search overwrites result, so the break below is what keeps a
                // descendant hit. A null from one subtree simply lets the loop move on to the next
                // sibling.
                if (node.HasChildren)
                    result = GetNode(node.Children, fullName);

                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取模块树中的节点
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="nodeTypes"></param>
        /// <returns></returns>
        public static IModelTreeNode[] FindNodes(IEnumerable<IModelTreeNode> nodes, params string[] nodeTypes)
        {
            // Only the given level is examined. There is no recursion into children.
            if (nodes == null || nodes.Count() == 0)
                return new IModelTreeNode[0];

            if (nodeTypes == null || nodeTypes.Length == 0)
                return new IModelTreeNode[0];

            var results = new List<IModelTreeNode>();
            foreach (var node in nodes)
            {
                foreach (var nt in nodeTypes)
                {
                    // Types are compared exactly, with case. The break after the first matching
                    // type stops further type checks, and the Contains check drops a node listed
                    // twice in the input.
                    if (node.NodeType == nt)
                    {
                        if (results.Contains(node))
                            break;
                        results.Add(node);
                        break;
                    }
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// 获取当前节点的下级节点
        /// </summary>
        /// <param name="currentNode"></param>
        /// <returns></returns>
        public static IModelTreeNode[] GetChildren(IModelTreeNode currentNode)
        {
            // The nodes overload recurses with no type filter, so this returns every descendant,
            // not only direct children.
            return GetChildren(currentNode.Children);
        }

        public static IModelTreeNode[] GetChildren(IModelTreeNode currentNode, string nodeType)
        {
            // A null or childless node yields an empty array.
            if (currentNode == null || !currentNode.HasChildren)
                return new IModelTreeNode[0];
            return GetChildren(currentNode.Children, nodeType);
        }

        public static IModelTreeNode[] GetChildren(IEnumerable<IModelTreeNode> nodes)
        {
            return GetChildren(nodes, null);
        }

        public static IModelTreeNode[] GetChildren(IEnumerable<IModelTreeNode> nodes, string nodeType)
        {
            if (nodes == null || nodes.Count() == 0)
                return new IModelTreeNode[0];

            var childrenNodes = new List<IModelTreeNode>();
            foreach (var node in nodes)
            {
                // With a blank nodeType every node is added, without a duplicate check. With a
                // nodeType, the match ignores case through ToLower, and nodes already collected
                // are skipped.
                if (string.IsNullOrWhiteSpace(nodeType) || (node.NodeType.ToLower() == nodeType.ToLower()
                    && !childrenNodes.Contains(node)))
                    childrenNodes.Add(node);

                // Children are searched whether or not the parent matched, so matching nodes under
                // non-matching parents are still found.
                if (node.HasChildren)
                {
                    var childs = GetChildren(node.Children, nodeType);
                    if(childs != null && childs.Length > 0)
                        childrenNodes.AddRange(childs);
                }
            }
            return childrenNodes.ToArray();
        }

        /// <summary>
        /// 获取树节点
        /// </summary>
        /// <param name="currentNode"></param>
        /// <param name="bringParent"></param>
        /// <returns></returns>
        public static IModelTreeNode[] GetNodes(IModelTreeNode currentNode, bool bringParent = false, bool bringChild = false)
        {
            // The current node comes first. Ancestors follow by walking Parent up to the root, and
            // descendants are added if asked for. The final sort by FullName puts the result in
            // path order, for example "a", "a.b", "a.b.c".
            var results = new List<IModelTreeNode>();
            results.Add(currentNode);
            if (bringParent)
            {
                for (var temp = currentNode.Parent; temp != null; temp = temp.Parent)
                {
                    results.Add(temp);
                }
            }
            if (bringChild)
            {
                results.AddRange(GetChildren(currentNode));
            }

            results.Sort((node1, node2) => node1.FullName.CompareTo(node2.FullName));

            return results.ToArray();
        }

        public static IModelTree FindModelTree(IEnumerable<IModelTree> modelTrees, string modelTreeID, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            if (modelTrees == null || modelTrees.Count() == 0)
                return null;

            foreach (var mt in modelTrees)
            {
                // Both IDs are lowercased before comparing, so the match ignores case even when an
                // ordinal comparison type is passed. The first matching tree is returned.
                if (mt.ModelTreeId.ToLower().Equals(modelTreeID.ToLower(), comparisonType))
                    return mt;
            }
            return null;
        }

        /// <summary>
        /// Counts nodes at every depth. A root with two children, one of which has a child, counts
        /// 4.
        /// </summary>
        public static int GetAllCount(IEnumerable<IModelTreeNode> nodes)
        {
            int count = 0;
            foreach (var node in nodes)
            {
                count++;
                if (node.HasChildren)
                {
                    count += GetAllCount(node.Children);
                }
            }

            return count;
        }

        public static string GetParentFullCode(string fullCode)
        {
            // A code without a dot is top-level and gets an empty parent. Otherwise the last
            // segment is cut, so "a.b.c" gives "a.b".
            if (fullCode.IndexOf('.') < 0)
                return string.Empty;

            return fullCode.Remove(fullCode.LastIndexOf('.'));
        }

        /// <summary>
        /// A missing or blank tag means ",all,". Otherwise the text is trimmed, lowercased and
        /// wrapped in commas, so " Sales,HR " becomes ",sales,hr,". The wrapping lets every entry,
        /// first and last included, be matched as ",name,".
        /// </summary>
        public static string GetModuleTreeTag(IExtendDataList extData)
        {
            string tag = string.Empty;
            if (!extData.HasExtendData("ModuleTreeTag"))
                return ",all,";

            tag = extData.GetValue("ModuleTreeTag");

            if (string.IsNullOrWhiteSpace(tag))
                return ",all,";

            tag = tag.Trim().ToLower();

            if (!tag.StartsWith(","))
                tag = "," + tag;
            if (!tag.EndsWith(","))
                tag += ",";

            return tag;
        }

        public static IModelTreeNode[] GetAllNodes(IModelTree modelTree)
        {
            // Flattens the whole tree in pre-order, each node followed by its descendants.
            return RecursiveAddNodes(modelTree.Nodes);
        }

        static IModelTreeNode[] RecursiveAddNodes(IModelTreeNode[] nodes)
        {
            var list = new List<IModelTreeNode>();
            foreach (var node in nodes)
            {
                list.Add(node);

                if (node.HasChildren)
                {
                    list.AddRange(RecursiveAddNodes(node.Children));
                }
            }

            return list.ToArray();
        }

        public static IModelTreeNode ConvertToModelTreeNode(IRootMetadataObject source)
        {
            if (source == null)
                return null;
            // Wraps the root object as a parentless, childless tree node.
            return FakeModelTreeNode.FromRootObject(source);
        }

        public static IModelTreeNode[] ConvertToModelTreeNode(IEnumerable<IRootMetadataObject> source)
        {
            if (source == null || source.Count() == 0)
                return new IModelTreeNode[0];
            var list = new List<IModelTreeNode>();
            foreach (var obj in source)
            {
                var node = ConvertToModelTreeNode(obj);
                // FakeModelTreeNode does not override Equals, so Contains here compares
                // references. Null results from null source items are skipped.
                if (node != null && !list.Contains(node))
                    list.Add(node);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 转换树节点
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static ModuleTree[] ConvertToModuleTree(IEnumerable<IModelTreeNode> source)
        {
            if (source == null || source.Count() == 0)
                return new ModuleTree[0];
            var list = new List<ModuleTree>();
            foreach (var obj in source)
            {
                var node = ConvertToModuleTree(obj);
                // Any node with a blank alias throws inside ConvertToModuleTree and aborts the
                // whole conversion.
                if (node != null && !list.Contains(node))
                    list.Add(node);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 转换树节点
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static ModuleTree ConvertToModuleTree(IModelTreeNode source)
        {
            if (source == null)
                return null;
            // The node counts as a business component only when its NodeType equals the node-type
            // string mapped from RootObjectType.BizForm. Nodes without children are marked as
            // leaves.
            var node = new ModuleTree
            {
                Code = source.Name,
                FullCode = source.FullName,
                IsLeaf = !source.HasChildren,
                IsBizComponent = source.NodeType == NodeTypeConstant.ToNodeType(RootObjectType.BizForm),
                IsSystem = true,
            };

            // Level is the number of dotted segments, so "a.b.c" is level 3. A name without a dot
            // is level 1.
            if (source.FullName.Contains("."))
                node.Level = source.FullName.Split('.').Length;
            else
                node.Level = 1;

            // The display name comes from the alias, and a blank alias is rejected with an
            // exception naming the node's full name.
            var alias = source.Alias.ToString();
            if (string.IsNullOrWhiteSpace(alias))
            {
                throw new Exception(string.Format("模块树节点[{0}]别名不能为空", source.FullName));
            }
            node.Name = alias;

            return node;
        }
    }

    /// <summary>
    /// 临时的模块树节点
    /// </summary>
    internal class FakeModelTreeNode: IModelTreeNode
    {
        public IMultilingualField Alias { get; set; }

        public IModelTreeNode[] Children { get; set; }

        public string FullName { get; set; }

        public bool HasChildren { get; set; }

        public int Level { get; set; }

        public NodeLevel LevelType { get; set; }

        public string Name { get; set; }

        public string NodeType { get; set; }

        public IModelTreeNode Parent { get; set; }

        public IExtendDataList ExtData { get; set; }

        /// <summary>
        /// Children and Parent stay null and HasChildren stays false, so the node is a leaf with no
        /// parent. NodeType is the enum name of the object type, and Level counts the dotted
        /// segments as in ConvertToModuleTree.
        /// </summary>
        internal static IModelTreeNode FromRootObject(IRootMetadataObject rootObj)
        {
            var node = new FakeModelTreeNode()
            {
                Name = rootObj.Name,
                FullName = rootObj.FullName,
                Alias = rootObj.Alias,
                LevelType = NodeLevel.MetadataNode,
                NodeType = rootObj.ObjectType.ToString(),
                ExtData = rootObj.ExtData,
            };
            if (rootObj.FullName.Contains("."))
                node.Level = rootObj.FullName.Split('.').Length;
            else
                node.Level = 1;
            return node;
        }
    }
}
