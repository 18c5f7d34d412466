/*
 * Opens every session as an HttpServerConnection, whatever the cloud state or authentication mode.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;

public class SimpleConnectionFactory : IService, IRequestSessionService
{
  private readonly IPathRegistry pathRegistry;

  /// <summary>
  /// When this constructor is used, pathRegistry stays null and is passed on as null.
  /// </summary>
  public SimpleConnectionFactory()
  {
  }

  public SimpleConnectionFactory(IPathRegistry pathRegistry) => this.pathRegistry = pathRegistry;

  public IPayloadReader OpenSession(
    ServerRequest request,
    AuthenticationMode authenticationMode)
  {
    return (IPayloadReader) new HttpServerConnection(request, this.pathRegistry);
  }
}
