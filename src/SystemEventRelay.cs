/*
 * Forwards system-event subscription, unsubscription and core-event generation to one static
 * provider set through SetProvider. Each call uses whichever provider is set at that moment, and
 * while none is set the calls do nothing.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public static class SystemEventRelay
{
    private static ISystemEventSubscriber _provider;

    public static void SetProvider(ISystemEventSubscriber provider)
    {
        // Replaces any earlier provider; passing null makes later calls no-ops.
        _provider = provider;
    }

    public static void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler)
    {
        _provider?.SubscribeSystemEvent(subscriberId, systemEventType, handler);
    }

    public static void SubscribeSystemEvent(Guid subscriberId, NewChannelEventEventHandler handler)
    {
        _provider?.SubscribeSystemEvent(subscriberId, handler);
    }

    public static void UnsubscribeSystemEvent2(Guid subscriberId)
    {
        _provider?.UnsubscribeSystemEvent(subscriberId);
    }

    public static void GenerateCoreEventOnServer(CoreEvent coreEvent)
    {
        _provider?.GenerateCoreEventOnServer(coreEvent);
    }
}
