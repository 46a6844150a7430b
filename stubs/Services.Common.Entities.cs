// Stand-in for the module-tree entity of the maker's common services (VALRELIO.Services.Common.Entities): a row of
// the platform's module tree.
namespace VALRELIO.Services.Common.Entities
{
    public class ModuleTree
    {
        public string Code { get; set; }

        public string FullCode { get; set; }

        public string Name { get; set; }

        public bool IsLeaf { get; set; }

        public bool IsBizComponent { get; set; }

        public bool IsSystem { get; set; }

        public int Level { get; set; }

        public int Status { get; set; }
    }
}
