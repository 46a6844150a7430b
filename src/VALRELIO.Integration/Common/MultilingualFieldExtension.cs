/*
 * Fills the gaps in a multilingual field so that every listed culture has a value, using the
 * metadata name as the fallback.
 */
using System;

using VALRELIO.Runtime.Metadata.Model;
using System.Globalization;


namespace VALRELIO.Integration.Common
{
    /// <summary>
    /// 多语言字段扩展类。
    /// </summary>
    public static class MultilingualFieldExtension
    {
        /// <summary>
        /// 补齐多语言字段（主要将空字符串的值替换为元数据的名称）。
        /// </summary>
        /// <param name="source">配置的多语言字段。</param>
        /// <param name="defaultName">元数据的名称。</param>
        /// <param name="supportCultures">系统支持的语言集合</param>
        /// <returns>返回补齐默认语言后的多语言字段。</returns>
        public static IMultilingualField CompletionMultilingualField(this IMultilingualField source, string defaultName, CultureInfo[] supportCultures)
        {
            if (string.IsNullOrWhiteSpace(defaultName))
                throw new ArgumentNullException("defaultName", "默认名称不能为空。");

            // When no cultures are given, only the current thread culture is filled.
            if (supportCultures == null || supportCultures.Length == 0)
            {
                supportCultures = new CultureInfo[] { CultureInfo.CurrentCulture };
            }

            // A non-null source is changed in place and returned, while a null one is replaced by
            // a new MultilingualField.
            IMultilingualField result = source ?? new MultilingualField();

            foreach (CultureInfo cult in supportCultures)
            {
                // Example: with cultures en-US and fr-FR, a source holding en-US "Status" and a
                // blank fr-FR, and defaultName "OrderStatus", only fr-FR is set to "OrderStatus".
                if (string.IsNullOrWhiteSpace(result.GetValue(cult)))
                {
                    result.SetValue(cult, defaultName);
                }
            }

            return result;
        }
    }
}
