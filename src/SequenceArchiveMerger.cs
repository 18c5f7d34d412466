/*
 * Collects archive time intervals into per-channel sets of day ranges, joining ranges that touch
 * or overlap by calendar date. AddIntervals first folds a batch into ranges per channel: an
 * interval joins the channel's last range when it starts within a day of that range's end. It then
 * merges those ranges into the stored sets, where each incoming range absorbs every stored range
 * it meets by date. EarliestDay, LatestDay and AllDays only read the stored dictionary, which is
 * the one piece of shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;

#pragma warning disable 1591
#pragma warning disable 1591
public sealed class SequenceArchiveMerger
{
    /// <summary>
    /// Stored ranges per channel. Each set is created with one range, and each merge adds one range
    /// per incoming range, so no stored set is ever empty.
    /// </summary>
    private readonly Dictionary<Guid, SortedSet<SequenceArchiveDays>> _daysByChannel;

    public SequenceArchiveMerger()
    {
        _daysByChannel = new Dictionary<Guid, SortedSet<SequenceArchiveDays>>();
    }

    public void AddIntervals(List<ArchiveDateTimeInterval> intervals)
    {
        // The batch is grouped first so it merges as ranges, not one interval at a time; an empty
        // list changes nothing.
        Merge(GroupByChannel(intervals), _daysByChannel);
    }

    /// <summary>
    /// Builds ranges in input order, testing each interval only against the channel's last range in
    /// set order. It joins that range when it starts on or after the range's start date and at most
    /// one calendar day after its end date. For example, a range from 3 Mar to 4 Mar 18:00 takes an
    /// interval starting 5 Mar 02:00 (gap 1) and extends to that interval's end, while one starting
    /// 6 Mar (gap 2) becomes a new range.
    /// </summary>
    private static Dictionary<Guid, SortedSet<SequenceArchiveDays>> GroupByChannel(
        IEnumerable<ArchiveDateTimeInterval> intervals)
    {
        var result = new Dictionary<Guid, SortedSet<SequenceArchiveDays>>();
        foreach (var interval in intervals)
        {
            if (result.ContainsKey(interval.ChannelId))
            {
                var days = result[interval.ChannelId];
                var last = days.Last();
                // Counts whole days between dates only, so times of day are ignored; an interval
                // starting before the range ends gives zero or a negative gap and still joins.
                var gapDays = (interval.StartArchiveDateTime.Date - last.EndDateTime.Date).Days;
                if (last.StartDateTime.Date <= interval.StartArchiveDateTime.Date && gapDays <= 1)
                {
                    // The end only grows, so an interval ending earlier than the range leaves it
                    // whole.
                    if (interval.EndArchiveDateTime > last.EndDateTime) last.EndDateTime = interval.EndArchiveDateTime;
                }
                else
                {
                    days.Add(new SequenceArchiveDays(interval.StartArchiveDateTime, interval.EndArchiveDateTime, interval.ChannelId));
                }
            }
            else
            {
                result[interval.ChannelId] = new SortedSet<SequenceArchiveDays>
                {
                    new SequenceArchiveDays(interval.StartArchiveDateTime, interval.EndArchiveDateTime, interval.ChannelId)
                };
            }
        }
        return result;
    }

    /// <summary>
    /// Moves each batch channel into the stored map: a new channel takes the batch set as it is,
    /// and a known one has its stored set merged in place.
    /// </summary>
    private static void Merge(Dictionary<Guid, SortedSet<SequenceArchiveDays>> source,
        IDictionary<Guid, SortedSet<SequenceArchiveDays>> target)
    {
        foreach (var entry in source)
        {
            if (target.ContainsKey(entry.Key))
            {
                var incoming = entry.Value;
                var existing = target[entry.Key];
                Merge(incoming, existing);
            }
            else
            {
                target[entry.Key] = entry.Value;
            }
        }
    }

    /// <summary>
    /// Each incoming range scans every stored range and absorbs it when they meet by date. Either
    /// the stored range starts within the incoming dates, which can push the end later, or it
    /// starts on or before the incoming start date and ends on or after it, which also moves the
    /// start back. For example, stored 1 Mar to 3 Mar with incoming 3 Mar 12:00 to 5 Mar passes the
    /// second test and becomes 1 Mar to 5 Mar.
    /// </summary>
    private static void Merge(IEnumerable<SequenceArchiveDays> incoming, ISet<SequenceArchiveDays> existing)
    {
        var merged = new SortedSet<SequenceArchiveDays>();
        var replaced = new List<SequenceArchiveDays>();
        foreach (var archiveDay in incoming)
        {
            var combined = new SequenceArchiveDays(archiveDay.StartDateTime, archiveDay.EndDateTime, archiveDay.ChannelId);
            foreach (SequenceArchiveDays current in existing)
            {
                if (current.StartDateTime.Date >= archiveDay.StartDateTime.Date)
                {
                    if (current.StartDateTime.Date <= archiveDay.EndDateTime.Date)
                    {
                        if (current.EndDateTime > combined.EndDateTime)
                        {
                            combined.EndDateTime = current.EndDateTime;
                        }
                        replaced.Add(current);
                    }
                }

                if (current.StartDateTime.Date <= archiveDay.StartDateTime.Date)
                {
                    if (current.EndDateTime.Date >= archiveDay.StartDateTime.Date)
                    {
                        combined.StartDateTime = current.StartDateTime;
                        if (current.EndDateTime > combined.EndDateTime) combined.EndDateTime = current.EndDateTime;
                        replaced.Add(current);
                    }
                }
            }

            // Merged ranges are collected apart from the existing set so that it is not changed
            // while it is enumerated. Two incoming ranges that absorbed the same existing range share
            // its start, and the set keeps one of them, so the one kept takes the later end.
            if (!merged.Add(combined) && merged.TryGetValue(combined, out var kept) && combined.EndDateTime > kept.EndDateTime)
                kept.EndDateTime = combined.EndDateTime;
        }

        // Removals run before the adds, since the set would reject a merged range it orders equal
        // to a still-present replaced one. A stored range starting on the same date as an incoming
        // one passes both tests and is listed twice; the check skips it the second time.
        foreach (var item in replaced)
        {
            if (existing.Contains(item))
            {
                existing.Remove(item);
            }
        }

        foreach (var item in merged)
        {
            existing.Add(item);
        }
    }

    /// <summary>
    /// Starts from a sentinel with start DateTime.MaxValue, end MinValue and an empty channel id.
    /// It keeps the first-in-order range of whichever channel starts earliest, and returns the
    /// sentinel when nothing is stored.
    /// </summary>
    public SequenceArchiveDays EarliestDay
    {
        get
        {
            var result = new SequenceArchiveDays(DateTime.MaxValue, DateTime.MinValue, Guid.Empty);
            foreach (var archiveDaysCollection in _daysByChannel)
            {
                var days = archiveDaysCollection.Value.Min;
                if (result.StartDateTime > days.StartDateTime)
                {
                    result = days;
                    result.ChannelId = days.ChannelId;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Compares only each channel's last range in set order and keeps the one with the latest end;
    /// with nothing stored, the sentinel with end MinValue is returned.
    /// </summary>
    public SequenceArchiveDays LatestDay
    {
        get
        {
            var result = new SequenceArchiveDays(DateTime.MaxValue, DateTime.MinValue, Guid.Empty);
            foreach (var archiveDaysCollection in _daysByChannel)
            {
                var days = archiveDaysCollection.Value.Max;
                if (result.EndDateTime < days.EndDateTime)
                {
                    result = days;
                    result.ChannelId = days.ChannelId;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Builds a new list on every read, going channel by channel in dictionary order and through
    /// each channel's ranges in set order.
    /// </summary>
    public IReadOnlyCollection<SequenceArchiveDays> AllDays
    {
        get
        {
            var list = new List<SequenceArchiveDays>();
            foreach (var archiveDaysCollection in _daysByChannel)
            {
                list.AddRange(archiveDaysCollection.Value);
            }

            return list;
        }
    }
}
#pragma warning restore 1591
