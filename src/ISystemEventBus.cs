/*
 * Event bus where subscribers register handlers by id, optionally for a single event type, and
 * unsubscribe by id; core events are also generated through it.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface ISystemEventBus
{
	void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);
	void SubscribeSystemEvent(Guid subscriberId, NewChannelEventEventHandler handler);
	void UnsubscribeSystemEvent(Guid subscriberId);
	void GenerateCoreEventOnServer(CoreEvent coreEvent);
}
