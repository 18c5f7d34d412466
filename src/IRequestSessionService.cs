/*
 * Opens a payload reader session for a server request and authentication mode.
 */
using Gardalor;
using Gardalor.ClientServer;

public interface IRequestSessionService : IService
{
    IPayloadReader OpenSession(ServerRequest request, AuthenticationMode authenticationMode);
}
