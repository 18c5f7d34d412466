public interface IPeerConnector2 : Gardalor.IService {
    IEntityResolver Configuration { set; }
    System.Threading.Tasks.Task<IPeerConnection> ConnectAsync(System.Net.IPEndPoint localEndPoint, System.Net.IPEndPoint remoteEndPoint, Gardalor.CloudIntegration.DataTransferObjects.EncryptionInfo encryptionInfo, Gardalor.CloudIntegration.DataTransferObjects.ServerConnectionDelayInfo delayInfo);
    void Disconnect(Gardalor.CloudIntegration.PeerToPeer.PeerCloseStatusCode statusCode);
}
