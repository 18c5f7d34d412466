/*
 * Service contract that requests an auth token for a plugin from an address, login, password and
 * extra parameters.
 */
namespace Gardalor
{
    public interface IAuthTokenProvider : Gardalor.IService
    {
        CompatibilityResult RequestAuthToken(IPluginDescriptor plugin, string address, string login, string password, string parameters);
    }
}
