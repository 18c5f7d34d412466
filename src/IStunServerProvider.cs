using Gardalor.CloudIntegration;

public interface IStunServerProvider : Gardalor.IService
{
    System.Threading.Tasks.Task<CloudResponse<Gardalor.CloudIntegration.DataTransferObjects.StunServerInformation>> GetStunServers();
}
