/*
 * Publishes or withdraws a dynamic business form's authorization items. It builds GSql script text
 * with AuthFacade's helpers, using the engine carried by the form itself, and runs the script
 * through ExecuteGSql.
 */
using System;


using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.Entity;

using VALRELIO.Auth.Core.MetaConfig;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.Service;

using VALRELIO.Integration.Common;

namespace VALRELIO.Integration.DynamicBizComponent
{
    /// <summary>
    /// 动态业务组件使用的权限集成外观。
    /// </summary>
    public class DBCAuthFacade : AuthFacade
    {

        public DBCAuthFacade(uint minID, uint maxID)
            : base(minID, maxID)
        {
        }

        public static void Publish(IBizFormInfo bizForm)
        {
            try
            {
                // The form's own Engine is used, so no engine argument is needed; the script
                // covers only this form.
                string script = AuthFacade.GetPublishScript(bizForm, bizForm.Engine);
                ExecuteGSql(script);
            }
            catch (Exception ex)
            {
                // Any failure, whether building or running the script, is rethrown under one
                // message with the original exception as the inner exception.
                throw new Exception("发布到权限系统失败", ex);
            }
        }

        public static void UndoPublish(IBizFormInfo bizForm)
        {
            try
            {
                IPersistentEntityInfo masterEntity = AuthFacade.GetMasterEntity(bizForm);
                AuthBizFormInfo authBizForm = new AuthBizFormInfo(bizForm, masterEntity);
                FunctionInfo[] functionInfos = authBizForm.GetFunctionInfos(bizForm.Engine);
                // Uses the same FunctionInfo array as publishing, but the proxy renders a script
                // that withdraws those items instead of registering them.
                string script = RegAuthItemServiceProxy.UnPublishAuthDataItem(functionInfos);
                ExecuteGSql(script);
            }
            catch (Exception ex)
            {
                throw new Exception("撤消发布权限项失败", ex);
            }
        }
    }
}
