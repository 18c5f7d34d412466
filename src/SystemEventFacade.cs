/*
 * Static access point that forwards subscription, unsubscription and core-event calls to one
 * system event bus registered through SetSystemEventBus.
 */
using System;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public static class SystemEventFacade
{
    /// <summary>
    /// Until it is set, or after it is set to null, every forwarding method silently does nothing
    /// because of the null-conditional calls.
    /// </summary>
    private static ISystemEventBus _systemEventBus;

    public static void SetSystemEventBus(ISystemEventBus systemEventBus)
    {
      // Replacing the bus does not move existing subscriptions; only later calls go to the new
      // one.
      SystemEventFacade._systemEventBus = systemEventBus;
    }

    public static void SubscribeSystemEvent(
      Guid subscriberId,
      Type systemEventType,
      RealTimeFrameProviding.NewChannelEventEventHandler handler)
    {
      SystemEventFacade._systemEventBus?.SubscribeSystemEvent(subscriberId, systemEventType, handler);
    }

    public static void SubscribeSystemEvent(
      Guid subscriberId,
      RealTimeFrameProviding.NewChannelEventEventHandler handler)
    {
      SystemEventFacade._systemEventBus?.SubscribeSystemEvent(subscriberId, handler);
    }

    public static void UnsubscribeSystemEvent2(Guid subscriberId)
    {
      SystemEventFacade._systemEventBus?.UnsubscribeSystemEvent(subscriberId);
    }

    public static void GenerateCoreEventOnServer(RealTimeFrameProviding.CoreEvent coreEvent)
    {
      SystemEventFacade._systemEventBus?.GenerateCoreEventOnServer(coreEvent);
    }
}
