using Gardalor;
using Gardalor.CloudIntegration.DataTransferObjects;
using System.Net;
using System.Threading.Tasks;

// сервис для установления соединений с серверами Мак через сокет
public interface IConnectionNegotiator : IService
{
    /// <summary>
    /// Opens a socket connection to a server, going through the proxy endpoint and using the given
    /// encryption and delay settings.
    /// </summary>
    Task<IPeerConnection> NegotiateConnectionAsync(
        IPEndPoint serverEndPoint,
        IPEndPoint proxyEndPoint,
        EncryptionInfo encryptionInfo,
        ServerConnectionDelayInfo delayInfo);
}
