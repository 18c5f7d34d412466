/*
 * Keeps an insertion-ordered list of TimedRoute entries and maps a UTC time to a route id.
 * AddRoute copies the incoming points and wraps them in a new TimedRoute, which gets a fresh id.
 * FindRouteIdAt first looks for a containing interval and then clamps to the first or last route.
 * The clamping only makes sense if routes were added in time order.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class RouteTimeline
{
    /// <summary>
    /// Backing list of routes in the order they were added; the Routes getter returns this list
    /// itself, so callers can modify it.
    /// </summary>
    private readonly List<TimedRoute> m_BackupSynchronizer = new List<TimedRoute>();

    public List<TimedRoute> Routes
    {
        get
        {
            return this.m_BackupSynchronizer;
        }
    }

    public void AddRoute(Guid planId, List<Point> pointsList, DateTime start, DateTime end)
    {
        // Each point is copied into a new list, so the stored route never shares the caller's list
        // object.
        List<Point> pointsListCopy = new List<Point>();

        foreach (Point point in pointsList)
        {
            pointsListCopy.Add(new Point(point.X, point.Y));
        }

        TimedRoute settings = new TimedRoute(planId, start, end, pointsListCopy);

        this.m_BackupSynchronizer.Add(settings);
    }

    public Guid FindRouteIdAt(DateTime searchTimeUtc)
    {
        // Linear scan in insertion order over closed intervals where both ends count; if routes
        // overlap, the one added first wins.
        for (int i = 0; i < this.m_BackupSynchronizer.Count; i++)
        {
            TimedRoute item = this.m_BackupSynchronizer[i];
            if (searchTimeUtc >= item.StartTime && searchTimeUtc <= item.EndTime)
            {
                return item.Id;
            }
        }

        // Clamping step: a time before the first route's start returns the first route, and a time
        // after the last route's end returns the last route. Example: with A [10:00, 10:05] and B
        // [10:10, 10:15], 09:00 gives A and 11:00 gives B.
        if (this.m_BackupSynchronizer.Count > 0)
        {
            if (searchTimeUtc < this.m_BackupSynchronizer[0].StartTime)
            {
                return this.m_BackupSynchronizer[0].Id;
            }

            if (searchTimeUtc > this.m_BackupSynchronizer[this.m_BackupSynchronizer.Count - 1].EndTime)
            {
                return this.m_BackupSynchronizer[this.m_BackupSynchronizer.Count - 1].Id;
            }
        }

        // Fallback for an empty timeline or a time in a gap between routes, such as 10:07 in the
        // example above.
        return new Guid("00000000-0000-0000-0000-000000000000");
    }
}
