/*
 * Represents one path as ordered points over a period, tagged with a plan id and a new random Id
 * for each construction. The constructor counts how often each directed pair of consecutive points
 * occurs.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class TrackPath
{
    private readonly Guid _id;
    private readonly Guid _planId;
    private readonly List<Point> _points;
    private Dictionary<Tuple<Point, Point>, int> _segments; // Stores segment Point1 -> Point2 and its count
    private readonly DateTime _periodStart;
    private readonly DateTime _periodEnd;

    // Public property to access the ID
    public Guid Id => _id;
    public Guid PlanId => _planId;

    public List<Point> Points
    {
        get { return _points; }
    }

    public Dictionary<Tuple<Point, Point>, int> SegmentCounts
    {
        get { return _segments; }
    }

    public DateTime PeriodStart
    {
        get { return _periodStart; }
    }

    public DateTime PeriodEnd
    {
        get { return _periodEnd; }
    }

    public TrackPath(Guid planId, DateTime periodStart, DateTime periodEnd, List<Point> points)
    {
        _id = Guid.NewGuid();
        _planId = planId;
        _periodStart = periodStart;
        _periodEnd = periodEnd;

        // The list is kept by reference: later edits to the caller's list show through Points, but
        // the counts computed below do not change.
        _points = points;

        // With zero or one point the loop never runs and the dictionary stays empty; a null list
        // throws at Count.
        _segments = new Dictionary<Tuple<Point, Point>, int>();
        // Initialize the dictionary
        for (int i = 0; i < _points.Count - 1; i++)
        {
            Point point1 = _points[i];
            Point point2 = _points[i + 1];
            // Tuple equality compares both Points by value and in order, so points A,B,A,B give
            // (A,B)=2 and (B,A)=1.
            var segment = new Tuple<Point, Point>(point1, point2);

            if (_segments.ContainsKey(segment))
            {
                _segments[segment]++;
            }
            else
            {
                _segments.Add(segment, 1);
            }
        }
    }
}
