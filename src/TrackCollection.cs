using System;
using System.Collections.Generic;
using System.Windows;

/// <summary>
/// Коллекция масок
/// </summary>
public class TrackCollection
{
    /// <summary>
    /// Список масок
    /// </summary>
    private List<Track> _tracks = new List<Track>();


    /// <summary>
    /// Добавление маски
    /// </summary>
    public void AddTrack(Guid planId, List<Point> points, DateTime startTime, DateTime endTime)
    {
        // Each point is rebuilt into a new list so later changes to the caller's list do not reach
        // the stored track.
        List<Point> pointsCopy = new List<Point>();
        foreach (Point point in points)
            pointsCopy.Add(new Point(point.X, point.Y)); // Копируем список точек, чтобы объекты ссылались на данные внутри этой библиотеки, а не внешние
        Track mosaicMask = new Track(planId, startTime, endTime, pointsCopy);
        _tracks.Add(mosaicMask);
    }

    public List<Track> Tracks => _tracks;

    /// <summary>
    /// Поиск идентификатора маски по времени
    /// </summary>
    public Guid FindTrackId(DateTime time)
    {
        // This is a linear scan in insertion order. If ranges overlap, the first added track wins.
        // Both bounds are inclusive.
        for (int i = 0; i < _tracks.Count; i++)
        {
            Track mask = _tracks[i];
            if (time >= mask.StartTime && time <= mask.EndTime)
                return mask.Id;
        }
        // Если время меньше, чем время первой маски, то возвращаем первую маску
        if (_tracks.Count > 0)
        {
            // This fallback assumes tracks were added in time order. A time in a gap between
            // tracks gets no match.
            if (time < _tracks[0].StartTime)
                return _tracks[0].Id;
            // А если больше, чем время последней маски, то возвращаем последюю маску
            if (time > _tracks[_tracks.Count - 1].EndTime)
                return _tracks[_tracks.Count - 1].Id;
        }
        // This returns Guid.Empty when the list is empty or the time falls in a gap.
        return new Guid("00000000-0000-0000-0000-000000000000");
    }
}
