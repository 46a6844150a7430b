namespace VALRELIO.Integration.Interface
{
    /// <summary>
    /// 模块树集成服务接口，包含发布和生成脚本。
    /// </summary>
    public interface IModuleTreeService : IModuleTreePublishService, IModuleTreeScriptService
    {
    }
}
