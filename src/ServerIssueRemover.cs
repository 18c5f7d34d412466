/*
 * Asks the server to force-remove a self-diagnostics issue. ReportIssueAsync builds a
 * SelfDiagnosticsForceRemoveIssueRequest from the current connection info and sends it on a
 * long-running task, so the caller awaits without blocking. RegisterListener swaps the connection
 * info used by later requests. Failures never reach the caller: they are logged, and
 * authentication or connection failures also fire connectionFailedHandler.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.ClientServer.SelfDiagnostics;
using Gardalor.SelfDiagnostics;

public sealed class ServerIssueRemover : IDisposable, ISelfDiagnosticsReporter
{
	private readonly IServerRequestSender serverRequestSender;
	private ServerConnectionInfo connectionInfo;

    public ServerIssueRemover(IServerRequestSender serverRequestExecutor,
        ServerConnectionInfo connectionParameters)
    {
        if (serverRequestExecutor == null)
        {
            throw new ArgumentNullException("serverRequestExecutor");
        }
        if (connectionParameters == null)
        {
            throw new ArgumentNullException("connectionParameters");
        }

        serverRequestSender = serverRequestExecutor;
        connectionInfo = connectionParameters;
    }

    public void Dispose()
	{ }

	public event EventHandler connectionFailedHandler;

	/// <summary>
	/// Requests built after this call use the new server URLs and auth info.
	/// </summary>
	public void RegisterListener(ServerConnectionInfo newConnectionInfo)
	{
		connectionInfo = newConnectionInfo;
	}
	public async Task ReportIssueAsync(SelfDiagnosticsIssue notification)
	{
		try
		{
			await Task.Factory.StartNew(
				() =>
				{
					try
					{
						// connectionInfo is read inside the task, so the request uses whatever
						// RegisterListener set last before the task ran.
						var request = new SelfDiagnosticsForceRemoveIssueRequest(connectionInfo.ServerUrls, notification, connectionInfo.AuthInfo);

						serverRequestSender.SendCommand(request);
					}
					catch (Exception ex) when (ex is ServerNotAuthentificatedException || ex is ServerConnectionException)
					{
						connectionFailedHandler?.Invoke(this, EventArgs.Empty);
						LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error when trying to obtain information about the server, the data has changed");
					}
					catch (Exception ex)
					{
						LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error during forced removal of notification from server");
					}
				}, TaskCreationOptions.LongRunning);
		}
		catch (Exception ex)
		{
			// Catches failures from starting or awaiting the task; errors from the send itself are
			// already handled inside it.
			LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error during forced removal of notification from server");
		}
	}
}
