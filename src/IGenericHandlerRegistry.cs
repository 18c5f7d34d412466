/// <summary>
/// Registers IHandler types, either on their own or paired with a given RequestHandler.
/// </summary>
public interface IGenericHandlerRegistry
{
    void RegisterHandler<T>() where T : IHandler;

    void RegisterHandlerFor<T>(RequestHandler handler) where T : IHandler;
}
