/*
 * A client session exposing command-line arguments and hooks called after the client is created
 * and before it closes. It also subscribes handlers to system events by subscriber id and event
 * type and generates core events on the server.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IClientSession2
{
    CommandLineArgs CommandLine { get; }

    void AfterClientCreated(ServerConnection credentials);

    void BeforeClientClosed();

    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);

    void GenerateCoreEventOnServer(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}
