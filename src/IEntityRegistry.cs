/*
 * Registers a module type, and resolves a module type against a plugin assembly; both types must
 * implement IApplicationModule.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IEntityRegistry
{
    void RegisterComponent<T>()
        where T : IApplicationModule;

    void ResolveComponent<T>(PluginAssembly assembly)
        where T : IApplicationModule;
}
#pragma warning restore 1591
