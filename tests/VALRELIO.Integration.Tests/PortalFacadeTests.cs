/*
 * Tests the portal facade: publishing a business form's pages to a portal service, and building
 * the SQL scripts that register those pages and, when asked, their menu entries. A page key joins
 * the form's full name and the page's full code with a $ sign, and the page kind (Default, Custom
 * or Print) is its last segment. PublishConfig entries in the form's extended data can switch
 * single pages off. The Edit page appears in none of the checked outputs.
 */
using System.Linq;
using Xunit;

using VALRELIO.Portal.Biz.Operate;
using VALRELIO.Runtime.Metadata.Model.BizForm;

namespace VALRELIO.Integration.Tests
{
    public class PortalFacadeTests
    {
        [Fact]
        public void Publish_ThePortalHoldsDefaultCustomAndPagesSetOn()
        {
            // The two forms have different names, so their pages get different keys on the shared
            // port 9301.
            BizFormInfo form = Fixture.Form("PortalForm");
            BizFormInfo listed = Fixture.Form("PortalListed");

            PortalFacade.GetService("localhost", 9301).Publish(form, true);
            PortalFacade.GetService("localhost", 9301).Publish(new IBizFormInfo[] { listed }, false);

            var pages = PageService.GetPages("http://localhost:9301");
            string prefix = "Sales.Order.PortalForm$Sales.Order.PortalForm.";
            // The form publishes exactly three pages; the keys are cut down to their last segment
            // and sorted before comparison.
            Assert.Equal(new[] { "Custom", "Default", "Print" }, pages.Keys.Where(k => k.StartsWith(prefix)).Select(k => k.Substring(prefix.Length)).OrderBy(k => k));
            var page = pages[prefix + "Default"];
            // The Default page takes its name, business full code and URL from the form.
            Assert.Equal("订单列表", page.PageName);
            Assert.Equal("Sales.Order.PortalForm", page.BizFullCode);
            Assert.Equal("/order/list", page.Url);
            Assert.True(pages.ContainsKey("Sales.Order.PortalListed$Sales.Order.PortalListed.Custom"));
        }

        [Fact]
        public void Publish_DefaultAndCustomPagesSetOffStayOut()
        {
            BizFormInfo form = Fixture.Form("PortalOff");
            // IsPublish switches a page off whether written False or false, also after other
            // settings separated by semicolons.
            form.ExtData.SetValue("PublishConfig:Sales.Order.PortalOff.Default", "IsPublish=False");
            form.ExtData.SetValue("PublishConfig:Sales.Order.PortalOff.Custom", "Order=1;IsPublish=false");

            PortalFacade.GetService("localhost", 9302).Publish(form, false);

            // With Default and Custom switched off, only the Print page reaches the portal.
            Assert.Equal(new[] { "Sales.Order.PortalOff$Sales.Order.PortalOff.Print" }, PageService.GetPages("http://localhost:9302").Keys);
        }

        [Fact]
        public void Scripts_RegisterTheFormsPages_MenusWhenAsked()
        {
            BizFormInfo form = Fixture.Form();

            string init = PortalFacade.GetService(1000, 2000).GetInitScript(form, true);
            // The init script first clears the configured id range in T_PORTAL_PAGE.
            Assert.Contains("DELETE FROM T_PORTAL_PAGE WHERE F_ID >= 1000 AND F_ID <= 2000;", init);
            Assert.Contains("VALUES (1000, N'Sales.Order.OrderForm$Sales.Order.OrderForm.Default', N'Sales.Order.OrderForm', N'订单列表'", init);
            // The menu row takes the next id after its page, 1001, and refers to the Default page
            // by its code.
            Assert.Contains("INSERT INTO T_PORTAL_MODULE(F_ID, F_CODE, F_NAME, F_PAGE_CODE, F_STATUS) VALUES (1001, N'Sales.Order.OrderForm$Sales.Order.OrderForm.Default'", init);
            // With false, no menu rows are written.
            Assert.DoesNotContain("INSERT INTO T_PORTAL_MODULE", PortalFacade.GetService(1000, 2000).GetInitScript(new IBizFormInfo[] { form }, false));
            Assert.DoesNotContain("OrderForm.Edit", init);

            string publish = PortalFacade.GetPublishScript(new IBizFormInfo[] { form }, true);
            // The publish script removes a page by its code instead of by id range.
            Assert.Contains("DELETE FROM T_PORTAL_PAGE WHERE F_CODE = N'Sales.Order.OrderForm$Sales.Order.OrderForm.Custom';", publish);
            // Menu ids come from the current maximum id plus one, starting at 1 when the table is
            // empty.
            Assert.Contains("INSERT INTO T_PORTAL_MODULE(F_ID, F_CODE, F_NAME, F_PAGE_CODE, F_STATUS) SELECT ISNULL(MAX(F_ID), 0) + 1, N'Sales.Order.OrderForm$Sales.Order.OrderForm.Custom'", publish);
            Assert.Contains("OrderForm.Print", publish);
            Assert.DoesNotContain("OrderForm.Edit", publish);
        }
    }
}
