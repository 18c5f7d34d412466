/*
 * Service that asynchronously connects a local endpoint to a remote endpoint, producing an
 * IPeerConnection. It uses encryption info and connection delay info.
 */
using System.Net;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.CloudIntegration.DataTransferObjects;

public interface IServerConnectionService : IService
{
    Task<IPeerConnection> ConnectAsync(
        IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, EncryptionInfo encryptionInfo, ServerConnectionDelayInfo delayInfo);
}
