/*
 * Assembles an IIssueReporter from a SelfDiagnosticsClient that reads issues and a
 * ServerIssueRemover that reports them, both sharing one ServerRequestProxy. These are wrapped in
 * a subscription fed by a RemoteIssuesChecker and returned as a RemoteIssueService. Create also
 * reconnects each part when its connection fails.
 */
using Gardalor.ClientServer.ClientLib;
using Gardalor.ConfigProviding;

public static class SelfDiagnosticsServiceFactory
{
    public static IIssueReporter CreateFromParameters(ServerConnectionInfo connectionParameters)
    {
        var serverRequestProxy = new ServerRequestProxy();
        ISelfDiagnosticsStore remoteReceiver = new SelfDiagnosticsClient(serverRequestProxy, connectionParameters);
        ISelfDiagnosticsReporter issueRemover = new ServerIssueRemover(serverRequestProxy, connectionParameters);
        return CreateInternal(remoteReceiver, issueRemover);
    }

    public static IIssueReporter Create(ServerConnectionInfo connectionParameters, ISingleServerConfigReader singleServerConfigReader)
    {
        var eventsInvoker = new ServerRequestProxy();
        ISelfDiagnosticsStore remoteReceiver = new SelfDiagnosticsClient(eventsInvoker, connectionParameters);
        ISelfDiagnosticsReporter connectionController = new ServerIssueRemover(eventsInvoker, connectionParameters);
        // When either part reports a failed connection, fresh parameters are read from the local
        // config and passed to that part only; if none can be derived, the part keeps its old
        // ones.
        remoteReceiver.connectionFailedHandler += (o, args) =>
        {
            ServerConnectionInfo connParams = ConnectionParameterFactory.TryGetConnectionParameters(singleServerConfigReader);
            if (connParams == null)
                return;
            remoteReceiver.RegisterListener(connParams);
        };
        connectionController.connectionFailedHandler += (o, args) =>
        {
            ServerConnectionInfo connParams = ConnectionParameterFactory.TryGetConnectionParameters(singleServerConfigReader);
            if (connParams == null)
                return;
            connectionController.RegisterListener(connParams);
        };
        return CreateInternal(remoteReceiver, connectionController);
    }

    private static RemoteIssueService CreateInternal(ISelfDiagnosticsStore remoteIssuesProvider,
        ISelfDiagnosticsReporter eventsInvoker)
    {
        // ThreadDelay becomes the delayer that the checker calls after each poll.
        var remoteIssuesChecker = new RemoteIssuesChecker(remoteIssuesProvider, new ThreadDelay());
        return new RemoteIssueService(new SelfDiagnosticsSubscription(eventsInvoker, remoteIssuesChecker));
    }
}
