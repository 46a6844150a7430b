// Replacement for the portal's designer add-in (VALRELIO.Portal.StudioAddin): GSQL registering each published page of
// each form under the code "<form full name>$<page full name>" and, when asked, a menu module for it. A page is published
// by the library's rule, read from the form's ExtData item "PublishConfig:<page full name>": the default page and custom
// pages unless it sets IsPublish off, any other page only when it sets IsPublish on.
using System;
using System.Linq;

using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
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
                foreach (IBizPageBaseInfo page in bizForm.Pages.Where(page => IsPublished(bizForm, page)))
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

        private static bool IsPublished(IBizFormInfo bizForm, IBizPageBaseInfo page)
        {
            string setting = (bizForm.ExtData.GetValue("PublishConfig:" + page.FullName) ?? string.Empty).Split(';')
                .Select(item => item.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2 && pair[0].Trim() == "IsPublish")
                .Select(pair => pair[1].Trim()).LastOrDefault();
            BizActivityInfo activity = bizForm.DefaultActivity;
            bool isDefault = page is IBizCustomPageInfo
                || (activity != null && activity.ActivityType == BizActivityType.NormalActivity && activity.MetadataObjectName == page.FullName);
            return setting == null ? isDefault : string.Equals(setting, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
