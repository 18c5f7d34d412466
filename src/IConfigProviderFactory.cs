/*
 * Service that creates an archive-frames context, a videowall config store and a single-user
 * config provider.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;

public interface IConfigProviderFactory : IService
{
    IArchiveFramesService CreateContext(IRepository repository, IArchiveFramesService framesService);
    IVideowallConfigStore CreateServerSession(AuthInfo authInfo, ServerUrls serverUrls);

    /// <summary>
    /// Takes the same arguments as CreateServerSession, but in reverse order.
    /// </summary>
    ISingleUserConfigProvider CreateSingleUserConfigProvider(ServerUrls serverUrls, AuthInfo authInfo);
}
