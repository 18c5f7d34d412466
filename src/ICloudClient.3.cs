/*
 * Declares asynchronous cloud calls, each taking account credentials. They fetch and send system
 * information, check system status for a camera number, and look up signal server and user
 * connection details. Results come back wrapped in CloudResponse or HttpStatusResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;

/// <summary>
/// Действия, не требующие аутентификации
/// </summary>
public interface ICloudClient : IService
{
	/// <summary>
	/// This overload takes a cancellation token, and the next one omits it.
	/// </summary>
	Task<CloudResponse<SystemInformation>> GetSystemInformationAsync( CloudAccountCredentials credentials,
		CancellationToken token );
	Task<CloudResponse<SystemInformation>> GetSystemInformationAsync( CloudAccountCredentials credentials );
	/// <summary>
	/// Status is checked per camera number and is cancellable through the token.
	/// </summary>
	Task<HttpStatusResult> GetSystemStatusAsync( CloudAccountCredentials credentials, int cameraNumber, CancellationToken token );
	Task<HttpStatusResult> SendSystemInformationAsync( CloudAccountCredentials credentials, SystemInformation systemInfo );
	Task<CloudResponse<SignalServerInformation>> GetSignalServerInformationAsync( CloudAccountCredentials credentials, int cameraNumber, Guid serverId );
	Task<CloudResponse<SignalServerInformation>> GetSiteSignalServerInformationAsync( CloudAccountCredentials credentials, Guid siteId );
	Task<CloudResponse<CloudUserConnectionInformation>> GetCloudUserConnectionAsync( CloudAccountCredentials credentials );
}
