/*
 * Turns raw events from real-time camera channels into ChannelStateRecord notifications for the
 * registered handlers. Subscribe attaches a per-channel DataQueue to the channel. A background
 * thread, started by the constructor, polls every attached queue, filters events by registered
 * type and raises the core event handler. Subscriptions are tracked in _subscribedChannels, while
 * the queues live in _eventQueues, which the polling thread reads at the same time. Dispose
 * detaches all channels and sets the flag that ends the polling loop.
 */
namespace ActiveDirectoryAuthentication
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;

    using Gardalor;
    using Gardalor.RealTimeFrameProviding;
    using Gardalor.Util;

    public sealed class ChannelEventsDistributor : IChannelEventsDistributor, IDisposable
    {
        private readonly IRtChannelsProvider _rtChannelsProvider;

        /// <summary>
        /// When true, events whose runtime type was never passed to RegisterEventType are dropped;
        /// when false, every event is forwarded.
        /// </summary>
        private readonly bool _filterByEventType;

        /// <summary>
        /// The same id is passed to AttachEventQueue and DetachEventQueue on every channel, so
        /// detaching finds the queue this instance attached.
        /// </summary>
        private readonly Guid _subscriberId = Guid.NewGuid();

        private readonly List<Guid> _subscribedChannels = new List<Guid>();

        /// <summary>
        /// Keyed by channel id and shared with the polling thread. Entries are added in
        /// AttachToChannel and removed and disposed in DetachFromChannel.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DataQueue<CoreEvent>> _eventQueues = new ConcurrentDictionary<Guid, DataQueue<CoreEvent>>();

        private readonly List<Type> _eventTypes = new List<Type>();

        /// <summary>
        /// Volatile so the polling thread sees the flag set by Dispose without a lock.
        /// </summary>
        private volatile bool _disposed;

        private EventHandler<IChannelEventSource> _coreEventHandler;

        public ChannelEventsDistributor(IRtChannelsProvider rtChannelsProvider, bool filterByEventType = true)
        {
            if (rtChannelsProvider == null)
            {
                throw new ArgumentNullException("rtChannelsProvider");
            }

            _rtChannelsProvider = rtChannelsProvider;
            _filterByEventType = filterByEventType;

            // Polling starts here, before any channel is subscribed; with no queues, each pass
            // finds nothing and sleeps 100 ms.
            ThreadWrapper.Run(DistributeEvents, "Distribute Channel Events Thread", ThreadUtils.ThreadMaxStackSize);
        }

        /// <summary>
        /// Lock-free add: combines the handler with a snapshot of the field and publishes the
        /// result only if the field still holds that snapshot. If another thread changed it,
        /// CompareExchange returns the newer value and the loop retries with it.
        /// </summary>
        public void AddCoreEventHandler(EventHandler<IChannelEventSource> value)
        {
            EventHandler<IChannelEventSource> eventDelegate;
            EventHandler<IChannelEventSource> current = _coreEventHandler;
            do
            {
                eventDelegate = current;
                EventHandler<IChannelEventSource> combined = (EventHandler<IChannelEventSource>)Delegate.Combine(eventDelegate, value);
                current = Interlocked.CompareExchange(ref _coreEventHandler, combined, eventDelegate);
            }
            while (current != eventDelegate);
        }

        /// <summary>
        /// Same compare-and-swap retry as AddCoreEventHandler, using Delegate.Remove; removing a
        /// handler that is not registered leaves the delegate unchanged.
        /// </summary>
        public void RemoveCoreEventHandler(EventHandler<IChannelEventSource> value)
        {
            EventHandler<IChannelEventSource> eventDelegate;
            EventHandler<IChannelEventSource> current = _coreEventHandler;
            do
            {
                eventDelegate = current;
                EventHandler<IChannelEventSource> combined = (EventHandler<IChannelEventSource>)Delegate.Remove(eventDelegate, value);
                current = Interlocked.CompareExchange(ref _coreEventHandler, combined, eventDelegate);
            }
            while (current != eventDelegate);
        }

        public void RegisterEventType<TEvent>()
        {
            Type t = typeof(TEvent);
            // Duplicate registrations are ignored, so each type appears once in the filter list.
            if (_eventTypes.Contains(t))
            {
                return;
            }

            _eventTypes.Add(t);
        }

        public void Subscribe(Guid channelId)
        {
            if (_subscribedChannels.Contains(channelId))
            {
                return;
            }

            // A channel the provider cannot find is logged in AttachToChannel and is not recorded
            // as subscribed.
            if (!AttachToChannel(channelId))
            {
                return;
            }

            _subscribedChannels.Add(channelId);
        }

        public void Unsubscribe(Guid channelId)
        {
            // Detach runs even for an id that was never subscribed; List.Remove then does nothing.
            DetachFromChannel(channelId);
            _subscribedChannels.Remove(channelId);
        }

        public void UnsubscribeAll()
        {
            // The list is only read inside the foreach and cleared afterwards, because removing
            // from it during enumeration would throw.
            foreach (Guid cameraId in _subscribedChannels)
            {
                DetachFromChannel(cameraId);
            }

            _subscribedChannels.Clear();
        }

        public void Dispose()
        {
            // Detaches and disposes every queue, then sets the flag that ends the polling loop at
            // its next check.
            UnsubscribeAll();
            _disposed = true;
        }

        private bool AttachToChannel(Guid channelId)
        {
            RealTimeCameraChannel realTimeCameraChannel = _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
            if (realTimeCameraChannel == null)
            {
                ErrorLogger.LogWarning("Subscribe to Events RTChannel, RTChannel == NULL");
                return false;
            }

            var queue = new DataQueue<CoreEvent>(100, false, false);
            // The indexer overwrites any queue already stored for this id. The queue is stored
            // before it is attached, so the poller can see it as soon as the channel can fill it.
            _eventQueues[channelId] = queue;

            realTimeCameraChannel.AttachEventQueue(_subscriberId, queue);

            return true;
        }

        private void DetachFromChannel(Guid channelId)
        {
            try
            {
                RealTimeCameraChannel realTimeCameraChannel = _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
                if (realTimeCameraChannel == null)
                {
                    ErrorLogger.LogWarning("Recording from RTChannel, Rtchannel == NULL");
                    return;
                }

                realTimeCameraChannel.DetachEventQueue(_subscriberId);
            }
            finally
            {
                // Runs on every path, including the early return for a missing channel and an
                // exception from DetachEventQueue, so the local queue entry is removed and
                // disposed either way.
                if (_eventQueues.TryRemove(channelId, out DataQueue<CoreEvent> queue))
                {
                    queue.Dispose();
                }
            }
        }

        private void DistributeEvents(ThreadArgs args)
        {
            // Each pass takes at most one event from each queue in turn, so one busy channel
            // cannot starve the others within a pass.
            while (args.IsNotCanceled && !_disposed)
            {
                // Set once any queue yields an event, even one later filtered out, so the thread
                // sleeps only after a pass in which every queue was empty.
                var eventWasProcessed = false;

                try
                {
                    foreach (DataQueue<CoreEvent> queue in _eventQueues.Values)
                    {
                        CoreEvent coreEvent = queue.Dequeue();
                        if (coreEvent == null)
                        {
                            continue;
                        }

                        eventWasProcessed = true;
                        // Filtering matches the exact runtime type of the raw event; a subclass of
                        // a registered type does not match.
                        Type messageType = coreEvent.RawEvent.GetType();
                        var containsType = _eventTypes.Contains(messageType);
                        if (_filterByEventType && !containsType)
                        {
                            continue;
                        }

                        var eventMessage = new ChannelStateRecord { ChannelId = coreEvent.ChannelId };
                        eventMessage.SetChannelState(coreEvent.ChannelState);
                        eventMessage.SetEventType(messageType);
                        eventMessage.SetRawEvent(coreEvent.RawEvent);
                        eventMessage.SetEventCategories(coreEvent.EventCategory);
                        // Handlers run on the polling thread. A handler exception is caught below
                        // and logged, and it ends the current pass, so the remaining queues wait
                        // for the next pass.
                        _coreEventHandler?.Invoke(this, eventMessage);
                        eventWasProcessed = true;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogError(ex, "Error receiving an event from RTChannel");
                }
                finally
                {
                    if (!eventWasProcessed)
                    {
                        // Back off 100 ms only when no queue produced an event in this pass.
                        Thread.Sleep(100);
                    }
                }
            }
        }
    }
}
