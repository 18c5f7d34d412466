/*
 * Forwards system-event subscriptions, unsubscriptions and core events to one ISystemEventBus kept
 * in a static field. SetProvider must be called first, because every call made while the field is
 * null is skipped without error.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public static class RealTimeEventBridge
{
    private static ISystemEventBus _provider;
    /// <summary>
    /// Replaces any earlier provider. Passing null makes all later forwarding calls do nothing.
    /// </summary>
    public static void SetProvider(ISystemEventBus provider)
    {
        _provider = provider;
    }

#pragma warning disable CS3009 // Тип не соответствует CLS-требованиям, потому что он находится в сборке, которая не соответствует требованиям CLS.
    public static void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler) =>
#pragma warning restore CS3009 // Тип не соответствует CLS-требованиям, потому что он находится в сборке, которая не соответствует требованиям CLS.
        _provider?.SubscribeSystemEvent(subscriberId, systemEventType, handler);

    public static void SubscribeSystemEvent(Guid subscriberId, NewChannelEventEventHandler handler) =>
        _provider?.SubscribeSystemEvent(subscriberId, handler);

    /// <summary>
    /// Takes only the subscriber id, so callers need the same Guid they used when subscribing.
    /// </summary>
    public static void UnsubscribeSystemEvent2(Guid subscriberId) => _provider?.UnsubscribeSystemEvent(subscriberId);

    public static void GenerateCoreEventOnServer(CoreEvent coreEvent) =>
        _provider?.GenerateCoreEventOnServer(coreEvent);
}
