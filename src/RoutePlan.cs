/*
 * Holds one route: the plan Guid it belongs to, its own Id generated on construction, a time
 * window and an ordered point list. The constructor also counts how often each directed segment
 * between consecutive points occurs.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class RoutePlan
{
    private readonly Guid _id;
    private readonly Guid _planId;
    private readonly List<Point> _points = new List<Point>();
    private readonly DateTime _startTime;
    private readonly DateTime _endTime;
    private Dictionary<Tuple<Point, Point>, int> _segmentCounts;

    public Guid Id => _id;
    public Guid PlanId => _planId;
    public List<Point> Points => _points;
    public Dictionary<Tuple<Point, Point>, int> SegmentCounts => _segmentCounts;
    public DateTime StartTime => _startTime;
    public DateTime EndTime => _endTime;

    public RoutePlan(Guid planId, DateTime startTime, DateTime endTime,
        List<Point> points)
    {
        _id = Guid.NewGuid();
        _planId = planId;
        _startTime = startTime;
        _endTime = endTime;
        _points = points;
        _segmentCounts = new Dictionary<Tuple<Point, Point>, int>();
        // For n points the loop visits n-1 consecutive pairs, so zero or one point gives no
        // segments. Tuple equality compares both points, so the list A,B,A,B counts (A,B) twice
        // and (B,A) once.
        for (var i = 0; i < _points.Count - 1; i++)
        {
            var from = _points[i];
            var to = _points[i + 1];
            var segment = new Tuple<Point, Point>(from, to);
            if (_segmentCounts.ContainsKey(segment)) _segmentCounts[segment]++;
            else _segmentCounts.Add(segment, 1);
        }
    }
}
