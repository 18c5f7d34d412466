using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.RealTimeFrameProviding.Statistics;

/// <summary>
/// Service for obtaining statistics on the threads of each video channel.
/// </summary>
public class CameraStreamsMonitor : IService, IDisposable, ICameraStreamsSession
{
    /// <summary>
    /// Period, in milliseconds, between automatic collections by the dynamic data collector: 60000
    /// ms is one minute.
    /// </summary>
    private const int DataRefreshTimeoutMs = 60000;

    /// <summary>
    /// Dynamic statistics collector.
    /// </summary>
    private readonly IDynamicDataCollector<List<CameraStreamsInfo>> _statisticsCollector;

    /// <summary>
    /// Previous statistics.
    /// </summary>
    private Dictionary<Guid, CameraStreamsInfo> _previousStatistics = new Dictionary<Guid, CameraStreamsInfo>();

    /// <summary>
    /// Locker.
    /// </summary>
    private readonly object _previousStatisticsLocker = new object();

    /// <summary>
    /// Event of thread size change.
    /// </summary>
    public event Action<CameraStreamsInfo> StreamsSizeChanged;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="commonConfigReader">Common configuration reader.</param>
    public CameraStreamsMonitor(ICommonConfigReader commonConfigReader)
    {
        // A fresh observer identifier is made per monitor, so the receiver's local-address
        // shortcut applies only when a server's own id equals this random value.
        IDynamicDataReceiver<List<CameraStreamsInfo>> adapter = new CameraStreamsDataReceiver(Guid.NewGuid(), commonConfigReader);
        _statisticsCollector = new DynamicDataAutoCollector<List<CameraStreamsInfo>>(adapter, DataRefreshTimeoutMs);
        // Each completed collection for a server triggers a full comparison across all servers,
        // not just the one whose data changed.
        _statisticsCollector.DataUpdated += OnDataUpdated;
    }

    /// <summary>
    /// Obtaining statistics on the streams of all servers.
    /// </summary>
    /// <returns>Statistics.</returns>
    public List<CameraStreamsInfo> GetChannelsStreamsInfo()
    {
        // Flattens the per-server map into one list; a server with no supported statistics
        // contributes an empty list, and an empty map yields an empty list.
        var allStatistics = _statisticsCollector.CollectedDataMap();
        var resultStatistics = new List<CameraStreamsInfo>();
        foreach (var serverStatistics in allStatistics)
        {
            resultStatistics.AddRange(serverStatistics.Value);
        }
        return resultStatistics;
    }

    /// <summary>
    /// Refresh the statistics.
    /// </summary>
    public void ResetState()
    {
        // Starts a collection without waiting; change notices arrive later through the
        // data-updated handler.
        _statisticsCollector.CollectDataAsync();
    }

    /// <summary>
    /// Updating.
    /// </summary>
    /// <param name="guid">Entity identifier whose data has been updated.</param>
    private void OnDataUpdated(Guid guid)
    {
        RefreshStreamsSize();
    }

    /// <summary>
    /// Updating.
    /// </summary>
    private void RefreshStreamsSize()
    {
        var allStatistics = _statisticsCollector.CollectedDataMap();
        // Keyed by channel id, so if two servers report the same channel the one enumerated last
        // wins.
        var allStatisticsDictionary = new Dictionary<Guid, CameraStreamsInfo>();
        foreach (var serverStatistics in allStatistics)
        {
            foreach (var channelStatistics in serverStatistics.Value)
            {
                allStatisticsDictionary[channelStatistics.ChannelId] = channelStatistics;
            }
        }

        var changedChannels = new List<CameraStreamsInfo>();
        Dictionary<Guid, CameraStreamsInfo> prevStatistics;

        lock (_previousStatisticsLocker)
        {
            // Works on a copy so the lock is not held while comparing or while subscribers run.
            prevStatistics = new Dictionary<Guid, CameraStreamsInfo>(_previousStatistics);
        }

        foreach (var kvp in prevStatistics)
        {
            var guid = kvp.Key;

            // A channel missing from the new data is reported as a channel with zero streams, so
            // subscribers see its streams drop away.
            if (!allStatisticsDictionary.ContainsKey(guid))
            {
                // Channel deleted. There is a change in size: the channel is 0 threads is a change.
                var emptyStatistics = new ChannelStatistics(new List<StreamStatistics>());
                var emptyChannel = new CameraStreamsInfo(guid, emptyStatistics);
                changedChannels.Add(emptyChannel);
            }
            else
            {
                var newChannel = allStatisticsDictionary[guid];
                // Only size changes count; other differences in the statistics raise no notice.
                var isChanged = CameraStreamsInfo.StreamsSizeChanged(kvp.Value, newChannel);
                if (isChanged)
                {
                    changedChannels.Add(newChannel);
                }
            }
        }

        // Add a new channel that was not there before.
        foreach (var kvp in allStatisticsDictionary)
        {
            var targetStatisticsGuid = kvp.Key;

            // Channels seen for the first time are always reported, so on the very first update
            // every known channel raises a notice.
            if (!prevStatistics.ContainsKey(targetStatisticsGuid))
            {
                changedChannels.Add(kvp.Value);
            }
        }

        // Notices are raised before the snapshot is replaced, so a handler that reads the previous
        // state still sees the old one.
        foreach (var changedChannel in changedChannels)
        {
            OnStreamsSizeChanged(changedChannel);
        }

        lock (_previousStatisticsLocker)
        {
            // The new dictionary replaces the old one wholesale rather than being merged; a
            // channel absent now will not be reported as deleted again next time.
            _previousStatistics = allStatisticsDictionary;
        }
    }

    /// <summary>
    /// The trigger event of thread size change.
    /// </summary>
    /// <param name="channelInfo">Channel Statistics.</param>
    private void OnStreamsSizeChanged(CameraStreamsInfo channelInfo)
    {
        // Copied to a local so an unsubscribe between the null check and the call cannot cause a
        // null invoke.
        var eventHandler = StreamsSizeChanged;
        if (eventHandler != null)
        {
            try
            {
                eventHandler.Invoke(channelInfo);
            }
            catch (Exception ex)
            {
                // A failing subscriber is logged and swallowed so the remaining channels still get
                // their notices.
                LogHost.LogException(ex, "Error when performing a subscription to a flow size change event.");
            }
        }
    }

    /// <summary>
    /// Dispose.
    /// </summary>
    public void Dispose()
    {
        if (_statisticsCollector != null)
        {
            _statisticsCollector.DataUpdated -= OnDataUpdated;
            _statisticsCollector.Dispose();
        }
        // Drops all subscribers so the monitor no longer holds references to them.
        StreamsSizeChanged = null;
    }
}
