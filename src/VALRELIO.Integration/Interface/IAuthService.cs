namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 权限系统集成服务接口，包含发布和生成脚本。
    /// </summary>
    public interface IAuthService : IAuthPublishService, IAuthScriptService
    {
    }
}
