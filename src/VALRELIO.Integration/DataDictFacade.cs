/*
 * Publishes data dictionary metadata to a remote dictionary service, generates GSql scripts for
 * it, and finds the dictionaries used by a business form's entities. Every path first converts
 * IDataDictInfo into StudioDictionary objects. Items are nested recursively, and aliases and
 * descriptions are merged per culture into MultiLangInfo entries. Publish and the remote reads use
 * WebServiceUrl from the base class, while GetInitScript passes MinID and MaxID to
 * DictionaryFactory. Which of these values is set depends on the constructor or GetService
 * overload used. Conversion writes completed aliases back onto the metadata objects it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALRELIO.Runtime.Ioc;
using VALRELIO.Runtime.Ioc.Dictionary;
using VALRELIO.Integration.Common;
using VALRELIO.Integration.Interface;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.ModelTree;
using VALRELIO.Runtime.Metadata.Model.DataDict;
using VALRELIO.Runtime.Ioc.Dictionary.DTO;
using VALRELIO.Runtime.Ioc.Dictionary.Model;
using VALRELIO.Services.Dictionary;

namespace VALRELIO.Integration
{
    /// <summary>
    /// 数据字典服务集成业务外观实现类。
    /// </summary>
    [Serializable]
    public class DataDictFacade : IntegrationBase, IDataDictService, IDataDictPublishService, IDataDictScriptService
    {
        #region 构造
        /// <summary>
        /// 数据字典服务集成业务外观实现类。
        /// </summary>
        /// <param name="address">WebService的地址。</param>
        /// <param name="port">WebService的端口。</param>
        /// <param name="minID">要生成脚本序列ID的最小范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <param name="maxID">要生成脚本序列ID的最大范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        public DataDictFacade(string address, uint port, uint minID, uint maxID)
            : base(address, port, minID, maxID)
        {
        }

        /// <summary>
        /// 数据字典服务集成业务外观实现类。
        /// </summary>
        /// <param name="address">WebService的地址。</param>
        /// <param name="port">WebService的端口。</param>
        public DataDictFacade(string address, uint port)
            : base(address, port)
        {
        }

        /// <summary>
        /// 数据字典服务集成业务外观实现类。
        /// </summary>
        /// <param name="minID">要生成脚本序列ID的最小范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <param name="maxID">要生成脚本序列ID的最大范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        public DataDictFacade(uint minID, uint maxID)
            : base(minID, maxID)
        { 
        }

        /// <summary>
        /// 获取数据字典服务集成业务外观实现类对象。
        /// </summary>
        /// <param name="address">WebService的地址。</param>
        /// <param name="port">WebService的端口。</param>
        /// <param name="minID">要生成脚本序列ID的最小范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <param name="maxID">要生成脚本序列ID的最大范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <returns>返回数据字典服务集成业务外观实现类对象。</returns>
        public static IDataDictService GetService(string address, uint port, uint minID, uint maxID)
        {
            // Each GetService overload returns the facade typed as the one interface that matches
            // the settings it was given.
            return new DataDictFacade(address, port, minID, maxID);
        }

        /// <summary>
        /// 获取数据字典服务集成业务外观实现类对象。
        /// </summary>
        /// <param name="address">WebService的地址。</param>
        /// <param name="port">WebService的端口。</param>
        /// <returns>返回数据字典服务集成业务外观实现类对象。</returns>
        public static IDataDictPublishService GetService(string address, uint port)
        {
            return new DataDictFacade(address, port);
        }

        /// <summary>
        /// 获取数据字典服务集成业务外观实现类对象。
        /// </summary>
        /// <param name="minID">要生成脚本序列ID的最小范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <param name="maxID">要生成脚本序列ID的最大范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <returns>返回数据字典服务集成业务外观实现类对象。</returns>
        public static IDataDictScriptService GetService(uint minID, uint maxID)
        { 
            return new DataDictFacade(minID, maxID);
        }
        #endregion

        #region 发布
        /// <summary>
        /// 发布数据字典服务。
        /// </summary>
        /// <param name="dataDict">要发布的单个数据字典</param>
        public void Publish(IDataDictInfo dataDict)
        {
            // A null dictionary is ignored rather than reported.
            if (dataDict == null)
                return;

            var data = ConvertToDataDict(dataDict);

            // Sends one converted dictionary to the remote service at WebServiceUrl.
            RemoteDictionaryFactory.AddDictionary(base.WebServiceUrl, data);
        }

        /// <summary>
        /// 发布数据字典服务。
        /// </summary>
        /// <param name="dataDicts">要发布的数据字典集合。</param>
        public void Publish(IEnumerable<IDataDictInfo> dataDicts)
        {
            if (dataDicts == null || dataDicts.Count() == 0)
                return;

            // Dictionaries are sent one call at a time, so an exception stops the loop and later
            // dictionaries are not sent.
            foreach (IDataDictInfo item in dataDicts)
            {
                RemoteDictionaryFactory.AddDictionary(base.WebServiceUrl, ConvertToDataDict(item));
            }
        }
        #endregion
        #region 生成脚本
        /// <summary>
        /// 创建单个数据字典的GSql脚本。
        /// </summary>
        /// <param name="dataDict">数据字典的元数据对象。</param>
        /// <returns>创建的单个数据字典对应的GSql脚本。</returns>
        public string GetInitScript(IDataDictInfo dataDict)
        {
            // A null dictionary yields an empty script.
            if (dataDict == null)
                return string.Empty;
            var data = ConvertToDataDict(dataDict);

            // MinID and MaxID are cast to int for the script generator; on a facade built without
            // an ID range both are 0.
            return DictionaryFactory.GetDictionaryGsql(new List<StudioDictionary>() { data }, (int)MinID, (int)MaxID);
        }

        /// <summary>
        /// 创建多个数据字典的GSql脚本。
        /// </summary>
        /// <param name="dataDicts">数据字典集合。</param>
        /// <returns>创建的多个数据字典对应的GSql脚本。</returns>
        public string GetInitScript(IEnumerable<IDataDictInfo> dataDicts)
        {
            if (dataDicts == null || dataDicts.Count() == 0)
                return string.Empty;
            var data = ConvertToDataDict(dataDicts);
            return DictionaryFactory.GetDictionaryGsql(data, (int)MinID, (int)MaxID);
        }

        /// <summary>
        /// 创建多个数据字典的发布GSql脚本。
        /// </summary>
        /// <param name="dataDicts">数据字典集合。</param>
        /// <returns>创建的多个数据字典对应的发布GSql脚本。</returns>
        public static string GetPublishScript(IEnumerable<IDataDictInfo> dataDicts)
        {
            if (dataDicts == null || dataDicts.Count() == 0)
                return string.Empty;
            var data = ConvertToDataDict(dataDicts);
            // Static because the publish script takes no ID range.
            return DictionaryFactory.GetPublishDictionaryGsql(data);
        }
        #endregion
        #region 转换

        /// <summary>
        /// 转换为数据字典类型。
        /// </summary>
        /// <param name="metadataObjects">要转换为数据字典类型的元数据集合。</param>
        /// <returns>数据字典类型的集合。</returns>
        /// <exception cref="System.Exception">抛出转换异常。</exception>
        public static IEnumerable<IDataDictInfo> ConvertToDataDict(IEnumerable<IRootMetadataObject> metadataObjects)
        {
            if (metadataObjects == null || metadataObjects.Count() == 0)
                return new IDataDictInfo[] { };

            List<IDataDictInfo> result = new List<IDataDictInfo>();

            foreach (var item in metadataObjects)
            {
                // Same rules as the business form converter: an object that is not a dictionary
                // throws, repeats are dropped and the input order is kept.
                if (item.ObjectType == RootObjectType.DataDict)
                {
                    IDataDictInfo data = item as IDataDictInfo;
                    if (!result.Contains(item))
                    {
                        result.Add(data);
                    }
                }
                else
                {
                    throw new Exception(string.Format("转化为数据字典类型失败。元数据[{0}]不是数据字典类型。", item.FullName));
                }
            }

            return result;
        }

        /// <summary>
        /// 转换为数据字典类型。
        /// </summary>
        /// <param name="modelTreeNodes">要转换为数据字典类型的节点集合。</param>
        /// <param name="engine">元数据引擎。</param>
        /// <returns>数据字典类型的集合。</returns>
        public static IEnumerable<IDataDictInfo> ConvertToDataDict(IEnumerable<IModelTreeNode> modelTreeNodes, IMetadataEngine engine)
        {
            if (modelTreeNodes == null || modelTreeNodes.Count() == 0)
                return new IDataDictInfo[] { };

            List<IDataDictInfo> result = new List<IDataDictInfo>();

            foreach (var item in modelTreeNodes)
            {
                // Nodes of other types are skipped, and matching ones are loaded from the engine
                // by full name.
                if (item.NodeType == "DataDict")
                {
                    IDataDictInfo data = engine.GetObject<IDataDictInfo>(item.FullName);
                    if (!result.Contains(data))
                    {
                        result.Add(data);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts each dictionary in order without removing repeats.
        /// </summary>
        private static List<StudioDictionary> ConvertToDataDict(IEnumerable<IDataDictInfo> dataDicts)
        {
            List<StudioDictionary> result = new List<StudioDictionary>();
            foreach (var item in dataDicts)
            {
                result.Add(ConvertToDataDict(item));
            }
            return result;
        }

        private static StudioDictionary ConvertToDataDict(IDataDictInfo data)
        {
            StudioDictionary sd = new StudioDictionary();
            // FullName serves as both the GUID key and the alias key, so the remote dictionary is
            // identified by its metadata full name.
            sd.DictGuidKey = data.FullName;
            sd.DomainName = "Studio";
            sd.DictAliaskey = data.FullName;
            sd.DictKeyType = 2;
            sd.DictValueType = 2;
            sd.CatgGuid = data.Category;
            // Fills a blank alias for the current culture with the dictionary's Name and stores
            // the result back on the metadata object before converting it.
            data.Alias = CompletionMultilingualField(data.Alias, data.Name, null);
            sd.MultiLangProperties = ConvertToMultilangInfo(data.Alias, data.Description);

            // Items are converted recursively, with the dictionary's full name as the GUID prefix.
            sd.AllRootDataItem = ConvertToDataDictItem(data.Items, data.FullName);
            return sd;
        }

        private static List<MultiLangInfo> ConvertToMultilangInfo(IMultilingualField alias, IMultilingualField desc)
        { 
            // Entries are keyed by culture name, so an alias and a description in the same culture
            // end up in one MultiLangInfo.
            Dictionary<string, MultiLangInfo> dic = new Dictionary<string,MultiLangInfo>();
            MultiLangInfo mlInfo;
            foreach (var item in alias)
            {
                mlInfo = new MultiLangInfo();
                mlInfo.LangName = item.Key.Name;
                mlInfo.Value = item.Value;
                // Add throws if the alias yields the same culture name twice.
                dic.Add(mlInfo.LangName, mlInfo);
            }

            foreach (var item in desc)
            {
                // Example: alias {en-US: "Status"} and description {en-US: "Order state", fr-FR:
                // "État"} give an en-US entry with both Value and Desc, and an fr-FR entry with
                // only Desc.
                if (dic.ContainsKey(item.Key.Name))
                {
                    dic[item.Key.Name].Desc = item.Value;
                }
                else 
                {
                    mlInfo = new MultiLangInfo();
                    mlInfo.LangName = item.Key.Name;
                    mlInfo.Desc = item.Value;
                    dic.Add(mlInfo.LangName, mlInfo);
                }
            }

            return dic.Values.ToList();
        }

        private static List<StudioDataItem> ConvertToDataDictItem(IEnumerable<IDataDictItemInfo> dataDictItems, string dataDictFullName)
        {
            List<StudioDataItem> result = new List<StudioDataItem>();

            StudioDataItem item;
            foreach (var c in dataDictItems)
            {
                item = new StudioDataItem();
                // Child items also use the dictionary full name, not their parent's GUID, as the
                // prefix. Example: dictionary "Sales.OrderStatus" with item "Open" gives
                // "Sales.OrderStatus.Open" at any depth.
                item.DictItemGuid = dataDictFullName + "." + c.Name;
                item.ItemKey = c.Name;
                // The item's alias is completed with its Name for the current culture and written
                // back to the item.
                c.Alias = CompletionMultilingualField(c.Alias, c.Name , null);
                item.MultiLangProperties = ConvertToMultilangInfo(c.Alias, c.Description);
                // AllRootSubDataItem is assigned only when the item has children, so a leaf item
                // keeps whatever default StudioDataItem gives it.
                if (c.Children.Count > 0)
                {
                    item.AllRootSubDataItem = ConvertToDataDictItem(c.Children, dataDictFullName);
                }

                result.Add(item);
            }
            return result;
        }
        #endregion

        #region 获取
        /// <summary>
        /// 获取数据字典根树节点。
        /// </summary>
        /// <returns>返回数据字典根树节点。</returns>
        public List<IDictionaryModuleTree> GetAllDataDicts()
        {
            // Reads the root category tree from the remote service, so it needs a facade built
            // with an address.
            return RemoteDictionaryFactory.GetAllRootCategory(base.WebServiceUrl);
        }

        /// <summary>
        /// 获取数据字典。
        /// </summary>
        /// <param name="dataDictFullName">数路字典全名。</param>
        /// <returns>返回数据字典。</returns>
        public IDictionary GetDataDict(string dataDictFullName)
        {
            // Fetches one dictionary by full name from the remote service.
            return RemoteDictionaryFactory.GetDictionary(base.WebServiceUrl, dataDictFullName);
        }
        #endregion

        #region 搜索
        /// <summary>
        /// 搜索数据字典。
        /// </summary>
        /// <param name="bizFormNodes">业务表单节点集合。</param>
        /// <param name="engine">元数据引擎。</param>
        /// <returns>返回搜索到的数据字典集合。</returns>
        public static List<IDataDictInfo> FindAllDataDicts(IEnumerable<IModelTreeNode> bizFormNodes, IMetadataEngine engine)
        {
            List<IDataDictInfo> result = new List<IDataDictInfo>();

            IBizFormInfo bizFormInfo;
            List<IDataDictInfo> dicts;
            // 查找每个业务表单中包含的视图有关的所有数据字典，并添加至搜索结果中。
            foreach (var item in bizFormNodes)
            {
                // Node types are not checked: each node is loaded as a business form by FullName,
                // so the caller must pass only form nodes.
                bizFormInfo = engine.GetObject<IBizFormInfo>(item.FullName);
                dicts = FindAllDataDicts(bizFormInfo, engine);
                foreach (var dict in dicts)
                {
                    // A dictionary used by several forms is added once, in first-seen order.
                    if (!result.Contains(dict))
                    {
                        result.Add(dict);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 搜索数据字典。
        /// </summary>
        /// <param name="bizForm">业务表单对象。</param>
        /// <param name="engine">元数据引擎。</param>
        /// <returns>返回搜索到的数据字典集合。</returns>
        public static List<IDataDictInfo> FindAllDataDicts(IBizFormInfo bizForm, IMetadataEngine engine)
        {
            List<IDataDictInfo> result = new List<IDataDictInfo>();

            IEntityInfo entity;
            string dataDictFullName;
            IDataDictInfo dataDict;
            // 查找业务表单引用的实体包含的数据字典属性。
            foreach (var item in bizForm.RefMetadataObjects)
            {
                // Only references to entities are inspected, and a reference whose Target is not
                // an IEntityInfo is skipped.
                if (item.ObjectType == RootObjectType.Entity)
                {
                    entity = item.Target as IEntityInfo;
                    if (entity != null)
                    {
                        foreach (IPropertyInfo p in entity.Properties)
                        {
                            // Only properties of the data-dictionary type point at a dictionary.
                            if (p.DataType.BasicType == BasicDataType.DataDictType)
                            {
                                dataDictFullName = GetDataDictFullName(p.DataType.FullTypeName);
                                dataDict = engine.GetObject<IDataDictInfo>(dataDictFullName);
                                // A name that the engine does not resolve gives null and is
                                // skipped, and repeats within the form are dropped.
                                if (dataDict != null && !result.Contains(dataDict))
                                {
                                    result.Add(dataDict);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 转换普通属性的全类型名称获取对应的数据字典的全名。
        /// </summary>
        /// <param name="fullTypeName">属性的全类型名称。</param>
        /// <returns>返回数据字典的全名。</returns>
        private static string GetDataDictFullName(string fullTypeName)
        {
            // The dictionary full name is the part before the first '#'. Example:
            // "Sales.OrderStatus#Value" gives "Sales.OrderStatus", while a type name without '#'
            // gives an empty string that is still passed to the engine.
            if (fullTypeName.Contains('#'))
            {
                return fullTypeName.Split('#')[0];
            }

            return string.Empty;
        }
        #endregion
    }
}
