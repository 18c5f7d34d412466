/*
 * Forwards event subscriptions and core-event generation to a single static hub. Until SetEventHub
 * is called with a hub, every call here does nothing, because each one uses the null-conditional
 * operator.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public static class SystemEvents
{
    private static ISystemEventHub _eventHub;
    /// <summary>
    /// Later calls go only to the hub given here; passing null turns every forwarding call back
    /// into a no-op.
    /// </summary>
    public static void SetEventHub(ISystemEventHub eventHub)
    {
        _eventHub = eventHub;
    }

    public static void SubscribeSystemEvent(Guid subscriberId, Type systemEventType,
        NewChannelEventEventHandler handler)
    {
        _eventHub?.SubscribeSystemEvent(subscriberId, systemEventType, handler);
    }

    public static void SubscribeSystemEvent(Guid subscriberId, NewChannelEventEventHandler handler)
    {
        _eventHub?.SubscribeSystemEvent(subscriberId, handler);
    }

    public static void UnsubscribeSystemEvent2(Guid subscriberId)
    {
        _eventHub?.UnsubscribeSystemEvent(subscriberId);
    }

    public static void GenerateCoreEventOnServer(CoreEvent coreEvent)
    {
        _eventHub?.GenerateCoreEventOnServer(coreEvent);
    }
}
