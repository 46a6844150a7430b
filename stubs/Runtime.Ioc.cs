// Stand-in for the contract that the VALRELIO platform's dynamic-business-component engine calls a publish
// plug-in through (VALRELIO.Runtime.Ioc).
using VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent;
using VALRELIO.Runtime.Metadata.Model.BizComponent;

namespace VALRELIO.Runtime.Ioc
{
    public interface IPublishService
    {
        void Publish(IBizComponentInfo bizComp, PublishOptions options = null);

        void UndoPublish(IBizComponentInfo bizComp);

        void SetDisable(IBizComponentInfo bizComp);

        void SetEnable(IBizComponentInfo bizComp);
    }
}
