/*
 * Sends self-diagnostics requests to a server through an injected command dispatcher, taking the
 * endpoint and credentials from the current connection parameters. ForceRemoveIssueAsync runs the
 * request inside a separate task and logs failures instead of returning them. Authentication or
 * connection failures also raise ServerChanged. SetConnectionParameters swaps the parameters used
 * by later requests, and Dispose does nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.ClientServer.SelfDiagnostics;
using Gardalor.SelfDiagnostics;

using log4net;

public sealed class SelfDiagnosticsClient : IDisposable, ISelfDiagnosticsSink
{
	private readonly ICommandDispatcher _serverRequestExecutor;

	private AuthenticatedConnection _connectionParameters;

	/// <summary>
	/// Обработчики события смены сервера
	/// </summary>
	private EventHandler serverChanged;

	public void Dispose()
	{ }

	/// <summary>
	/// ctor
	/// </summary>
	/// <param name="serverRequestExecutor"> The command dispatcher. </param>
	/// <param name="connectionParameters"> The connection parameters. </param>
	public SelfDiagnosticsClient(ICommandDispatcher serverRequestExecutor, AuthenticatedConnection connectionParameters)
	{
		if (serverRequestExecutor == null)
		{
			throw new ArgumentNullException("serverRequestExecutor");
		}

		if (connectionParameters == null)
		{
			throw new ArgumentNullException("connectionParameters");
		}

		this._serverRequestExecutor = serverRequestExecutor;
		this._connectionParameters = connectionParameters;
	}

	public event EventHandler ServerChanged
	{
		// Lock-free subscription: it builds a combined delegate and stores it only if the field
		// still holds the value read earlier. If another thread changed the field in the meantime,
		// it retries with that thread's value.
		add
		{
			EventHandler currentHandler;
			EventHandler oldHandler = this.serverChanged;

			do
			{
				currentHandler = oldHandler;
				var newHandler = (EventHandler)Delegate.Combine(currentHandler, value);

				oldHandler = Interlocked.CompareExchange(ref this.serverChanged, newHandler, currentHandler);
			}
			while (oldHandler != currentHandler);
		}

		// Uses the same retry pattern as add. Removing a handler that was never added leaves the
		// list unchanged.
		remove
		{
			EventHandler currentHandler;
			EventHandler oldHandler = this.serverChanged;

			do
			{
				currentHandler = oldHandler;
				var newHandler = (EventHandler)Delegate.Remove(currentHandler, value);

				oldHandler = Interlocked.CompareExchange(ref this.serverChanged, newHandler, currentHandler);
			}
			while (oldHandler != currentHandler);
		}
	}

	/// <summary>
	/// The field is read when a request is built inside the task, so a request that has not reached
	/// that point yet picks up the new value.
	/// </summary>
	public void SetConnectionParameters(AuthenticatedConnection newConnectionParameters)
	{
		this._connectionParameters = newConnectionParameters;
	}

	public async Task ForceRemoveIssueAsync(SelfDiagnosticsIssue issue)
	{
		try
		{
			// LongRunning asks the default scheduler for a dedicated thread, so the blocking
			// Execute call does not occupy a pool thread.
			await Task.Factory.StartNew(() =>
				{
					try
					{
						var request = new SelfDiagnosticsForceRemoveIssueRequest(this._connectionParameters.Endpoint, issue, this._connectionParameters.Credentials);

						this._serverRequestExecutor.Execute(request);
					}
					catch (Exception ex) when (ex is ServerNotAuthentificatedException || ex is ServerConnectionException)
					{
						// If there are no subscribers, the null-conditional call does nothing. The
						// event is raised before the failure is logged.
						this.serverChanged?.Invoke(this, EventArgs.Empty);
						SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка при попытке получения информации о сервере, возможно изменились данные");
					}
					catch (Exception ex)
					{
						SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка во время принудительного удаления уведомления с сервера");
					}
				},
				TaskCreationOptions.LongRunning);
		}
		catch (Exception ex)
		{
			// Catches anything thrown while starting or awaiting the task. Because the task body
			// already catches its own exceptions, failures end up in the log rather than being
			// returned to the caller.
			SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка во время принудительного удаления уведомления с сервера");
		}
	}
}
