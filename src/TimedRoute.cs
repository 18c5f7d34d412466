/*
 * One route over a time span for a plan. It holds a fresh id, the point list, and a count of each
 * directed segment between consecutive points. Every field except the segment dictionary is
 * readonly, and all of them are set once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class TimedRoute
{
    private readonly Guid m_Id;
    private readonly Guid m_PlanId;
    private readonly List<Point> m_PointsList;
    /// <summary>
    /// Segment counts keyed by (from, to) point pairs, filled by the constructor loop and exposed
    /// through SegmentCounts.
    /// </summary>
    private Dictionary<Tuple<Point, Point>, int> m_MergedPointsList;
    private readonly DateTime m_StartTime;
    private readonly DateTime m_EndTime;

    public Guid Id
    {
        get
        {
            return this.m_Id;
        }
    }

    public Guid PlanId
    {
        get
        {
            return this.m_PlanId;
        }
    }

    public List<Point> Points
    {
        get
        {
            return this.m_PointsList;
        }
    }

    public Dictionary<Tuple<Point, Point>, int> SegmentCounts
    {
        get
        {
            return this.m_MergedPointsList;
        }
    }

    public DateTime StartTime
    {
        get
        {
            return this.m_StartTime;
        }
    }

    public DateTime EndTime
    {
        get
        {
            return this.m_EndTime;
        }
    }

    public TimedRoute(Guid planId, DateTime start, DateTime end, List<Point> pointsList)
    {
        this.m_PointsList = new List<Point>();

        // A new Guid is generated on every construction, so two routes built from identical data
        // still get different ids.
        this.m_Id = Guid.NewGuid();
        this.m_PlanId = planId;
        this.m_StartTime = start;
        this.m_EndTime = end;

        // The caller's list object is stored as is; RouteTimeline.AddRoute passes a fresh copy.
        this.m_PointsList = pointsList;

        this.m_MergedPointsList = new Dictionary<Tuple<Point, Point>, int>();
        // Loops over each consecutive pair, so n points give n-1 segment visits, and zero or one
        // point leaves the dictionary empty.
        for (int i = 0; i < this.m_PointsList.Count - 1; i++)
        {
            Point beginPoint = this.m_PointsList[i];
            Point endPoint = this.m_PointsList[i + 1];
            // Tuple equality compares the two Points by X and Y, and order matters. So (A,B) and
            // (B,A) are separate keys: points A, B, A, B give (A,B)=2 and (B,A)=1.
            Tuple<Point, Point> before = new Tuple<Point, Point>(beginPoint, endPoint);
            // A repeated segment raises its count instead of adding a duplicate key, which would
            // make Add throw.
            if (this.m_MergedPointsList.ContainsKey(before))
            {
                this.m_MergedPointsList[before]++;
            }
            else
            {
                this.m_MergedPointsList.Add(before, 1);
            }
        }
    }
}
