/*
 * Publishes dynamic business components to the module tree by converting them into model tree
 * nodes and executing the upsert script that ModuleTreeFacade builds. It withdraws a component by
 * changing the status of its module tree row rather than deleting the row. Errors on either path
 * are wrapped with a message naming the operation.
 */
using System;

using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.ModelTree;

using VALRELIO.Services.Common.Entities;

using VALRELIO.Runtime.EntityService;
using VALRELIO.Runtime.EntityService.Query;
using VALRELIO.Runtime.EntityService.Conditions;
using VALRELIO.Runtime.Biz.Service;

using VALRELIO.Services.Common.Services;

using VALRELIO.Integration.Common;

namespace VALRELIO.Integration.DynamicBizComponent
{
    /// <summary>
    /// 动态业务组件使用的模块树集成外观。
    /// </summary>
    public class DBCModuleTreeFacade : ModuleTreeFacade
    {
        #region Constructors

        public DBCModuleTreeFacade(uint minID, uint maxID)
            : base(minID, maxID)
        {
            
        }

        #endregion

        #region Public Static Methods

        public static void Publish(IBizComponentInfo bizComp)
        {
            try
            {
                // The single component is wrapped in an array so the array-based script builder
                // can be reused, and ExecuteGSql runs the script at once.
                string script = GetPublishScript(new IBizComponentInfo[] { bizComp });
                ExecuteGSql(script);
            }
            catch (Exception ex)
            {
                throw new Exception("发布到模块树失败", ex);
            }
        }

        /// <summary>
        /// 撤消发布动态业务组件到模块树。
        /// </summary>
        /// <param name="bizComp"></param>
        public static void UndoPublish(IBizComponentInfo bizComp)
        {
            try
            {
                IModuleTreeService service = ServiceFactory.GetService<IModuleTreeService>();
                
                // Queries the module tree service's data source for the ModuleTree entity whose
                // FullCode equals the component's full name.
                IEntityQuery query = (IEntityQuery)QueryFactory.Create(typeof(ModuleTree), "default");
                query.AddCondition(Condition.Equal("FullCode", bizComp.FullName));

                ModuleTree moduleTree = EntityServiceUtils.SelectEntity<ModuleTree>(service.DataSourceName, query, null);
                // Writes Status 1, while the publish script writes F_STATUS = 0, so the row stays
                // in the table and a later publish upsert sets it back to 0.
                moduleTree.Status = 1;
                service.SaveChanges(moduleTree);
            }
            catch (Exception ex)
            {
                throw new Exception("撤消发布到模块树失败", ex);
            }
        }

        /// <summary>
        /// 生成模块树发布脚本。
        /// </summary>
        /// <param name="bizComponents"></param>
        /// <returns></returns>
        public static string GetPublishScript(IBizComponentInfo[] bizComponents)
        {
            // Null or empty input returns null, not an empty string; Publish always passes a
            // one-element array.
            if (bizComponents == null || bizComponents.Length == 0)
            {
                return null;
            }

            IModelTreeNode[] nodes = ModelTreeUtils.ConvertToModelTreeNode(bizComponents);

            // Resolves to the base class's IEnumerable<IModelTreeNode> overload.
            return GetPublishScript(nodes);
        }

        #endregion
    }
}
