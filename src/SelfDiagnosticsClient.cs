/*
 * Fetches the server's self-diagnostics issues by sending a SelfDiagnosticsGetIssuesRequest
 * through an IServerRequestSender on a long-running task, and returns null instead of throwing
 * when the request fails. Authentication and connection failures also raise
 * connectionFailedHandler, whose subscriber can supply new connection details through
 * RegisterListener. The next fetch uses those details, because each request is built from the
 * current field.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.ClientServer.SelfDiagnostics;
using Gardalor.SelfDiagnostics;
using log4net;

public sealed class SelfDiagnosticsClient : IDisposable, ISelfDiagnosticsStore
{
    private readonly IServerRequestSender _serverRequestExecutor;
    private ServerConnectionInfo _connectionParameters;

    public SelfDiagnosticsClient(IServerRequestSender serverRequestExecutor,
        ServerConnectionInfo connectionParameters)
    {
        if (serverRequestExecutor == null)
            throw new ArgumentNullException(nameof(serverRequestExecutor));
        if (connectionParameters == null)
            throw new ArgumentNullException(nameof(connectionParameters));
        _serverRequestExecutor = serverRequestExecutor;
        _connectionParameters = connectionParameters;
    }

    public event EventHandler connectionFailedHandler;

    /// <summary>
    /// Holds no resources of its own, so disposal does nothing.
    /// </summary>
    public void Dispose()
    {
    }

    // <summary>
    // Проверка на собственные ошибки сервера
    // </summary>
    // <param name="serverUrls">Адрес сервера для получения ошибок</param>
    // <param name="authInfo">Данные для аутентификации</param>
    public static Task<List<SelfDiagnosticsIssue>> GetIssuesAsync(ServerUrls serverUrls, AuthInfo authInfo)
    {
        // Errors while building the client are logged and turned into a completed task with a null
        // result; errors in the request itself are handled inside GetIssuesFromServer.
        try
        {
            ServerConnectionInfo connectionParameters = new ServerConnectionInfo(serverUrls, authInfo);
            SelfDiagnosticsClient remoteIssuesProvider = new SelfDiagnosticsClient(new ServerRequestProxy(), connectionParameters);
            return remoteIssuesProvider.GetIssuesAsync();
        }
        catch (Exception ex)
        {
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex, "Error trying to get information about server");
            return Task.FromResult<List<SelfDiagnosticsIssue>>(null);
        }
    }

    public void RegisterListener(ServerConnectionInfo connectionParameters)
    {
        _connectionParameters = connectionParameters;
    }

    public Task<List<SelfDiagnosticsIssue>> GetIssuesAsync()
    {
        // LongRunning asks the scheduler for a dedicated thread, because SendRequest is a
        // synchronous call that holds its thread until it returns.
        return Task.Factory.StartNew(GetIssuesFromServer, TaskCreationOptions.LongRunning);
    }

    private List<SelfDiagnosticsIssue> GetIssuesFromServer()
    {
        try
        {
            var issuesRequest = new SelfDiagnosticsGetIssuesRequest(_connectionParameters.ServerUrls, _connectionParameters.AuthInfo);
            return _serverRequestExecutor.SendRequest<List<SelfDiagnosticsIssue>>(issuesRequest);
        }
        catch (Exception ex) when (ex is ServerNotAuthentificatedException || ex is ServerConnectionException)
        {
            // Authentication or connection failures indicate that the stored address or
            // credentials may be stale, so listeners are notified before logging, and the caller
            // gets null.
            connectionFailedHandler?.Invoke(this, EventArgs.Empty);
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex,
                "Error trying to get information about server, the data may have changed");
            return null;
        }
        catch (Exception ex)
        {
            // Any other error is only logged, and connectionFailedHandler is not raised.
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(ex,
                "Error trying to get information about server");
            return null;
        }
    }
}
