using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Integration.Util
{
    /// <summary>
    /// 门户系统服务工厂，从平台的服务工厂获取门户服务。
    /// </summary>
    public static class PortalServiceFactory
    {
        /// <summary>
        /// 获取服务对象。
        /// </summary>
        /// <typeparam name="T">服务类型。</typeparam>
        /// <returns>返回平台注册的服务对象。</returns>
        public static T GetService<T>()
        {
            return ServiceFactory.GetService<T>();
        }
    }
}
