/// <summary>
/// A Web API controller; ControllerRegistrar finds the types that implement it in a module's
/// assembly and registers each per request (IDependencyContainer.RegisterTransient).
/// </summary>
public interface IWebApiController
{
}
