public interface IPeerToPeerConnector : Gardalor.IService
{
    /// <summary>
    /// The callback is set-only, so other code cannot read back which handler is installed.
    /// </summary>
    CallbackHandler Callback { set; }
    System.Threading.Tasks.Task<IPeerConnection>
     ConnectToPeerAsync(System.Net.IPEndPoint localEndPoint, System.Net.IPEndPoint remoteEndPoint, Gardalor.CloudIntegration.DataTransferObjects.EncryptionInfo encryptionInfo, Gardalor.CloudIntegration.DataTransferObjects.ServerConnectionDelayInfo delayInfo);
    void ClosePeerConnection(Gardalor.CloudIntegration.PeerToPeer.PeerCloseStatusCode statusCode);
    
}
