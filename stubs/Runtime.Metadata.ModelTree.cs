// Stand-in for the VALRELIO platform's model tree (VALRELIO.Runtime.Metadata.ModelTree): the designer's tree of a
// metadata project, with plain node and tree classes.
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Runtime.Metadata.ModelTree
{
    public enum NodeLevel
    {
        MetadataNode
    }

    public interface IModelTreeNode
    {
        IMultilingualField Alias { get; }

        IModelTreeNode[] Children { get; }

        string FullName { get; }

        bool HasChildren { get; }

        int Level { get; }

        NodeLevel LevelType { get; }

        string Name { get; }

        string NodeType { get; }

        IModelTreeNode Parent { get; }

        IExtendDataList ExtData { get; }
    }

    public interface IModelTree
    {
        string ModelTreeId { get; }

        IModelTreeNode[] Nodes { get; }
    }

    public static class NodeTypeConstant
    {
        /// <summary>
        /// The node type of a root object type: its name.
        /// </summary>
        public static string ToNodeType(RootObjectType objectType)
        {
            return objectType.ToString();
        }
    }

    public class ModelTreeNode : IModelTreeNode
    {
        public IMultilingualField Alias { get; set; } = new MultilingualField();

        public IModelTreeNode[] Children { get; set; } = new IModelTreeNode[0];

        public string FullName { get; set; }

        public bool HasChildren
        {
            get { return Children != null && Children.Length > 0; }
        }

        public int Level { get; set; }

        public NodeLevel LevelType { get; set; }

        public string Name { get; set; }

        public string NodeType { get; set; }

        public IModelTreeNode Parent { get; set; }

        public IExtendDataList ExtData { get; set; } = new ExtendDataList();
    }

    public class ModelTreeInfo : IModelTree
    {
        public string ModelTreeId { get; set; }

        public IModelTreeNode[] Nodes { get; set; } = new IModelTreeNode[0];
    }
}
