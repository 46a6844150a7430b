using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Model.DataDict;

namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 数据字典集成发布接口
    /// </summary>
    public interface IDataDictPublishService
    {
        /// <summary>
        /// 将数据字典发布到开发工具的命名服务器
        /// </summary>
        /// <param name="dataDict">数据字典对象</param>
        void Publish(IDataDictInfo dataDict);
        
        /// <summary>
        /// 将数据字典发布到开发工具的命名服务器
        /// </summary>
        /// <param name="dataDicts">数据字典对象集合</param>
        void Publish(IEnumerable<IDataDictInfo> dataDicts);
    }

}
