/// <summary>
/// Disposable container that registers WebSocket controllers as singletons, Web API controllers as
/// transient, and an assembly as an instance.
/// </summary>
public interface IDependencyContainer : System.IDisposable
{
    void RegisterSingleton<TController>() where TController : IWebSocketController;
    void RegisterTransient<TController>() where TController : IWebApiController;
    void RegisterInstance(IGardalorAssembly assembly);
}
