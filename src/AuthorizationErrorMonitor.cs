/*
 * Listens for authorization failures from the camera link manager and raises a
 * DeviceHasAuthorizationError issue for the failing channel, throttled per channel. A concurrent
 * map keeps, per channel Guid, the time an issue was last raised for it. The first failure raises
 * at once, and later ones raise again only when the tolerance policy reports a difference between
 * now and the stored time for the 30000 ms interval. The handler is attached in the constructor
 * and detached in Dispose.
 */
using System;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Issues;
using System.Collections.Concurrent;
using System.Linq;

internal sealed class AuthorizationErrorMonitor : RealTimeCameraChannelBinder
{
	private readonly ITolerancePolicy _timeComparer;
	private const int MinimalIntervalInMilliseconds = 30000;
	private readonly ConcurrentDictionary<Guid, DateTime> _authorizationErrorEventReceived;

	public AuthorizationErrorMonitor(IChannelsConfigReader channelsConfigReader, ICommonConfigReader commonConfigReader, ILinkManager realTimeCameraChannelListener, ITolerancePolicy timeComparer)
		: base(channelsConfigReader, commonConfigReader, realTimeCameraChannelListener)
	{
		if(timeComparer == null)
		{
			throw new ArgumentNullException("timeComparer");
		}
		_timeComparer = timeComparer;
		_authorizationErrorEventReceived = new ConcurrentDictionary<Guid, DateTime>();
		cameraListener.OnAuthorizationFailed += OnAuthorizationFailedHandler;
	}

	public override void Dispose()
	{
		cameraListener.OnAuthorizationFailed -= OnAuthorizationFailedHandler;
		base.Dispose();
	}

	private void OnAuthorizationFailedHandler(IChannelStateHolder obj)
	{
		DateTime oldTime;
		// First failure seen for this channel: record the time and raise immediately.
		if(!_authorizationErrorEventReceived.TryGetValue(obj.Guid, out oldTime))
		{
			if(!_authorizationErrorEventReceived.ContainsKey(obj.Guid))
			{
				_authorizationErrorEventReceived.TryAdd(obj.Guid, DateTime.UtcNow);
			}
			RaiseDeviceAuthorizationFailed(obj.Guid);
			return;
		}

		// A suppressed failure leaves the stored time as it is, so the interval is always measured
		// from the last raised issue.
		if(!_timeComparer.HaveDiffereces(DateTime.UtcNow, oldTime, MinimalIntervalInMilliseconds))
		{
			return;
		}
		_authorizationErrorEventReceived[obj.Guid] = DateTime.UtcNow;
		RaiseDeviceAuthorizationFailed(obj.Guid);
	}

	private void RaiseDeviceAuthorizationFailed(Guid deviceId)
	{
		// Single requires exactly one configured channel with this Id and throws otherwise.
		var channel = ChannelsConfigReader.GetAllConfigs().Single(t => t.ChDef.Id == deviceId);

		var preBody = string.Format("{0}, {1}", channel.ChDef.Name, channel.ChDef.AddressPoint);

		var item = new IssueEventArgs(IssueCode.DeviceHasAuthorizationError)
		{
			Value = preBody,
			Initiator = string.Format("{0}, {1}", channel.ChDef.Name, channel.ChDef.AddressPoint)
		};

		OnActualIssue(item);
	}
}
