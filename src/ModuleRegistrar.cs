public class ModuleRegistrar : RegistrationModule
{
    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        // Registers components from the decoders assembly; this module registers no services.
        registry.RegisterComponentWithFactory<ModuleRegistrar>(ComponentPaths.DecodersAssembly);
    }

    public override void RegisterServices(IServiceContainer container, IEnvironment environment)
    {
    }
}
