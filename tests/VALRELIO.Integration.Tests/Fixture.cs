/*
 * Builds the metadata the tests share. Each Form call makes a new MetadataEngine and adds to it a
 * fresh dictionary, entity, table and form, so forms from separate calls share no objects. Node
 * and Tree build model-tree nodes with each child's Parent set. Text stores a value under the
 * current culture, which is the value MultilingualField.ToString gives back first.
 */
using System.Globalization;
using System.Linq;
using Xunit;

using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.BizView;
using VALRELIO.Runtime.Metadata.Model.DataDict;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Table;
using VALRELIO.Runtime.Metadata.ModelTree;

// The stand-in servers and data source "default" are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.Integration.Tests
{
    /// <summary>
    /// Metadata as the designer holds it: a form on entity Sales.Order.Order, whose Status property is typed with the
    /// dictionary Sales.Dicts.Status, with a default page, a custom page, a page set to publish and a page not set.
    /// </summary>
    internal static class Fixture
    {
        /// <summary>
        /// The full name of the dictionary that the entity's property in Form is typed with. Dict
        /// also uses it as its default full name.
        /// </summary>
        public const string DictName = "Sales.Dicts.Status";

        /// <summary>
        /// The value is stored under CultureInfo.CurrentCulture, so GetValue and ToString return it
        /// while that culture stays current.
        /// </summary>
        public static MultilingualField Text(string value)
        {
            MultilingualField field = new MultilingualField();
            field.SetValue(CultureInfo.CurrentCulture, value);
            return field;
        }

        public static DataDictInfo Dict(string fullName = DictName)
        {
            // Name is the last dotted segment, so Sales.Dicts.Status gives Status. Category Sales
            // is the category that DataDictFacadeTests expects.
            DataDictInfo dict = new DataDictInfo { FullName = fullName, Name = fullName.Split('.').Last(), Category = "Sales" };
            // Every dictionary, whatever its name, gets item Open with an alias and a sub-item
            // Draft with none.
            dict.Items.Add(new DataDictItemInfo { Name = "Open", Alias = Text("打开"), Children = { new DataDictItemInfo { Name = "Draft" } } });
            return dict;
        }

        public static BizFormInfo Form(string name = "OrderForm")
        {
            // A new engine per call, so forms from separate calls are never added to the same
            // engine.
            MetadataEngine engine = new MetadataEngine();
            PersistentEntityInfo entity = new PersistentEntityInfo { FullName = "Sales.Order.Order", Name = "Order" };
            // The part of FullTypeName before # is the dictionary's full name. The second property
            // is a String and names no dictionary.
            entity.Properties.Add(new PropertyInfo { DataType = { BasicType = BasicDataType.DataDictType, FullTypeName = DictName + "#Code" } });
            entity.Properties.Add(new PropertyInfo { DataType = { BasicType = BasicDataType.String, FullTypeName = "System.String" } });
            DataTableInfo table = new DataTableInfo { FullName = "Sales.Order.T_ORDER", Name = "T_ORDER" };

            // Every form sits under Sales.Order. For example, Form("AuthFirst") is
            // Sales.Order.AuthFirst, and its pages are Sales.Order.AuthFirst.Default and so on.
            string fullName = "Sales.Order." + name;
            // Every form has the same alias, and the default activity names the Default page.
            // Custom is the only BizCustomPageInfo. Only the entity reference carries a Target,
            // while the table reference holds just the name.
            BizFormInfo form = new BizFormInfo
            {
                FullName = fullName,
                Name = name,
                Alias = Text("订单"),
                MasterEntity = new BizEntityInfo { TargetEntity = entity },
                DefaultActivity = new BizActivityInfo { ActivityType = BizActivityType.NormalActivity, MetadataObjectName = fullName + ".Default" },
                Pages =
                {
                    new BizPageInfo { FullName = fullName + ".Default", Alias = "订单列表", Url = "/order/list" },
                    new BizCustomPageInfo { FullName = fullName + ".Custom", Alias = "订单看板", Url = "/order/board" },
                    new BizPageInfo { FullName = fullName + ".Print", Alias = "打印", Url = "/order/print" },
                    new BizPageInfo { FullName = fullName + ".Edit", Alias = "编辑", Url = "/order/edit" }
                },
                RefMetadataObjects =
                {
                    new RefMetadataObject { ObjectType = RootObjectType.Entity, MetadataObjectName = entity.FullName, Target = entity },
                    new RefMetadataObject { ObjectType = RootObjectType.DataTable, MetadataObjectName = table.FullName }
                }
            };
            // Print is the only page with a publish setting in Fixture. The key is
            // "PublishConfig:" plus the page's full name.
            form.ExtData.SetValue("PublishConfig:" + fullName + ".Print", "IsPublish=true");

            // The engine holds the dictionary as well, so a form's engine can be passed wherever
            // the tests resolve a dictionary node.
            engine.Add(Dict());
            engine.Add(entity);
            engine.Add(table);
            engine.Add(form);
            return form;
        }

        /// <summary>
        /// Level counts dotted segments, so Sales.Order.OrderForm is level 3. Children are kept as
        /// given, and each gets this node as Parent.
        /// </summary>
        public static ModelTreeNode Node(string fullName, string nodeType, string alias, params ModelTreeNode[] children)
        {
            ModelTreeNode node = new ModelTreeNode
            {
                FullName = fullName,
                Name = fullName.Split('.').Last(),
                NodeType = nodeType,
                Alias = Text(alias),
                Level = fullName.Split('.').Length,
                Children = children
            };
            foreach (ModelTreeNode child in children)
            {
                child.Parent = node;
            }

            return node;
        }

        /// <summary>
        /// Sales (销售) / Order (订单) / OrderForm (订单表单) and Sales / Customer (客户).
        /// </summary>
        public static ModelTreeInfo Tree()
        {
            // Only the root node goes into Nodes. The other nodes are reached through Children.
            return new ModelTreeInfo
            {
                ModelTreeId = "SalesTree",
                Nodes = new IModelTreeNode[]
                {
                    Node("Sales", "Folder", "销售",
                        Node("Sales.Order", "Folder", "订单", Node("Sales.Order.OrderForm", "BizForm", "订单表单")),
                        Node("Sales.Customer", "Folder", "客户"))
                }
            };
        }
    }
}
