using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Authenticates a server request in the given mode (DefaultServerConnectionFactory and
/// CloudServerConnectionFactory implement it; CommonServicesModule registers the default one).
/// </summary>
public interface IRequestAuthenticator : IService
{
	IPayloadHolder Authenticate(ServerRequest serverRequest, AuthenticationMode authMode);
}
