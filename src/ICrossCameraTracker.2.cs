/*
 * Tracks an object across camera channels within a StartTime–EndTime window. TrySearchTrack runs a
 * search in a given direction over a list of tracking objects and channel ids, and IsActive,
 * IsComplete and CurrentObject report progress. ObjectEntered and StopRequested notify listeners,
 * and Reset, GetCandidateIds and GetTrackInfo complete the contract.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;

public interface ICrossCameraTracker
{
    DateTime StartTime { get; set; }

    DateTime EndTime { get; set; }

    bool TrySearchTrack(CrossCameraTrackingStepSearchDirection direction, List<ITrackingObject> objects, List<Guid> channelIds);

    bool IsActive { get; }

    bool IsComplete { get; }

    ITrackingObject CurrentObject { get; }

    event Action<ITrackingObject> ObjectEntered;

    /// <summary>
    /// Handlers receive a boolean flag named noArchive with each stop request.
    /// </summary>
    event StopRequestedHandler StopRequested;

    /// <summary>
    /// The list to search is passed in explicitly along with the item whose index is wanted.
    /// </summary>
    int IndexOfObject(IList<ITrackingObject> objects, ITrackingObject item);

    ITrackedItem GetTrackInfo(ITrackingObject item);

    List<Guid> GetCandidateIds();

    void Reset();
}
