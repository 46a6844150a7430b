/*
 * Exercises publishing of dynamic business components. DBCPublishService commits module-tree, auth
 * and portal GSql on data source default, and undoing marks the module-tree row and removes portal
 * modules. DBCPortalFacade turns a form's portal modules off and on, and DBCFacade writes an init
 * script of serialized metadata. The executed-GSql list of data source default and
 * ModuleService.Modules outlive each test. Statements are therefore counted from the list's length
 * before the call, and each test uses its own form name.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

using VALRELIO.Integration.DynamicBizComponent;
using VALRELIO.Portal.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Ioc;
using VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;

namespace VALRELIO.Integration.Tests
{
    public class DynamicBizComponentTests
    {
        /// <summary>
        /// Builds portal module codes from the form's full name, a $ and the page's full name. For
        /// DbcUndo and Default this gives Sales.Order.DbcUndo$Sales.Order.DbcUndo.Default.
        /// </summary>
        private static string[] PageCodes(BizFormInfo form, params string[] pages)
        {
            return pages.Select(p => form.FullName + "$" + form.FullName + "." + p).ToArray();
        }

        [Fact]
        public void Publish_CommitsModuleTreeAuthAndPortalGSqlOnDefault()
        {
            BizFormInfo form = Fixture.Form("DbcPublish");
            var executed = GSqlDataAccessFactory.GetExecuted("default");
            int before = executed.Count;

            IPublishService service = new DBCPublishService();
            service.Publish(form, new PublishOptions { IsPublishPortalMenu = true });

            // There are exactly three batches, in this order: module tree, auth, portal. The
            // module-tree insert takes its ids from @MAX_ID and @PID and sets F_IS_LEAF to 1. The
            // auth and portal rows use MAX(F_ID) + 1.
            string[] committed = executed.Skip(before).ToArray();
            Assert.Equal(3, committed.Length);
            Assert.Contains("INSERT INTO T_MODULE_TREE(F_ID, F_PID, F_NAME, F_CODE, F_FULL_CODE, F_IS_LEAF, F_ORDER_NO, F_LEVEL, F_FULL_NAME, F_IS_BIZ_COMPONENT, F_IS_SYSTEM, F_STATUS, F_TAG) VALUES (@MAX_ID, @PID, N'订单', N'DbcPublish', N'Sales.Order.DbcPublish', 1,", committed[0]);
            Assert.Contains("SELECT ISNULL(MAX(F_ID), 0) + 1, N'Sales.Order.DbcPublish', N'订单', N'Sales.Order.Order' FROM T_AUTH_FUNCTION;", committed[1]);
            Assert.Contains("INSERT INTO T_PORTAL_MODULE(F_ID, F_CODE, F_NAME, F_PAGE_CODE, F_STATUS) SELECT ISNULL(MAX(F_ID), 0) + 1, N'Sales.Order.DbcPublish$Sales.Order.DbcPublish.Default'", committed[2]);
            // Publishing records S_DynamicPublish as the lower-case string "true" in the form's
            // ExtData.
            Assert.Equal("true", form.ExtData.GetValue("S_DynamicPublish"));
        }

        [Fact]
        public void PublishAndUndo_OfAComponentThatIsNoForm_AreRefused()
        {
            IPublishService service = new DBCPublishService();
            BizComponentInfo component = new BizComponentInfo { FullName = "Sales.Order.Workflow", Name = "Workflow" };
            int before = GSqlDataAccessFactory.GetExecuted("default").Count;

            // A BizComponentInfo that is not a BizFormInfo is refused with
            // ArgumentOutOfRangeException, for publish and undo alike, and no GSql is executed.
            Assert.Throws<ArgumentOutOfRangeException>(() => service.Publish(component, null));
            Assert.Throws<ArgumentOutOfRangeException>(() => service.UndoPublish(component));
            Assert.Equal(before, GSqlDataAccessFactory.GetExecuted("default").Count);
        }

        [Fact]
        public void UndoPublish_SetsTheRowsStatus_DeletesPortalModules_CommitsAuthUnpublish()
        {
            BizFormInfo form = Fixture.Form("DbcUndo");
            // Two rows are saved so the test can show that only the row whose FullCode equals the
            // form's full name changes.
            IModuleTreeService moduleTrees = ServiceFactory.GetService<IModuleTreeService>();
            ModuleTree other = new ModuleTree { FullCode = "Sales.Order.Other" };
            ModuleTree row = new ModuleTree { FullCode = form.FullName };
            moduleTrees.SaveChanges(other);
            moduleTrees.SaveChanges(row);
            // Modules are set for all four pages. Undo removes those of the published pages
            // (Default, Custom and Print) and leaves Edit, which has no publish setting.
            foreach (string code in PageCodes(form, "Default", "Custom", "Print", "Edit"))
            {
                ModuleService.Modules[code] = true;
            }

            IPublishService service = new DBCPublishService();
            service.UndoPublish(form);

            // Status 1 marks the form's row, and the other row keeps 0.
            Assert.Equal(1, row.Status);
            Assert.Equal(0, other.Status);
            Assert.Equal(PageCodes(form, "Edit"), ModuleService.Modules.Keys.Where(k => k.StartsWith(form.FullName + "$")));
            // The auth unpublish, a delete by the form's code, is the last GSql executed on
            // default.
            Assert.Equal("DELETE FROM T_AUTH_FUNCTION WHERE F_CODE = N'Sales.Order.DbcUndo';", GSqlDataAccessFactory.GetExecuted("default").Last().Trim());
        }

        [Fact]
        public void SetDisableAndSetEnable_TurnTheFormsPortalModulesOffAndOn()
        {
            BizFormInfo form = Fixture.Form("DbcStatus");
            foreach (string code in PageCodes(form, "Default", "Custom", "Edit"))
            {
                ModuleService.Modules[code] = true;
            }

            // This turns off Default and Custom, both published pages. Edit is not published, so
            // its module stays on.
            DBCPortalFacade.SetDisable(form);
            Assert.False(ModuleService.Modules[PageCodes(form, "Default")[0]]);
            Assert.False(ModuleService.Modules[PageCodes(form, "Custom")[0]]);
            Assert.True(ModuleService.Modules[PageCodes(form, "Edit")[0]]);

            DBCPortalFacade.SetEnable(form);
            Assert.True(ModuleService.Modules[PageCodes(form, "Default")[0]]);
        }

        [Fact]
        public void InitScript_DeletesAndInsertsTheSerializedMetadata()
        {
            // The apostrophe checks quoting. It is doubled both in the DELETE's plain literal and
            // inside the N'' XML literal.
            BizFormInfo form = Fixture.Form("O'Brien");

            string script = DBCFacade.GetInitScript(new IBizComponentInfo[] { form });

            Assert.Contains("DELETE FROM VALRELIO_DYNAMIC_BIZ_COMPONENT WHERE F_METADATA_NAME = 'Sales.Order.O''Brien';", script);
            // The Alias element carries the current culture's name, because Fixture.Text stores
            // the alias under the current culture.
            string xml = string.Format("<BizForm Name=\"O''Brien\" FullName=\"Sales.Order.O''Brien\"><Alias Culture=\"{0}\">订单</Alias></BizForm>", CultureInfo.CurrentCulture.Name);
            Assert.Contains("VALUES(N'Sales.Order.O''Brien', N'" + xml + "', N'BizForm', N'', now(), 1)", script);
        }
    }
}
