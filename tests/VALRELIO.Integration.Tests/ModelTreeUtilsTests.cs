/*
 * Exercises the static model tree utilities against a sample tree with four nodes: Sales,
 * Sales.Order, Sales.Order.OrderForm and Sales.Customer. The facts cover lookup by full name,
 * filters by predicate and by type, walks to children and ancestors, counting, splitting a dotted
 * full name into one row per level, normalising the tag, and converting metadata to nodes and
 * nodes to module tree rows. The Names helper reduces node arrays to their full names, so each
 * result can be compared in order in one assertion.
 */
using System;
using System.Linq;
using Xunit;

using VALRELIO.Integration.Common;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Model.DataDict;
using VALRELIO.Runtime.Metadata.ModelTree;

namespace VALRELIO.Integration.Tests
{
    public class ModelTreeUtilsTests
    {
        private static string[] Names(IModelTreeNode[] nodes)
        {
            return nodes.Select(n => n.FullName).ToArray();
        }

        [Fact]
        public void Queries_FindNodesInTheTree()
        {
            IModelTree tree = Fixture.Tree();
            IModelTreeNode form = ModelTreeUtils.GetNode(tree, "Sales.Order.OrderForm");

            Assert.Equal("订单表单", form.Alias.ToString());
            // A missing full name yields null instead of throwing.
            Assert.Null(ModelTreeUtils.GetNode(tree, "Sales.Missing"));
            // Select on the tree reaches nodes at any depth, but the same predicate over the
            // top-level array finds nothing, so that overload looks only at the array's own nodes.
            Assert.Equal(new[] { "Sales.Order", "Sales.Customer" }, Names(ModelTreeUtils.Select(tree, n => n.Level == 2)));
            Assert.Empty(ModelTreeUtils.Select(tree.Nodes, n => n.Level == 2));
            // Only the top-level Sales node comes back, although a BizForm node exists deeper
            // down.
            Assert.Equal(new[] { "Sales" }, Names(ModelTreeUtils.FindNodes(tree.Nodes, "BizForm", "Folder")));
            // All descendants come back depth first, so the grandchild OrderForm comes before
            // Sales.Customer.
            Assert.Equal(new[] { "Sales.Order", "Sales.Order.OrderForm", "Sales.Customer" }, Names(ModelTreeUtils.GetChildren(tree.Nodes[0])));
            // The type filter matches the form node even when given in lower case.
            Assert.Equal(new[] { "Sales.Order.OrderForm" }, Names(ModelTreeUtils.GetChildren(tree.Nodes[0], "bizform")));
            // With true, the result runs from the root down and ends with the node itself.
            Assert.Equal(new[] { "Sales", "Sales.Order", "Sales.Order.OrderForm" }, Names(ModelTreeUtils.GetNodes(form, true)));
            // The lookup by tree id ignores letter case and passes over the tree with a different
            // id.
            Assert.Same(tree, ModelTreeUtils.FindModelTree(new[] { new ModelTreeInfo { ModelTreeId = "Other" }, tree }, "salestree"));
            // Both the count and the flattened array include the root and every nested node, four
            // in all.
            Assert.Equal(4, ModelTreeUtils.GetAllCount(tree.Nodes));
            Assert.Equal(4, ModelTreeUtils.GetAllNodes(tree).Length);
        }

        [Fact]
        public void CreateModelTreeNodes_GivesARowForEachLevelOfTheFullName()
        {
            var rows = ModelTreeUtils.CreateModelTreeNodes("Sales.Order.OrderForm");

            // Each prefix of the dotted name becomes a row, with the prefix as FullCode and its
            // last segment as Code.
            Assert.Equal(new[] { "Sales", "Sales.Order", "Sales.Order.OrderForm" }, rows.Select(r => r.FullCode));
            Assert.Equal(new[] { "Sales", "Order", "OrderForm" }, rows.Select(r => r.Code));
            // A blank name produces no rows.
            Assert.Empty(ModelTreeUtils.CreateModelTreeNodes(" "));
            Assert.Equal("Sales.Order", ModelTreeUtils.GetParentFullCode("Sales.Order.OrderForm"));
            // A top-level code has an empty parent code.
            Assert.Equal(string.Empty, ModelTreeUtils.GetParentFullCode("Sales"));
        }

        [Fact]
        public void GetModuleTreeTag_NormalisesTheTag()
        {
            ExtendDataList extData = new ExtendDataList();
            // A missing tag defaults to ,all,.
            Assert.Equal(",all,", ModelTreeUtils.GetModuleTreeTag(extData));

            extData.SetValue("ModuleTreeTag", "  ");
            // A whitespace tag also falls back to the default.
            Assert.Equal(",all,", ModelTreeUtils.GetModuleTreeTag(extData));

            // The tag is trimmed and lower-cased, and the whole list is wrapped in commas.
            extData.SetValue("ModuleTreeTag", " Web,Mobile ");
            Assert.Equal(",web,mobile,", ModelTreeUtils.GetModuleTreeTag(extData));
        }

        [Fact]
        public void Convert_MetadataToNodesAndNodesToModuleTreeRows()
        {
            // The node takes the BizForm type and level 3, matching the three segments of the
            // form's full name.
            IModelTreeNode node = ModelTreeUtils.ConvertToModelTreeNode(Fixture.Form());
            Assert.Equal("BizForm", node.NodeType);
            Assert.Equal(3, node.Level);
            Assert.Single(ModelTreeUtils.ConvertToModelTreeNode(new[] { Fixture.Form() }));

            // The row's name comes from the alias, and a form becomes a leaf business component.
            var row = ModelTreeUtils.ConvertToModuleTree(node);
            Assert.Equal("订单", row.Name);
            Assert.Equal("OrderForm", row.Code);
            Assert.True(row.IsLeaf && row.IsBizComponent);
            Assert.Equal(3, row.Level);
            // A top-level node that has children is not marked as a leaf.
            Assert.False(ModelTreeUtils.ConvertToModuleTree(Fixture.Tree().Nodes).Single().IsLeaf);

            // A data dictionary without an alias still converts to a node, but converting that
            // node to a row throws with the expected message.
            IModelTreeNode noAlias = ModelTreeUtils.ConvertToModelTreeNode(new DataDictInfo { FullName = "Sales.Dicts.Empty", Name = "Empty" });
            Exception error = Assert.Throws<Exception>(() => ModelTreeUtils.ConvertToModuleTree(noAlias));
            Assert.Contains("别名不能为空", error.Message);
        }
    }
}
