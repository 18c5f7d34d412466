/*
 * Holds one path on a plan together with its time span. The constructor builds, once, a count of
 * how often each directed segment between consecutive points occurs.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class TimedPath
{
    public Guid Id
    {
        get { return _id; }
    }

    public Guid PlanId
    {
        get { return _planId; }
    }

    public List<Point> Points
    {
        get { return _points; }
    }

    public Dictionary<Tuple<Point, Point>, Int32> SegmentCounts
    {
        get { return _segmentCounts; }
    }

    public DateTime StartTime
    {
        get { return _startTime; }
    }

    public DateTime EndTime
    {
        get { return _endTime; }
    }

    public TimedPath(Guid planId, DateTime startTime, DateTime endTime, List<Point> points)
    {
        // A fresh Id is generated per instance, so two paths with equal data still differ by Id.
        _id = Guid.NewGuid();
        _planId = planId;
        _startTime = startTime;
        _endTime = endTime;
        // The caller's list is stored by reference, replacing the empty list from the field
        // initializer. A null list would throw at the Count access below.
        _points = points;

        _segmentCounts = new Dictionary<Tuple<Point, Point>, Int32>();
        // Walks consecutive pairs, and with fewer than two points the dictionary stays empty.
        // Tuple keys compare by value and order matters, so points A,B,A,B give (A,B)=2 and
        // (B,A)=1.
        for (Int32 i = 0; i < _points.Count - 1; i++)
        {
            var from = _points[i];
            var to = _points[i + 1];
            var segment = new Tuple<Point, Point>(from, to);
            if (_segmentCounts.ContainsKey(segment))
            {
                _segmentCounts[segment]++;
            }
            else
            {
                _segmentCounts.Add(segment, 1);
            }
        }
    }

    private readonly Guid _id;
    private readonly Guid _planId;
    private readonly List<Point> _points = new List<Point>();
    private Dictionary<Tuple<Point, Point>, Int32> _segmentCounts;
    private readonly DateTime _startTime;
    private readonly DateTime _endTime;
}
