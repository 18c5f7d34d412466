/*
 * During module registration, adds a ModuleRegistrar service entry for
 * ModuleRegistry.DecodersAssembly; report registration does nothing.
 */
using Gardalor.GUI.Reports;

public class ModuleRegistrar : IModule
{
    public override void RegisterModules(ILocalServiceRegistry register, EnvironmentContext context)
    {
        register.AddService<ModuleRegistrar>(ModuleRegistry.DecodersAssembly);
    }

    public override void RegisterReports(IServiceRegistry recorder, EnvironmentContext context)
    {
    }
}
