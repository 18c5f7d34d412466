/*
 * Fetches self-diagnostics issues by sending a SelfDiagnosticsGetIssuesRequest through the command
 * dispatcher, using connection parameters that can be replaced. CollectIssuesAsync runs the
 * synchronous Query on a long-running task. Query turns every failure into a null result. For
 * authentication or connection failures it first raises ConnectionParametersInvalid, so a
 * subscriber can supply new parameters through SetIssueHandler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.ClientServer.SelfDiagnostics;
using Gardalor.SelfDiagnostics;

public sealed class RemoteIssuesReceiver : IDisposable, IRemoteIssuesReceiver {
    private readonly ICommandDispatcher serverRequestExecutor;
    private AuthenticatedConnection connectionParameters;

    public RemoteIssuesReceiver(ICommandDispatcher serverRequestExecutor, AuthenticatedConnection connectionParameters) {
        if ( serverRequestExecutor == null ) {
            throw new ArgumentNullException("serverRequestExecutor");
        }
        if ( connectionParameters == null ) {
            throw new ArgumentNullException("connectionParameters");
        }

        this.serverRequestExecutor = serverRequestExecutor;
        this.connectionParameters = connectionParameters;
    }

    /// <summary>Could not connect to the server</summary>
    public event EventHandler ConnectionParametersInvalid;

    /// <summary>
    /// Builds a one-off receiver that uses the default observer credentials. Construction failures,
    /// such as a null URL reaching the constructor check, yield a completed task with null rather
    /// than a faulted task.
    /// </summary>
    public static Task<List<SelfDiagnosticsIssue>> GetSelfDiagnosticsIssuesAsync(string serverUrl) {
        try {
            var connectionParameters = new AuthenticatedConnection(serverUrl, Defaults.ObserverConnection.Credentials);
            var receiver = new RemoteIssuesReceiver(new ServerRequestHandler(), connectionParameters);
            return receiver.CollectIssuesAsync();
        }
        catch (Exception err) {
            SelfDiagnosticsLog.Logger.LogInfoException(err, "Ошибка при попытке получения информации о сервере");
            return Task.FromResult<List<SelfDiagnosticsIssue>>(null);
        }
    }

    public void SetIssueHandler(AuthenticatedConnection connectionParameters) {
        // Unlike the constructor, this does no null check. The next Query reads whatever is stored
        // here.
        this.connectionParameters = connectionParameters;
    }

    public Task<List<SelfDiagnosticsIssue>> CollectIssuesAsync() {
        // Query blocks until the dispatcher returns, so LongRunning hints the scheduler to give it
        // its own thread instead of a pool thread.
        return Task.Factory.StartNew(Query, TaskCreationOptions.LongRunning);
    }

    public void Dispose() {
        
    }

    private List<SelfDiagnosticsIssue> Query() {
        try {
            var request = new SelfDiagnosticsGetIssuesRequest(connectionParameters.Endpoint, connectionParameters.Credentials);
            return serverRequestExecutor.Send<List<SelfDiagnosticsIssue>>(request);
        }
        catch ( Exception err ) when ( (err is ServerNotAuthentificatedException) || (err is ServerConnectionException) ) {
            ConnectionParametersInvalid?.Invoke(this, EventArgs.Empty);
            SelfDiagnosticsLog.Logger.LogInfoException(err, "Ошибка при попытке получения информации о сервере, возможно изменились данные");
            return null;
        }
        catch ( Exception err ) {
            SelfDiagnosticsLog.Logger.LogInfoException(err, "Ошибка при попытке получения информации о сервере");
            return null;
        }
    }
}
