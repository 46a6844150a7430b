// Replacement for the portal's module service (VALRELIO.Portal.Services): the portal's module table, a module's code
// mapped to whether it is enabled. The platform's published database fills it; a caller may seed Modules.
using System.Collections.Concurrent;

namespace VALRELIO.Portal.Services
{
    public interface IModuleService
    {
        void DeleteModuleByCode(string code);

        void ChangeModuleStatus(string code, bool enabled);
    }

    public class ModuleService : IModuleService
    {
        public static readonly ConcurrentDictionary<string, bool> Modules = new ConcurrentDictionary<string, bool>();

        public void DeleteModuleByCode(string code)
        {
            bool enabled;
            Modules.TryRemove(code, out enabled);
        }

        public void ChangeModuleStatus(string code, bool enabled)
        {
            if (Modules.ContainsKey(code))
            {
                Modules[code] = enabled;
            }
        }
    }
}
