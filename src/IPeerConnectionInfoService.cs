public interface IPeerConnectionInfoService : Gardalor.IService
{
    System.Threading.Tasks.Task<Gardalor.CloudIntegration.DataTransferObjects.PeerServerConnectionInfoForClient>
     GetPeerServerConnectionInfoAsync(Gardalor.CloudIntegration.CloudAccountCredentials p0, System.Guid p1, Gardalor.CloudIntegration.DataTransferObjects.PeerClientConnectionInfo p2);
    
}
