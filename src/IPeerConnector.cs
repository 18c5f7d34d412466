using System.Net;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.CloudIntegration.DataTransferObjects;

/// <summary>
/// Hole punching needs a known local endpoint as well as the remote one, so both are passed in.
/// </summary>
public interface IPeerConnector : IService
{
    /// <summary>
    /// Подключиться к получателю с помощью алгоритма TCP hole punch
    /// </summary>
    Task<IPeerConnection> ConnectToPeerAsync(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, EncryptionInfo encryptionInfo, ServerConnectionDelayInfo delayInfo);
}
