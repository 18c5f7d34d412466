/*
 * Keeps track paths in the order they were added and maps a moment in time to the ID of a matching
 * track.
 */
using System;
using System.Collections.Generic;
using System.Windows;

public class TrackLog
{
    private List<TrackPath> _tracks = new List<TrackPath>();

    public void AddTrack(Guid planId, List<Point> data, DateTime startTime, DateTime timeToShow)
    {
        // The points are copied into a new list, so later changes to the caller's list do not
        // reach the stored track.
        List<Point> list = new List<Point>();
        foreach (Point item in data)
        {
            list.Add(new Point(item.X, item.Y));
        }

        TrackPath trackPath = new TrackPath(planId, startTime, timeToShow, list);
        _tracks.Add(trackPath);
    }

    public List<TrackPath> Tracks
    {
        get
        {
            return _tracks;
        }
    }

    /// <summary>
    /// Returns the first track, in insertion order, whose inclusive window holds the time. Failing
    /// that, a time before the first-added track's start maps to that track, and a time after the
    /// last-added track's end maps to that one. Any other time gives the zero Guid. For example,
    /// with tracks 10:00–10:05 and 10:10–10:15, 10:07 gives the zero Guid and 09:00 gives the first
    /// track.
    /// </summary>
    public Guid FindTrackId(DateTime time)
    {
        for (int i = 0; i < _tracks.Count; i++)
        {
            TrackPath trackPath = _tracks[i];
            if (time >= trackPath.StartTime && time <= trackPath.EndTime)
            {
                return trackPath.TrackId;
            }
        }

        if (_tracks.Count > 0)
        {
            if (time < _tracks[0].StartTime)
            {
                return _tracks[0].TrackId;
            }

            if (time > _tracks[_tracks.Count - 1].EndTime)
            {
                return _tracks[_tracks.Count - 1].TrackId;
            }
        }

        return new Guid("00000000-0000-0000-0000-000000000000");
    }
}
