/// <summary>
/// Module contract with three steps: Construct from an IServiceLocator, Run with an
/// IMessageNotifier, and Release.
/// </summary>
public interface IApplicationModule
{
    void Construct(IServiceLocator serviceLocator);
    void Run(IMessageNotifier appTerminator);
    void Release();
}
