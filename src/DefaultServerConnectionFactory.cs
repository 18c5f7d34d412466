/*
 * Builds an HttpServerConnection for every request, ignoring the authentication mode; with the
 * parameterless constructor the key registry passed along is null.
 */
using Gardalor;
using Gardalor.ClientServer;

public class DefaultServerConnectionFactory : IService, IRequestAuthenticator
{
    private readonly IKeyRegistry _keyRegistry;

    public DefaultServerConnectionFactory()
    {
    }

    public DefaultServerConnectionFactory(IKeyRegistry keyRegistry)
    {
        _keyRegistry = keyRegistry;
    }

    public IPayloadHolder Authenticate(ServerRequest serverRequest, AuthenticationMode authMode)
    {
        return new HttpServerConnection(serverRequest, _keyRegistry);
    }
}
