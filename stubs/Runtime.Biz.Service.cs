// Stand-in for the VALRELIO platform's service factory (VALRELIO.Runtime.Biz.Service): the services the platform
// registers, one module-tree entity service, one portal module service and one portal page service.
using System.Linq;

using VALRELIO.Portal.Biz.Operate;
using VALRELIO.Portal.Services;
using VALRELIO.Services.Common.Services;

namespace VALRELIO.Runtime.Biz.Service
{
    public static class ServiceFactory
    {
        private static readonly object[] _services = { new ModuleTreeService(), new ModuleService(), new PageService() };

        public static T GetService<T>()
        {
            return _services.OfType<T>().First();
        }
    }
}
