/// <summary>
/// Module contract with Construct taking a service locator, Run taking a message sender, and
/// Release.
/// </summary>
public interface IApplicationModule
{
    void Construct(IServiceLocator serviceLocator);
    void Run(IMessageSender appTerminator);
    void Release();
}
