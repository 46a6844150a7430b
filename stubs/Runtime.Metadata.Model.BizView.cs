// Stand-in for the VALRELIO platform's business-view metadata (VALRELIO.Runtime.Metadata.Model.BizView): the view
// entity that a form's MasterEntity is, pointing at its persistent entity.
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Runtime.Metadata.Model.BizView
{
    public class BizEntityInfo
    {
        public IPersistentEntityInfo TargetEntity { get; set; }
    }
}
