/*
 * Registers authorization function items for business forms and components, either by sending them
 * to a remote registration service or by returning them as GSql script text. Every path first
 * pairs each component with its master persistent entity. AuthBizFormInfo then builds the
 * FunctionInfo array with the metadata engine, and RegAuthItemServiceProxy either registers that
 * array at WebServiceUrl or renders it as script. The static GetService overloads choose the
 * constructor, so a caller gets an instance with an address and port, an ID range, or both set on
 * the base class, typed as the matching interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizForm;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.BizView;
using VALRELIO.Runtime.Metadata.Model.Entity;

using VALRELIO.Auth.Entity;
using VALRELIO.Auth.Service;
using VALRELIO.Auth.Core;
using VALRELIO.Auth.Core.MetaConfig;

using VALRELIO.Integration.Common;
using VALRELIO.Integration.Interface;

namespace VALRELIO.Integration
{
    /// <summary>
    /// 权限系统集成外观，提供发布权限项的服务接口。
    /// </summary>
    public class AuthFacade : IntegrationBase, IAuthService, IAuthPublishService, IAuthScriptService
    {
        
        #region Constructors

        protected AuthFacade(string address, uint port, uint minID, uint maxID)
            : base(address, port, minID, maxID)
        {
        }

        protected AuthFacade(string address, uint port)
            : base(address, port)
        {
        }

        /// <summary>
        /// Sets only the ID range; GetInitScript later passes these bounds to the script renderer.
        /// </summary>
        protected AuthFacade(uint minID, uint maxID)
            : base(minID, maxID)
        {

        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Each overload returns a new facade under a different interface, and the overload chosen
        /// fixes which base constructor runs.
        /// </summary>
        public static IAuthService GetService(string address, uint port, uint minID, uint maxID)
        {
            return new AuthFacade(address, port, minID, maxID);
        }

        public static IAuthPublishService GetService(string address, uint port)
        {
            return new AuthFacade(address, port);
        }

        public static IAuthScriptService GetService(uint minID, uint maxID)
        {
            return new AuthFacade(minID, maxID);
        }

        #endregion

        #region IAuthService Members

        public void Publish(IBizFormInfo bizForm, IMetadataEngine engine)
        {
            // A null form is ignored silently, but a missing engine throws, because the engine is
            // passed on to build the function items.
            if (bizForm == null)
            {
                return;
            }

            if (engine == null)
            {
                throw new Exception(String.Format("[{0}] 发布权限失败：元数据引擎不能为空。", bizForm.FullName));
            }

            // This is null when the form has no master entity or its master is not a
            // BizEntityInfo; the overload called next then throws.
            IPersistentEntityInfo masterEntity = GetMasterEntity(bizForm);

            // Resolves to the IBizComponentInfo overload, so the form is published as a component
            // together with the entity just resolved.
            Publish(bizForm, masterEntity, engine);
        }

        public void Publish(IEnumerable<IBizFormInfo> bizForms, IMetadataEngine engine)
        {
            // Null or empty input publishes nothing and makes no service call.
            if (bizForms == null || bizForms.Count() == 0)
            {
                return;
            }

            if (engine == null)
            {
                throw new Exception("发布权限失败：元数据引擎不能为空。");
            }

            // Converting the whole list first means one form without a master entity fails the
            // batch before anything is registered; a form listed twice is registered once.
            Dictionary<IBizComponentInfo, IPersistentEntityInfo> bizCompAndMasterEntityDict = ConvertToBizCompAndMasterEntityDict(bizForms);
            FunctionInfo[] functionInfos = AuthBizFormInfo.GetFunctionInfos(bizCompAndMasterEntityDict, engine);
            // The items of all forms go to the service in a single RegAuthItem call.
            RegAuthItemServiceProxy.GetService(WebServiceUrl).RegAuthItem(functionInfos);
        }

        #endregion

        #region IAuthPublishService Members

        public void Publish(IBizComponentInfo bizComp, IPersistentEntityInfo masterEntity, IMetadataEngine engine)
        {
            if (bizComp == null)
            {
                return;
            }

            // Unlike a null component, a missing master entity is an error, since the entity is
            // handed to the AuthBizFormInfo constructor below.
            if (masterEntity == null)
            {
                throw new Exception(String.Format("[{0}] 发布权限失败：业务组件主实体不能为空。", bizComp.FullName));
            }

            if (engine == null)
            {
                throw new Exception(String.Format("[{0}] 发布权限失败：元数据引擎不能为空。", bizComp.FullName));
            }

            AuthBizFormInfo authBizForm = new AuthBizFormInfo(bizComp, masterEntity);
            FunctionInfo[] functionInfos = authBizForm.GetFunctionInfos(engine);
            RegAuthItemServiceProxy.GetService(WebServiceUrl).RegAuthItem(functionInfos);
        }

        #endregion

        #region IAuthScriptService Members

        /// <summary>
        /// 生成权限系统发布脚本。
        /// </summary>
        /// <param name="bizForm"></param>
        /// <param name="engine"></param>
        /// <returns></returns>
        public static string GetPublishScript(IBizFormInfo bizForm, IMetadataEngine engine)
        {
            // A null form yields an empty script instead of an exception.
            if (bizForm == null)
            {
                return String.Empty;
            }

            if (engine == null)
            {
                throw new Exception(String.Format("[{0}] 生成发布到权限系统GSql脚本失败：元数据引擎不能为空。", bizForm.FullName));
            }

            IPersistentEntityInfo masterEntity = GetMasterEntity(bizForm);

            return GetPublishScript(bizForm, masterEntity, engine);
        }

        /// <summary>
        /// 生成权限系统发布脚本。
        /// </summary>
        /// <param name="bizComp"></param>
        /// <param name="masterEntity"></param>
        /// <param name="engine"></param>
        /// <returns></returns>
        public static string GetPublishScript(IBizComponentInfo bizComp, IPersistentEntityInfo masterEntity, IMetadataEngine engine)
        {
            if (bizComp == null)
            {
                return String.Empty;
            }

            if (masterEntity == null)
            {
                throw new Exception(String.Format("[{0}] 生成发布到权限系统GSql发布脚本失败：业务表单主实体不存在。", bizComp.FullName));
            }

            if (engine == null)
            {
                throw new Exception(String.Format("[{0}] 生成发布到权限系统GSql脚本失败：元数据引擎不能为空。", bizComp.FullName));
            }


            AuthBizFormInfo authBizForm = new AuthBizFormInfo(bizComp, masterEntity);
            FunctionInfo[] functionInfos = authBizForm.GetFunctionInfos(engine);

            // Builds the same FunctionInfo array as Publish, but the proxy renders it as script
            // text instead of calling the registration service.
            StringBuilder builder = RegAuthItemServiceProxy.GetRegFunctionScript(functionInfos);
            return builder.ToString();
        }

        /// <summary>
        /// 生成权限系统发布脚本。
        /// </summary>
        /// <param name="bizForms"></param>
        /// <param name="engine"></param>
        /// <returns></returns>
        public static string GetPublishScript(IEnumerable<IBizFormInfo> bizForms, IMetadataEngine engine)
        {
            if (bizForms == null || bizForms.Count() == 0)
            {
                return String.Empty;
            }

            if (engine == null)
            {
                throw new Exception("生成发布到权限系统GSql脚本失败：元数据引擎不能为空。");
            }


            Dictionary<IBizComponentInfo, IPersistentEntityInfo> bizCompAndMasterEntityDict = ConvertToBizCompAndMasterEntityDict(bizForms);
            FunctionInfo[] functionInfos = AuthBizFormInfo.GetFunctionInfos(bizCompAndMasterEntityDict, engine);

            StringBuilder builder = RegAuthItemServiceProxy.GetRegFunctionScript(functionInfos);
            return builder.ToString();
        }

        #region IAuthScriptService Members

        public string GetInitScript(IEnumerable<IBizFormInfo> bizForms, IMetadataEngine engine)
        {
            if (bizForms == null || bizForms.Count() == 0)
            {
                return String.Empty;
            }

            if (engine == null)
            {
                throw new Exception("生成发布到权限系统GSql脚本失败：元数据引擎不能为空。");
            }


            Dictionary<IBizComponentInfo, IPersistentEntityInfo> bizCompAndMasterEntityDict = ConvertToBizCompAndMasterEntityDict(bizForms);
            FunctionInfo[] functionInfos = AuthBizFormInfo.GetFunctionInfos(bizCompAndMasterEntityDict, engine);
            // Unlike GetPublishScript, this passes the instance's MinID and MaxID to the renderer,
            // cast from uint to int, which is why it is an instance member.
            StringBuilder builder = RegAuthItemServiceProxy.GetRegFunctionScript(functionInfos, (int)MinID, (int)MaxID);
            return builder.ToString();
        }
        #endregion

        #endregion

        #region Utility Methods

        /// <summary>
        /// 获取 BizForm 的主实体。
        /// </summary>
        /// <param name="bizForm"></param>
        /// <returns></returns>
        public static IPersistentEntityInfo GetMasterEntity(IBizFormInfo bizForm)
        {
            // The form itself must not be null, since its MasterEntity is read directly; the
            // public callers in this class check first.
            if (bizForm.MasterEntity == null)
            {
                return null;
            }

            // Only a BizEntityInfo master yields an entity, its TargetEntity; any other master
            // type gives null, the same as having none.
            BizEntityInfo bizEntity = bizForm.MasterEntity as BizEntityInfo;
            if (bizEntity != null)
            {
                return bizEntity.TargetEntity;
            }

            return null;
        }

        /// <summary>
        /// 将 BizForm List 转换为 BizComponent + Entity Dict。
        /// </summary>
        /// <param name="bizForms"></param>
        /// <returns></returns>
        public static Dictionary<IBizComponentInfo, IPersistentEntityInfo> ConvertToBizCompAndMasterEntityDict(IEnumerable<IBizFormInfo> bizForms)
        {
            Dictionary<IBizComponentInfo, IPersistentEntityInfo> bizCompAndMasterEntityDict = new Dictionary<IBizComponentInfo, IPersistentEntityInfo>();
            foreach (IBizFormInfo bizForm in bizForms)
            {
                // A form without a resolvable master entity aborts the whole conversion, so no
                // partial dictionary is returned.
                IPersistentEntityInfo masterEntity = GetMasterEntity(bizForm);
                if (masterEntity == null)
                {
                    throw new Exception(String.Format("[{0}] 生成发布到权限系统GSql初始化脚本失败：业务表单主实体不存在。", bizForm.FullName));
                }

                // Each form is used as its own component key; a later duplicate of the same form
                // is skipped.
                if (!bizCompAndMasterEntityDict.ContainsKey(bizForm))
                {
                    bizCompAndMasterEntityDict.Add(bizForm, masterEntity);
                }
            }

            return bizCompAndMasterEntityDict;
        }

        #endregion

    }
}
