/*
 * Writes dynamic business components into VALRELIO_DYNAMIC_BIZ_COMPONENT as GSql script, storing
 * each component's serialized XML under its full name. GetInitScript writes a table header and
 * then one replace step per component; GetPublishScript appends that step to a builder the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.Text;

using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Engine.Serialization;

namespace VALRELIO.Integration.DynamicBizComponent
{
    public class DBCFacade
    {
        /// <summary>
        /// 生成动态业务组件初始化脚本。
        /// </summary>
        /// <param name="bizComponents"></param>
        /// <returns></returns>
        public static string GetInitScript(IEnumerable<IBizComponentInfo> bizComponents)
        {
            StringBuilder builder = new StringBuilder();
            Common.IntegrationBase.CreateScriptHeader(builder, "VALRELIO_DYNAMIC_BIZ_COMPONENT");

            foreach (IBizComponentInfo bizComponent in bizComponents)
            {
                GetPublishScript(builder, bizComponent);
            }

            return builder.ToString();
        }

        public static void GetPublishScript(StringBuilder builder, IBizComponentInfo bizComponent)
        {
            // The whole component is stored as serialized XML text in F_METADATA_CONTENT.
            string xml = MetadataSerializer.Instance.SerializeObject(bizComponent);
            string objectType = bizComponent.ObjectType.ToString();
            string catalog = string.Empty;

            // Deleting by full name before inserting means a rerun replaces the component's row
            // instead of adding a second one. Single quotes are doubled so that names containing
            // them stay inside the literal.
            builder.AppendLine(string.Format("DELETE FROM VALRELIO_DYNAMIC_BIZ_COMPONENT WHERE F_METADATA_NAME = '{0}';", bizComponent.FullName.Replace("'", "''")));
            builder.AppendLine("--$$$VALRELIO_LONG_TEXT_BEGIN$$$");
            // The new row takes the database's now() as its update time and state 1; the INSERT
            // sits between the begin and end marker comment lines.
            builder.AppendLine(string.Format("INSERT INTO VALRELIO_DYNAMIC_BIZ_COMPONENT(F_METADATA_NAME, F_METADATA_CONTENT, F_ROOT_METADATA_TYPE, F_CATALOG, F_UPDATE_TIME, F_STATE) VALUES(N'{0}', N'{1}', N'{2}', N'{3}', now(), 1)", bizComponent.FullName.Replace("'", "''"), xml.Replace("'", "''"), objectType.Replace("'", "''"), catalog));
            builder.AppendLine("--$$$VALRELIO_LONG_TEXT_END$$$");
        }
    }
}
