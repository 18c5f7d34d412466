/// <summary>
/// Module lifecycle hooks: Construct receives a service locator, Run receives a terminator, and
/// Release takes no arguments.
/// </summary>
public interface IModule
{
    void Construct(IServiceLocator serviceLocator);
    void Run(IApplicationTerminator appTerminator);
    void Release();
}
