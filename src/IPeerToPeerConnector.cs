public interface IPeerToPeerConnector : Gardalor.IService
{
    /// <summary>
    /// The callback is set-only, so other code cannot read back which handler is installed.
    /// </summary>
    CallbackHandler Callback { set; }
    System.Threading.Tasks.Task<IPeerConnection>
     ConnectToPeerAsync(System.Net.IPEndPoint p0, System.Net.IPEndPoint p1, Gardalor.CloudIntegration.DataTransferObjects.EncryptionInfo p2, Gardalor.CloudIntegration.DataTransferObjects.ServerConnectionDelayInfo p3);
    void ClosePeerConnection(Gardalor.CloudIntegration.PeerToPeer.PeerCloseStatusCode p0);
    
}
