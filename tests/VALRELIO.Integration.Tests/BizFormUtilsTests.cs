/*
 * Exercises BizFormUtils. It turns metadata objects or model-tree nodes into forms, decides from
 * ExtData settings which forms and pages are published, and gathers the tables that forms
 * reference. Forms come from Fixture. Tree nodes are passed along with the form's engine, which
 * also holds the dictionary.
 */
using System;
using System.Linq;
using Xunit;

using VALRELIO.Integration.Common;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.ModelTree;

namespace VALRELIO.Integration.Tests
{
    public class BizFormUtilsTests
    {
        [Fact]
        public void ConvertToBizForm_GivesTheFormsOnce()
        {
            BizFormInfo form = Fixture.Form();
            IModelTreeNode[] nodes = { Fixture.Node(form.FullName, "BizForm", "订单"), Fixture.Node(Fixture.DictName, "DataDict", "状态") };

            // A form given twice comes back once. The dictionary node in the node list is passed
            // over, while a dictionary object is refused in the next test.
            Assert.Equal(new IBizFormInfo[] { form }, BizFormUtils.ConvertToBizForm(new IBizComponentInfo[] { form, form }));
            Assert.Equal(new IBizFormInfo[] { form }, BizFormUtils.ConvertToBizForm(new IRootMetadataObject[] { form }));
            Assert.Equal(new IBizFormInfo[] { form }, BizFormUtils.ConvertToBizForm(nodes, form.Engine));
        }

        [Fact]
        public void ConvertToBizForm_RefusesAnObjectOfAnotherType()
        {
            IRootMetadataObject[] objects = { Fixture.Form(), Fixture.Dict() };

            Exception error = Assert.Throws<Exception>(() => BizFormUtils.ConvertToBizForm(objects));

            // The message names the offending object's full name in brackets.
            Assert.Contains("[Sales.Dicts.Status]不是业务表单类型", error.Message);
        }

        [Fact]
        public void IsPublish_UnlessSetOff_AlwaysWhenDynamicallyPublished()
        {
            BizFormInfo published = Fixture.Form("Published");
            BizFormInfo setOff = Fixture.Form("SetOff");
            // For the form itself the ExtData key is "PublishConfig:BizForm". Both "True" and
            // "false" take effect, as the next assertions show.
            setOff.ExtData.SetValue("PublishConfig:BizForm", "IsPublish=false");
            published.ExtData.SetValue("PublishConfig:BizForm", "IsPublish=True");

            Assert.True(BizFormUtils.IsPublish(published));
            Assert.False(BizFormUtils.IsPublish(setOff));
            Assert.Equal(new IBizFormInfo[] { published }, BizFormUtils.FilterPublishBizForm(new IBizFormInfo[] { published, setOff }));

            // S_DynamicPublish set to True overrides the earlier IsPublish=false, so the same form
            // now counts as published.
            setOff.ExtData.SetValue("S_DynamicPublish", "True");
            Assert.True(BizFormUtils.IsPublish(setOff));
        }

        [Fact]
        public void GetPublishPages_DefaultAndCustomUnlessSetOff_OthersWhenSetOn()
        {
            BizFormInfo form = Fixture.Form();
            // A page's key is "PublishConfig:" plus the page's full name. Of Fixture's four pages,
            // Default is published, Custom is turned off here, Print is turned on in Fixture and
            // Edit has no setting. The result is therefore Default, then Print.
            form.ExtData.SetValue("PublishConfig:Sales.Order.OrderForm.Custom", "IsPublish=false");

            Assert.Equal("Sales.Order.OrderForm.Default", BizFormUtils.GetDefaultPageFullName(form));
            Assert.Equal(new[] { "Sales.Order.OrderForm.Default", "Sales.Order.OrderForm.Print" }, BizFormUtils.GetPublishPages(form).Select(p => p.FullName));
        }

        [Fact]
        public void GetAllTables_GivesTheTablesTheFormsReference()
        {
            BizFormInfo form = Fixture.Form();
            BizFormInfo other = Fixture.Form("OtherForm");

            // Only the data table reference yields a table. Three forms with one repeated give 2
            // tables, even though both tables are named Sales.Order.T_ORDER: each Fixture.Form
            // builds its own table object, and the repeated form adds no second entry.
            Assert.Equal(new[] { "Sales.Order.T_ORDER" }, BizFormUtils.GetAllTables(form).Select(t => t.FullName));
            Assert.Equal(2, BizFormUtils.GetAllTables(new IBizFormInfo[] { form, other, form }).Length);
            Assert.Single(BizFormUtils.GetAllTables(new IModelTreeNode[] { Fixture.Node(form.FullName, "BizForm", "订单") }, form.Engine));
        }
    }
}
