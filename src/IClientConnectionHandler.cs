using System;
using System.Collections.Generic;
using Gardalor;
using Config = Gardalor.Config;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public interface IClientConnectionHandler
{
    CommandLineArgs ClientCommandLine { get; }

    /// <summary>
    /// Called after a client is created; BeforeClientClosed is its counterpart.
    /// </summary>
    void AfterClientCreated(ConnectionSettings credentials);
    void BeforeClientClosed();

    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, RealTimeFrameProviding.NewChannelEventEventHandler handler);
    void GenerateCoreEventOnServer(RealTimeFrameProviding.CoreEvent coreEvent);
    RealTimeFrameProviding.IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}
