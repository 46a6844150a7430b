using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.Entity;
using System.Collections.Generic;
namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 集成发布接口
    /// </summary>
    public interface IAuthPublishService
    {
        /// <summary>
        /// 将业务构件发布到权限系统
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <param name="engine">元数据引擎</param>
        void Publish(IBizFormInfo bizForm, IMetadataEngine engine);

        /// <summary>
        /// 将业务构件发布到权限系统
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="engine">元数据引擎</param>
        void Publish(IEnumerable<IBizFormInfo> bizForms, IMetadataEngine engine);

        /// <summary>
        /// 将业务构件发布到权限系统
        /// </summary>
        /// <param name="bizComp">业务构件元数据对象</param>
        /// <param name="masterEntity">主实体</param>
        /// <param name="engine">元数据引擎</param>
        void Publish(IBizComponentInfo bizComp, IPersistentEntityInfo masterEntity, IMetadataEngine engine);
    }
}
