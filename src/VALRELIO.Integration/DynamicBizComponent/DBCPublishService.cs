/*
 * Publishes and withdraws dynamic business components, supporting only business forms. Publishing
 * runs the module-tree, authorization and portal facades in that order. Undoing runs module tree,
 * portal, then authorization. Any other component type raises ArgumentOutOfRangeException, and
 * enabling or disabling always throws NotSupportedException.
 */
using System;
using VALRELIO.Runtime.Ioc;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent;

namespace VALRELIO.Integration.DynamicBizComponent
{
    public class DBCPublishService : IPublishService
    {
        public void Publish(IBizComponentInfo bizComp, PublishOptions options = null)
        {
            if (bizComp is IBizFormInfo)
            {
                var bizForm = bizComp as IBizFormInfo;
                DBCModuleTreeFacade.Publish(bizForm);
                DBCAuthFacade.Publish(bizForm);
                // Only the portal step receives the publish options, which may be null.
                DBCPortalFacade.Publish(bizForm, options);
            }
            else
                throw new ArgumentOutOfRangeException("当前业务组件类型不支持发布功能");
        }

        public void UndoPublish(IBizComponentInfo bizComp)
        {
            if (bizComp is IBizFormInfo)
            {
                var bizForm = bizComp as IBizFormInfo;
                DBCModuleTreeFacade.UndoPublish(bizForm);
                DBCPortalFacade.UndoPublish(bizForm);
                DBCAuthFacade.UndoPublish(bizForm);
            }
            else
                throw new ArgumentOutOfRangeException("当前业务组件类型不支持撤消发布功能");
        }

        public void SetDisable(IBizComponentInfo bizComp)
        {
            throw new NotSupportedException();
        }

        public void SetEnable(IBizComponentInfo bizComp)
        {
            throw new NotSupportedException();
        }
    }
}
