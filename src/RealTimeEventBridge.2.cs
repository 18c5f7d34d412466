/*
 * Forwards client-side event calls to one static IClientSession2 set by Initialize. Until then,
 * subscribing and generating core events do nothing and CommandLine returns null, while the
 * channel and client lifecycle calls need Initialize to have run first.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Net.Http;

public static class RealTimeEventBridge
{
    /// <summary>
    /// Shared by every caller in the process; Initialize replaces it, and passing null returns the
    /// bridge to its uninitialized state.
    /// </summary>
    private static IClientSession2 session;
    public static void Initialize(IClientSession2 clientSession)
    {
        session = clientSession;
    }
    public static bool HasProvider
    {
        get { return session != null; }
    }
    public static void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler)
    {
        if (session != null)
        {
            session.SubscribeSystemEvent(subscriberId, systemEventType, handler);
        }
    }

    public static CommandLineArgs CommandLine
    {
        get { return session?.CommandLine; }
    }

    public static void GenerateCoreEventOnServer(CoreEvent coreEvent)
    {
        if (session != null)
        {
            session.GenerateCoreEventOnServer(coreEvent);
        }
    }

    public static IRealTimeSystemEventsChannel RealTimeSystemEventsChannel
    {
        get
        {
            return session.RealTimeSystemEventsChannel;
        }
    }

    /// <summary>
    /// Dereferences the session without a check, so Initialize must have run.
    /// </summary>
    public static void OnClientCreated(ServerConnection connection)
    {
        session.AfterClientCreated(connection);
    }

    public static void OnClientClosing()
    {
        session.BeforeClientClosed();
    }
}
