using System.Threading;
using System.Threading.Tasks;
using Gardalor.CloudIntegration;

public interface ICloudConnection
{
	/// <summary>
	/// Only ConnectAsync takes a CancellationToken. A status query through this interface cannot be
	/// cancelled.
	/// </summary>
	Task<ConnectionStatus> ConnectAsync(CloudAccountCredentials cloudAccountCredentials, CancellationToken token);

	Task<ConnectionStatus> GetConnectionStatusAsync(CloudAccountCredentials accountCredentials);

	void Disconnect();
}
