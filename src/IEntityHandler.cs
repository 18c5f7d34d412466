/// <summary>
/// Generic contract over ModuleBase-derived types; ProcessRequest also takes an AssemblyReference.
/// </summary>
public interface IEntityHandler
{
    void ProcessEntity<T>() where T : ModuleBase;

    void ProcessRequest<T>(AssemblyReference action) where T : ModuleBase;
}
