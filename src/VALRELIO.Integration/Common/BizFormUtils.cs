/*
 * Converts metadata objects, business components or model tree nodes into collections of business
 * forms, then answers publish questions and gathers data tables across those forms. Each converter
 * builds a list without duplicates. The metadata path throws on any object that is not a form. The
 * tree-node path skips other node types and loads each form by full name through the metadata
 * engine. GetPublishPages combines the default page name from GetDefaultPageFullName with per-page
 * settings read from a BizFormPublishConifg built for the form. The table overloads chain from
 * tree nodes to forms to each form's own tables, merging the results without repeats, and no state
 * is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.Table;
using VALRELIO.Runtime.Metadata.ModelTree;
using VALRELIO.Runtime.Metadata.Model.BizComponent;

namespace VALRELIO.Integration.Common
{
    /// <summary>
    /// 业务表单集成工具类。
    /// </summary>
    [Serializable]
    public class BizFormUtils
    {
        #region 方法

        #region 转换为业务表单
        /// <summary>
        /// 转换为业务表单类型。
        /// </summary>
        /// <param name="bizComps">要转换为业务表单类型的业务组件集合。</param>
        /// <returns>业务表单类型的集合。</returns>
        /// <exception cref="System.Exception">抛出转换异常。</exception>
        public static IEnumerable<IBizFormInfo> ConvertToBizForm(IEnumerable<IBizComponentInfo> bizComps)
        {
            // Reuses the metadata-object path, so each component goes through the same type check,
            // and a component that is not a form makes the whole call throw.
            return InnerConvertToBizForm(bizComps);
        }

        /// <summary>
        /// 转换为业务表单类型。
        /// </summary>
        /// <param name="metadataObjects">要转换为业务表单类型的元数据集合。</param>
        /// <returns>业务表单类型的集合。</returns>
        /// <exception cref="System.Exception">抛出转换异常。</exception>
        public static IEnumerable<IBizFormInfo> ConvertToBizForm(IEnumerable<IRootMetadataObject> metadataObjects)
        {
            return InnerConvertToBizForm(metadataObjects);
        }

        /// <summary>
        /// 转换为业务表单类型。
        /// </summary>
        /// <param name="metadataObjects">要转换为业务表单类型的元数据集合。</param>
        /// <returns>业务表单类型的集合。</returns>
        /// <exception cref="System.Exception">抛出转换异常。</exception>
        private static IEnumerable<IBizFormInfo> InnerConvertToBizForm(IEnumerable<IRootMetadataObject> metadataObjects)
        {
            // Null or empty input yields an empty array rather than null, so callers can enumerate
            // the result directly.
            if (metadataObjects == null || metadataObjects.Count() == 0)
                return new IBizFormInfo[] { };

            List<IBizFormInfo> result = new List<IBizFormInfo>();

            foreach (var item in metadataObjects)
            {
                // Any object that is not a business form aborts the conversion with an exception
                // naming its FullName, and the partial list built so far is discarded.
                if (item.ObjectType == RootObjectType.BizForm)
                {
                    IBizFormInfo bizForm = item as IBizFormInfo;

                    // Repeats are skipped using the list's default equality, so the result keeps
                    // the first occurrence and the input order.
                    if (!result.Contains(item))
                    {
                        result.Add(bizForm);
                    }
                }
                else
                {
                    throw new Exception(string.Format("转化为业务表单类型失败。元数据[{0}]不是业务表单类型。", item.FullName));
                }
            }

            return result;
        }

        /// <summary>
        /// 转换为业务表单类型。
        /// </summary>
        /// <param name="modelTreeNodes">要转换为业务表单类型的节点集合。</param>
        /// <param name="engine">元数据引擎。</param>
        /// <returns>业务表单类型的集合。</returns>
        public static IEnumerable<IBizFormInfo> ConvertToBizForm(IEnumerable<IModelTreeNode> modelTreeNodes, IMetadataEngine engine)
        {
            if (modelTreeNodes == null || modelTreeNodes.Count() == 0)
                return new IBizFormInfo[] { };

            List<IBizFormInfo> result = new List<IBizFormInfo>();

            foreach (var item in modelTreeNodes)
            {
                // Nodes of any other type are skipped silently, unlike the metadata overload,
                // which throws on them.
                if (item.NodeType == "BizForm")
                {
                    // The node carries only a name, so the form itself is loaded from the engine
                    // by FullName; the engine must be non-null whenever any node is a business
                    // form.
                    IBizFormInfo bizForm = engine.GetObject<IBizFormInfo>(item.FullName);

                    if (!result.Contains(bizForm))
                    {
                        result.Add(bizForm);
                    }
                }
            }

            return result;
        }
        #endregion

        #region 发布检查
        /// <summary>
        /// 发布检查。判断指定的业务表单是否为已发布。
        /// </summary>
        /// <param name="bizForm">指定的业务表单。</param>
        /// <returns>若业务表单已发布返回true，否则返回false。</returns>
        public static bool IsPublish(IBizFormInfo bizForm)
        {
            return bizForm.IsPublish();
        }

        /// <summary>
        /// 发布检查。根据指定的业务表单集合，返回已发布的业务表单集合。
        /// </summary>
        /// <param name="bizForms">指定的业务表单集合。</param>
        /// <returns>已发布的业务表单集合。</returns>
        public static IEnumerable<IBizFormInfo> FilterPublishBizForm(IEnumerable<IBizFormInfo> bizForms)
        {
            if (bizForms == null || bizForms.Count() == 0)
                return new IBizFormInfo[] { };

            List<IBizFormInfo> result = new List<IBizFormInfo>();

            foreach (var item in bizForms)
            {
                // Keeps the input order and does not remove repeats.
                if (item.IsPublish())
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// 发布检查。获取指定业务表单已发布的页面集合。
        /// </summary>
        /// <param name="bizForm">指定的业务表单。</param>
        /// <returns>已发布的页面集合。</returns>
        public static IBizPageBaseInfo[] GetPublishPages(IBizFormInfo bizForm)
        {
            List<IBizPageBaseInfo> pages = new List<IBizPageBaseInfo>();

            string defaultPageFullName = GetDefaultPageFullName(bizForm);

            // Publish settings are looked up per page by full name; GetConifg gives a key/value
            // dictionary whose IsPublish entry is a text flag.
            var conifg = new BizFormPublishConifg(bizForm);

            foreach (var item in bizForm.Pages)
            {
                bool isPublish = false;

                var dic = conifg.GetConifg(item.FullName);

                // Custom pages and the default page are published unless configured otherwise,
                // while any other page needs an explicit flag. Example: a custom page with no
                // IsPublish entry is published, one set to "False" is not, and an ordinary page
                // with no entry is left out.
                if (item is IBizCustomPageInfo || item.FullName == defaultPageFullName)
                {
                    if (!dic.ContainsKey("IsPublish"))
                    {
                        isPublish = true;
                    }
                    else
                    {
                        // The value is lowercased before comparing, so "True" and "TRUE" both
                        // count as published, and any other text counts as not published.
                        isPublish = dic["IsPublish"].ToLower() == "true";
                    }
                }
                else
                {
                    isPublish = dic.ContainsKey("IsPublish") && dic["IsPublish"].ToLower() == "true";
                }

                if (isPublish)
                {
                    pages.Add(item);
                }
            }

            return pages.ToArray();
        }
        #endregion

        /// <summary>
        /// 获取业务表单默认页面全名。
        /// </summary>
        /// <param name="bizForm">业务表单类型。</param>
        /// <returns>返回业务表单默认页面全名。</returns>
        public static string GetDefaultPageFullName(IBizFormInfo bizForm)
        {
            // Stays empty when the form has no default activity or its activity is not a normal
            // one, so no default page name is available to GetPublishPages.
            string defaultPageFullName = string.Empty;

            if (bizForm.DefaultActivity != null && bizForm.DefaultActivity.ActivityType == BizActivityType.NormalActivity)
            {
                // For a normal activity, MetadataObjectName holds the page full name that
                // GetPublishPages compares with each page's FullName.
                defaultPageFullName = bizForm.DefaultActivity.MetadataObjectName;
            }

            return defaultPageFullName;
        }

        /// <summary>
        /// 获取业务表单包含的所有数据表。
        /// </summary>
        /// <param name="nodes">要操作的节点集合。</param>
        /// <param name="engine">元数据引擎。</param>
        /// <returns>业务表单包含的所有数据表集合。</returns>
        public static IDataTableInfo[] GetAllTables(IEnumerable<IModelTreeNode> nodes, IMetadataEngine engine)
        {
            // Resolves business form nodes through the engine first, so nodes of other types
            // contribute no tables.
            return GetAllTables(ConvertToBizForm(nodes, engine));
        }

        /// <summary>
        /// 获取业务表单包含的所有数据表。
        /// </summary>
        /// <param name="bizForms">要操作的业务表单集合</param>
        /// <returns>业务表单包含的所有数据表集合。</returns>
        public static IDataTableInfo[] GetAllTables(IEnumerable<IBizFormInfo> bizForms)
        {
            if (bizForms == null || bizForms.Count() == 0)
                return new IDataTableInfo[] { };

            List<IDataTableInfo> dataTables = new List<IDataTableInfo>();

            IDataTableInfo[] nodeTables;

            foreach (var item in bizForms)
            {
                // Each form supplies its own tables; a null or empty array adds nothing.
                nodeTables = GetAllTables(item);

                if (nodeTables != null && nodeTables.Length > 0)
                {
                    foreach (var table in nodeTables)
                    {
                        // A table shared by several forms is added once, in first-seen order,
                        // using the list's default equality.
                        if (!dataTables.Contains(table))
                        {
                            dataTables.Add(table);
                        }
                    }
                }
            }

            return dataTables.ToArray();
        }

        /// <summary>
        /// 获取业务表单包含的所有数据表。
        /// </summary>
        /// <param name="bizForm">业务表单</param>
        /// <returns>业务表单包含的所有数据表集合。</returns>
        public static IDataTableInfo[] GetAllTables(IBizFormInfo bizForm)
        {
            return bizForm.GetAllTables();
        }
        #endregion
    }
}
