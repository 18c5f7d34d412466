/*
 * Connects to a cloud account asynchronously with cancellation, queries the status for given
 * credentials, and disconnects; both async calls return a ConnectionStatus.
 */
using System.Threading;
using Gardalor.CloudIntegration;

public interface ICloudConnector
{
    System.Threading.Tasks.Task<ConnectionStatus> ConnectAsync(CloudAccountCredentials cloudAccountCredentials,
        CancellationToken token);

    System.Threading.Tasks.Task<ConnectionStatus> GetConnectionStatusAsync(
        CloudAccountCredentials accountCredentials);

    void Disconnect();
}
