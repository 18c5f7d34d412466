/*
 * Publishes changes in camera stream counts across all configured servers. A
 * DynamicDataAutoCollector polls a ServerStreamsReceiver on a 60-second interval or on Refresh.
 * Each DataUpdated rebuilds a map from channel id to latest info and diffs it against the previous
 * snapshot. StreamsSizeChanged is raised for channels whose stream count changed, that appeared or
 * that vanished. GetCameraStreams returns the collector's current data flattened into one list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.RealTimeFrameProviding.Statistics;

/// <summary>
/// Получение информации о количестве потоков серверов Tetra.
/// </summary>
public class StreamStatisticsService : IService, IDisposable, ICameraStreamsService
{
    private const int CollectIntervalMs = 60000;
    private readonly IDynamicDataCollector<List<CameraStreamsInfo>> _dataCollector;

    /// <summary>
    /// Событие оповещает, что изменилось количество потоков
    /// </summary>
    private event Action<CameraStreamsInfo> StreamsSizeChanged;

    /// <summary>
    /// Подписаться на изменение количества потоков.
    /// </summary>
    public void SubscribeStreamsSizeChanged(Action<CameraStreamsInfo> handler)
    {
        StreamsSizeChanged += handler;
    }

    /// <summary>
    /// Отписаться от изменения количества потоков.
    /// </summary>
    public void UnsubscribeStreamsSizeChanged(Action<CameraStreamsInfo> handler)
    {
        StreamsSizeChanged -= handler;
    }

    /// <summary>
    /// Получить последние полученные данные о количестве потоков на всех серверах.
    /// </summary>
    /// <returns></returns>
    public List<CameraStreamsInfo> GetCameraStreams()
    {
        // Flattens the latest result of every source into a new list, in the order of the
        // collector's map.
        Dictionary<Guid, List<CameraStreamsInfo>> collectedDataMap = _dataCollector.CollectedDataMap();

        List<CameraStreamsInfo> allData = new List<CameraStreamsInfo>();
        foreach (KeyValuePair<Guid, List<CameraStreamsInfo>> kvp in collectedDataMap)
        {
            allData.AddRange(kvp.Value);
        }
        return allData;
    }

    /// <summary>
    /// Запросить данные.
    /// </summary>
    public void Refresh()
    {
        // Only starts a collection through the collector; any change events follow from its
        // DataUpdated callback.
        _dataCollector.CollectDataAsync();
    }

    //чтобы не терять события если перезаполнялась коллекция
    private Dictionary<Guid, CameraStreamsInfo> _lastDataMap = new Dictionary<Guid, CameraStreamsInfo>();
    /// <summary>
    /// Guards only reads and swaps of the _lastDataMap reference; the diff itself runs outside the
    /// lock, on a copy.
    /// </summary>
    private readonly object _syncRoot = new object();

    /// <summary>
    /// ctor
    /// </summary>
    public StreamStatisticsService(ICommonConfigReader commonConfigReader)
    {
        // Each service gets a fresh random observer id for its receiver.
        IDynamicDataReceiver<List<CameraStreamsInfo>> dataReceiver =
            new ServerStreamsReceiver(Guid.NewGuid(), commonConfigReader);
        _dataCollector = new DynamicDataAutoCollector<List<CameraStreamsInfo>>(dataReceiver, CollectIntervalMs);
        _dataCollector.DataUpdated += OnDataUpdated;
    }

    private void OnDataUpdated(Guid sourceId)
    {
        // The source id is ignored, and every update rediffs the data of all sources.
        FireChange();
    }

    private void FireChange()
    {            
        Dictionary<Guid, List<CameraStreamsInfo>> collectedDataMap = _dataCollector.CollectedDataMap();

        // Channel ids must be unique across all servers. A duplicate makes Add throw, so no events
        // fire and the snapshot keeps its old value.
        Dictionary<Guid, CameraStreamsInfo> newDataMap = new Dictionary<Guid, CameraStreamsInfo>();
        foreach (KeyValuePair<Guid, List<CameraStreamsInfo>> kvp in collectedDataMap)
        {
            foreach (CameraStreamsInfo csInfo in kvp.Value)
            {
                newDataMap.Add(csInfo.ChannelId, csInfo);
            }
        }

        List<CameraStreamsInfo> changedData = new List<CameraStreamsInfo>();
        Dictionary<Guid, CameraStreamsInfo> oldDataMap;
        lock (_syncRoot)
        {
            oldDataMap = new Dictionary<Guid, CameraStreamsInfo>(_lastDataMap);
        }

        // For example, with old {A, B} and new {B, C}, A is reported with empty statistics. B is
        // reported only if CameraStreamsInfo.StreamsSizeChanged finds a difference, and C is
        // reported by the next loop as newly seen.
        foreach (KeyValuePair<Guid, CameraStreamsInfo> kvp in oldDataMap)
        {
            Guid oldSourceKey = kvp.Key;
            if (!newDataMap.ContainsKey(oldSourceKey))
            {
                // A vanished channel is reported as info with an empty stream list, so subscribers
                // see its count drop to zero.
                ChannelStatistics channelStatistics = new ChannelStatistics(new List<StreamStatistics>());
                CameraStreamsInfo empty = new CameraStreamsInfo(oldSourceKey, channelStatistics);
                changedData.Add(empty);
            }
            else
            {
                CameraStreamsInfo newData = newDataMap[oldSourceKey];
                if (CameraStreamsInfo.StreamsSizeChanged(kvp.Value, newData))
                {
                    changedData.Add(newData);
                }
            }
        }

        foreach (KeyValuePair<Guid, CameraStreamsInfo> kvp in newDataMap)
        {
            Guid newSourceKey = kvp.Key;
            if (!oldDataMap.ContainsKey(newSourceKey))
            {
                changedData.Add(kvp.Value);
            }
        }

        foreach (CameraStreamsInfo changedInfo in changedData)
        {
            FireChange(changedInfo);
        }

        // The snapshot is replaced only after all events for this diff have fired.
        lock (_syncRoot)
        {
            _lastDataMap = newDataMap;
        }
    }

    private void FireChange(CameraStreamsInfo csInfo)
    {
        // Reading the delegate into a local stops a concurrent unsubscribe from nulling it between
        // the check and the call. If one handler throws, the rest of that invocation list is
        // skipped for this info, but later infos still fire.
        Action<CameraStreamsInfo> safeCopy = StreamsSizeChanged;
        if (safeCopy != null)
        {
            try
            {
                safeCopy(csInfo);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Ошибка при выполнении подписки на событие изменения размера потока.");
            }
        }
    }

    /// <summary>
    /// Dispose resources.
    /// </summary>
    public void Dispose()
    {
        if (_dataCollector != null)
        {
            // Unsubscribing before disposal stops further diff runs, and clearing the event drops
            // all subscribers.
            _dataCollector.DataUpdated -= OnDataUpdated;
            _dataCollector.Dispose();
        }
        StreamsSizeChanged = null;
    }        
}
