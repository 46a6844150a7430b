using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.ModelTree;
namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 获取模块树节点的初始数据脚本
    /// </summary>
    public interface IModuleTreeScriptService
    {
        /// <summary>
        /// 获取发布模块树节点GSQL脚本
        /// </summary>
        /// <param name="modelTree">模块树对象。</param>
        /// <returns>一组GSQL脚本。</returns>
        string GetInitScript(IModelTree modelTree);

        /// <summary>
        /// 获取发布模块树节点GSQL脚本
        /// </summary>
        /// <param name="nodes">模块树节点集合对象。</param>
        /// <returns>一组GSQL脚本。</returns>
        string GetInitScript(IEnumerable<IModelTreeNode> nodes);
    }
}
