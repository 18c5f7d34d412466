using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

/// <summary>
/// Thread safe hash for channels events queues.
/// </summary>
internal sealed class EventQueueRegistry
{
	private readonly ConcurrentDictionary<Guid, DataQueue<CoreEvent>> _channelEventsQueue;

	public EventQueueRegistry()
	{
		_channelEventsQueue = new ConcurrentDictionary<Guid, DataQueue<CoreEvent>>();
	}

	public bool ContainsChannel(Guid channelId)
	{
		return _channelEventsQueue.ContainsKey(channelId);
	}

	/// <summary>
	/// Replaces any queue already registered for the channel without disposing the old one.
	/// </summary>
	public void AddEventQueue(Guid channelId, DataQueue<CoreEvent> eventQueue)
	{
		_channelEventsQueue[channelId] = eventQueue;
	}

	public ICollection<DataQueue<CoreEvent>> GetEventQueues()
	{
		// Returns the dictionary's value collection, so callers see a snapshot rather than a live
		// view.
		return _channelEventsQueue.Values;
	}

	/// <summary>
	/// Removes the event queue of the specified channel and disposes it.
	/// </summary>
	public void RemoveEventQueue(Guid key)
	{
		DataQueue<CoreEvent> eventQueue;
		// Dispose runs only for a queue this call removed, so two concurrent removals dispose it
		// only once.
		if(_channelEventsQueue.TryRemove(key, out eventQueue))
		{
			eventQueue.Dispose();
		}
	}
}
