/*
 * Service that returns a cached ServerSettings through its single method.
 */
namespace Gardalor.Config.ConfigProviding
{
    public interface IServerSettingsCache : IService
    {
        ServerSettings GetCachedServerSettings();
    }
}
