/*
 * Fetches archive days for a set of channels and caches them in one merger that lives as long as
 * the service. GetArchiveDaysAsync first checks that the server supports archive intervals, then
 * compares the requested range with the merger's earliest and latest days. Only the missing part
 * of the range is requested from the provider and merged into the cache. The result is always read
 * back from the merger afterwards, filtered to the requested channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Archiving;

/// <summary>
/// Отправляет запросы архива и кэширует архивные промежутки
/// </summary>
internal sealed class ArchiveDaysService
{
    private readonly IArchiveIntervalsProvider _intervalsProvider;
    private readonly IServerInfoReceiver _serverInfoReceiver;
    /// <summary>
    /// Shared cache across calls; every fetched batch is added here, and its bounds decide what
    /// still needs requesting.
    /// </summary>
    private readonly SequenceArchiveMerger _merger;

    public ArchiveDaysService(IArchiveIntervalsProvider intervalsProvider, IServerInfoReceiver serverInfoReceiver)
    {
        _intervalsProvider = intervalsProvider;
        _serverInfoReceiver = serverInfoReceiver;

        _merger = new SequenceArchiveMerger();
    }

    public async Task<List<SequenceArchiveDays>> GetArchiveDaysAsync(List<Guid> channelIds, DateTime from, DateTime to)
    {
        var serverInfo = await _serverInfoReceiver.ReceiveServerInfoExAsync();
        var isSupported = serverInfo != null && serverInfo.IsArchiveIntervalsSupported;
        // No channels or no support returns an empty list without contacting the provider.
        if (!channelIds.Any() || !isSupported)
            return new List<SequenceArchiveDays>();

        // Nothing cached for these channels yet, so the whole range is fetched.
        if (!GetNotEmptySequenceArchiveDaysBy(channelIds).Any())
        {
            await RequestArchiveForTimeIntervalAsync(channelIds, from, to);
            return GetNotEmptySequenceArchiveDaysBy(channelIds);
        }

        var earliestDay = _merger.EarliestDay;
        var latestDay = _merger.LatestDay;

        // The range reaches past both cached ends, so two pieces are fetched: from up to the
        // earliest start, and the latest end up to to.
        if (ArchiveDayRangeChecks.IsOutsideArchiveDays(from, to, earliestDay, latestDay))
        {
            await RequestArchiveForTimeIntervalAsync(channelIds, from, earliestDay.StartDateTime);
            await RequestArchiveForTimeIntervalAsync(channelIds, latestDay.EndDateTime, to);
            return GetNotEmptySequenceArchiveDaysBy(channelIds);
        }

        var isBefore = ArchiveDayRangeChecks.IsBeforeStartDay(from, to, earliestDay);
        var isAfter = ArchiveDayRangeChecks.IsAfterEndDay(from, to, latestDay);

        if (isBefore)
        {
            await RequestArchiveForTimeIntervalAsync(channelIds, from, earliestDay.StartDateTime);
            return GetNotEmptySequenceArchiveDaysBy(channelIds);
        }

        if (isAfter)
        {
            await RequestArchiveForTimeIntervalAsync(channelIds, latestDay.EndDateTime, to);
            return GetNotEmptySequenceArchiveDaysBy(channelIds);
        }

        // Within the cached bounds, a gap in the cached days triggers a refetch of the whole
        // range.
        if (ArchiveDayRangeChecks.HasArchiveDayGap(from, to, GetNotEmptySequenceArchiveDaysBy(channelIds)))
            await RequestArchiveForTimeIntervalAsync(channelIds, from, to);

        return GetNotEmptySequenceArchiveDaysBy(channelIds);
    }

    private async Task RequestArchiveForTimeIntervalAsync(List<Guid> channelIds, DateTime from, DateTime to)
    {
        try
        {
            // Only dates are sent, so a time of 14:30 becomes midnight of that day.
            var result = await _intervalsProvider.GetArchiveIntervalsAsync(channelIds, from.Date, to.Date);
            _merger.AddIntervals(result);
        }
        catch (Exception e)
        {
            // Failures are logged and swallowed; the caller then gets whatever the cache already
            // holds.
            LogHost.LogException(e, "Ошибка при обработке архивных интервалов");
        }
    }

    /// <summary>
    /// Keeps only the cached days whose channel is among the requested ids.
    /// </summary>
    private List<SequenceArchiveDays> GetNotEmptySequenceArchiveDaysBy(List<Guid> cameras)
        => _merger.AllDays.ToList().Where(day => cameras.Any(channel => channel.Equals(day.ChannelId))).ToList();
}
