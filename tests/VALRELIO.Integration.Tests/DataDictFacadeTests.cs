/*
 * Exercises DataDictFacade. It publishes dictionaries to the naming server at a host and port and
 * reads them back. It also writes init and publish scripts, and finds dictionaries through a
 * form's entity properties or through tree nodes. Every dictionary is a Fixture.Dict in category
 * Sales, with item Open and sub-item Draft.
 */
using System;
using System.Linq;
using Xunit;

using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.DataDict;
using VALRELIO.Runtime.Metadata.ModelTree;

namespace VALRELIO.Integration.Tests
{
    public class DataDictFacadeTests
    {
        [Fact]
        public void Publish_TheNamingServerHoldsItemsSubItemsAndLanguageRows()
        {
            // Two services on port 9401 publish one dictionary each. A third service on that port,
            // which also has an id range, then reads both back.
            DataDictFacade.GetService("localhost", 9401).Publish(Fixture.Dict());
            DataDictFacade.GetService("localhost", 9401).Publish(new IDataDictInfo[] { Fixture.Dict("Sales.Dicts.Level") });

            var service = DataDictFacade.GetService("localhost", 9401, 1, 100);
            var dict = service.GetDataDict(Fixture.DictName);
            // The dictionary has no alias and its language row holds Status, its Name. The same
            // holds for Draft, whose row holds Draft. Open's row holds the alias Fixture gave it.
            Assert.Equal("Status", dict.MultiLangProperties.Single().Value);
            var item = dict.AllRootDataItem.Single();
            // An item's key is the dictionary's full name plus the item name.
            Assert.Equal("Sales.Dicts.Status.Open", item.DictItemGuid);
            Assert.Equal("打开", item.MultiLangProperties.Single().Value);
            Assert.Equal("Draft", item.AllRootSubDataItem.Single().MultiLangProperties.Single().Value);
            // Both dictionaries share category Sales, so there is one category. The keys are
            // sorted before comparing, so the test does not depend on their order.
            var category = service.GetAllDataDicts().Single();
            Assert.Equal("Sales", category.CatgGuid);
            Assert.Equal(new[] { "Sales.Dicts.Level", "Sales.Dicts.Status" }, category.Dictionaries.Select(d => d.DictGuidKey).OrderBy(k => k));
        }

        [Fact]
        public void Scripts_WriteTheDictionariesAndTheirItems()
        {
            // The expected ids fit one language row each: dictionary 1000, its language row 1001,
            // Open 1002, Open's language row 1003, and Draft 1004 with Open as its parent.
            string init = DataDictFacade.GetService(1000, 2000).GetInitScript(Fixture.Dict());
            Assert.Contains("VALUES (1000, N'Sales.Dicts.Status', N'Sales.Dicts.Status', N'Sales', N'Studio', 2, 2);", init);
            Assert.Contains("INSERT INTO T_DICTIONARY_ITEM(F_ID, F_GUID, F_DICT_KEY, F_PARENT_GUID, F_ITEM_KEY) VALUES (1004, N'Sales.Dicts.Status.Draft', N'Sales.Dicts.Status', N'Sales.Dicts.Status.Open', N'Draft');", init);

            IDataDictInfo[] dicts = { Fixture.Dict(), Fixture.Dict("Sales.Dicts.Level") };
            Assert.Contains("N'Sales.Dicts.Level.Open'", DataDictFacade.GetService(1000, 2000).GetInitScript(dicts));
            // The publish script has no id range. Each dictionary's rows are deleted by key, and
            // items take MAX(F_ID) + 1. A root item has parent NULL.
            string publish = DataDictFacade.GetPublishScript(dicts);
            Assert.Contains("DELETE FROM T_DICTIONARY WHERE F_KEY = N'Sales.Dicts.Level';", publish);
            Assert.Contains("INSERT INTO T_DICTIONARY_ITEM(F_ID, F_GUID, F_DICT_KEY, F_PARENT_GUID, F_ITEM_KEY) SELECT ISNULL(MAX(F_ID), 0) + 1, N'Sales.Dicts.Level.Open', N'Sales.Dicts.Level', NULL, N'Open'", publish);
        }

        [Fact]
        public void FindAllDataDicts_GivesTheDictionariesTheFormsEntitiesAreTypedWith()
        {
            BizFormInfo form = Fixture.Form();
            IModelTreeNode[] nodes = { Fixture.Node(form.FullName, "BizForm", "订单"), Fixture.Node(Fixture.DictName, "DataDict", "状态") };

            // The entity's property typed Sales.Dicts.Status#Code leads to the dictionary, and the
            // String property adds none. FindAllDataDicts is given only the form node, while
            // ConvertToDataDict keeps just the dictionary node.
            Assert.Equal(new[] { Fixture.DictName }, DataDictFacade.FindAllDataDicts(form, form.Engine).Select(d => d.FullName));
            Assert.Equal(new[] { Fixture.DictName }, DataDictFacade.FindAllDataDicts(nodes.Take(1), form.Engine).Select(d => d.FullName));
            Assert.Equal(new[] { Fixture.DictName }, DataDictFacade.ConvertToDataDict(nodes, form.Engine).Select(d => d.FullName));
        }

        [Fact]
        public void ConvertToDataDict_RefusesAnObjectOfAnotherType()
        {
            IRootMetadataObject[] objects = { Fixture.Dict(), Fixture.Form() };

            Exception error = Assert.Throws<Exception>(() => DataDictFacade.ConvertToDataDict(objects));

            // The form in second place makes the whole list fail, while the dictionary alone
            // converts.
            Assert.Contains("[Sales.Order.OrderForm]不是数据字典类型", error.Message);
            Assert.Single(DataDictFacade.ConvertToDataDict(objects.Take(1)));
        }
    }
}
