/*
 * Host side of a client. It exposes the command-line arguments and a real-time system events
 * channel, and is called after a client is created with its server connection and again before it
 * closes. It also registers a subscriber's handler for a system event type and sends core events
 * to the server.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IClientHost
{
    CommandLineArgs CommandLineArgs { get; }

    void AfterClientCreated(ServerConnection credentials);

    void BeforeClientClosed();

    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);

    void GenerateCoreEventOnServer(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}
#pragma warning restore 1591
