using System;
using System.Threading.Tasks;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;

public interface ICloudPeerConnector : Gardalor.IService
{
	Task<PeerServerConnectionInfoForClient> GetPeerServerConnectionInfoAsync(CloudAccountCredentials credentials, Guid serverId, PeerClientConnectionInfo clientConnectionInfo);
}
