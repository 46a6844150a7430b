/*
 * Reads a form's publish settings from its extension data, where each section is one item whose
 * value holds ";"-separated "key=value" pairs. Each call parses the section again into a new
 * dictionary, so nothing is cached apart from the form reference.
 */
using System;
using System.Collections.Generic;

using VALRELIO.Runtime.Metadata.Model.BizForm;

namespace VALRELIO.Integration.Common
{
    /// <summary>
    /// 业务表单发布配置。配置保存在业务表单的扩展数据中：节 S 对应扩展数据项“PublishConfig:S”，
    /// 其值为以“;”分隔的“key=value”。业务表单本身的节名为“BizForm”，页面的节名为页面全名。
    /// </summary>
    public class BizFormPublishConifg
    {
        /// <summary>
        /// Its ExtData is read on every call, so changes made after construction show up in later
        /// calls.
        /// </summary>
        private readonly IBizFormInfo _bizForm;

        /// <summary>
        /// 业务表单发布配置。
        /// </summary>
        /// <param name="bizForm">业务表单。</param>
        public BizFormPublishConifg(IBizFormInfo bizForm)
        {
            _bizForm = bizForm;
        }

        /// <summary>
        /// 获取指定节的发布配置。
        /// </summary>
        /// <param name="name">节名称。</param>
        /// <returns>节的配置项；节不存在时返回空字典。</returns>
        public IDictionary<string, string> GetConifg(string name)
        {
            Dictionary<string, string> conifg = new Dictionary<string, string>();
            string key = "PublishConfig:" + name;
            // A missing section yields an empty dictionary, never null.
            if (!_bizForm.ExtData.HasExtendData(key))
            {
                return conifg;
            }

            // Empty entries are dropped, so "IsPublish=true;;Menu = x" gives two items.
            foreach (string item in _bizForm.ExtData.GetValue(key).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = item.IndexOf('=');
                // Items with no "=", or with "=" as the first character and so an empty key, are
                // skipped.
                if (index > 0)
                {
                    // Only the first "=" splits, so "a = b=c" gives key "a" and value "b=c"; a
                    // repeated key keeps its last value.
                    conifg[item.Substring(0, index).Trim()] = item.Substring(index + 1).Trim();
                }
            }

            return conifg;
        }
    }
}
