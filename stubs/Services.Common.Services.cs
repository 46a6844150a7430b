// Stand-in for the module-tree entity service of the maker's common services (VALRELIO.Services.Common.Services):
// saves module-tree rows in the in-memory entity store of data source "default".
using VALRELIO.Runtime.EntityService;
using VALRELIO.Services.Common.Entities;

namespace VALRELIO.Services.Common.Services
{
    public interface IModuleTreeService
    {
        string DataSourceName { get; }

        void SaveChanges(ModuleTree moduleTree);
    }

    public class ModuleTreeService : IModuleTreeService
    {
        public string DataSourceName
        {
            get { return "default"; }
        }

        public void SaveChanges(ModuleTree moduleTree)
        {
            EntityServiceUtils.Keep(DataSourceName, moduleTree);
        }
    }
}
