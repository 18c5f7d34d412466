/*
 * Base for monitors that react to real-time camera channel events: it validates its dependencies,
 * requires existing channel configuration and keeps the shared listener subscribed to the live
 * channels. Subscriptions start with every channel the provider reports at construction, then
 * follow its added and removing events. A lock-protected id list makes subscribe and release
 * idempotent per channel. Dispose detaches the provider events, releases every subscribed channel
 * and disposes the listener.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal abstract class RealTimeChannelMonitorBase : IssueNotifierBase
{
    /// <summary>
    /// Derived classes add event filters and handlers to it; this class disposes it.
    /// </summary>
    protected readonly IRealTimeCameraChannelListener channelListener;
    protected readonly IChannelsConfigReader ChannelsConfigReader;
    private readonly IRtChannelsProvider _rtChannelsProvider;
    /// <summary>
    /// Ids currently subscribed on the listener; read and changed only under _syncRoot.
    /// </summary>
    private readonly List<Guid> _subscribedChannels = new List<Guid>();
    private readonly object _syncRoot = new object();

    protected RealTimeChannelMonitorBase(
        IChannelsConfigReader channelsConfigReader,
        IRtChannelsProvider rtChannelsProvider,
        IRealTimeCameraChannelListener realTimeCameraChannelListener)
    {
        if (channelsConfigReader == null)
        {
            throw new ArgumentNullException("channelsConfigReader");
        }
        if (rtChannelsProvider == null)
        {
            throw new ArgumentNullException("rtChannelsProvider");
        }
        if (realTimeCameraChannelListener == null)
        {
            throw new ArgumentNullException("realTimeCameraChannelListener");
        }
        if (!channelsConfigReader.ConfigExists)
        {
            throw new InvalidOperationException("channelsConfigReader No configuration");
        }

        ChannelsConfigReader = channelsConfigReader;
        channelListener = realTimeCameraChannelListener;
        _rtChannelsProvider = rtChannelsProvider;
        _rtChannelsProvider.RtChannelAdded += OnRtChannelAdded;
        _rtChannelsProvider.RtChannelRemoving += OnRtChannelRemoving;
        // Runs inside the base constructor, so channels are subscribed before derived constructors
        // add their filters and handlers.
        SubscribeAllChannels();
    }

    public override void Dispose()
    {
        _rtChannelsProvider.RtChannelAdded -= OnRtChannelAdded;
        _rtChannelsProvider.RtChannelRemoving -= OnRtChannelRemoving;
        UnsubscribeAllChannels();
        channelListener.Dispose();
    }

    private void OnRtChannelRemoving(Guid channelId)
    {
        try
        {
            UnsubscribeChannel(channelId);
        }
        catch (Exception exc)
        {
            // Exceptions here are logged rather than thrown back to whoever raised the provider
            // event.
            LogHost.LogException(exc, "Error occurred then unsubscribe one channel");
        }
    }

    private void OnRtChannelAdded(Guid channelId)
    {
        try
        {
            SubscribeChannel(channelId);
        }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "Error occurred then subscribe one channel");
        }
    }

    private void SubscribeAllChannels()
    {
        IEnumerable<RealTimeCameraChannel> channels = _rtChannelsProvider.GetAllRealTimeCameraChannels();
        // A null list is treated as no channels.
        if (channels == null)
        {
            return;
        }

        foreach (RealTimeCameraChannel channel in channels)
        {
            SubscribeChannel(channel.ChannelId);
        }
    }

    private void UnsubscribeAllChannels()
    {
        List<Guid> channelIds;
        lock (_syncRoot)
        {
            // The snapshot keeps removals in UnsubscribeChannel from changing the list being
            // enumerated.
            channelIds = new List<Guid>(_subscribedChannels);
        }

        foreach (Guid channelId in channelIds)
        {
            UnsubscribeChannel(channelId);
        }
    }

    private void SubscribeChannel(Guid channelId)
    {
        lock (_syncRoot)
        {
            // An id seen by both the initial scan and an added event is skipped, so the listener
            // gets one SubscribeById per channel.
            if (_subscribedChannels.Contains(channelId))
            {
                return;
            }

            _subscribedChannels.Add(channelId);
            channelListener.SubscribeById(channelId);
        }
    }

    private void UnsubscribeChannel(Guid channelId)
    {
        lock (_syncRoot)
        {
            if (!_subscribedChannels.Contains(channelId))
            {
                return;
            }

            _subscribedChannels.Remove(channelId);
            channelListener.ReleaseById(channelId);
        }
    }
}
