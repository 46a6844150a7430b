using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.ModelTree;

namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 模块树集成发布接口
    /// </summary>
    public interface IModuleTreePublishService
    {
        /// <summary>
        /// 将模块树对象发布到开发工具的命名服务器
        /// </summary>
        /// <param name="nodes">模块树节点对象</param>
        void Publish(IEnumerable<IModelTreeNode> nodes);

        /// <summary>
        /// 将模块树对象及其子节点发布到开发工具的命名服务器
        /// </summary>
        /// <param name="nodes">模块树节点对象</param>
        void PublishIncludeChildren(IEnumerable<IModelTreeNode> nodes);
    }
}
