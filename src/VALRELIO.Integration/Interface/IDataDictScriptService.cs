using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Model.DataDict;

namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 获取数据字典的初始数据脚本方法
    /// </summary>
    public interface IDataDictScriptService
    {
        /// <summary>
        /// 获取发布数据字典GSQL脚本
        /// </summary>
        /// <param name="dataDict">数据字典。</param>
        /// <returns>一组GSQL脚本。</returns>
        string GetInitScript(IDataDictInfo dataDict);
        
        /// <summary>
        /// 获取发布数据字典GSQL脚本
        /// </summary>
        /// <param name="dataDicts">数据字典对象集合。</param>
        /// <returns>一组GSQL脚本。</returns>
        string GetInitScript(IEnumerable<IDataDictInfo> dataDicts);
    }
}
