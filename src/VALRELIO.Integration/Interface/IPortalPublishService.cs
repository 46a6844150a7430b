using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Model.BizForm;

namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 门户系统集成发布接口
    /// </summary>
    public interface IPortalPublishService
    {
        /// <summary>
        /// 将业务构件发布到门户系统
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        void Publish(IBizFormInfo bizForm, bool isPublishPortalMenu);

        /// <summary>
        /// 将业务构件发布到门户系统
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        void Publish(IEnumerable<IBizFormInfo> bizForms, bool isPublishPortalMenu);
    }
}
