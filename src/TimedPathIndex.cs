/*
 * Keeps timed paths in insertion order and maps a moment to a path Id. The first span containing
 * that moment wins, and otherwise the moment is clamped to the first or last added path.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class TimedPathIndex
{
    public void AddPath(Guid planId, List<Point> points, DateTime from, DateTime to)
    {
        // The points are copied into a new list, so later changes to the caller's list don't alter
        // the stored path.
        var copies = new List<Point>();
        foreach (var p in points)
        {
            copies.Add(new Point(p.X, p.Y));
        }

        var plan = new TimedPath(planId, from, to, copies);
        _paths.Add(plan);
    }

    public List<TimedPath> Paths
    {
        get { return _paths; }
    }

    public Guid GetPathIdAt(DateTime time)
    {
        // Spans are inclusive at both ends, and the first match in insertion order wins.
        for (Int32 i = 0; i < _paths.Count; i++)
        {
            var plan = _paths[i];
            if (time >= plan.StartTime && time <= plan.EndTime)
            {
                return plan.Id;
            }
        }

        // When no span contains the time, a time before the first added path's start gets that
        // path's Id and a time after the last added path's end gets its Id. A gap such as 10:07
        // between 10:00–10:05 and 10:10–10:15 falls through to the constant Guid below, and so
        // does an empty index.
        if (_paths.Count > 0)
        {
            if (time < _paths[0].StartTime)
            {
                return _paths[0].Id;
            }

            if (time > _paths[_paths.Count - 1].EndTime)
            {
                return _paths[_paths.Count - 1].Id;
            }
        }

        return new Guid("00000000-0000-0000-0000-000000000000");
    }

    private List<TimedPath> _paths = new List<TimedPath>();
};
