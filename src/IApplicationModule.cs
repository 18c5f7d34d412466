/// <summary>
/// Module lifecycle with three steps: construction from a service locator, running with a message
/// writer, and release.
/// </summary>
public interface IApplicationModule
{
    void Construct(IServiceLocator serviceLocator);
    void Run(IMessageWriter appTerminator);
    void Release();
}
