// Stand-in for the VALRELIO platform's data-table metadata (VALRELIO.Runtime.Metadata.Model.Table).
namespace VALRELIO.Runtime.Metadata.Model.Table
{
    public interface IDataTableInfo : IRootMetadataObject
    {
    }

    public class DataTableInfo : RootMetadataObject, IDataTableInfo
    {
        public override RootObjectType ObjectType
        {
            get { return RootObjectType.DataTable; }
        }
    }
}
