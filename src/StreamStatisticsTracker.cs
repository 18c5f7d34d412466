/*
 * Keeps a StreamFrameStatistics instance for each of four fixed stream types and forwards frame
 * updates, frame counts and time totals to the one that matches a stream type. Types outside those
 * four are ignored by updates and report zero, so callers need not check first.
 */
using Gardalor.IpDevices;

// ReSharper disable once CheckNamespace
public class StreamStatisticsTracker
{
    #region Private fields
    private readonly System.Collections.Generic.Dictionary<Gardalor.IpDevices.ChannelStreamTypes, StreamFrameStatistics> _allTrafficAnalyzers = new System.Collections.Generic.Dictionary<Gardalor.IpDevices.ChannelStreamTypes, StreamFrameStatistics>();
    #endregion

    #region Public methods
    public StreamStatisticsTracker()
    {
        // The set of tracked types is fixed here; no other method adds or removes entries, so
        // TryGetByType returns false for any other type.
        _allTrafficAnalyzers.Add(Gardalor.IpDevices.ChannelStreamTypes.RtspOfflineArchiveVideo, new StreamFrameStatistics());
        _allTrafficAnalyzers.Add(Gardalor.IpDevices.ChannelStreamTypes.GardalorRtspOfflineArchiveVideo, new StreamFrameStatistics());
        _allTrafficAnalyzers.Add(Gardalor.IpDevices.ChannelStreamTypes.UserDbHappenAndRequestThumbnail, new StreamFrameStatistics());
        _allTrafficAnalyzers.Add(Gardalor.IpDevices.ChannelStreamTypes.UserDbHappenAndRequestFtpPhoto, new StreamFrameStatistics());
    }

    public bool TryGetByType(Gardalor.IpDevices.ChannelStreamTypes type, out StreamFrameStatistics calculator)
    {
        calculator = null;
        if (!_allTrafficAnalyzers.ContainsKey(type))
        {
            return false;
        }

        calculator = _allTrafficAnalyzers[type];
        return true;
    }

    public void UpdateFrameStatistic(Gardalor.IpDevices.ChannelStreamTypes streamType,
        Gardalor.RealTimeFrameProviding.RawFrameWrapper frame)
    {
        if (!_allTrafficAnalyzers.ContainsKey(streamType))
        {
            return;
        }

        _allTrafficAnalyzers[streamType].UpdateVideoStreamFrameStatistics(frame);
    }

    public int GetVideoFrameCount(Gardalor.IpDevices.ChannelStreamTypes streamType)
    {
        if (!_allTrafficAnalyzers.ContainsKey(streamType))
            return 0;
        // A zero result does not tell an untracked type apart from a tracked stream with no
        // frames; TryGetByType does.
        return _allTrafficAnalyzers[streamType].GetVideoFrameCount();
    }

    public int GetDeltaSecondsTotal(Gardalor.IpDevices.ChannelStreamTypes streamType)
    {
        if (!_allTrafficAnalyzers.ContainsKey(streamType))
            return 0;
        return _allTrafficAnalyzers[streamType].GetDeltaSecondsTotal();
    }

    /// <summary>
    /// Calls Reset on each instance in place rather than replacing it, so references handed out by
    /// TryGetByType stay current.
    /// </summary>
    public void Reset()
    {
        var allCalculators = _allTrafficAnalyzers.Values;
        foreach (var calculator in allCalculators)
        {
            calculator.Reset();
        }
    }
    #endregion
}
