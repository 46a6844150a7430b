// Stand-in for the publish options that the VALRELIO platform's dynamic-business-component engine hands to a
// publish service (VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent).
namespace VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent
{
    public class PublishOptions
    {
        public bool IsPublishPortalMenu { get; set; }
    }
}
