/*
 * Keeps a polled view of camera streams across all configured servers and tells subscribers which
 * channels changed. The constructor connects a CameraStreamsReceiver to an auto-collector that
 * polls every 5000 ms. Each DataUpdated event runs UpdateStreams, which flattens the collector's
 * per-server map, compares it with the previous snapshot and raises one event per added, removed
 * or resized channel. GetCameraStreams reads the collector's map directly rather than that
 * snapshot. Dispose unhooks and disposes the collector and drops all subscribers.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Gardalor.ClientServer.ClientLib;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using log4net;

public class CameraStreamsService : IService, IDisposable, ICameraStreamsProvider
{
    private const int CollectIntervalMs = 5000;

    private readonly IDynamicDataCollector<List<CameraStreamsInfo>> _collector;

    /// <summary>
    /// Changed through the Add and Remove methods; raised only from UpdateStreams via
    /// RaiseStreamsChanged.
    /// </summary>
    private event Action<CameraStreamsInfo> _streamsChanged;

    public void AddStreamsChangedHandler(Action<CameraStreamsInfo> handler)
    {
        _streamsChanged += handler;
    }

    public void RemoveStreamsChangedHandler(Action<CameraStreamsInfo> handler)
    {
        _streamsChanged -= handler;
    }

    public List<CameraStreamsInfo> GetCameraStreams()
    {
        // Concatenates every source's list in map order; a channel reported by two servers appears
        // twice.
        Dictionary<Guid, List<CameraStreamsInfo>> collected = _collector.CollectedDataMap();
        List<CameraStreamsInfo> streams = new List<CameraStreamsInfo>();
        foreach (KeyValuePair<Guid, List<CameraStreamsInfo>> entry in collected)
        {
            streams.AddRange(entry.Value);
        }

        return streams;
    }

    public void Reconnect()
    {
        // Asks for an immediate collection instead of waiting for the next interval; results
        // arrive later through DataUpdated.
        _collector.CollectDataAsync();
    }

    /// <summary>
    /// Flattened list from the previous UpdateStreams. It starts empty, so the first update reports
    /// every channel as new.
    /// </summary>
    private List<CameraStreamsInfo> _lastStreams = new List<CameraStreamsInfo>();
    private readonly object _lastStreamsLock = new object();

    internal CameraStreamsService(Guid observerId, Func<CommonConfig> commonConfigGetter)
    {
        IDynamicDataReceiver<List<CameraStreamsInfo>> receiver =
            new CameraStreamsReceiver(observerId, commonConfigGetter);
        _collector =
            new DynamicDataAutoCollector<List<CameraStreamsInfo>>(receiver, CollectIntervalMs);
        _collector.DataUpdated += OnDataUpdated;
    }

    /// <summary>
    /// The source id is ignored, because each update compares all sources again.
    /// </summary>
    private void OnDataUpdated(Guid sourceId)
    {
        UpdateStreams();
    }

    /// <summary>
    /// Example: previous holds channels A and B and current holds B and C. A is reported with empty
    /// statistics, B only if StreamsSizeChanged says so, and C as new.
    /// </summary>
    private void UpdateStreams()
    {
        Dictionary<Guid, List<CameraStreamsInfo>> collected = _collector.CollectedDataMap();
        List<CameraStreamsInfo> current = new List<CameraStreamsInfo>();
        foreach (KeyValuePair<Guid, List<CameraStreamsInfo>> entry in collected)
        {
            current.AddRange(entry.Value);
        }

        List<CameraStreamsInfo> changed = new List<CameraStreamsInfo>();
        List<CameraStreamsInfo> previous = new List<CameraStreamsInfo>();
        // The snapshot is copied under the lock so the comparison and the handlers run without
        // holding it.
        lock (_lastStreamsLock)
        {
            previous.AddRange(_lastStreams);
        }

        foreach (CameraStreamsInfo previousInfo in previous)
        {
            Guid channelId = previousInfo.ChannelId;
            if (current.All(info => info.ChannelId != channelId))
            {
                // A removed channel is signalled by an info carrying the same ChannelId and no
                // stream statistics.
                Gardalor.RealTimeFrameProviding.Statistics.ChannelStatistics emptyStatistics =
                    new Gardalor.RealTimeFrameProviding.Statistics.ChannelStatistics(
                        new List<Gardalor.RealTimeFrameProviding.Statistics.StreamStatistics>());
                CameraStreamsInfo removedInfo = new CameraStreamsInfo(channelId, emptyStatistics);
                changed.Add(removedInfo);
            }
            else
            {
                // Find returns the first match, so if a channel id repeats, only its first entry
                // is compared.
                CameraStreamsInfo currentInfo = current.Find(info => info.ChannelId == channelId);
                if (CameraStreamsInfo.StreamsSizeChanged(previousInfo, currentInfo))
                {
                    changed.Add(currentInfo);
                }
            }
        }

        foreach (CameraStreamsInfo currentInfo in current)
        {
            Guid newChannelId = currentInfo.ChannelId;
            if (previous.All(info => info.ChannelId != newChannelId))
            {
                changed.Add(currentInfo);
            }
        }

        // All events fire before the snapshot is replaced, so handlers reading it still see the
        // previous state.
        foreach (CameraStreamsInfo changedInfo in changed)
        {
            RaiseStreamsChanged(changedInfo);
        }

        lock (_lastStreamsLock)
        {
            _lastStreams = current;
        }
    }

    private void RaiseStreamsChanged(CameraStreamsInfo info)
    {
        // Copying the delegate first keeps a concurrent Remove from leaving it null between the
        // check and the call.
        Action<CameraStreamsInfo> handler = _streamsChanged;
        if (handler != null)
        {
            try
            {
                handler(info);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex,
                    "Ошибка при выполнении подписки на событие изменения размера потока.");
            }
        }
    }

    public void Dispose()
    {
        if (_collector != null)
        {
            // Unhooked before disposal so no update reaches this instance afterwards.
            _collector.DataUpdated -= OnDataUpdated;
            _collector.Dispose();
        }

        _streamsChanged = null;
    }
}
