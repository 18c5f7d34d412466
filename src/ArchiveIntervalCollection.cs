/*
 * Holds a fixed, validated sequence of archive intervals ordered by start time and answers lookups
 * over it. The constructor rejects a null or empty list, then checks that each interval ends no
 * earlier than it starts and that the intervals are ordered and do not overlap. FindByTime picks
 * the interval nearest to a time. Add and Remove step from a given interval to its neighbour
 * without changing the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public class ArchiveIntervalCollection : INodeTree
{
    private readonly ReadOnlyCollection<ArchiveInterval> _intervals;

    public ArchiveIntervalCollection(List<ArchiveInterval> archiveIntervals)
    {
        if (archiveIntervals == null)
            throw new ArgumentNullException("archiveIntervals");
        if (archiveIntervals.Count == 0)
            throw new ArgumentOutOfRangeException("archiveIntervals");
        _intervals = new ReadOnlyCollection<ArchiveInterval>(archiveIntervals);
        EnsureIntervalsAreCorrect();
    }

    public ArchiveInterval Add(ArchiveInterval interval)
    {
        return GetNextArchiveIntervalInternal(interval, true);
    }

    public ArchiveInterval Remove(ArchiveInterval interval)
    {
        return GetNextArchiveIntervalInternal(interval, false);
    }

    public ArchiveInterval FindByTime(DateTime time)
    {
        var pairs = new List<KeyValuePair<ArchiveInterval, double>>();
        foreach (var archiveInterval in _intervals)
        {
            var delta = CalculateTimeDeltaInSeconds(time, archiveInterval);
            pairs.Add(new KeyValuePair<ArchiveInterval, double>(archiveInterval, delta));
        }
        pairs.Sort((firstPair, secondPair) => firstPair.Value.CompareTo(secondPair.Value));
        // First cannot fail because the constructor rejects an empty list; List.Sort is not
        // stable, so among equal deltas the one returned is not fixed.
        return pairs.First().Key;
    }

    public IEnumerable<ArchiveInterval> GetAll()
    {
        return _intervals.ToList();
    }

    private static double CalculateTimeDeltaInSeconds(DateTime time, ArchiveInterval archiveInterval)
    {
        // A time inside an interval or on its edge gives 0, otherwise the distance to the nearer
        // edge: for intervals 10:00–10:05 and 10:10–10:15, 10:08 gives 180 and 120 seconds, so
        // FindByTime returns the second.
        if (time >= archiveInterval.StartTimeUtc && time <= archiveInterval.EndTimeUtc)
            return 0;
        return Math.Min(Math.Abs((time - archiveInterval.StartTimeUtc).TotalSeconds), Math.Abs((time - archiveInterval.EndTimeUtc).TotalSeconds));
    }

    private void EnsureIntervalsAreCorrect()
    {
        for (int i = 0; i < _intervals.Count; i++)
        {
            if (_intervals[i].EndTimeUtc < _intervals[i].StartTimeUtc)
                throw new ArgumentException("Starting interval " + i + " Less finite");
        }
        for (int i = 0; i < _intervals.Count - 1; i++)
        {
            // Start times must strictly increase, and each end may touch but not pass the next
            // start: 10:00–10:05 then 10:05–10:10 passes, while 10:00–10:06 then 10:05–10:10
            // throws.
            if (_intervals[i].StartTimeUtc >= _intervals[i + 1].StartTimeUtc || _intervals[i].EndTimeUtc > _intervals[i + 1].StartTimeUtc)
                throw new ArgumentException("Intervals are not sorted");
        }
    }

    private ArchiveInterval GetNextArchiveIntervalInternal(ArchiveInterval interval, bool next)
    {
        if (interval == null)
            throw new ArgumentNullException("interval");
        // Matching is by archive device identity and start time; start times are unique in the
        // collection, so several intervals of one device are told apart.
        var itemInCollection = _intervals.FirstOrDefault(candidat => candidat.ArchiveDeviceIdentity == interval.ArchiveDeviceIdentity && candidat.StartTimeUtc == interval.StartTimeUtc);
        if (itemInCollection == null)
            throw new ArgumentOutOfRangeException("interval doesnt exist");

        var index = _intervals.IndexOf(itemInCollection);
        // Add steps to the following interval and Remove to the preceding one; past either end the
        // result is null, as Remove on the first interval gives index -1.
        var indexOfNextInterval = index + (next ? 1 : -1);
        if (indexOfNextInterval < 0 || indexOfNextInterval >= _intervals.Count)
            return null;

        return _intervals[indexOfNextInterval];
    }
}
