/*
 * Turns device authorization errors from real-time channels into DeviceHasAuthorizationError
 * issues, throttled per channel by a 30000 ms window checked through the time comparer. The
 * constructor limits the channel listener to DeviceUnauthorizedErrorEvent and subscribes. Each
 * event is checked against the channel's last send time before an issue is built from the
 * channel's configured name and address.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Анализатор проблемы - у устройство проблема с авторизацией.
/// </summary>
internal sealed class UnauthorizedDeviceMonitor : RealTimeChannelMonitorBase
{
    private const int MinSendPeriodMs = 30000; // 30 секунд

    private readonly ITimeWindowChecker _timeComparer;
    /// <summary>
    /// Per channel id, the UTC time of the last issue sent.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTime> _lastProblemMessageSendTime = new ConcurrentDictionary<Guid, DateTime>();

    public UnauthorizedDeviceMonitor(IChannelsConfigReader channelsConfigReader, IRtChannelsProvider rtChannelsProvider, IRealTimeCameraChannelListener realTimeCameraChannelListener, ITimeWindowChecker timeComparer)
        : base(channelsConfigReader, rtChannelsProvider, realTimeCameraChannelListener)
    {
        if (timeComparer == null) throw new ArgumentNullException(nameof(timeComparer));
        _timeComparer = timeComparer;

        channelListener.AddEventFilter<DeviceUnauthorizedErrorEvent>();
        channelListener.EventReceived += HandleCameraChannelEventHappened;
    }

    public override void Dispose()
    {
        // Unsubscribing before base disposal stops further events reaching this instance.
        channelListener.EventReceived -= HandleCameraChannelEventHappened;
        base.Dispose();
    }

    private void HandleCameraChannelEventHappened(object sender, ChannelEventArgs ev)
    {
        if (ev.EventType != typeof(DeviceUnauthorizedErrorEvent))
            return;

        HandleDeviceUnauthorizedError(ev);
    }

    private void HandleDeviceUnauthorizedError(ChannelEventArgs ev)
    {
        DateTime lastEventTime;

        // The first event for a channel records now and reports at once, without a window check.
        if (!_lastProblemMessageSendTime.TryGetValue(ev.ChannelId, out lastEventTime))
        {
            if (!_lastProblemMessageSendTime.ContainsKey(ev.ChannelId))
                _lastProblemMessageSendTime.TryAdd(ev.ChannelId, DateTime.UtcNow);
            
            HandleDeviceUnauthorizedError(ev.ChannelId);
            return;
        }

        // Continues only when the comparer returns true for now, the stored time and 30000 ms; the
        // stored time then moves to now.
        if (!_timeComparer.IsWithinWindow(DateTime.UtcNow, lastEventTime, MinSendPeriodMs))
            return;

        _lastProblemMessageSendTime[ev.ChannelId] = DateTime.UtcNow;

        HandleDeviceUnauthorizedError(ev.ChannelId);
    }

    private void HandleDeviceUnauthorizedError(Guid channelId)
    {
        // Single throws when no config, or more than one, has this channel id.
        var conf = ChannelsConfigReader.GetAllConfigs().Single(channel => channel.ChDef.Id == channelId);
        var obj = conf.ChDef.Name + ", " + AddressHelper.FormatAddress(conf.ChDef.AddressPoint);

        var issue = new InternalIssue(IssueCode.DeviceHasAuthorizationError)
        {
            Initiator = obj,
            Data = obj,
        };

        HandleIssue(issue);
    }
}
