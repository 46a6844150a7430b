namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 门户系统集成服务接口，包含发布和生成脚本。
    /// </summary>
    public interface IPortalService : IPortalPublishService, IPortalScriptService
    {
    }
}
