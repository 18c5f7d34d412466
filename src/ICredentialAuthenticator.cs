/*
 * Service that authenticates connection settings and returns cloud config information.
 */
using Gardalor;

public interface ICredentialAuthenticator : IService
{
    CloudConfigInfo Authenticate(ConnectionSettings connectionSettings);
}
