/*
 * Tracks device connectivity events per channel and turns them into a connection-lost issue keyed
 * by channel id. The base class subscribes the listener to every real-time channel, and
 * HandleDeviceEvent routes the filtered event types. No-data, continuous-no-connection and
 * connection-attempt events go to ConnectionEstablished, which stamps a UTC time per channel and
 * raises the issue once the time checker passes. An established-data-connection event goes to
 * ConnectionLost, which drops the stamp and resolves the issue.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Issues;

sealed class DeviceConnectionMonitor : RealTimeChannelMonitorBase
{
    private const int IssueResolveIntervalMsec = 30000;
    private readonly ITimeWindowChecker _timeComparer;
    /// <summary>
    /// Channel id to the UTC time its current episode started or was last reported; a key exists
    /// from the first stamp until ConnectionLost removes it.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTime> _dictionaryGuid;

    public DeviceConnectionMonitor(
        IChannelsConfigReader channelsConfigReader,
        IRtChannelsProvider rtChannelsProvider,
        IRealTimeCameraChannelListener realTimeCameraChannelListener,
        ITimeWindowChecker timeComparer)
            : base(channelsConfigReader, rtChannelsProvider, realTimeCameraChannelListener)
    {
        _dictionaryGuid = new ConcurrentDictionary<Guid, DateTime>();

        if (timeComparer == null)
        {
            throw new ArgumentNullException("timeComparer");
        }

        _timeComparer = timeComparer;

        channelListener.AddEventFilter<DeviceContiniousNoConnectionEvent>();
        channelListener.AddEventFilter<DeviceNoDataConnectionEvent>();
        channelListener.AddEventFilter<DeviceConnectionAttemptEvent>();
        channelListener.AddEventFilter<DeviceEstablishedDataConnectionEvent>();
        channelListener.AddEventFilter<DeviceContiniousNoConnectionEvent>();
        // Detached in Dispose before the base class releases and disposes the listener.
        channelListener.EventReceived += OnEventOccurred;
    }

    public override void Dispose()
    {
        channelListener.EventReceived -= OnEventOccurred;
        base.Dispose();
    }

    private void OnEventOccurred(object sender, ChannelEventArgs eventArgs)
    {
        HandleDeviceEvent(eventArgs);
    }

    private void HandleDeviceEvent(ChannelEventArgs eventArgs)
    {
        // Each event takes at most one of the two branches; any other type is ignored.
        if (eventArgs.EventType == typeof(DeviceNoDataConnectionEvent) ||
            eventArgs.EventType == typeof(DeviceContiniousNoConnectionEvent) ||
            eventArgs.EventType == typeof(DeviceConnectionAttemptEvent))
        {
            ConnectionEstablished(eventArgs.ChannelId, eventArgs.EventType);
            return;
        }

        if (eventArgs.EventType == typeof(DeviceEstablishedDataConnectionEvent))
        {
            ConnectionLost(eventArgs.ChannelId);
            return;
        }
    }

    private void ConnectionEstablished(Guid channelId, Type key)
    {
        bool dictionaryContainsGuid = _dictionaryGuid.ContainsKey(channelId);

        // A connection-attempt event alone never starts tracking; only the other two event types
        // create the first stamp.
        if (!dictionaryContainsGuid && key == typeof(DeviceConnectionAttemptEvent))
        {
            return;
        }

        if (!dictionaryContainsGuid)
        {
            // The first report only records the time, so a single event never raises an issue.
            _dictionaryGuid.TryAdd(channelId, DateTime.UtcNow);
            return;
        }

        DateTime time;
        if (!_dictionaryGuid.TryGetValue(channelId, out time))
        {
            return;
        }

        // Continues only when IsWithinWindow(now, stored time, 30000) returns true; otherwise the
        // stamp stays and a later event tests it again.
        if (!_timeComparer.IsWithinWindow(DateTime.UtcNow, time, IssueResolveIntervalMsec))
        {
            return;
        }

        InternalIssue issue = ConnectionLostIssue(channelId);

        // The comparison value lets the update succeed only if no other thread replaced the stamp
        // since it was read; the window then restarts from now.
        _dictionaryGuid.TryUpdate(channelId,
            newValue: DateTime.UtcNow,
            comparisonValue: time);

        RaiseIssue(issue);
    }

    private void ConnectionLost(Guid channelId)
    {
        if (!_dictionaryGuid.ContainsKey(channelId))
        {
            return;
        }

        DateTime time;
        _dictionaryGuid.TryRemove(channelId, out time);

        InternalIssue issue = ConnectionLostIssue(channelId);

        // Null when the channel id has no configuration entry, and then nothing is resolved.
        if (issue == null)
        {
            return;
        }

        issue.Status = IssueStatus.Resolved;

        ResolveIssue(issue);
    }

    private InternalIssue ConnectionLostIssue(Guid channelId)
    {
        var args = new
        {
            channelId
        };

        var channels = ChannelsConfigReader.GetAllConfigs().ToList();
        // Unknown ids return null here rather than reaching First, which would throw.
        if (channels.All(t => t.ChDef.Id != args.channelId))
        {
            return null;
        }

        ChannelFullConfig channel = channels.First(c => c.ChDef.Id == args.channelId);
        var ip = AddressHelper.FormatAddress(channel.ChDef.AddressPoint);
        // For a channel named Gate this gives "Gate, " followed by the formatted address, used as
        // both Data and Initiator.
        string descriptionParam = channel.ChDef.Name + ", " + ip;

        return new InternalIssue(IssueCode.DeviceConnectionHasBeenLost)
        {
            Data = descriptionParam,
            Initiator = descriptionParam,
            Guid = args.channelId
        };
    }
}
