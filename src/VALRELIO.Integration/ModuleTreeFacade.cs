/*
 * Writes model tree nodes into the T_MODULE_TREE table, either by sending them to a tree web
 * service through TreeClient or by generating GSql script text. GetInitScript builds a full load:
 * it clears the instance's ID range, then inserts every node depth-first with IDs counted up from
 * MinID in the static _sequenceID. GetPublishScript instead emits a block per node that finds the
 * parent row by full code, then updates the node's row or inserts it with the next free ID, so it
 * can run against a table that already has rows. Both script paths escape text with EscapeSqlText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.ModelTree;

using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.TreeClient;

using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.EntityService;
using VALRELIO.Runtime.EntityService.Query;
using VALRELIO.Runtime.EntityService.Conditions;

using VALRELIO.Integration.Common;
using VALRELIO.Integration.Interface;

namespace VALRELIO.Integration
{
    /// <summary>
    /// 模块树集成外观，提供发布模块树的服务接口。
    /// </summary>
    public class ModuleTreeFacade : IntegrationBase, IModuleTreeService, IModuleTreePublishService, IModuleTreeScriptService
    {
        /// <summary>
        /// Holds the last ID handed out by the init script. It is static, so all instances share
        /// it, and GetInitScript resets it at the start of each run.
        /// </summary>
        private static uint _sequenceID;

        #region Constructors

        protected ModuleTreeFacade(string address, uint port, uint minID, uint maxID)
            : base(address, port, minID, maxID)
        {
        }

        protected ModuleTreeFacade(string address, uint port)
            : base(address, port)
        {
        }

        protected ModuleTreeFacade(uint minID, uint maxID)
            : base(minID, maxID)
        {

        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Each overload returns a new facade under a different interface, and the overload chosen
        /// decides whether the base gets an address and port, an ID range, or both.
        /// </summary>
        public static IModuleTreeService GetService(string address, uint port, uint minID, uint maxID)
        {
            return new ModuleTreeFacade(address, port, minID, maxID);
        }

        public static IModuleTreePublishService GetService(string address, uint port)
        {
            return new ModuleTreeFacade(address, port);
        }

        public static IModuleTreeScriptService GetService(uint minID, uint maxID)
        {
            return new ModuleTreeFacade(minID, maxID);
        }

        #endregion

        #region IModuleTreeService Members

        public void Publish(IEnumerable<IModelTreeNode> nodes)
        {
           if (nodes == null || nodes.Count() == 0)
           {
               return;
           }

           TreeClient treeClient = new TreeClient();
           // The nodes are sent to the base class's WebServiceUrl in a single InsertModelTree
           // call.
           treeClient.InsertModelTree(WebServiceUrl, nodes.ToArray());
        }

        /// <summary>
        /// 逐个发布模型树节点，并向下迭代发布其子节点。
        /// </summary>
        /// <param name="nodes"></param>
        public void PublishIncludeChildren(IEnumerable<IModelTreeNode> nodes)
        {
            if (nodes == null || nodes.Count() == 0)
            {
                return;
            }

            // Each node is sent in its own call before its children are handled, so a parent
            // reaches the service ahead of its subtree; for example, A with child B and sibling C
            // is sent as A, B, C.
            foreach (IModelTreeNode node in nodes)
            {
                Publish(new IModelTreeNode[] { node });
                if (node.HasChildren)
                {
                    PublishIncludeChildren(node.Children);
                }
            }
        }

        #endregion

        #region IModuleTreeScriptService Members

        public string GetInitScript(IModelTree modelTree)
        {
            if(modelTree == null || modelTree.Nodes == null || modelTree.Nodes.Length == 0)
            {
                return string.Empty;
            }

            return GetInitScript(modelTree.Nodes);
        }
        
        public string GetInitScript(IEnumerable<IModelTreeNode> nodes)
        {
            if (nodes == null || nodes.Count() == 0)
            {
                return string.Empty;
            }

            // Starts the counter one below MinID so that the first inserted node gets MinID; with
            // MinID 100, the first root gets ID 100.
            _sequenceID = this.MinID - 1;

            StringBuilder builder = new StringBuilder();
            CreateScriptHeader(builder, "T_MODULE_TREE");
            // Clears every row whose F_ID lies in this facade's range, so rerunning the script
            // rebuilds that range and leaves rows outside it untouched.
            builder.AppendLine(string.Format("DELETE FROM T_MODULE_TREE WHERE F_ID >= {0} AND F_ID <= {1};", this.MinID, this.MaxID));
            // Top-level nodes get parent ID 0 and an empty parent path, so their full name is just
            // their alias.
            this.CreateModuleTreeScript(builder, nodes.ToArray(), 0, "");
            return builder.ToString();
        }
        
        /// <summary>
        /// Works depth-first: a node's children are written and numbered before its next sibling.
        /// With MinID 100, roots A (with child A1) and B get A=100, A1=101 with parent 100, and
        /// B=102.
        /// </summary>
        private void CreateModuleTreeScript(StringBuilder builder, IModelTreeNode[] nodes, uint pid, string parentFullName, int order = 0)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                // A blank node name aborts the whole script.
                if (string.IsNullOrWhiteSpace(nodes[i].Name))
                {
                    throw new Exception("内部错误，构造模块树失败，请检查元数据工程包信息是否配置正确。");
                }

                int isLeaf = 0;
                int isBizComponent = 0;
                // Only BizForm and BizComponent nodes are flagged as both leaf and business
                // component; every other node type gets 0 for both flags.
                if (nodes[i].NodeType == NodeTypeConstant.ToNodeType(RootObjectType.BizForm) || nodes[i].NodeType == NodeTypeConstant.ToNodeType(RootObjectType.BizComponent))
                {
                    isLeaf = isBizComponent = 1;
                }

                string fullName = nodes[i].FullName;
                string alias = nodes[i].Alias.ToString();
                // Falls back to the node's Name when the alias text is blank.
                if (string.IsNullOrWhiteSpace(alias))
                {
                    alias = nodes[i].Name;
                }

                // Builds the dotted alias path from the parent's path; for example, "Sales" and
                // "Orders" give "Sales.Orders", which is stored as F_FULL_NAME and passed down to
                // the children.
                string aliasFullName = string.IsNullOrWhiteSpace(parentFullName) ? alias : (parentFullName + "." + alias);

                string tag = ModelTreeUtils.GetModuleTreeTag(nodes[i].ExtData);

                // Each recursive call restarts order at 0, so siblings are numbered from 1. The
                // range check runs after the increment, so with MinID 100 and MaxID 101 the third
                // node throws OverflowException.
                order++;
                _sequenceID++;
                if (_sequenceID > this.MaxID)
                {
                    throw new OverflowException(string.Format("创建初始化模块树GSql脚本失败，序列ID溢出，最大序列值为: {0}", this.MaxID));
                }

                builder.AppendLine(
                    string.Format("INSERT INTO T_MODULE_TREE(F_ID, F_PID, F_NAME, F_CODE, F_FULL_CODE, F_IS_LEAF, F_ORDER_NO, F_LEVEL, F_FULL_NAME, F_IS_BIZ_COMPONENT, F_IS_SYSTEM, F_STATUS, F_TAG) VALUES ({0}, {1}, N'{2}', N'{3}', N'{4}', {5}, {6}, {7}, N'{8}', {9}, 1, 0, N'{10}');",
                        _sequenceID, pid, EscapeSqlText(alias), EscapeSqlText(nodes[i].Name), EscapeSqlText(fullName), isLeaf, order, nodes[i].Level, EscapeSqlText(aliasFullName), isBizComponent, EscapeSqlText(tag)));

                if (nodes[i].HasChildren)
                {
                    // The ID just assigned to this node becomes F_PID for its children.
                    this.CreateModuleTreeScript(builder, nodes[i].Children, _sequenceID, aliasFullName, 0);
                }
            }

        }

        /// <summary>
        /// 生成模块树发布脚本。
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        public static string GetPublishScript(IEnumerable<IModelTreeNode> nodes)
        {
            if (nodes == null || nodes.Count() == 0)
            {
                return String.Empty;
            }

            StringBuilder builder = new StringBuilder();
            CreateScriptHeader(builder, "T_MODULE_TREE");

            // These variables are declared once for the whole script and reused by every node's
            // block.
            builder.AppendLine("DECLARE @PID NUMBER(19, 0), @MAX_ID NUMBER(19, 0), @MAX_ORDER NUMBER(19, 0), @PARENT_FULL_NAME NVARCHAR(1000), @ROW_EXISTS NUMBER(10, 0);");
            builder.AppendLine("SET @MAX_ID = 0; SET @MAX_ORDER = 0;");

            // Only the given nodes are written, not their children.
            CreateModuleTreeScript(builder, nodes);

            return builder.ToString();
        }

        /// <summary>
        /// Returns the code before the last dot: "A.B.C" gives "A.B", and a code without a dot
        /// gives an empty string.
        /// </summary>
        private static string GetParentFullCode(string fullCode)
        {
            if (fullCode.IndexOf('.') < 0)
            {
                return string.Empty;
            }

            return fullCode.Remove(fullCode.LastIndexOf('.'));
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted literal; null stays null, and
        /// String.Format writes null as an empty string.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static void CreateModuleTreeScript(StringBuilder builder, IEnumerable<IModelTreeNode> nodes)
        {
            foreach (IModelTreeNode node in nodes)
            {
                if (string.IsNullOrWhiteSpace(node.Name))
                {
                    throw new Exception("内部错误，构造模块树失败，请检查元数据工程包信息是否配置正确。");
                }

                string parentFullCode = GetParentFullCode(node.FullName);
                string alias = node.Alias.ToString();
                if (string.IsNullOrWhiteSpace(alias))
                {
                    alias = node.Name;
                }

                int isLeaf = 0;
                int isBizComponent = 0;
                if (node.NodeType == NodeTypeConstant.ToNodeType(RootObjectType.BizForm) || node.NodeType == NodeTypeConstant.ToNodeType(RootObjectType.BizComponent))
                {
                    isLeaf = isBizComponent = 1;
                }

                string tag = ModelTreeUtils.GetModuleTreeTag(node.ExtData);

                // Resets the per-node variables so that values from the previous block do not
                // carry over when this node has no parent row.
                builder.AppendLine("SET @PID = 0; SET @PARENT_FULL_NAME = ''; SET @ROW_EXISTS = 0;");
                builder.AppendLine(string.Format("SELECT @ROW_EXISTS = COUNT(*) FROM T_MODULE_TREE WHERE F_FULL_CODE = '{0}';", EscapeSqlText(parentFullCode)));
                // When the parent row exists, its ID becomes @PID, and its full name plus a dot
                // prefixes the alias; for example, "Sales" and "Orders" give "Sales.Orders". With
                // no parent row, @PID stays 0 and the full name is just the alias.
                builder.AppendLine("IF(@ROW_EXISTS > 0) THEN");
                builder.AppendLine(string.Format("	SELECT @PID = F_ID, @PARENT_FULL_NAME = F_FULL_NAME FROM T_MODULE_TREE WHERE F_FULL_CODE = '{0}';", EscapeSqlText(parentFullCode)));
                builder.AppendLine("	IF (LEN(@PARENT_FULL_NAME) > 0) THEN");
                builder.AppendLine("		SET @PARENT_FULL_NAME = CONCAT(@PARENT_FULL_NAME, '.');");
                builder.AppendLine("	END;");
                builder.AppendLine("END;");
                builder.AppendLine("SET @ROW_EXISTS = 0;");
                builder.AppendLine(string.Format("SELECT @ROW_EXISTS = COUNT(*) FROM T_MODULE_TREE WHERE F_FULL_CODE = N'{0}';", EscapeSqlText(node.FullName)));
                builder.AppendLine("IF(@ROW_EXISTS > 0) THEN");
                // An existing row keeps its F_ID, F_ORDER_NO and F_LEVEL; names, parent, flags,
                // full name and tag are rewritten, and F_STATUS returns to 0.
                builder.AppendLine(string.Format("	UPDATE T_MODULE_TREE SET F_PID = @PID, F_NAME = N'{0}', F_CODE = N'{1}', F_IS_LEAF = {2}, F_FULL_NAME = CONCAT(@PARENT_FULL_NAME, '{3}'), F_IS_BIZ_COMPONENT = {4}, F_IS_SYSTEM = 1, F_STATUS = 0, F_TAG = N'{5}' WHERE F_FULL_CODE = '{6}';",
                    EscapeSqlText(alias), EscapeSqlText(node.Name), isLeaf, EscapeSqlText(alias), isBizComponent, EscapeSqlText(tag), EscapeSqlText(node.FullName)));
                builder.AppendLine("ELSE");
                // A new row takes one more than the table's highest F_ID and goes after its
                // siblings' highest order; for example, a highest ID of 57 and sibling orders up
                // to 3 give ID 58 and order 4.
                builder.AppendLine("	SELECT @MAX_ID = ISNULL(MAX(F_ID), 0) + 1 FROM T_MODULE_TREE;");
                builder.AppendLine("	SELECT @MAX_ORDER = ISNULL(MAX(F_ORDER_NO), 0) FROM T_MODULE_TREE WHERE F_PID = @PID;");
                builder.AppendLine(string.Format("	INSERT INTO T_MODULE_TREE(F_ID, F_PID, F_NAME, F_CODE, F_FULL_CODE, F_IS_LEAF, F_ORDER_NO, F_LEVEL, F_FULL_NAME, F_IS_BIZ_COMPONENT, F_IS_SYSTEM, F_STATUS, F_TAG) VALUES (@MAX_ID, @PID, N'{0}', N'{1}', N'{2}', {3}, @MAX_ORDER + 1, {4}, CONCAT(@PARENT_FULL_NAME, '{5}'), {6}, 1, 0, N'{7}');",
                    EscapeSqlText(alias), EscapeSqlText(node.Name), EscapeSqlText(node.FullName), isLeaf, node.Level, EscapeSqlText(alias), isBizComponent, EscapeSqlText(tag)));
                builder.AppendLine("END;");
            }
        }

        #endregion
    }
}
