/*
 * Accepts detected objects, looks up the track at a time, and returns the path registry.
 */
using System;
using System.Collections.Generic;

public interface ITrackRegistryProvider
{
    void AddObjects(List<IDetectedObject> objects);
    TrackSearchResult GetTrackAt(DateTime time);
    TrackPathRegistry GetPathRegistry();
}
