/*
 * Connection details given to a request processor: client IP, user, network type and client data.
 */
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor
{
    public interface IRequestProcessorParams
    {
        string ClientIp { get; }

        User User { get; set; }

        NetworkType NetworkType { get; }

        ActiveDirectoryAuthentication.ClientConnectionData ClientData { get; }
    }
}
