/*
 * Base for integration services that hold a web service URL and an ID range for generated scripts.
 * It also provides static helpers that build URLs, SQL script headers and comments, fill
 * multilingual fields and run GSql in a transaction. Each constructor validates and stores only
 * what it receives: the URL from address and port, the ID range from minID and maxID, or both.
 * Derived classes read the stored values through the protected MinID, MaxID and WebServiceUrl
 * properties. A value that the chosen constructor did not set stays at its default.
 */
using System;
using System.Text;

using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.DataService;
using System.Globalization;

namespace VALRELIO.Integration.Common
{
    /// <summary>
    /// 集成服务类的基类。
    /// </summary>
    [Serializable]
    public class IntegrationBase
    {
        #region 属性
        /// <summary>
        /// Range for generated sequence IDs; both values stay 0 when the address-only constructor
        /// is used.
        /// </summary>
        private uint _minID;
        private uint _maxID;

        /// <summary>
        /// Built once by CombineUrl in the constructor; stays null when only the ID range is given.
        /// </summary>
        private string _webServiceUrl;

        /// <summary>
        /// 获取集成服务的最小范围ID。
        /// </summary>
        protected uint MinID
        {
            get { return _minID; }
        }

        /// <summary>
        /// 获取集成服务的最大范围ID。
        /// </summary>
        protected uint MaxID
        {
            get { return _maxID; }
        }

        /// <summary>
        /// 获取集成服务的WebService访问地址。
        /// </summary>
        protected string WebServiceUrl
        {
            get { return _webServiceUrl; }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="address">WebService的地址。</param>
        /// <param name="port">WebService的端口。</param>
        /// <param name="minID">要生成脚本序列ID的最小范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <param name="maxID">要生成脚本序列ID的最大范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        protected IntegrationBase(string address, uint port, uint minID, uint maxID)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new ArgumentNullException("address", "Web服务地址不能为空。");
            // Example: minID 1000 with maxID 2000 is accepted, maxID 0 is rejected here, and minID
            // 2000 with maxID 2000 fails the next check because minID must be strictly below
            // maxID.
            if (maxID == 0)
                throw new ArgumentNullException("maxID", "生成脚本序列ID最大范围值不能为0。");
            if (minID >= maxID)
                throw new ArgumentOutOfRangeException("maxID", "生成脚本序列ID最大范围值不能小于或等于最小范围值。");

            this._minID = minID;
            this._maxID = maxID;

            // The address has already been checked for blank text, so CombineUrl never returns an
            // empty string here.
            this._webServiceUrl = CombineUrl(address, port);
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="address">WebService的地址。</param>
        /// <param name="port">WebService的端口。</param>
        protected IntegrationBase(string address, uint port)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new ArgumentNullException("address", "Web服务地址不能为空。");

            this._webServiceUrl = CombineUrl(address, port);
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="minID">要生成脚本序列ID的最小范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        /// <param name="maxID">要生成脚本序列ID的最大范围值，服务端给发布的脚本中的序列ID设置一定范围值，防止与开发环境中的ID冲突，在执行生成发布脚本方法后，此参数不指定。</param>
        protected IntegrationBase(uint minID, uint maxID)
        {
            // Same range rules as the full constructor, but WebServiceUrl stays null, so members
            // that call the web service get no address.
            if (maxID == 0)
                throw new ArgumentNullException("maxID", "生成脚本序列ID最大范围值不能为0。");
            if (minID >= maxID)
                throw new ArgumentOutOfRangeException("maxID", "生成脚本序列ID最大范围值不能小于或等于最小范围值。");

            this._minID = minID;
            this._maxID = maxID;
        }
        #endregion

        #region 方法

        #region 业务方法
        /// <summary>
        /// 组合URL地址。
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="port">端口</param>
        /// <returns>返回组合后的URL地址。</returns>
        public static string CombineUrl(string address, uint port)
        {
            if (string.IsNullOrWhiteSpace(address))
                return string.Empty;

            string strUrl = address;
            if (address.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase))
            {
                strUrl = "http" + address.Substring("http".Length);
            }
            else if (address.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
            {
                strUrl = "https" + address.Substring("https".Length);
            }
            else
            {
                strUrl = "http://" + address;
            }

            // Port 0 means no port is appended, which leaves the scheme's default port.
            if (port != 0)
                strUrl += ":" + port;

            return strUrl;
        }

        /// <summary>
        /// 创建SQL脚本头。
        /// </summary>
        /// <param name="builder">用于创建脚本的StringBuilder。</param>
        /// <param name="tableName">脚本对应的表名称。</param>
        public static void CreateScriptHeader(StringBuilder builder, string tableName)
        {
            builder.AppendLine(CreateScriptHeader(tableName));
        }

        /// <summary>
        /// 创建SQL脚本头。
        /// </summary>
        /// <param name="tableName">脚本对应的表名称。</param>
        /// <returns>返回创建的脚本。</returns>
        public static string CreateScriptHeader(string tableName)
        {
            // Uses local time from DateTime.Now in yyyy/MM/dd HH:mm:ss form, so two calls for the
            // same table can produce different headers.
            return string.Format("/****** Object:  Table [dbo].[{0}]    Script Date: {1} ******/", tableName, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
        }

        /// <summary>
        /// 创建SQL脚本注释。
        /// </summary>
        /// <param name="builder">用于创建脚本的StringBuilder。</param>
        /// <param name="comment">脚本的注释内容。</param>
        public static void CreateScriptComment(StringBuilder builder, string comment)
        {
            builder.AppendLine(CreateScriptComment(comment));
        }

        /// <summary>
        /// 创建SQL脚本注释。
        /// </summary>
        /// <param name="comment">脚本的注释内容。</param>
        /// <returns>返回创建的脚本。</returns>
        public static string CreateScriptComment(string comment)
        {
            // The leading dashes make the line a SQL single-line comment; the text is framed by 20
            // dashes on each side.
            return string.Format("--------------------{0}--------------------", comment);
        }

        /// <summary>
        /// 集成处理多语言字段。
        /// </summary>
        /// <param name="source">配置的多语言字段。</param>
        /// <param name="defaultName">元数据的名称。</param>
        /// <param name="supportCultures">系统支持的语言集合</param>
        /// <returns>返回补齐默认语言后的多语言字段。</returns>
        public static IMultilingualField CompletionMultilingualField(IMultilingualField source, string defaultName, CultureInfo[] supportCultures)
        {
            // Delegates to the MultilingualFieldExtension method, which fills blank culture values
            // with defaultName.
            return source.CompletionMultilingualField(defaultName, supportCultures);
        }

        /// <summary>
        /// 执行GSql脚本。
        /// </summary>
        /// <param name="gsql">要执行的GSql脚本。</param>
        public static void ExecuteGSql(string gsql)
        {
            // Uses the data access registered as "default"; the using block disposes it after the
            // commit or the rollback.
            using (var access = GSqlDataAccessFactory.GetDataAccess("default"))
            {
                try
                {
                    // Open, begin, execute and commit must run in this order, and an exception
                    // from any of them goes to the catch, which rolls the transaction back.
                    access.OpenDatabase();
                    access.BeginTrans();
                    access.ExecuteNonQuery(gsql);
                    access.Commit();
                }
                catch (Exception ex)
                {
                    access.RollBack();

                    // The new exception carries the full text of the caught one, stack trace
                    // included, in its message rather than as InnerException.
                    throw new Exception("执行GSql脚本出错，详细信息：" + ex);
                }
            }
        }
        #endregion

        #endregion
    }
}
