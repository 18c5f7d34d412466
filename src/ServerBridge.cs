/// <summary>
/// Static relay that forwards server calls to one ServerProvider stored by SetProvider;
/// SubscribeSystemEvent, GenerateCoreEventOnServer and CommandLineArgs do nothing or yield null
/// without a provider, while RealTimeSystemEventsChannel, NotifyClientCreated and
/// NotifyClientClosing require SetProvider to have been called first.
/// </summary>
public static class ServerBridge
{
    private static ServerProvider _provider;

    /// <summary>
    /// Replaces any earlier provider; passing null restores the no-provider state that HasProvider
    /// reports.
    /// </summary>
    public static void SetProvider(ServerProvider provider) { _provider = provider; }

    public static bool HasProvider
    {
        get { return _provider != null; }
    }

    public static void SubscribeSystemEvent(System.Guid subscriberId, System.Type systemEventType,
        Gardalor.RealTimeFrameProviding.NewChannelEventEventHandler handler)
    {
        if (_provider != null)
            _provider.SubscribeSystemEvent(subscriberId, systemEventType, handler);
    }

    public static Gardalor.CommandLineArgs CommandLineArgs
    {
        get
        {
            // Null when no provider is set.
            return _provider?.CommandLine;
        }
    }

    public static void GenerateCoreEventOnServer(Gardalor.RealTimeFrameProviding.CoreEvent coreEvent)
    {
        if (_provider != null)
            _provider.GenerateCoreEventOnServer(coreEvent);
    }

    public static Gardalor.RealTimeFrameProviding.IRealTimeSystemEventsChannel RealTimeSystemEventsChannel
    {
        get { return _provider.RealTimeSystemEventsChannel; }
    }

    public static void NotifyClientCreated(ServerConnectionOptions options)
    {
        _provider.AfterClientCreated(options);
    }

    public static void NotifyClientClosing()
    {
        _provider.BeforeClientClosed();
    }
}
