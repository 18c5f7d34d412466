/*
 * Picks the kind of server connection for a request, rewrites the request's credentials to match
 * that kind, and then builds the connection object. Authenticate first classifies the request with
 * DetectConnectionType. CheckConnectionParameters then replaces the request's AuthInfo for the two
 * cloud kinds, before an HttpServerConnection or PeerServerConnection is constructed, so the
 * connection sees the rewritten credentials. One byte memory manager is created per factory and
 * shared by every peer connection it builds.
 */
using System;
using System.Linq;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.CloudIntegration;

public class CloudServerConnectionFactory : IService, IRequestAuthenticator
{
    private readonly ICloudAccountService _cloudAccountService;
    private readonly IKeyRegistry _keyRegistry;
    private readonly ICloudUserConnection _cloudUserConnection;
    private readonly IBytesMemoryManager _memoryManager;

    public CloudServerConnectionFactory(ICloudAccountService cloudAccountService, IKeyRegistry keyRegistry, ICloudUserConnection cloudUserConnection)
    {
        _cloudAccountService = cloudAccountService;
        _keyRegistry = keyRegistry;
        _cloudUserConnection = cloudUserConnection;
        // The sizes passed are 16 * 1024 * 1024 = 16,777,216 bytes and 512 * 1024 = 524,288 bytes;
        // what each limit governs is decided by BytesMemoryManager.
        _memoryManager = BytesMemoryManager.Create(16 * 1024 * 1024, 512 * 1024);
    }

    public IPayloadHolder Authenticate(ServerRequest serverRequest, AuthenticationMode authMode)
    {
        var connectionType = this.DetectConnectionType(serverRequest, authMode);

        this.CheckConnectionParameters(serverRequest, connectionType);

        switch (connectionType)
        {
            case ServerConnectionType.CloudHttp:
            case ServerConnectionType.DefaultHttp:
            {
                return new HttpServerConnection(serverRequest, _keyRegistry);
            }
            case ServerConnectionType.CloudPeerToPeer:
            {
                return this.CreateCloudPeerConnection(serverRequest);
            }
            default:
                // DetectConnectionType returns only the three values handled above, so this branch
                // is reached only if that method starts returning another value.
                throw new ArgumentOutOfRangeException(string.Format("{0} is not supported. ", connectionType) + "62274ECF-740D-439A-93E7-DC999347AD4B");
        }
    }

    private PeerServerConnection CreateCloudPeerConnection(ServerRequest serverRequest)
    {
        var authInfo = new CloudAccountCredentials
        {
            UserEmail = serverRequest.AuthInfo.UserName,
            Password = serverRequest.AuthInfo.Password,
        };
        // The user name is sent as the account e-mail, and the validation result becomes the peer
        // link the new connection sends over; any exception from validation leaves Authenticate
        // unhandled.
        var preCloud = _cloudAccountService.ValidateAccount(authInfo, serverRequest.ServerUrl);
        return new PeerServerConnection(serverRequest, preCloud, _memoryManager);
    }

    /// <summary>
    /// Checks run in priority order: Default mode always gives DefaultHttp, then an authenticated
    /// cloud user or a listed server URL gives CloudHttp, else CloudPeerToPeer. Example: a
    /// non-default mode, an unauthenticated cloud connection and an unlisted URL give
    /// CloudPeerToPeer.
    /// </summary>
    private ServerConnectionType DetectConnectionType(ServerRequest serverRequest, AuthenticationMode authMode)
    {
        if (authMode == AuthenticationMode.Default)
        {
            return ServerConnectionType.DefaultHttp;
        }

        if (_cloudUserConnection.IsAuthenticated)
        {
            return ServerConnectionType.CloudHttp;
        }

        // The URL test is exact ordinal string equality, so a difference in letter case or a
        // trailing slash counts as no match.
        var systemFromCloud = _cloudUserConnection.GetConnectionInfo().SystemsInformation.Any(s => s.ServerUrl == serverRequest.ServerUrl);
        if (systemFromCloud)
        {
            return ServerConnectionType.CloudHttp;
        }

        return ServerConnectionType.CloudPeerToPeer;
    }

    private void CheckConnectionParameters(ServerRequest serverRequest, ServerConnectionType connectionType)
    {
        // DefaultHttp has no case here, so such a request keeps the caller's credentials
        // unchanged.
        switch (connectionType)
        {
            case ServerConnectionType.CloudHttp:
                this.OverrideCredentialsForCloudHttp(serverRequest);
                break;
            case ServerConnectionType.CloudPeerToPeer:
                this.OverrideCredentialsForCloudPeer(serverRequest);
                break;
        }
    }

    private void OverrideCredentialsForCloudHttp(ServerRequest serverRequest)
    {
        var userConnectionInfo = _cloudUserConnection.GetConnectionInfo();
        // Edits go to the object returned by Clone, which then replaces the request's AuthInfo;
        // the password is left as the clone holds it.
        var authInfo = serverRequest.AuthInfo.Clone();

        // The user name is replaced by the login from the cloud connection info, and the user type
        // becomes Internal.
        authInfo.UserName = userConnectionInfo.ServerLogin;
        authInfo.UserType = UserType.Internal;
        serverRequest.AuthInfo = authInfo;
    }

    private void OverrideCredentialsForCloudPeer(ServerRequest serverRequest)
    {
        var authInfo = serverRequest.AuthInfo.Clone();

        authInfo.UserType = UserType.Cloud;
        serverRequest.AuthInfo = authInfo;
    }
}
