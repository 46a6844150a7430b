/*
 * Turns business form metadata into portal page records, then either registers them with the
 * portal web service or produces GSQL scripts for them. Three protected constructors mirror three
 * static GetService overloads. Each overload hands out the facade through one interface, depending
 * on whether an address, an ID range, or both are supplied. Every path goes through
 * ConvertToPortalPage, which walks a form's pages, applies the IsPublish rules from the form's
 * publish configuration and builds one PageInfo per published page. PortalPage generates the
 * scripts; the instance methods add the ID range, while the static publish script needs none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Portal.Service;
using VALRELIO.Portal.StudioAddin;
using VALRELIO.Portal.Biz.Operate;
using VALRELIO.Integration.Util;
using VALRELIO.Integration.Interface;
using VALRELIO.Integration.Common;


namespace VALRELIO.Integration
{
    /// <summary>
    /// 业务系统和门户系统集成Facade
    /// </summary>
    public class PortalFacade : IntegrationBase, IPortalService, IPortalPublishService, IPortalScriptService
    {
        #region 构造方法
        /// <summary>
        /// 业务系统和门户系统集成Facade
        /// </summary>
        /// <param name="address">门户系统WebService地址</param>
        /// <param name="port">门户系统端口号</param>
        /// <param name="minID">开发工具授权号段起始段</param>
        /// <param name="maxID">开发工具授权号段结束段</param>
        protected PortalFacade(string address, uint port, uint minID, uint maxID)
            : base(address, port, minID, maxID)
        {
        }
        /// <summary>
        /// 业务系统和门户系统集成Facade
        /// </summary>
        /// <param name="address">门户系统WebService地址</param>
        /// <param name="port">门户系统端口号</param>
        protected PortalFacade(string address, uint port)
            : base(address, port)
        {
        }
        /// <summary>
        /// 业务系统和门户系统集成Facade
        /// </summary>
        /// <param name="minID">开发工具授权号段起始段</param>
        /// <param name="maxID">开发工具授权号段结束段</param>
        protected PortalFacade(uint minID, uint maxID)
            : base(minID, maxID)
        { }

        #endregion

        #region 创建服务工厂方法

        /// <summary>
        /// 创建服务对象
        /// </summary>
        /// <param name="address">门户系统WebService地址</param>
        /// <param name="port">门户系统端口号</param>
        /// <param name="minID">开发工具授权号段起始段</param>
        /// <param name="maxID">开发工具授权号段结束段</param>
        /// <returns>返回创建的服务对象</returns>
        public static IPortalService GetService(string address, uint port, uint minID, uint maxID)
        {
            // Only this overload supplies both the address/port and the ID range. All overloads
            // return the same facade type but as different interfaces, so callers must cast to
            // reach members the returned interface lacks.
            return new PortalFacade(address, port, minID, maxID);
        }
        /// <summary>
        /// 创建服务对象
        /// </summary>
        /// <param name="address">门户系统WebService地址</param>
        /// <param name="port">门户系统端口号</param>
        /// <returns>返回创建的服务对象</returns>
        public static IPortalPublishService GetService(string address, uint port)
        {
            return new PortalFacade(address, port);
        }
        /// <summary>
        /// 创建服务对象
        /// </summary>
        /// <param name="minID">开发工具授权号段起始段</param>
        /// <param name="maxID">开发工具授权号段结束段</param>
        /// <returns>返回创建的服务对象</returns>
        public static IPortalScriptService GetService(uint minID, uint maxID)
        {
            // This instance has no address; its GetInitScript passes the MinID and MaxID given
            // here to the GSQL generator.
            return new PortalFacade(minID, maxID);
        }

        #endregion

        #region IPortalPublishService 成员

        /// <summary>
        /// 将业务构件发布到门户系统
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        public void Publish(IBizFormInfo bizForm, bool isPublishPortalMenu)
        {
            // A null form is ignored without error; exceptions from conversion or registration are
            // not wrapped here.
            if (bizForm == null)
            {
                return;
            }

            //生成服务调用对象
            List<PageInfo> pageInfoList = ConvertToPortalPage(bizForm);

            var service = PortalServiceFactory.GetService<IPageService>();
            // RegisterPage is called even when no page passed the IsPublish filter, in which case
            // it receives an empty list; WebServiceUrl is inherited from the base class.
            service.RegisterPage(WebServiceUrl, pageInfoList);
        }

        /// <summary>
        /// 将业务构件发布到门户系统
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        public void Publish(IEnumerable<IBizFormInfo> bizForms, bool isPublishPortalMenu)
        {
            // Count() enumerates the sequence here and ConvertToPortalPage enumerates it again, so
            // a lazily evaluated sequence runs twice.
            if (bizForms == null || bizForms.Count() == 0)
            {
                return;
            }

            //生成服务调用对象
            List<PageInfo> pageInfoList = ConvertToPortalPage(bizForms);

            var service = PortalServiceFactory.GetService<IPageService>();
            // Pages from all forms go to the portal in a single RegisterPage call.
            service.RegisterPage(WebServiceUrl, pageInfoList);
        }

        #endregion

        #region IPortalScriptService 成员

        /// <summary>
        /// 获取业务构件初始数据GSQL脚本
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        /// <returns>脚本</returns>
        public string GetInitScript(IBizFormInfo bizForm, bool isPublishPortalMenu)
        {
            // Wraps the single form in an array, so a null form arrives as a one-element array and
            // is not caught by the empty check.
            return GetInitScript(new IBizFormInfo[] { bizForm }, isPublishPortalMenu);
        }

        /// <summary>
        /// 获取业务构件初始数据GSQL脚本
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        /// <returns>脚本</returns>
        public string GetInitScript(IEnumerable<IBizFormInfo> bizForms, bool isPublishPortalMenu)
        {
            if (bizForms == null || bizForms.Count() == 0)
            {
                return String.Empty;
            }

            // MinID and MaxID are cast from uint to int; in the default unchecked context, a value
            // above int.MaxValue becomes negative.
            return new PortalPage().GetInitGsql(bizForms.ToArray(), (int)this.MinID, (int)this.MaxID, isPublishPortalMenu);
        }

        /// <summary>
        /// 获取业务构件发布GSQL脚本
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        /// <returns>GSQL脚本。</returns>
        public static string GetPublishScript(IEnumerable<IBizFormInfo> bizForms, bool isPublishPortalMenu)
        {
            if (bizForms == null || bizForms.Count() == 0)
            {
                return String.Empty;
            }
            // Static and needs neither an address nor an ID range; DBCPortalFacade hides it with a
            // version that first flags each form.
            return new PortalPage().GetPublishGsql(bizForms.ToArray(), isPublishPortalMenu);
        }

        #endregion

        #region 转换对象

        /// <summary>
        /// 转换成门户使用的页面对象
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <returns>页面对象集合</returns>
        protected static List<PageInfo> ConvertToPortalPage(IEnumerable<IBizFormInfo> bizForms)
        {
            // Forms with no publishable pages add nothing, so the result may be empty but is not
            // null.
            List<PageInfo> pageInfoList = new List<PageInfo>();

            List<PageInfo> pageList = null;

            foreach (IBizFormInfo bizForm in bizForms)
            {
                pageList = ConvertToPortalPage(bizForm);
                if (pageList != null && pageList.Count > 0)
                {
                    pageInfoList.AddRange(pageList);
                }
            }
            return pageInfoList;
        }

        /// <summary>
        /// 转换成门户使用的页面对象
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <returns>页面对象集合</returns>
        protected static List<PageInfo> ConvertToPortalPage(IBizFormInfo bizForm)
        {
            List<PageInfo> pageInfoList = new List<PageInfo>();

            // Computed once per form and compared with each page's FullName to pick out the
            // default page.
            string defaultPageFullName = GetDefaultPageFullName(bizForm);

            // Built from the form; GetConifg then returns one page's settings as name/value pairs.
            BizFormPublishConifg publishConfig = new BizFormPublishConifg(bizForm);

            bool isPublish = false;

            IDictionary<string, string> propertyItems = null;
            foreach (IBizPageBaseInfo page in bizForm.Pages)
            {
                // Reset for each page so that the previous page's decision never carries over.
                isPublish = false;
                //根据页面全名得到页面的发布配置
                propertyItems = publishConfig.GetConifg(page.FullName);


                // Custom pages and the default page are published unless they opt out; any other
                // page must opt in. A default page with IsPublish="False" is skipped, and so is an
                // ordinary page with no IsPublish entry. An ordinary page with IsPublish="TRUE" is
                // published, because the value is lower-cased before comparison.
                if (page is IBizCustomPageInfo || page.FullName == defaultPageFullName)
                {                    
                    //如果页面不包含属性则发布，如果存在属性则判断属性值是否等于True决定是否发布
                    if (!propertyItems.ContainsKey("IsPublish"))
                    {
                        isPublish = true;
                    }
                    else
                    {
                        isPublish = propertyItems["IsPublish"].ToLower() == "true";
                    }
                }
                else
                {
                    //必须包换属性才发布
                    if (propertyItems.ContainsKey("IsPublish"))
                    {
                        if (propertyItems["IsPublish"].ToLower() == "true")
                        {
                            isPublish = true;
                        }
                    }
                }

                if (isPublish)
                {
                    // The form's full name is passed along so the page's PageCode and BizFullCode
                    // lead back to the form.
                    pageInfoList.Add(ConvertToPortalPage(page, bizForm.FullName));
                }
            }
            return pageInfoList;
        }

        /// <summary>
        /// 获取模块页面全名
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <returns>默认页面全名</returns>
        public static string GetDefaultPageFullName(IBizFormInfo bizForm)
        {
            string fullName = string.Empty;
            // Only a default activity of type BizForm supplies a name; a missing activity or any
            // other type leaves fullName as string.Empty.
            if (bizForm.DefaultActivity != null && bizForm.DefaultActivity.ActivityType == Runtime.Metadata.Model.BizComponent.BizActivityType.BizForm)
            {
                fullName = bizForm.DefaultActivity.MetadataObjectName;
            }

            return fullName;
        }

        /// <summary>
        /// 转换成门户使用的页面对象
        /// </summary>
        /// <param name="data">页面元数据对象</param>
        /// <param name="bizFormFullName">业务窗体全名</param>
        /// <returns>页面对象</returns>
        protected static PageInfo ConvertToPortalPage(IBizPageBaseInfo data, string bizFormFullName)
        {
            // PageCode joins the form and page full names with '$', so form 'Sales.Order' with
            // page 'Sales.Order.List' gives 'Sales.Order$Sales.Order.List'. DBCPortalFacade looks
            // modules up by this code, so both sides rely on the same format.
            PageInfo pageInfo = new PageInfo()
                             {
                                 BizFullCode = bizFormFullName,
                                 PageCode = string.Concat(bizFormFullName, "$", data.FullName),
                                 PageDescription = data.Description,
                                 PageName = data.Alias,
                                 Url = data.Url
                             };
            return pageInfo;
        }
        #endregion

    }
}
