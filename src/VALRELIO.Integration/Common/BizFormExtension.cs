/*
 * Extension methods on a business form. One decides whether the form counts as published: it
 * checks a dynamic-publish extension flag first, then the form's publish configuration. The other
 * resolves each data-table reference of the form into its table metadata through the form's
 * engine.
 */
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.Table;

namespace VALRELIO.Integration.Common
{
    public static class BizFormExtension
    {
        /// <summary>
        /// 是否发布
        /// </summary>
        /// <param name="bizForm"></param>
        /// <returns></returns>
        public static bool IsPublish(this IBizFormInfo bizForm)
        {
            // The extension flag can only force true. When it is absent or not "true" in any
            // casing, the decision falls through to the configuration section.
            if (bizForm.ExtData.HasExtendData("S_DynamicPublish")
                && bizForm.ExtData.GetValue("S_DynamicPublish").ToLower() == "true")
                return true;

            BizFormPublishConifg conifg = new BizFormPublishConifg(bizForm);
            var settings = conifg.GetConifg("BizForm");
            // A missing IsPublish key counts as published, so only a present value other than
            // "true" (case-insensitive) yields false.
            return !settings.ContainsKey("IsPublish") || settings["IsPublish"].ToLower() == "true";
        }

        /// <summary>
        /// 获取所有物理表
        /// </summary>
        /// <param name="bizForm"></param>
        /// <returns></returns>
        public static IDataTableInfo[] GetAllTables(this IBizFormInfo bizForm)
        {
            var queryDataSets = new System.Collections.Generic.List<IDataTableInfo>();
            foreach (RefMetadataObject obj in bizForm.RefMetadataObjects)
            {
                // References to other root object types are ignored, and names the engine cannot
                // resolve are dropped, so the array can be shorter than the reference list.
                if (obj.ObjectType != RootObjectType.DataTable)
                    continue;

                IDataTableInfo dataTableInfo = bizForm.Engine.GetObject<IDataTableInfo>(obj.MetadataObjectName);
                if (dataTableInfo != null)
                    queryDataSets.Add(dataTableInfo);
            }
            return queryDataSets.ToArray();
        }
    }
}
