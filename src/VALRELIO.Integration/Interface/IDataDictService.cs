using System.Collections.Generic;
using VALRELIO.Runtime.Ioc.Dictionary.Model;

namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 数据字典集成服务接口，包含发布、生成脚本和获取。
    /// </summary>
    public interface IDataDictService : IDataDictPublishService, IDataDictScriptService
    {
        /// <summary>
        /// 获取数据字典根树节点。
        /// </summary>
        /// <returns>返回数据字典根树节点。</returns>
        List<IDictionaryModuleTree> GetAllDataDicts();

        /// <summary>
        /// 获取数据字典。
        /// </summary>
        /// <param name="dataDictFullName">数据字典全名。</param>
        /// <returns>返回数据字典。</returns>
        IDictionary GetDataDict(string dataDictFullName);
    }
}
