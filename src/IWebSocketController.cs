/// <summary>
/// A WebSocket controller; ControllerRegistrar finds the types that implement it in a module's
/// assembly and registers each once (IDependencyContainer.RegisterSingleton).
/// </summary>
public interface IWebSocketController
{
}
