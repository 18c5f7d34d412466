using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IClientContext
{
    CommandLineArgs CommandLine { get; }
    void AfterClientCreated(ServerConnectionOptions credentials);
    void BeforeClientClosed();
    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);
    void GenerateCoreEventOnServer(CoreEvent coreEvent);
    IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}
