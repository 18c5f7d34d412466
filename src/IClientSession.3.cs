/*
 * Session contract that exposes command-line arguments and a real-time system events channel. It
 * also provides hooks around client creation and closing, subscribes handlers to system events by
 * event type, and sends core events to the server.
 */
using Gardalor.RealTimeFrameProviding;
using System;

public interface IClientSession
{
    Gardalor.CommandLineArgs CommandArgs { get; }

    /// <summary>
    /// Receives the credentials the client was created with, so it runs only after creation.
    /// </summary>
    void AfterClientCreated(ClientCredentials credentials);

    void BeforeClientClosed();

    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);

    void GenerateCoreEventOnServer(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}
