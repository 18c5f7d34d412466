/*
 * Stateful search over tracked items between a settable start and end time. SearchNext steps in a
 * direction over lists of items and channel ids and returns a bool, while HasMore, IsCompleted and
 * CurrentItem report progress. ItemFound passes an item with an int, and ArchiveStateChanged
 * passes a flag.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;

public interface ITrackingSearch
{
    DateTime StartTime { get; set; }

    DateTime EndTime { get; set; }

    bool SearchNext(CrossCameraTrackingStepSearchDirection direction, List<ITrackedItem> items, List<Guid> channelIds);

    bool HasMore { get; }

    bool IsCompleted { get; }

    ITrackedItem CurrentItem { get; }

    event Action<ITrackedItem, int> ItemFound;

    event ArchiveStateChangedHandler ArchiveStateChanged;

    int IndexOfItem(IList<ITrackedItem> items, ITrackedItem item);

    ITrackedObjectInfo GetItemInfo(ITrackedItem item);

    List<Guid> GetItemIds();

    void Reset();
}
