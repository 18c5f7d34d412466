/// <summary>
/// Contract that gets an IRequestProcessor from an IServerConfig, through Resolve with parameters
/// or ResolveAll without them.
/// </summary>
public interface IGenericResolver
{
    IRequestProcessor Resolve<TConfig>(TConfig config, ProcessorParameters parameters) where TConfig : IServerConfig;

    IRequestProcessor ResolveAll<TConfig>(TConfig config) where TConfig : IServerConfig;
}
