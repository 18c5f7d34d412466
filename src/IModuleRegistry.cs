/// <summary>
/// Registers IRequestProcessor types or an IGardalorAssembly instance; FindModule takes an ICommand
/// type and a name, and returns void.
/// </summary>
public interface IModuleRegistry
{
    void RegisterModule<T>() where T : IRequestProcessor;
    void RegisterInstance(IGardalorAssembly instance);
    void FindModule<T>(string name) where T : ICommand;
}
