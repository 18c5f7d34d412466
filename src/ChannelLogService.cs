/*
 * Keeps a registry of channels keyed by Guid and, every two minutes, logs one snapshot per
 * registered channel and resets that channel's counters. Each channel gets a ushort id from
 * channelIdMap, and ChannelGuidsPersister saves that map on every tick before the snapshots are
 * written. Registration and removal may run on other threads while the timer callback iterates,
 * which the concurrent dictionary and the copied value array allow.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

// ReSharper disable InconsistentNaming
public class ChannelLogService
{
    public static ChannelLogService Instance => LazyInstance.Value;

    private const int LoggingIntervalMs = 120000; // logging interval ms
    private const string LoggerName = "channels.blog";
    
    private readonly Timer timer;
    private readonly IComponentLogger logger;
    private readonly ChannelIdMap channelIdMap = new ChannelIdMap();
    private readonly ChannelGuidsPersister channelIdMapLogger = new ChannelGuidsPersister();
    private readonly ConcurrentDictionary<Guid, ChannelMetrics> channels = new ConcurrentDictionary<Guid, ChannelMetrics>();

    private ChannelLogService()
    {
        logger = LogWriterRegistry.GetLogger<JoystickState>(LoggerName);
        timer = new Timer(DoLogging, null, 100, LoggingIntervalMs);
    }

    public void RegisterChannel(Guid channId, StreamStatisticsTracker chStat, ChannelCounter chFrameCttr)
    {
        // Registering a Guid that is already present drops the old entry first, so the new tracker
        // and counter replace it. AddOrUpdate below also overwrites an entry that another thread
        // added in between.
        if (channels.ContainsKey(channId))
        {
            if (!channels.TryRemove(channId, out ChannelMetrics _))
            {
                LogHost.LogWarning($"remove ChannelCounter for: {channId}");
            }
        }

        ushort sid = channelIdMap.GetOrAddId(channId);
        var chLDesc = new ChannelMetrics (sid, chStat, chFrameCttr);

        channels.AddOrUpdate(channId, chLDesc, (id, cld) =>
        {
            return chLDesc;
        });
    }

    public void UnregisterChannel(Guid channId)
    {
        if (!channels.ContainsKey(channId))
            return;

        // Another thread may remove the key after the ContainsKey check, in which case the failed
        // TryRemove is only logged as a warning.
        if (!channels.TryRemove(channId, out ChannelMetrics _))
        {
            LogHost.LogWarning($"remove ChannelCounter for: {channId}");
        }
    }

    private void DoLogging(object _)
    {
        try
        {
            var stats = new System.Collections.Generic.List<JoystickState>();
            // ToArray copies the values, so concurrent registrations do not disturb this loop.
            // Each channel is snapshotted and then reset, so every logged record covers about the
            // interval since the previous tick.
            foreach (var val in channels.Values.ToArray())
            {
                var stat = val.TakeSnapshot();
                val.ResetCounters();
                stats.Add(stat);
            }

            channelIdMapLogger.Save(channelIdMap);

            foreach (var s in stats)
            {
                logger.LogInfo(s);
            }
        }
        catch (Exception exc)
        {
            LogHost.LogDebugException(exc, "ChannelLogServiceDoLogging");
        }
    }

    // ------------SINGLETON------------
    private static readonly Lazy <ChannelLogService> LazyInstance = 
        new Lazy<ChannelLogService>(() => new ChannelLogService(), LazyThreadSafetyMode.PublicationOnly);
}
