/*
 * Cloud integration service. It reads system information, registers or updates a server, lists
 * user connections, and fetches signal server information. Every call takes account credentials.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;

public interface ICloudService : IService
{
    /// <summary>
    /// This is the only call here with a CancellationToken apart from RegisterServer.
    /// </summary>
    Task<CloudResponse<SystemInformation>> GetSystemInformation(
        CloudAccountCredentials credentials, CancellationToken cancellationToken);

    /// <summary>
    /// Registration takes a port, while UpdateServer takes a SystemInformation instead.
    /// </summary>
    Task<RegistrationResult> RegisterServer(
        CloudAccountCredentials credentials, int port, CancellationToken cancellationToken);

    Task<RegistrationResult> UpdateServer(
        CloudAccountCredentials credentials, SystemInformation systemInformation);

    Task<CloudResponse<CloudUserConnectionInformation>>
        GetUserConnections(CloudAccountCredentials credentials);

    /// <summary>
    /// Same as GetSystemInformation except that it takes no CancellationToken.
    /// </summary>
    Task<CloudResponse<SystemInformation>> GetSystemInformationNoCancel(
        CloudAccountCredentials credentials);

    /// <summary>
    /// Looks up signal server information by port and server id. GetSignalServerInfoById uses the
    /// server id alone.
    /// </summary>
    Task<CloudResponse<SignalServerInformation>> GetSignalServerInfo(
        CloudAccountCredentials credentials, int port, Guid serverId);

    Task<CloudResponse<SignalServerInformation>> GetSignalServerInfoById(
        CloudAccountCredentials credentials, Guid serverId);
}
