/*
 * Asks the server to force-remove a self-diagnostics issue, running the blocking request on a
 * long-running task so the caller can await it. Submit can replace the connection settings at any
 * time, and each request reads them when its task runs, not when SendIssueAsync was called. Errors
 * never reach the caller. Authentication and connection failures raise ConnectionLost and are
 * logged, and any other failure is only logged.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.ClientServer.SelfDiagnostics;
using Gardalor.SelfDiagnostics;


public sealed class SelfDiagnosticsIssueRemover: IDisposable, IDiagnosticsReporter
{
	private readonly IRequestHandler _serverRequestExecutor;
	private ServerConnectionInfo _connectionParameters;

	public SelfDiagnosticsIssueRemover(IRequestHandler serverRequestExecutor, ServerConnectionInfo connectionParameters)
	{
		if (serverRequestExecutor == null)
			throw new ArgumentNullException(nameof(serverRequestExecutor));

		if (connectionParameters == null)
			throw new ArgumentNullException(nameof(connectionParameters));

		_serverRequestExecutor = serverRequestExecutor;
		_connectionParameters = connectionParameters;
	}

	public void Dispose()
	{
	}

	public event EventHandler ConnectionLost;

	public void Submit(ServerConnectionInfo connectionParameters)
	{
		_connectionParameters = connectionParameters;
	}

	public async System.Threading.Tasks.Task SendIssueAsync(SelfDiagnosticsIssue issue)
	{
		try
		{
			await System.Threading.Tasks.Task.Factory.StartNew(
				() =>
				{
					try
					{
						var request = new SelfDiagnosticsForceRemoveIssueRequest(_connectionParameters.ServerUrls, issue, _connectionParameters.AuthInfo);
						_serverRequestExecutor.ExecuteDefaultNotAttachRequestWithTryConnect(request);
					}
					catch (Exception ex) when (ex is ServerNotAuthentificatedException || ex is ServerConnectionException)
					{
						// Subscribers are notified before the log entry is written, and the
						// exception is swallowed so the task completes normally.
						ConnectionLost?.Invoke(this, EventArgs.Empty);
						LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Ошибка при попытке получения информации о сервере, возможно изменились данные");
					}
					catch (Exception ex)
					{
						LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Ошибка во время принудительного удаления уведомления с сервера");
					}
				}, System.Threading.Tasks.TaskCreationOptions.LongRunning);
		}
		catch (Exception ex)
		{
			// Catches failures in starting or awaiting the task itself, since the inner handlers
			// already cover the request.
			LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Ошибка во время принудительного удаления уведомления с сервера");
		}
	}
}
