/*
 * Service that returns the whole ServersConfig in one call.
 */
using Gardalor.Config;

namespace Gardalor.ConfigProviding
{
    public interface IServersConfigReader : IService
    {
        ServersConfig GetConfig();
    }
}
