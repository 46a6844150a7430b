// Stand-in for the VALRELIO platform's business-component metadata (VALRELIO.Runtime.Metadata.Model.BizComponent).
namespace VALRELIO.Runtime.Metadata.Model.BizComponent
{
    /// <summary>
    /// NormalActivity and BizForm are two names of one value: the activity that opens a form's page.
    /// </summary>
    public enum BizActivityType
    {
        NormalActivity = 0,
        BizForm = NormalActivity
    }

    public class BizActivityInfo
    {
        public BizActivityType ActivityType { get; set; }

        public string MetadataObjectName { get; set; }
    }

    public interface IBizComponentInfo : IRootMetadataObject
    {
    }

    public class BizComponentInfo : RootMetadataObject, IBizComponentInfo
    {
        public override RootObjectType ObjectType
        {
            get { return RootObjectType.BizComponent; }
        }
    }
}
