/*
 * Opens a payload session to a server, picking plain HTTP, cloud HTTP or a cloud peer-to-peer
 * channel from the cloud user state. OpenSession first classifies the request, then rewrites its
 * AuthInfo for the cloud types, then builds the matching connection. Peer sessions share one
 * memory manager created by the constructor.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;
using Autofac;
using System;
using System.Linq;

public class ServerConnectionFactory : IService, IRequestSessionService
{
  private readonly ICloudConnector cloudConnector;
  private readonly IPathRegistry pathRegistry;
  private readonly ICloudUserService cloudUserService;
  private readonly IBytesMemoryManager memoryManager;

  public ServerConnectionFactory(
    ICloudConnector cloudConnector,
    IPathRegistry pathRegistry,
    ICloudUserService cloudUserService)
  {
    this.cloudConnector = cloudConnector;
    this.pathRegistry = pathRegistry;
    this.cloudUserService = cloudUserService;
    // One manager is created per factory and is passed to every PeerServerConnection it opens.
    this.memoryManager = BytesMemoryManagerFactory.CreateManager(16777216L, 524288);
  }

  public IPayloadReader OpenSession(ServerRequest request, AuthenticationMode authenticationMode)
  {
    // The type must be chosen before PrepareAuthInfo, which rewrites the request's AuthInfo
    // according to it.
    ServerConnectionType type = this.GetConnectionType(request);
    this.PrepareAuthInfo(request, type);
    switch (type)
    {
      case ServerConnectionType.DefaultHttp:
      case ServerConnectionType.CloudHttp:
        return (IPayloadReader) new HttpServerConnection(request, this.pathRegistry);
      case ServerConnectionType.CloudPeerToPeer:
        return this.OpenPeerSession(request);
      default:
        throw new ArgumentOutOfRangeException(string.Format("{0} is not supported. ", (object) type) + "62274ECF-740D-439A-93E7-DC999347AD4B");
    }
  }

  private PeerServerConnection OpenPeerSession(ServerRequest request)
  {
    CloudAccountCredentials credentials = new CloudAccountCredentials()
    {
      UserEmail = request.AuthInfo.UserName,
      Password = request.AuthInfo.Password
    };
    // Logs in with the request's user name and password; at this point AuthInfo already carries
    // UserType.Cloud from PreparePeerToPeerAuthInfo.
    IPeerConnection peerConnection = this.cloudConnector.Connect(credentials, request.ServerUrl);
    return new PeerServerConnection(request, peerConnection, this.memoryManager);
  }

  private ServerConnectionType GetConnectionType(ServerRequest request)
  {
    // Checked in order: not connected gives DefaultHttp, cloud-enabled gives CloudHttp. Otherwise
    // the result is CloudHttp when the user's cloud systems list a server with the request's exact
    // ServerUrl, and peer-to-peer when none does.
    if (!this.cloudUserService.IsCloudConnected)
      return ServerConnectionType.DefaultHttp;
    if (this.cloudUserService.IsCloudEnabled)
      return ServerConnectionType.CloudHttp;
    return this.cloudUserService.GetCloudUserInfo().SystemsInformation.Any<CloudSystemInfo>(system => system.ServerUrl == request.ServerUrl) ? ServerConnectionType.CloudHttp : ServerConnectionType.CloudPeerToPeer;
  }

  private void PrepareAuthInfo(ServerRequest request, ServerConnectionType type)
  {
    // DefaultHttp leaves the request's AuthInfo unchanged.
    switch (type)
    {
      case ServerConnectionType.CloudHttp:
        this.PrepareCloudHttpAuthInfo(request);
        break;
      case ServerConnectionType.CloudPeerToPeer:
        this.PreparePeerToPeerAuthInfo(request);
        break;
    }
  }

  private void PrepareCloudHttpAuthInfo(ServerRequest request)
  {
    CloudUserConnectionInformation currentUser = this.cloudUserService.GetCloudUserInfo();
    // The edits go to the object Clone returns, which is then assigned back to the request; the
    // login becomes the cloud user's ServerLogin.
    AuthInfo authInfo = request.AuthInfo.Clone();
    authInfo.UserName = currentUser.ServerLogin;
    authInfo.UserType = UserType.Internal;
    request.AuthInfo = authInfo;
  }

  private void PreparePeerToPeerAuthInfo(ServerRequest request)
  {
    AuthInfo authInfo = request.AuthInfo.Clone();
    authInfo.UserType = UserType.Cloud;
    request.AuthInfo = authInfo;
  }
}
