/*
 * Describes one track on a plan. It holds a new random ID, a time window ending at timeToShow, its
 * points, and a count of each directed segment between neighbouring points. The segment counts are
 * computed once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class TrackPath
{
    private readonly Guid _trackId;

    private readonly Guid _planId;

    private readonly List<Point> _points = new List<Point>();

    private Dictionary<Tuple<Point, Point>, int> _segmentCounts;

    private readonly DateTime _startTime;

    private readonly DateTime _endTime;

    public Guid TrackId
    {
        get
        {
            return _trackId;
        }
    }

    public Guid PlanId
    {
        get
        {
            return _planId;
        }
    }

    public List<Point> Points
    {
        get
        {
            return _points;
        }
    }

    public Dictionary<Tuple<Point, Point>, int> SegmentCounts
    {
        get
        {
            return _segmentCounts;
        }
    }

    public DateTime StartTime
    {
        get
        {
            return _startTime;
        }
    }

    public DateTime EndTime
    {
        get
        {
            return _endTime;
        }
    }

    public TrackPath(Guid planId, DateTime startTime, DateTime timeToShow, List<Point> data)
    {
        _trackId = Guid.NewGuid();
        _planId = planId;
        _startTime = startTime;
        _endTime = timeToShow;
        // The caller's list is stored as it is and replaces the empty initializer list; TrackLog
        // passes in its own copy.
        _points = data;
        _segmentCounts = new Dictionary<Tuple<Point, Point>, int>();
        // Each adjacent pair (p[i], p[i+1]) becomes a key, and Tuple and Point compare by value,
        // so a repeated pair increments its count. For example, the points A,B,A,B give (A,B)=2
        // and (B,A)=1. Fewer than two points leave the dictionary empty.
        for (var i = 0; i < _points.Count - 1; i++)
        {
            var p1 = _points[i];
            var p2 = _points[i + 1];
            var key = new Tuple<Point, Point>(p1, p2);
            if (_segmentCounts.ContainsKey(key))
            {
                ++_segmentCounts[key];
            }
            else
            {
                _segmentCounts.Add(key, 1);
            }
        }
    }
}
