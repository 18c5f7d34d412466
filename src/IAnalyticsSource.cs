/*
 * Analytics source that is given frame samples and answers track-start lookups by time and
 * trajectory registry requests.
 */
using System;
using System.Collections.Generic;

public interface IAnalyticsSource
{
    void SetItems(List<IFrameSample> items);
    TrackStartInfo GetByTime(DateTime time);
    TrajectoryRegistry GetTrajectoryRegistry();
}
