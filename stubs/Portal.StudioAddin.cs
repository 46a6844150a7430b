// Replacement for the portal's designer add-in (VALRELIO.Portal.StudioAddin): GSQL registering each page of each form
// under the code "<form full name>$<page full name>" and, when asked, a menu module for it.
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Metadata.Model.BizForm;

namespace VALRELIO.Portal.StudioAddin
{
    public class PortalPage
    {
        private const string PageTable = "T_PORTAL_PAGE";
        private const string ModuleTable = "T_PORTAL_MODULE";

        public string GetPublishGsql(IBizFormInfo[] bizForms, bool isPublishPortalMenu)
        {
            return WritePages(new GSqlRowWriter(), bizForms, isPublishPortalMenu);
        }

        /// <summary>
        /// Clears the id range of the page and module tables and numbers the rows from minID; OverflowException past maxID.
        /// </summary>
        public string GetInitGsql(IBizFormInfo[] bizForms, int minID, int maxID, bool isPublishPortalMenu)
        {
            return WritePages(new GSqlRowWriter(minID, maxID, PageTable, ModuleTable), bizForms, isPublishPortalMenu);
        }

        private static string WritePages(GSqlRowWriter writer, IBizFormInfo[] bizForms, bool isPublishPortalMenu)
        {
            foreach (IBizFormInfo bizForm in bizForms)
            {
                foreach (IBizPageBaseInfo page in bizForm.Pages)
                {
                    string code = bizForm.FullName + "$" + page.FullName;
                    writer.Insert(PageTable, "F_CODE, F_BIZ_CODE, F_NAME, F_DESCRIPTION, F_URL", code, bizForm.FullName, page.Alias, page.Description, page.Url);
                    if (isPublishPortalMenu)
                    {
                        writer.Insert(ModuleTable, "F_CODE, F_NAME, F_PAGE_CODE, F_STATUS", code, page.Alias, code, 1);
                    }
                }
            }

            return writer.Builder.ToString();
        }
    }
}
