/*
 * Keeps track paths in insertion order and finds a path id for a moment in time. AddPath copies
 * every point into a new list before building the TrackPath, so later edits to the caller's list
 * do not reach the stored paths.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class TrackPathRegistry
{
    private List<TrackPath> _pointHistoryList = new List<TrackPath>();

    public void AddPath(Guid planId, List<Point> points, DateTime periodStart, DateTime periodEnd)
    {
        var points_copy = new List<Point>();

        foreach (var point in points)
        {
            points_copy.Add(new Point(point.X, point.Y));
        }

        var pointHistory = new TrackPath(planId, periodStart, periodEnd, points_copy);
        _pointHistoryList.Add(pointHistory);
    }

    public List<TrackPath> Paths
    {
        get { return _pointHistoryList; }
    }

    /// <summary>
    /// Returns the first path, in list order, whose period contains the time with both ends
    /// included; with overlapping periods, the earliest added path wins.
    /// </summary>
    public Guid FindPathId(DateTime time)
    {
        foreach (var history in _pointHistoryList)
        {
            if (time >= history.StartTime && time <= history.EndTime)
            {
                return history.TrackId; // Возвращаем Id пути, если указанное время попадает в его период
            }
        }
        // Outside every period, a time before the first path's start or after the last path's end
        // maps to that path, with list order standing in for time order. For paths 10:00–10:05 and
        // 10:10–10:15, 09:00 gives the first path, while 10:07 falls through.
        if (_pointHistoryList.Count > 0)
        {
            if (time < _pointHistoryList[0].StartTime)
            {
                return _pointHistoryList[0].TrackId;
            }
            else if (time > _pointHistoryList[_pointHistoryList.Count-1].EndTime)
            {
                return _pointHistoryList[_pointHistoryList.Count - 1].TrackId;
            }
        }

        return new Guid("00000000-0000-0000-0000-000000000000"); // Возвращаем Guid.Empty, если ничего не найдено
    }

}
