/*
 * Tracks connection-loss events from the camera link manager per channel and raises or resolves
 * DeviceConnectionHasBeenLost issues. Disconnect, connect and delete notifications all feed one
 * dispatcher that sorts them by event type. No-data, continuous no-connection and
 * connection-attempt events count as loss, and an established data connection counts as recovery.
 * A concurrent map holds, per channel Guid, the time of the first or last reported loss. An issue
 * is raised only on a repeat loss event after the 30000 ms interval, and recovery removes the
 * entry and resolves the issue. Handlers are attached in the constructor and detached in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Issues;

internal sealed class ConnectionLostMonitor : RealTimeCameraChannelBinder
{
	private const int MinimalIntervalInMilliseconds = 30000;
	private readonly ITolerancePolicy _timeComparer;
	private readonly ConcurrentDictionary<Guid, DateTime> _lastEventReceived = new ConcurrentDictionary<Guid, DateTime>();

	public ConnectionLostMonitor(IChannelsConfigReader channelsConfigReader, ICommonConfigReader commonConfigReader, ILinkManager realTimeCameraChannelListener, ITolerancePolicy timeComparer)
		: base(channelsConfigReader, commonConfigReader, realTimeCameraChannelListener)
	{
		if(timeComparer == null) throw new ArgumentNullException("timeComparer");
		_timeComparer = timeComparer;
		cameraListener.OnChannelDisconnected += OnDeviceStateChanged;
		cameraListener.OnChannelConnected += OnDeviceStateStabilized;
		cameraListener.OnChannelDeleted += OnDeviceDeleted;
	}

	public override void Dispose()
	{
		cameraListener.OnChannelDisconnected -= OnDeviceStateChanged;
		cameraListener.OnChannelConnected -= OnDeviceStateStabilized;
		cameraListener.OnChannelDeleted -= OnDeviceDeleted;
		base.Dispose();
	}

	private void OnDeviceStateChanged(IChannelStateHolder obj)
	{
		ProcessDeviceStateChanges(obj);
	}

	private void OnDeviceStateStabilized(IChannelStateHolder obj)
	{
		ProcessDeviceStateChanges(obj);
	}

	private void OnDeviceDeleted(IChannelStateHolder obj)
	{
		ProcessDeviceStateChanges(obj);
	}

	private void ProcessDeviceStateChanges(IChannelStateHolder obj)
	{
		// Any other event type is ignored.
		if(obj.EventType == typeof(DeviceNoDataConnectionEvent) ||
			obj.EventType == typeof(DeviceContiniousNoConnectionEvent) ||
				obj.EventType == typeof(DeviceConnectionAttemptEvent))
		{
			AddLostConnectionIssue(obj.Guid, obj.EventType);
			return;
		}

		if(obj.EventType == typeof(DeviceEstablishedDataConnectionEvent))
		{
			ResolveLostConnectionIssue(obj.Guid);
			return;
		}
	}

	private void ResolveLostConnectionIssue(Guid deviceId)
	{
		// Only channels with a recorded loss produce a resolved event.
		if(!_lastEventReceived.ContainsKey(deviceId)) return;

		DateTime time;
		_lastEventReceived.TryRemove(deviceId, out time);

		var issue = GetIssue(deviceId);

		if(issue == null) return;

		issue.Status = IssueStatus.Resolved;
		OnResolvedIssue(issue);
	}

	private IssueEventArgs GetIssue(Guid deviceId)
	{
		var channels = ChannelsConfigReader.GetAllConfigs().ToList();

		// Returns null when the channel is no longer configured, so no resolve is sent for it.
		if(channels.All(t => t.ChDef.Id != deviceId)) return null;

		var channel = channels.First(t => t.ChDef.Id == deviceId);
		var address = AddressFormatter.FormatIpAndPort(channel.ChDef.AddressPoint);
		var body = string.Format("{0}, {1}", channel.ChDef.Name, address);

		return new IssueEventArgs(IssueCode.DeviceConnectionHasBeenLost)
		{
			Value = body,
			Initiator = body
		};
	}

	private void AddLostConnectionIssue(Guid deviceId, Type eventType)
	{
		var exists = _lastEventReceived.ContainsKey(deviceId);

		// A connection attempt alone does not start tracking; only no-data or continuous
		// no-connection events do.
		if(!exists && eventType == typeof(DeviceConnectionAttemptEvent)) return;

		// The first loss event only records the time; the issue is raised on a later one.
		if(!exists)
		{
			_lastEventReceived.TryAdd(deviceId, DateTime.UtcNow);
			return;
		}

		DateTime lastTime;

		if(!_lastEventReceived.TryGetValue(deviceId, out lastTime)) return;

		if(!_timeComparer.HaveDiffereces(DateTime.UtcNow, lastTime, MinimalIntervalInMilliseconds)) return;

		var issue = GetIssue(deviceId);

		// TryUpdate succeeds only if the stored time is still lastTime, so a concurrent update is
		// not overwritten.
		_lastEventReceived.TryUpdate(deviceId, DateTime.UtcNow, lastTime);

		OnActualIssue(issue);
	}
}
