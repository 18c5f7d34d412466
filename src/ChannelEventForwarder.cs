/*
 * Wraps raw events for one channel into CoreEvents and hands them to the ServerEventReceiver.
 * FireNewChannelEvent files them as SystemService with an empty system initiator, while
 * OnAnalystEvent credits the analyst id and files them as ExternalEvent only when generateAlarm is
 * set.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

internal class ChannelEventForwarder
{
	private readonly ServerEventReceiver _serverEventReceiver;
	private readonly Guid _channelId;

	public ChannelEventForwarder(ServerEventReceiver serverEventReceiver, Guid channelId)
	{
		_serverEventReceiver = serverEventReceiver;
		_channelId = channelId;
	}

	public void FireNewChannelEvent(RawEvent newEvent)
	{
		var coreEvent = CoreEvent.CreateChannelEvent(_channelId, newEvent, SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.SystemService);
		_serverEventReceiver.GenerateEvent(coreEvent);
	}

	public void OnAnalystEvent(RawEvent extEvent, bool generateAlarm, Guid analystId)
	{
		// Null events are dropped, and any failure while building or sending is logged instead of
		// reaching the caller.
		try
		{
			if (extEvent != null)
			{
				var initiator = new ExternalEventInitiator(analystId);
				var eventToSend = CoreEvent.CreateChannelEvent(_channelId, extEvent, initiator, generateAlarm ? EventCategories.ExternalEvent : EventCategories.SystemService);
				_serverEventReceiver.GenerateEvent(eventToSend);
			}
		}
		catch (Exception exc)
		{
			LogHost.LogException(exc, string.Empty);
		}
	}
}
