/*
 * Static facade that keeps a single IClientHost registered through SetServer and forwards event
 * subscriptions, core events, command-line arguments and client lifecycle notifications to it,
 * while also raising process-wide config-change and server-state events. SetServer should run
 * before the forwarding members are used: some calls quietly do nothing without a server, but
 * RealTimeSystemEventsChannel, NotifyClientCreated and NotifyBeforeClientClosed dereference it
 * directly.
 */
using Gardalor;
using System;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public static class ServerFacade2
{
    static IClientHost _server;
    static IMcLogger _logger;

    public static void SetServer(IClientHost server)
    {
        _server = server;
    }

    public static bool HasServer
    {
        get { return _server != null; }
    }

    public static event EventHandler ConfigUpdated;
    public static event EventHandler RequirementUpdateConfig;

    public static event Action ServerStateChanged;
    public static void OnConfigUpdated(object o)
    {
        // The logger is created once, with the category of whichever notification arrives first,
        // and is then reused by both notification methods.
        if (_logger == null)
        {
            _logger = LogHost.GetLogger2("ConfigUpdate");
        }

        _logger.LogInfo("Изменилась конфигурация на сервере. Нужна перезагрузка.");

        // Copying the delegate to a local before the null check keeps a concurrent unsubscribe
        // from nulling it between the check and the call.
        var handler = ConfigUpdated;
        if (handler != null)
        {
            handler(o, new EventArgs());
        }
    }

    public static void OnChannelsDeletedOrAddedInConfig(object o)
    {
        if (_logger == null)
        {
            _logger = LogHost.GetLogger2("ChannelsDeletedOrAddedInConfig");
        }

        _logger.LogInfo("Попытка обновить общую конфигурацию без перезагрузки.");

        var handler = RequirementUpdateConfig;
        if (handler != null)
        {
            handler(o, new EventArgs());
        }
    }

    public static void SubscribeSystemEvent(Guid subscriberId, Type systemEventType,
        RealTimeFrameProviding.NewChannelEventEventHandler handler)
    {
        if (_server != null)
        {
            _server.SubscribeSystemEvent(subscriberId, systemEventType, handler);
        }
    }

    public static CommandLineArgs CommandLine
    {
        // Returns null when no server has been set, so callers must handle that case.
        get { if (_server == null) return null; return _server.CommandLineArgs; }
    }

    public static void RaiseServerStateChanged()
    {
        var handler = ServerStateChanged;
        if (handler != null)
        {
            handler();
        }
    }

    public static void GenerateCoreEventOnServer(RealTimeFrameProviding.CoreEvent coreEvent)
    {
        if (_server != null)
        {
            _server.GenerateCoreEventOnServer(coreEvent);
        }
    }

    public static RealTimeFrameProviding.IRealTimeSystemEventsChannel RealTimeSystemEventsChannel
    {
        get { return _server.RealTimeSystemEventsChannel; }
    }

    public static void NotifyClientCreated(ServerConnection connection)
    {
        _server.AfterClientCreated(connection);
    }

    public static void NotifyBeforeClientClosed()
    {
        _server.BeforeClientClosed();
    }
}
