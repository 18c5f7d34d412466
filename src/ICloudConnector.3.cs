/*
 * Connects to a cloud account with cancellation, queries connection status for given credentials,
 * and disconnects.
 */
using System.Threading;
using System.Threading.Tasks;
using Gardalor.CloudIntegration;

public interface ICloudConnector
{
    Task<ConnectionStatus> ConnectAsync(CloudAccountCredentials cloudAccountCredentials, CancellationToken token);
    Task<ConnectionStatus> GetConnectionStatusAsync(CloudAccountCredentials accountCredentials);
    void Disconnect();
}
