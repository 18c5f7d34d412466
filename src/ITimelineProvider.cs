/*
 * Timeline that receives tracked targets through Push, is queried by time, and can be snapshotted
 * as a TimelineState.
 */
using System;
using System.Collections.Generic;

public interface ITimelineProvider
{
    void Push(List<ITrackedTarget> targets);
    ArchiveRange Lookup(DateTime time);
    TimelineState Snapshot();
}
