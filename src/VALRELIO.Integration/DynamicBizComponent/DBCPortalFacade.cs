/*
 * Static entry points that act on portal pages derived from business forms. Publishing builds a
 * GSQL script for the form and runs it through ExecuteGSql. The other operations delete, disable
 * or enable the portal modules whose codes come from PortalFacade.ConvertToPortalPage. Those
 * module operations resolve IModuleService from ServiceFactory on every call and loop over the
 * page codes. Before any script is generated, publishing marks each form with S_DynamicPublish.
 * Each public operation wraps any failure in a new Exception that carries a fixed message and
 * keeps the original as InnerException.
 */
using VALRELIO.Portal.Service;
using VALRELIO.Portal.Services;
using VALRELIO.Portal.StudioAddin;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Metadata.Engine.DynamicBizComponent;
namespace VALRELIO.Integration.DynamicBizComponent
{
    /// <summary>
    /// 业务系统和集成平台集成Facade
    /// </summary>
    public class DBCPortalFacade : PortalFacade
    {
        /// <summary>
        /// 业务系统和集成平台集成Facade
        /// </summary>
        /// <param name="minID">开发工具授权号段起始段</param>
        /// <param name="maxID">开发工具授权号段结束段</param>
        public DBCPortalFacade(uint minID, uint maxID)
            : base(minID, maxID)
        {
        }

        /// <summary>
        /// 将业务模型发布集成平台
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        /// <param name="options">发布业务窗体的发布选项</param>
        public static void Publish(IBizFormInfo bizForm, PublishOptions options)
        {
            try
            {
                // Defaults to false, so a null options object publishes without portal menus.
                bool isPublishPortalMenu = false;
                if (options != null)
                {
                    isPublishPortalMenu = options.IsPublishPortalMenu;
                }
                //获取业务构件发布脚本
                var script = GetPublishScript(new IBizFormInfo[] { bizForm }, isPublishPortalMenu);

                ExecuteGSql(script);
            }
            catch (Exception ex)
            {
                // Every failure, including a null bizForm reaching the flag loop, is rethrown as a
                // plain Exception; callers must read InnerException to find the cause.
                throw new Exception("发布到门户系统失败", ex);
            }
        }

        /// <summary>
        /// 获取发布脚本
        /// </summary>
        /// <param name="bizForms">业务窗体元数据对象集合</param>
        /// <param name="isPublishPortalMenu">是否发布菜单</param>
        /// <returns>GSQL脚本。</returns>
        public new static string GetPublishScript(IEnumerable<IBizFormInfo> bizForms, bool isPublishPortalMenu)
        {
            // Because of 'new', this hides PortalFacade.GetPublishScript only for calls made
            // through DBCPortalFacade, and the base version never sets the flag. Null or empty
            // input returns an empty string and touches no form.
            if (bizForms == null || bizForms.Count() == 0)
            {
                return String.Empty;
            }

            foreach (var bizForm in bizForms)
            {
                // Mutates the caller's form metadata before script generation, so the flag is
                // present when PortalPage builds the GSQL and stays set on the forms afterwards.
                bizForm.ExtData.SetValue("S_DynamicPublish", "true");
            }

            return new PortalPage().GetPublishGsql(bizForms.ToArray(), isPublishPortalMenu);
        }

        /// <summary>
        /// 撤消发布的菜单页面
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        public static void UndoPublish(IBizFormInfo bizForm)
        {
            try
            {
                // Uses the same IsPublish filtering as publishing, so only pages that would have
                // been published are targeted; each PageCode has the shape
                // formFullName$pageFullName.
                List<PageInfo> pageInfos = PortalFacade.ConvertToPortalPage(bizForm);

                var moduleService = ServiceFactory.GetService<IModuleService>();

                foreach (PageInfo pageInfo in pageInfos)
                {
                    // Pages are handled one at a time; if a delete throws, the loop stops and the
                    // remaining pages are not processed.
                    moduleService.DeleteModuleByCode(pageInfo.PageCode);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("撤消发布到门户系统的菜单页面失败", ex);
            }
        }

        /// <summary>
        /// 停用已经发布菜单页面
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        public static void SetDisable(IBizFormInfo bizForm)
        {
            try
            {
                List<PageInfo> pageInfos = PortalFacade.ConvertToPortalPage(bizForm);
                var moduleService = ServiceFactory.GetService<IModuleService>();
                foreach (PageInfo pageInfo in pageInfos)
                {
                    // Passing false disables the module; SetEnable passes true for the same page
                    // codes, so the two calls mirror each other.
                    moduleService.ChangeModuleStatus(pageInfo.PageCode, false);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("停用门户系统的菜单页面失败", ex);
            }
        }

        /// <summary>
        /// 启用已经发布菜单页面
        /// </summary>
        /// <param name="bizForm">业务窗体元数据对象</param>
        public static void SetEnable(IBizFormInfo bizForm)
        {
            try
            {
                List<PageInfo> pageInfos = PortalFacade.ConvertToPortalPage(bizForm);
                var moduleService = ServiceFactory.GetService<IModuleService>();
                foreach (PageInfo pageInfo in pageInfos)
                {
                    moduleService.ChangeModuleStatus(pageInfo.PageCode, true);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("启用门户系统的菜单页面失败", ex);
            }
        }

    }
}
