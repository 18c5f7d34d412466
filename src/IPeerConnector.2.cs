/*
 * Service that asynchronously connects a local and a remote endpoint into a peer connection using
 * encryption and delay info. It closes the peer with a status code and takes a request processor
 * as the peer handler.
 */
using System.Net;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.CloudIntegration.DataTransferObjects;
using Gardalor.CloudIntegration.PeerToPeer;

public interface IPeerConnector : IService
{
    IRequestProcessor PeerHandler { set; }
    Task<IPeerConnection> ConnectToPeer(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, EncryptionInfo encryptionInfo, ServerConnectionDelayInfo connectionDelayInfo);
    void ClosePeer(PeerCloseStatusCode statusCode);
}
