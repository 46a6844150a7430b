/*
 * Tests the module tree facade in two modes: publishing nodes to a tree server reached by host and
 * port, and building SQL scripts that either reset an id range or update or insert nodes by full
 * code. The publish fact reads each server back through TreeClient, using its own port for each
 * call. The init script facts fix the column order and the id order of the inserted rows. The
 * publish script fact checks the variables that carry the parent id, the parent full name, the
 * next id and the order between statements.
 */
using System;
using Xunit;

using VALRELIO.Integration.Common;
using VALRELIO.Runtime.Metadata.ModelTree;
using VALRELIO.Services.Common.TreeClient;

namespace VALRELIO.Integration.Tests
{
    public class ModuleTreeFacadeTests
    {
        [Fact]
        public void Publish_TheTreeServerHoldsTheNodes_WithChildrenWhenAsked()
        {
            IModelTree tree = Fixture.Tree();

            // Publish sends only the given top-level node, while PublishIncludeChildren also sends
            // every descendant, four nodes in all.
            ModuleTreeFacade.GetService("localhost", 9201).Publish(tree.Nodes);
            ModuleTreeFacade.GetService("localhost", 9202).PublishIncludeChildren(tree.Nodes);

            Assert.Equal(new[] { "Sales" }, TreeClient.GetNodes("http://localhost:9201").Keys);
            var withChildren = TreeClient.GetNodes("http://localhost:9202");
            Assert.Equal(4, withChildren.Count);
            Assert.Equal("订单表单", withChildren["Sales.Order.OrderForm"].Alias.ToString());
        }

        [Fact]
        public void InitScript_IdsFromMin_ParentIdsLevelsAndFullNamesOfAliases()
        {
            var service = ModuleTreeFacade.GetService(1000, 2000);

            string script = service.GetInitScript(Fixture.Tree());

            // The script first clears the whole configured id range.
            Assert.Contains("DELETE FROM T_MODULE_TREE WHERE F_ID >= 1000 AND F_ID <= 2000;", script);
            // Ids are handed out from the minimum in depth-first order: Sales 1000, Order 1001,
            // OrderForm 1002, Customer 1003. A root gets parent id 0 and a full name equal to its
            // alias.
            Assert.Contains("VALUES (1000, 0, N'销售', N'Sales', N'Sales', 0, 1, 1, N'销售', 0, 1, 0, N',all,');", script);
            // OrderForm points to parent 1001, its full name joins the aliases of its ancestors
            // with dots, and it is flagged as a leaf business component.
            Assert.Contains("VALUES (1002, 1001, N'订单表单', N'OrderForm', N'Sales.Order.OrderForm', 1, 1, 3, N'销售.订单.订单表单', 1, 1, 0, N',all,');", script);
            // Customer is the second child of Sales, so its order column is 2.
            Assert.Contains("VALUES (1003, 1000, N'客户', N'Customer', N'Sales.Customer', 0, 2, 2, N'销售.客户', 0, 1, 0, N',all,');", script);
            // An empty tree or an empty node array gives an empty script.
            Assert.Equal(string.Empty, service.GetInitScript(new ModelTreeInfo()));
            Assert.Equal(string.Empty, service.GetInitScript(new IModelTreeNode[0]));
        }

        [Fact]
        public void InitScript_IdsStayInsideTheRange()
        {
            // The four nodes need ids 1000 to 1003, but the range ends at 1002, so building the
            // script throws OverflowException.
            Assert.Throws<OverflowException>(() => ModuleTreeFacade.GetService(1000, 1002).GetInitScript(Fixture.Tree()));

            // A range from 0 to 3 fits the four nodes exactly, and a root's parent column is still
            // 0.
            string fromZero = ModuleTreeFacade.GetService(0, 3).GetInitScript(Fixture.Tree().Nodes);
            Assert.Contains("VALUES (0, 0, N'销售'", fromZero);
            Assert.Contains("VALUES (3, 0, N'客户'", fromZero);
        }

        [Fact]
        public void PublishScript_UpdatesOrInsertsEachNodeUnderItsParent()
        {
            string script = ModuleTreeFacade.GetPublishScript(ModelTreeUtils.GetAllNodes(Fixture.Tree()));

            // Each node looks up its parent's id and full name by the parent's full code before
            // anything is written.
            Assert.Contains("SELECT @PID = F_ID, @PARENT_FULL_NAME = F_FULL_NAME FROM T_MODULE_TREE WHERE F_FULL_CODE = 'Sales.Order';", script);
            // An existing row, matched by full code, is updated with the parent id and a full name
            // built from the parent's full name.
            Assert.Contains("UPDATE T_MODULE_TREE SET F_PID = @PID, F_NAME = N'订单表单', F_CODE = N'OrderForm', F_IS_LEAF = 1, F_FULL_NAME = CONCAT(@PARENT_FULL_NAME, '订单表单'), F_IS_BIZ_COMPONENT = 1, F_IS_SYSTEM = 1, F_STATUS = 0, F_TAG = N',all,' WHERE F_FULL_CODE = 'Sales.Order.OrderForm';", script);
            // A new row takes @MAX_ID and an order one past @MAX_ORDER.
            Assert.Contains("VALUES (@MAX_ID, @PID, N'客户', N'Customer', N'Sales.Customer', 0, @MAX_ORDER + 1, 2, CONCAT(@PARENT_FULL_NAME, '客户'), 0, 1, 0, N',all,');", script);
            Assert.Equal(string.Empty, ModuleTreeFacade.GetPublishScript(new IModelTreeNode[0]));
        }
    }
}
