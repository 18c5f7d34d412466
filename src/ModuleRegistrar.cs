public class ModuleRegistrar : RegistrationModule
{
    public override void RegisterModules(IComponentRegistry registry, IEnvironment environment)
    {
        // Registers components from the decoders assembly.
        registry.RegisterComponentWithFactory<ModuleRegistrar>(ComponentPaths.DecodersAssembly);
    }

    public override void RegisterServices(IServiceContainer container, IEnvironment environment)
    {
        // The decoders' frame service, built into the program.
        container.RegisterService<IFrameFactory, FrameFactory>();
    }
}
