    /*
     * Static gateway that forwards calls to a single IClientConnectionHandler stored in a shared
     * static field by SetHost. SubscribeSystemEvent and GenerateCoreEventOnServer do nothing until
     * a host is set, and LaunchArguments returns null until then. RealTimeSystemEventsChannel,
     * NotifyClientCreated and NotifyClientClosed use the host without a check, so SetHost must be
     * called before them.
     */
    using System;
    using Gardalor;
    using Gardalor.RealTimeFrameProviding;

    public static class ServerGateway
    {
        private static IClientConnectionHandler _host;

        /// <summary>
        /// Replaces any earlier handler, and passing null returns the gateway to its no-host state.
        /// </summary>
        public static void SetHost(IClientConnectionHandler host)
        {
            _host = host;
        }

        public static bool HasHost
        {
            get { return _host != null; }
        }

        public static void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler)
        {
            if (_host != null)
            {
                _host.SubscribeSystemEvent(subscriberId, systemEventType, handler);
            }
        }

        public static CommandLineArgs LaunchArguments
        {
            get
            {
                if (_host == null)
                    return null;

                return _host.ClientCommandLine;
            }
        }

        public static void GenerateCoreEventOnServer(CoreEvent coreEvent)
        {
            if (_host != null)
            {
                _host.GenerateCoreEventOnServer(coreEvent);
            }
        }

        public static IRealTimeSystemEventsChannel RealTimeSystemEventsChannel
        {
            get
            {
                return _host.RealTimeSystemEventsChannel;
            }
        }
        
        public static void NotifyClientCreated(ConnectionSettings settings)
        {
            _host.AfterClientCreated(settings);
        }

        public static void NotifyClientClosed()
        {
            _host.BeforeClientClosed();
        }
    }
