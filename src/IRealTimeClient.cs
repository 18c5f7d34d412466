using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IRealTimeClient
{
    CommandLineArgs StartupArgs { get; }
    void AfterClientCreated(ClientCredentials credentials);
    void BeforeClientClosed();
    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);
    void GenerateCoreEventOnServer(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}
