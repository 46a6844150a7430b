using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using System.Collections.Generic;

namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 集成脚本接口
    /// </summary>
    public interface IAuthScriptService
    {
        /// <summary>
        /// 获取一组业务构件发布脚本
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="engine">元数据引擎</param>
        /// <returns>GSQL脚本。</returns>
        string GetInitScript(IEnumerable<IBizFormInfo> bizForms, IMetadataEngine engine);
    }
}
