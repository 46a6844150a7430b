/*
 * Builds a small set of sales metadata in memory and pushes it through four publishing facades at
 * one server address, then reads back and prints what each server holds. The metadata is a
 * dictionary with a nested item, an entity with a dictionary-typed property, a table, a form with
 * four pages and a three-level module tree, all held in a MetadataEngine. Each object is added to
 * the engine before any facade that receives the engine is called. The same objects then feed the
 * init-script generators and a DBCPublishService publish followed by UndoPublish. Between those
 * two calls the program saves a module-tree row and marks portal modules for the form, then prints
 * the GSQL statements recorded for the "default" data source after each step.
 */
using System;
using System.Globalization;
using System.Linq;

using VALRELIO.Auth.Service;
using VALRELIO.Integration.Common;
using VALRELIO.Integration.DynamicBizComponent;
using VALRELIO.Portal.Biz.Operate;
using VALRELIO.Portal.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Ioc;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.BizView;
using VALRELIO.Runtime.Metadata.Model.DataDict;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Table;
using VALRELIO.Runtime.Metadata.ModelTree;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using VALRELIO.Services.Common.TreeClient;

namespace VALRELIO.Integration.Example
{
    /// <summary>
    /// Does the part of the designer, which calls the facades, and of the platform's dynamic-business-component engine,
    /// which calls DBCPublishService, on the stand-ins of stubs/.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Address and Port locate every server that is published to; url, built from them, is used
        /// only when reading back and in the section titles.
        /// </summary>
        private const string Address = "localhost";
        private const uint Port = 8090;

        /// <summary>
        /// Sets the value under the current culture, so every alias is stored for whatever culture
        /// the process runs in.
        /// </summary>
        private static MultilingualField Text(string value)
        {
            MultilingualField field = new MultilingualField();
            field.SetValue(CultureInfo.CurrentCulture, value);
            return field;
        }

        /// <summary>
        /// A blank line and a "== " header keep each printed section apart.
        /// </summary>
        private static void Title(string title)
        {
            Console.WriteLine();
            Console.WriteLine("== " + title);
        }

        public static void Main()
        {
            // The metadata: an entity with a dictionary-typed property, the dictionary, a form and a model tree.
            DataDictInfo dict = new DataDictInfo { FullName = "Sales.Dicts.OrderStatus", Name = "OrderStatus", Category = "Sales", Alias = Text("订单状态") };
            // "Open" holds "Draft" as a child, so the dictionary has two root items and one nested
            // item; the naming-server listing prints roots with their sub-items in parentheses,
            // such as Open(Draft) and Closed().
            DataDictItemInfo open = new DataDictItemInfo { Name = "Open", Alias = Text("打开") };
            open.Children.Add(new DataDictItemInfo { Name = "Draft", Alias = Text("草稿") });
            dict.Items.Add(open);
            dict.Items.Add(new DataDictItemInfo { Name = "Closed", Alias = Text("关闭") });

            PersistentEntityInfo entity = new PersistentEntityInfo { FullName = "Sales.Order.Order", Name = "Order", Alias = Text("订单") };
            // The property's type names the dictionary by its FullName followed by "#Code".
            entity.Properties.Add(new PropertyInfo { DataType = { BasicType = BasicDataType.DataDictType, FullTypeName = dict.FullName + "#Code" } });
            DataTableInfo table = new DataTableInfo { FullName = "Sales.Order.T_ORDER", Name = "T_ORDER" };

            BizFormInfo form = new BizFormInfo { FullName = "Sales.Order.OrderForm", Name = "OrderForm", Alias = Text("订单管理") };
            form.MasterEntity = new BizEntityInfo { TargetEntity = entity };
            // The default activity refers to the List page by that page's full name.
            form.DefaultActivity = new BizActivityInfo { ActivityType = BizActivityType.NormalActivity, MetadataObjectName = "Sales.Order.OrderForm.List" };
            form.Pages.Add(new BizPageInfo { FullName = "Sales.Order.OrderForm.List", Alias = "订单列表", Url = "/sales/order/list" });
            // Board is a BizCustomPageInfo; the other three pages are BizPageInfo.
            form.Pages.Add(new BizCustomPageInfo { FullName = "Sales.Order.OrderForm.Board", Alias = "订单看板", Url = "/sales/order/board" });
            form.Pages.Add(new BizPageInfo { FullName = "Sales.Order.OrderForm.Print", Alias = "订单打印", Url = "/sales/order/print" });
            form.Pages.Add(new BizPageInfo { FullName = "Sales.Order.OrderForm.Edit", Alias = "订单编辑", Url = "/sales/order/edit" });
            // This is the Print page's section in the publish configuration, read by
            // BizFormPublishConifg.GetConifg with the page's full name, which parses to IsPublish
            // = "true".
            form.ExtData.SetValue("PublishConfig:Sales.Order.OrderForm.Print", "IsPublish=true");
            // The entity reference carries the object itself as Target, while the table reference
            // carries only its name.
            form.RefMetadataObjects.Add(new RefMetadataObject { ObjectType = RootObjectType.Entity, MetadataObjectName = entity.FullName, Target = entity });
            form.RefMetadataObjects.Add(new RefMetadataObject { ObjectType = RootObjectType.DataTable, MetadataObjectName = table.FullName });

            MetadataEngine engine = new MetadataEngine();
            engine.Add(dict);
            engine.Add(entity);
            engine.Add(table);
            engine.Add(form);

            // The nodes are built bottom-up, so each Children array can name an existing node;
            // Parent links are set afterwards because a parent exists only after its child.
            ModelTreeNode formNode = new ModelTreeNode { FullName = form.FullName, Name = form.Name, Alias = form.Alias, NodeType = "BizForm", Level = 3 };
            ModelTreeNode orderNode = new ModelTreeNode { FullName = "Sales.Order", Name = "Order", Alias = Text("订单"), NodeType = "Folder", Level = 2, Children = new IModelTreeNode[] { formNode } };
            ModelTreeNode salesNode = new ModelTreeNode { FullName = "Sales", Name = "Sales", Alias = Text("销售"), NodeType = "Folder", Level = 1, Children = new IModelTreeNode[] { orderNode } };
            formNode.Parent = orderNode;
            orderNode.Parent = salesNode;
            ModelTreeInfo tree = new ModelTreeInfo { ModelTreeId = "Sales", Nodes = new IModelTreeNode[] { salesNode } };

            // As the designer: publish to each server, then print what it holds.
            string url = IntegrationBase.CombineUrl(Address, Port);
            // Publishing order is auth, then the module tree from its root nodes including their
            // children, then the portal, then the dictionaries that FindAllDataDicts collects from
            // the form and engine.
            AuthFacade.GetService(Address, Port).Publish(form, engine);
            ModuleTreeFacade.GetService(Address, Port).PublishIncludeChildren(tree.Nodes);
            PortalFacade.GetService(Address, Port).Publish(form, true);
            DataDictFacade.GetService(Address, Port).Publish(DataDictFacade.FindAllDataDicts(form, engine));

            Title("auth server " + url + ": functions");
            foreach (var function in RegAuthItemServiceProxy.GetFunctions(url).Values)
                Console.WriteLine("{0}  {1}  entity {2}", function.Code, function.Name, function.DataEntity);
            Title("module-tree server " + url + ": nodes");
            foreach (var node in TreeClient.GetNodes(url).Values.OrderBy(n => n.FullName))
                Console.WriteLine("{0}  {1}", node.FullName, node.Alias);
            Title("portal " + url + ": pages");
            foreach (var page in PageService.GetPages(url).Values.OrderBy(p => p.PageCode))
                Console.WriteLine("{0}  {1}  {2}", page.PageCode, page.PageName, page.Url);
            Title("naming server " + url + ": dictionaries");
            // This service takes the server location plus the same 1000 and 2000 that the
            // init-script section uses as its id range.
            var dictService = DataDictFacade.GetService(Address, Port, 1000, 2000);
            foreach (var category in dictService.GetAllDataDicts())
                foreach (var held in category.Dictionaries)
                    Console.WriteLine("{0} / {1}: {2} items, {3}", category.CatgGuid, held.DictGuidKey, held.AllRootDataItem.Count,
                        string.Join(", ", held.AllRootDataItem.Select(i => i.ItemKey + "(" + string.Join(" ", i.AllRootSubDataItem.Select(s => s.ItemKey)) + ")")));

            Title("init scripts, ids 1000 to 2000");
            // These overloads take only the two numbers and no address; each script is printed as
            // returned.
            Console.WriteLine(AuthFacade.GetService(1000, 2000).GetInitScript(new IBizFormInfo[] { form }, engine));
            Console.WriteLine(ModuleTreeFacade.GetService(1000, 2000).GetInitScript(tree));
            Console.WriteLine(PortalFacade.GetService(1000, 2000).GetInitScript(form, true));
            Console.WriteLine(DataDictFacade.GetService(1000, 2000).GetInitScript(dict));

            // As the platform: publish the form as a dynamic business component, then undo it.
            IPublishService service = new DBCPublishService();
            service.Publish(form, new PublishOptions { IsPublishPortalMenu = true });
            Title("GSQL committed on data source \"default\"");
            // GetExecuted returns the statements recorded for the named data source, here
            // everything the publish produced.
            foreach (string gsql in GSqlDataAccessFactory.GetExecuted("default"))
                Console.WriteLine(gsql);

            // The published database holds the form's module-tree row and a portal module for each published page.
            ModuleTree row = ModelTreeUtils.ConvertToModuleTree(formNode);
            ServiceFactory.GetService<IModuleTreeService>().SaveChanges(row);
            foreach (IBizPageBaseInfo page in BizFormUtils.GetPublishPages(form))
                ModuleService.Modules[form.FullName + "$" + page.FullName] = true;

            // The count taken before UndoPublish lets Skip print only the statements that the undo
            // adds.
            int committed = GSqlDataAccessFactory.GetExecuted("default").Count;
            service.UndoPublish(form);
            Title("after UndoPublish");
            // The row saved before the undo is printed with its status afterwards.
            Console.WriteLine("module-tree row {0}: status {1}", row.FullCode, row.Status);
            Console.WriteLine("portal modules left: {0}", ModuleService.Modules.Count);
            foreach (string gsql in GSqlDataAccessFactory.GetExecuted("default").Skip(committed))
                Console.WriteLine(gsql);

            // A harmless mistake that the code checks: a component that is no form.
            Title("publishing a component that is no form");
            // Only ArgumentOutOfRangeException is caught; any other exception ends the program.
            try
            {
                service.Publish(new BizComponentInfo { FullName = "Sales.Order.Approval", Name = "Approval" });
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
