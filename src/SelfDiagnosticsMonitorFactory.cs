/*
 * Assembles a self-diagnostics monitor. A receiver and a sink share one ServerRequestHandler and
 * one set of connection parameters. These are wrapped in a RemoteIssuesChecker paced by a
 * DelayService, then a RemoteIssuesWatcher, then a SelfDiagnosticsMonitor. Create also wires
 * recovery: when either component signals a problem, parameters are re-resolved from the
 * single-server configuration and pushed back into it.
 */
using Gardalor.ConfigProviding;

public static class SelfDiagnosticsMonitorFactory {
    /// <summary>
    /// No recovery handlers are attached here, so the given parameters stay fixed for the monitor's
    /// lifetime.
    /// </summary>
    public static IDiagnosticsReporter CreateFromParameters(AuthenticatedConnection connectionParameters) {
        var requestHandler = new ServerRequestHandler();
        IRemoteIssuesReceiver remoteIssuesReceiver = new RemoteIssuesReceiver(requestHandler, connectionParameters);
        ISelfDiagnosticsSink selfDiagnosticsClient = new SelfDiagnosticsClient(requestHandler, connectionParameters);
        return CreateSelfDiagnosticsMonitor(remoteIssuesReceiver, selfDiagnosticsClient);
    }

    public static IDiagnosticsReporter Create(AuthenticatedConnection connectionParameters, ISingleServerConfigReader singleServerConfigReader) {
        var requestHandler = new ServerRequestHandler();
        IRemoteIssuesReceiver remoteIssuesReceiver = new RemoteIssuesReceiver(requestHandler, connectionParameters);
        ISelfDiagnosticsSink selfDiagnosticsClient = new SelfDiagnosticsClient(requestHandler, connectionParameters);

        // Each handler updates only its own component, so the receiver and the sink can end up
        // holding different parameters.
        remoteIssuesReceiver.ConnectionParametersInvalid += (sender, args) => {
            var parameters = ConnectionParameterResolver.TryGetConnectionParameters(singleServerConfigReader);
            // When resolution fails, the old parameters stay in place and the next failure tries
            // again.
            if ( parameters == null ) {
                return;
            }
            remoteIssuesReceiver.SetIssueHandler(parameters);
        };
        selfDiagnosticsClient.ServerChanged += (sender, args) => {
            var parameters = ConnectionParameterResolver.TryGetConnectionParameters(singleServerConfigReader);
            if ( parameters == null ) {
                return;
            }
            selfDiagnosticsClient.SetConnectionParameters(parameters);
        };

        return CreateSelfDiagnosticsMonitor(remoteIssuesReceiver, selfDiagnosticsClient);
    }

    private static SelfDiagnosticsMonitor CreateSelfDiagnosticsMonitor(IRemoteIssuesReceiver remoteIssuesReceiver, ISelfDiagnosticsSink selfDiagnosticsSink) {
        // The watcher later disposes this checker and the sink, so the monitor owns everything
        // built here.
        var remoteIssuesChecker = new RemoteIssuesChecker(remoteIssuesReceiver, new DelayService());
        return new SelfDiagnosticsMonitor(new RemoteIssuesWatcher(selfDiagnosticsSink, remoteIssuesChecker));
    }
}
