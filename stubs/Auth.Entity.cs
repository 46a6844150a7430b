// Replacement for the auth system's function entity (VALRELIO.Auth.Entity), a product of the maker's that can't be
// had here: a permission function.
namespace VALRELIO.Auth.Entity
{
    public class FunctionInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string DataEntity { get; set; }
    }
}
