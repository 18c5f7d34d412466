public interface IPeerConnectionInfoService : Gardalor.IService
{
    System.Threading.Tasks.Task<Gardalor.CloudIntegration.DataTransferObjects.PeerServerConnectionInfoForClient>
     GetPeerServerConnectionInfoAsync(Gardalor.CloudIntegration.CloudAccountCredentials credentials, System.Guid serverId, Gardalor.CloudIntegration.DataTransferObjects.PeerClientConnectionInfo clientConnectionInfo);
    
}
