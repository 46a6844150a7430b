using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Model.BizForm;

namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 集成脚本接口
    /// </summary>
    public interface IPortalScriptService
    {
        /// <summary>
        /// 获取业务构件初始数据GSQL脚本
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        /// <returns>脚本</returns>
        string GetInitScript(IBizFormInfo bizForm, bool isPublishPortalMenu);

        /// <summary>
        /// 获取业务构件初始数据GSQL脚本
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        /// <returns>脚本</returns>
        string GetInitScript(IEnumerable<IBizFormInfo> bizForms, bool isPublishPortalMenu);
    }
}
