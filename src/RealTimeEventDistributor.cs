/*
 * Collects events from subscribed real-time camera channels and raises them again on one
 * background thread through EventReceived. Subscribing a channel creates a DataQueue, stores it by
 * channel id and attaches it to the channel under this instance's subscriber id. The worker thread
 * started in the constructor polls every queue, can filter by raw event type, and raises the
 * event. Releasing a channel detaches and disposes its queue, and Dispose releases all channels
 * and then lets the worker loop end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public sealed class RealTimeEventDistributor : IDisposable, IRealTimeCameraChannelListener
{
    #region Private constants
    private const int ThreadSleepTimeMs = 100;
    #endregion

    #region Private fields
    private readonly IRtChannelsProvider _rtChannelsProvider;
    /// <summary>
    /// When true, only events whose raw event type was registered with AddEventFilter are raised;
    /// with no filter added, every event is dropped.
    /// </summary>
    private readonly bool _isEvenstFilteringEnabled;
    /// <summary>
    /// Identifies this distributor's queue to each channel when attaching and detaching.
    /// </summary>
    private readonly Guid _subscriberId = Guid.NewGuid();
    private readonly List<Guid> _channelsSubscription = new List<Guid>();
    private readonly ConcurrentDictionary<Guid, DataQueue<CoreEvent>> _channelEventQueueMap = new ConcurrentDictionary<Guid, DataQueue<CoreEvent>>();
    private readonly List<Type> _coreEventRawEventFilter = new List<Type>();
    private volatile bool _disposed;
    #endregion
    #region Public events
    public event EventHandler<ChannelEventArgs> EventReceived;
    #endregion
    #region Public methods
    public RealTimeEventDistributor(IRtChannelsProvider rtChannelsProvider, bool isEvenstFilteringEnabled = true)
    {
        if (rtChannelsProvider == null)
            throw new ArgumentNullException(nameof(rtChannelsProvider));

        _rtChannelsProvider = rtChannelsProvider;
        _isEvenstFilteringEnabled = isEvenstFilteringEnabled;
        // The worker starts here, before any channel is subscribed; until then it finds no queues
        // and sleeps between passes.
        ThreadWrapper.Run(DistributeEventsWorkFunc, "Distribute Channel Events Thread", ThreadUtils.ThreadMaxStackSize);
    }

    public void AddEventFilter<TEvent>()
    {
        Type type = typeof(TEvent);
        // Matching is by exact type, so a registered base type does not admit events of derived
        // types.
        if (_coreEventRawEventFilter.Contains(type))
            return;

        _coreEventRawEventFilter.Add(type);
    }

    /// <summary>
    /// Nothing is added if the channel is already subscribed or cannot be found.
    /// </summary>
    public void SubscribeById(Guid channelId)
    {
        if (_channelsSubscription.Contains(channelId))
            return;

        if (!SubscribeChannel(channelId))
            return;

        // Recorded only after the queue is attached, so a channel that was not found can be
        // subscribed again later.
        _channelsSubscription.Add(channelId);
    }

    public void ReleaseById(Guid channelId)
    {
        UnSubscribeChannel(channelId);
        _channelsSubscription.Remove(channelId);
    }

    public void ReleaseAll()
    {
        foreach (Guid channelId in _channelsSubscription)
        {
            UnSubscribeChannel(channelId);
        }
        _channelsSubscription.Clear();
    }

    public void Dispose()
    {
        ReleaseAll();
        _disposed = true;
    }
    #endregion

    #region Private methods
    private bool SubscribeChannel(Guid channelId)
    {
        RealTimeCameraChannel channel = this._rtChannelsProvider.GetRealTimeCameraChannel(channelId);
        if (channel == null)
        {
            LogHost.LogInfo("Subscribe to Events RTChannel, RTChannel == NULL");
            return false;
        }

            
        var dataQueue = new DataQueue<CoreEvent>(ThreadSleepTimeMs, false, false);
        // The indexer replaces any queue already stored for this channel id.
        _channelEventQueueMap[channelId] = dataQueue;
        channel.AttachEventQueue(_subscriberId, dataQueue);

        return true;
    }
 
    private void UnSubscribeChannel(Guid channelId)
    {
        try
        {
            RealTimeCameraChannel channel = _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
            if (channel == null)
            {
                LogHost.LogInfo("Recording from RTChannel, Rtchannel == NULL");
                return;
            }

            channel.DetachEventQueue(_subscriberId);
        }
        finally
        {
            // Runs in finally so the queue is removed and disposed even when the channel cannot be
            // found or detaching throws.
            if (_channelEventQueueMap.TryRemove(channelId, out DataQueue<CoreEvent> dataQueue))
                dataQueue.Dispose();
        }
    }

    private void DistributeEventsWorkFunc(ThreadArgs threadArgs)
    {
        while (threadArgs.IsNotCanceled && !_disposed)
        {
            bool workDone = false;
            try
            {
                foreach (var channelAndDataQueue in _channelEventQueueMap.Values)
                {
                    // Each pass takes at most one event from each queue, so busy channels are
                    // served in turn.
                    CoreEvent coreEvent = channelAndDataQueue.Dequeue();
                    if (coreEvent == null)
                        continue;

                    workDone = true;
                    var rawEventType = coreEvent.RawEvent.GetType();
                    var isAccepted = _coreEventRawEventFilter.Contains(rawEventType);
                    // Events dropped by the filter still count as work done, so the thread does
                    // not sleep after a pass that only filtered.
                    if (_isEvenstFilteringEnabled && !isAccepted) continue;
                    var eventData = new RealTimeChannelEventArgs
                    {
                        ChannelId = coreEvent.ChannelId,
                        ChannelState = coreEvent.ChannelState,
                        EventType = rawEventType,
                        RawEvent = coreEvent.RawEvent,
                        EventCategory = coreEvent.EventCategory
                    };


                    // Handlers run on the worker thread; an exception from a handler is logged and
                    // ends the current pass over the queues.
                    this.EventReceived?.Invoke(this, eventData);
                    workDone = true;
                }
            }
            catch (Exception error)
            {
                LogHost.LogException(error, "Error receiving an event from RTChannel");
            }
            finally
            {
                // The thread sleeps only when a pass took nothing from the queues, so events that
                // keep arriving are handled without delay.
                if (!workDone)
                {
                    Thread.Sleep(ThreadSleepTimeMs);
                }
            }
        }
    }
    #endregion
}
