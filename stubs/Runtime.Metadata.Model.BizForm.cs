// Stand-in for the VALRELIO platform's business-form metadata (VALRELIO.Runtime.Metadata.Model.BizForm): a form,
// its pages and custom pages. A form added to a MetadataEngine gets that engine as its Engine.
using System.Collections.Generic;

using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizView;

namespace VALRELIO.Runtime.Metadata.Model.BizForm
{
    public interface IBizFormInfo : IBizComponentInfo
    {
        IMetadataEngine Engine { get; }

        BizEntityInfo MasterEntity { get; }

        IList<IBizPageBaseInfo> Pages { get; }

        BizActivityInfo DefaultActivity { get; }

        IList<RefMetadataObject> RefMetadataObjects { get; }
    }

    public interface IBizPageBaseInfo
    {
        string FullName { get; }

        string Alias { get; }

        string Description { get; }

        string Url { get; }
    }

    public interface IBizCustomPageInfo : IBizPageBaseInfo
    {
    }

    public class BizFormInfo : RootMetadataObject, IBizFormInfo
    {
        public override RootObjectType ObjectType
        {
            get { return RootObjectType.BizForm; }
        }

        public IMetadataEngine Engine { get; set; }

        public BizEntityInfo MasterEntity { get; set; }

        public IList<IBizPageBaseInfo> Pages { get; set; } = new List<IBizPageBaseInfo>();

        public BizActivityInfo DefaultActivity { get; set; }

        public IList<RefMetadataObject> RefMetadataObjects { get; set; } = new List<RefMetadataObject>();
    }

    public class BizPageInfo : IBizPageBaseInfo
    {
        public string FullName { get; set; }

        public string Alias { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string Url { get; set; }
    }

    public class BizCustomPageInfo : BizPageInfo, IBizCustomPageInfo
    {
    }
}
