/*
 * Raises a connection-lost issue for a video analytics server when none of its bound channels is
 * connected, and resolves it once all are. Each channel event is mapped to its server through the
 * channel's binding and the servers config. Per-channel connected flags live in a
 * ChannelConnectionTracker built from the channel config. The issue is keyed by server id, so many
 * channels report into one issue.
 */
using System;
using System.Linq;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Issues;

internal class VideoAnalyticsServerMonitor : RealTimeChannelMonitorBase
{
    private readonly ChannelConnectionTracker _connectionTracker;
    private readonly IChannelsConfigReader _channelsConfigReader;
    private readonly IServersConfigReader _serversConfigReader;

    public VideoAnalyticsServerMonitor(
        IChannelsConfigReader channelsConfigReader,
        IRtChannelsProvider rtChannelsProvider,
        IRealTimeCameraChannelListener realTimeCameraChannelListener,
        IServersConfigReader serversConfigReader)
        : base(channelsConfigReader, rtChannelsProvider, realTimeCameraChannelListener)
    {
        _channelsConfigReader = channelsConfigReader;
        _serversConfigReader = serversConfigReader;
        channelListener.AddEventFilter<VideoAnalyticsServerConnectionLostEvent>();
        channelListener.AddEventFilter<VideoAnalyticsServerConnectedEvent>();
        channelListener.EventReceived += OnEventOccurred;
        _connectionTracker = new ChannelConnectionTracker(channelsConfigReader);
    }

    public override void Dispose()
    {
        channelListener.EventReceived -= OnEventOccurred;
        base.Dispose();
    }

    private void OnEventOccurred(object sender, ChannelEventArgs eventArgs)
    {
        // Two separate checks; an event type matches at most one of them.
        if (eventArgs.EventType == typeof(VideoAnalyticsServerConnectionLostEvent))
        {
            HandleDeviceConnectionLostEvent(eventArgs);
        }
        if (eventArgs.EventType == typeof(VideoAnalyticsServerConnectedEvent))
        {
            HandleDeviceConnectedEvent(eventArgs);
        }
    }

    private void HandleDeviceConnectionLostEvent(ChannelEventArgs eventArgs)
    {
        Guid channelGuid = eventArgs.ChannelId;
        var secServer = GetVideoAnalyticsServerByCameraId(channelGuid);

        // The channel is marked disconnected before the siblings are checked, so the last channel
        // to drop raises the issue.
        _connectionTracker.SetConnected(channelGuid, secServer.Id, false);

        if (_connectionTracker.AnyChannelConnected(secServer.Id))
        {
            return;
        }

        InternalIssue issue = CreateIssue(IssueStatus.Actual, secServer);
        RaiseIssue(issue);
    }

    private void HandleDeviceConnectedEvent(ChannelEventArgs eventArgs)
    {
        Guid channelGuid = eventArgs.ChannelId;
        var secServer = GetVideoAnalyticsServerByCameraId(channelGuid);

        // A true result ends the handling; otherwise the flag is set and the all-connected test
        // follows.
        if (_connectionTracker.GetOrAddConnected(channelGuid, secServer.Id))
        {
            return;
        }

        _connectionTracker.SetConnected(channelGuid, secServer.Id, true);

        // Resolution waits until every channel of the server reports connected.
        if (!_connectionTracker.AllChannelsConnected(secServer.Id))
        {
            return;
        }

        InternalIssue issue = CreateIssue(IssueStatus.Resolved, secServer);
        ResolveIssue(issue);
    }

    private SecServer GetVideoAnalyticsServerByCameraId(Guid cameraId)
    {
        var channel = _channelsConfigReader.FindChannelConfig(cameraId);
        var serversConfig = _serversConfigReader.GetConfig();
        var videoAnalyticsServerGuid = channel.Bindings.VideoAnalyticsServerId;
        // First throws InvalidOperationException when no server has the bound id, and the
        // exception leaves the event handler.
        return serversConfig.Servers.First(x => x.Id == videoAnalyticsServerGuid);
    }

    private InternalIssue CreateIssue(IssueStatus issueStatus, SecServer secServer)
    {
        // A server named Main gives "Main (" plus its Ip and ")", used as both Data and Initiator.
        var descriptionParam = $"{secServer.Name} ({secServer.Ip})";
        var questionableObjectId = secServer.Id;

        return new InternalIssue(IssueCode.VideoAnalyticsServerConnectionLost)
        {
            Data = descriptionParam,
            Initiator = descriptionParam,
            Guid = questionableObjectId,
            Status = issueStatus
        };
    }
}
