using System;
using Xunit;

using VALRELIO.Auth.Service;
using VALRELIO.Runtime.Metadata.Model.BizForm;

namespace VALRELIO.Integration.Tests
{
    public class AuthFacadeTests
    {
        [Fact]
        public void Publish_TheAuthServerHoldsAFunctionForEachForm()
        {
            BizFormInfo single = Fixture.Form("AuthSingle");
            BizFormInfo listed = Fixture.Form("AuthListed");
            BizFormInfo component = Fixture.Form("AuthComponent");

            // Port 9101 belongs to this test alone. The three calls cover the single-form
            // overload, the form-list overload and the overload that also takes the entity, one
            // form each.
            var service = AuthFacade.GetService("localhost", 9101);
            service.Publish(single, single.Engine);
            service.Publish(new IBizFormInfo[] { listed }, listed.Engine);
            service.Publish(component, component.MasterEntity.TargetEntity, component.Engine);

            // Functions are keyed by the form's full name, which is "Sales.Order." plus the name
            // given to Fixture.Form. Name is the form's alias, and DataEntity is the full name of
            // the master entity.
            var functions = RegAuthItemServiceProxy.GetFunctions("http://localhost:9101");
            Assert.Equal("订单", functions["Sales.Order.AuthSingle"].Name);
            Assert.Equal("Sales.Order.Order", functions["Sales.Order.AuthListed"].DataEntity);
            Assert.True(functions.ContainsKey("Sales.Order.AuthComponent"));
        }

        [Fact]
        public void Publish_WithoutMasterEntityOrEngine_GivesTheFacadesError()
        {
            BizFormInfo form = Fixture.Form();
            var service = AuthFacade.GetService("localhost", 9102);

            // The engine check runs while the form still has its master entity, so the engine
            // message is the one raised.
            Exception noEngine = Assert.Throws<Exception>(() => service.Publish(form, null));
            Assert.Contains("元数据引擎不能为空", noEngine.Message);

            // With MasterEntity cleared, the single-form publish and the list script fail with
            // different messages, one for each path.
            form.MasterEntity = null;
            Exception noMaster = Assert.Throws<Exception>(() => service.Publish(form, form.Engine));
            Assert.Contains("主实体不能为空", noMaster.Message);
            Exception noMasterInList = Assert.Throws<Exception>(() => AuthFacade.GetPublishScript(new IBizFormInfo[] { form }, form.Engine));
            Assert.Contains("主实体不存在", noMasterInList.Message);
            // No failed call may leave a function on the server at port 9102.
            Assert.Empty(RegAuthItemServiceProxy.GetFunctions("http://localhost:9102"));
        }

        [Fact]
        public void Scripts_NameEachFormsFunction_InitIdsInsideTheRange()
        {
            BizFormInfo first = Fixture.Form("AuthFirst");
            BizFormInfo second = Fixture.Form("AuthSecond");

            // The publish script lists the code, the alias and the data entity as N'' literals, in
            // that order.
            Assert.Contains("N'Sales.Order.AuthFirst', N'订单', N'Sales.Order.Order'", AuthFacade.GetPublishScript(first, first.Engine));
            Assert.Contains("N'Sales.Order.AuthFirst'", AuthFacade.GetPublishScript(first, first.MasterEntity.TargetEntity, first.Engine));
            Assert.Contains("N'Sales.Order.AuthSecond'", AuthFacade.GetPublishScript(new IBizFormInfo[] { first, second }, first.Engine));

            // The range 1000 to 2000 bounds the init script's DELETE. Forms are numbered from 1000
            // in list order, so AuthSecond gets 1001.
            string init = AuthFacade.GetService(1000, 2000).GetInitScript(new IBizFormInfo[] { first, second }, first.Engine);
            Assert.Contains("DELETE FROM T_AUTH_FUNCTION WHERE F_ID >= 1000 AND F_ID <= 2000;", init);
            Assert.Contains("VALUES (1000, N'Sales.Order.AuthFirst'", init);
            Assert.Contains("VALUES (1001, N'Sales.Order.AuthSecond'", init);
        }
    }
}
