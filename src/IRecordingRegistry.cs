/*
 * Registers recorded items and returns the timeline entry at a time, plus the route timeline.
 */
using System;
using System.Collections.Generic;

public interface IRecordingRegistry
{
    void RegisterItems(List<IRecordedItem> items);

    TimelineEntry GetTimelineAt(DateTime time);

    RouteTimeline GetRouteTimeline();
}
