/*
 * Polls camera stream information from the configured servers through a collector fed by
 * CameraStreamsReceiver, and exposes it both as one merged list and as per-channel change events.
 * On each DataUpdated, the whole collected map is flattened and compared with the snapshot from
 * the previous update. Only channels that appeared, vanished or changed stream size are raised to
 * StreamsChanged subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.Utils;

public class CameraStreamsProvider : IService, IDisposable, ICameraStreamsSource
{
	/// <summary>
	/// Passed to the collector as its acquisition interval, in milliseconds.
	/// </summary>
	private const Int32 _dataAcquisitionIntervalMs = 5000;
	private readonly IDynamicDataCollector<List<CameraStreamsInfo>> _camStreamsInfoCollector;

	/// <summary>
	/// Flattened list from the last processed update; it starts empty, so the first update reports
	/// every channel as new.
	/// </summary>
	private List<CameraStreamsInfo> _prevCamerasStreamsInfo = new List<CameraStreamsInfo>();
	private readonly object _myLock = new object();

	public event Action<CameraStreamsInfo> StreamsChanged;

	public CameraStreamsProvider(ICommonConfigReader commonConfigReader)
	{
		var receiver = new CameraStreamsReceiver(Guid.NewGuid(), commonConfigReader);
		_camStreamsInfoCollector = new DynamicDataAutoCollector<List<CameraStreamsInfo>>(receiver, _dataAcquisitionIntervalMs);
		_camStreamsInfoCollector.DataUpdated += OnDataUpdated;
	}

	public List<CameraStreamsInfo> GetCameraStreams()
	{
		// Concatenates every source's list into a fresh list; a channel reported by two sources
		// appears twice.
		var camerasStreamsInfoMap = _camStreamsInfoCollector.CollectedDataMap();

		var camerasStreamsInfo = new List<CameraStreamsInfo>();
		foreach (var pair in camerasStreamsInfoMap)
		{
			camerasStreamsInfo.AddRange(pair.Value);
		}

		return camerasStreamsInfo;
	}

	public void RefreshStreams()
	{
		_camStreamsInfoCollector.CollectDataAsync();
	}

	private void OnDataUpdated(Guid sourceId)
	{
		ReportUpdCamsStreamsInfo();
	}

	private void ReportUpdCamsStreamsInfo()
	{
		var camerasStreamsInfoMap = _camStreamsInfoCollector.CollectedDataMap();

		var camerasStreamsInfo = new List<CameraStreamsInfo>();
		foreach (var pair in camerasStreamsInfoMap)
		{
			camerasStreamsInfo.AddRange(pair.Value);
		}

		var updatedCamerasStreamsInfo = new List<CameraStreamsInfo>();
		var prevCamerasStreamsInfo = new List<CameraStreamsInfo>();

		// Copied under the lock so the comparison below works on a stable list while the field can
		// be swapped.
		lock (_myLock)
		{
			prevCamerasStreamsInfo.AddRange(_prevCamerasStreamsInfo);
		}

		// Example: previous {A, B}, current {B', C}. A is gone and is reported with empty
		// statistics. B' is reported only if StreamsSizeChanged finds a difference from B. C is
		// reported as new by the next loop.
		foreach (var camStreamsInfo in prevCamerasStreamsInfo)
		{
			var channelId = camStreamsInfo.ChannelId;

			if (camerasStreamsInfo.All(curCamStreamsInfo => curCamStreamsInfo.ChannelId != channelId))
			{
				var dummyChannelStats = new ChannelStatistics(new List<StreamStatistics>());
				var dummyCameraStreamsInfo = new CameraStreamsInfo(channelId, dummyChannelStats);
				updatedCamerasStreamsInfo.Add(dummyCameraStreamsInfo);
				continue;
			}

			// If several sources report the same channel, only the first match is compared.
			var updatedCamStreamsInfo = camerasStreamsInfo.Find(curCamStreamsInfo => curCamStreamsInfo.ChannelId == channelId);

			if (!CameraStreamsInfo.StreamsSizeChanged(camStreamsInfo, updatedCamStreamsInfo))
			{
				continue;
			}

			updatedCamerasStreamsInfo.Add(updatedCamStreamsInfo);
		}

		foreach (var camStreamsInfo in camerasStreamsInfo)
		{
			var channelId = camStreamsInfo.ChannelId;

			if (prevCamerasStreamsInfo.All(curCamStreamsInfo => curCamStreamsInfo.ChannelId != channelId))
			{
				updatedCamerasStreamsInfo.Add(camStreamsInfo);
			}
		}

		foreach (var updatedStreamStats in updatedCamerasStreamsInfo)
		{
			OnServerSubscription(updatedStreamStats);
		}

		lock (_myLock)
		{
			// The current list becomes the baseline only after the events have been raised.
			_prevCamerasStreamsInfo = camerasStreamsInfo;
		}
	}

	private void OnServerSubscription(CameraStreamsInfo camStreamsInfo)
	{
		// The local copy keeps the delegate stable if Dispose clears the event between the null
		// check and the call.
		var ss = StreamsChanged;
		if (ss == null)
		{
			return;
		}

		try
		{
			ss(camStreamsInfo);
		}
		catch (Exception ex)
		{
			// Handler exceptions are logged here instead of propagating into the update path.
			_ILog.Message(ex, "Ошибка при выполнении подписки на событие изменения размера потока.");
		}
	}


	public void Dispose()
	{
		if (_camStreamsInfoCollector != null)
		{
			// Detaches the handler before disposing the collector; StreamsChanged is then cleared,
			// dropping all subscribers.
			_camStreamsInfoCollector.DataUpdated -= OnDataUpdated;
			_camStreamsInfoCollector.Dispose();
		}

		StreamsChanged = null;
	}
}
