/*
 * Declares asynchronous cloud calls that each take account credentials and return either a typed
 * CloudResponse or a bare HttpResponseBase.
 */
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;
using System.Threading;
using System.Threading.Tasks;

public interface ICloudClient : IService
{
    /// <summary>
    /// The two system-information reads differ only in whether a cancellation token is accepted.
    /// </summary>
    Task<CloudResponse<SystemInformation>> GetSystemInformationAsync(CloudAccountCredentials cloudAccountCredentials, CancellationToken cancellationToken);
    Task<CloudResponse<SystemInformation>> GetSystemInformation(CloudAccountCredentials cloudAccountCredentials);
    /// <summary>
    /// The entitlement and update calls return HttpResponseBase, so no typed payload is declared
    /// for their results.
    /// </summary>
    Task<HttpResponseBase> GetEntitlementsAsync(CloudAccountCredentials cloudAccountCredentials, int serverPort, CancellationToken cancellationToken);
    Task<HttpResponseBase> UpdateSystemInformationAsync(CloudAccountCredentials cloudAccountCredentials, SystemInformation information);
    /// <summary>
    /// A signal server can be requested by server port and system Guid, or by a slave server's Guid
    /// through GetSignalServerByIdAsync.
    /// </summary>
    Task<CloudResponse<SignalServerInformation>> GetSignalServerAsync(CloudAccountCredentials cloudAccountCredentials, int serverPort, System.Guid systemGuid);
    Task<CloudResponse<SignalServerInformation>> GetSignalServerByIdAsync(CloudAccountCredentials cloudAccountCredentials, System.Guid slaveServerGuid);
    Task<CloudResponse<CloudUserConnectionInformation>> GetUserConnectionInfoAsync(CloudAccountCredentials cloudAccountCredentials);
}
