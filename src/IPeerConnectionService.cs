/*
 * Service that, given cloud credentials, a system id and client connection info, asynchronously
 * returns peer server connection info.
 */
using System;
using System.Threading.Tasks;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;

public interface IPeerConnectionService : Gardalor.IService
{
	Task<PeerServerConnectionInfoForClient> GetPeerServerConnectionInfo(CloudAccountCredentials credentials, Guid systemId, PeerClientConnectionInfo clientConnectionInfo);
}
