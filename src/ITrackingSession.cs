/*
 * A cross-camera tracking session bounded by start and end times. It steps between targets in a
 * search direction using the given target and channel id lists, and exposes the current target and
 * whether it can move forward or backward. It raises TargetChanged and SessionUpdated events.
 */
using Gardalor.Analysis.CrossCameraTracking;
using System;
using System.Collections.Generic;

public interface ITrackingSession
{
    DateTime StartTime { get; set; }

    DateTime EndTime { get; set; }

    bool TryFindNext(CrossCameraTrackingStepSearchDirection direction, List<ITrackedTarget> targets, List<Guid> channelIds);

    bool CanMoveForward { get; }

    bool CanMoveBackward { get; }

    ITrackedTarget CurrentTarget { get; }

    event Action<ITrackedTarget> TargetChanged;

    event ArchiveModeChangedHandler SessionUpdated;

    int IndexOf(System.Collections.Generic.IList<ITrackedTarget> targets, ITrackedTarget target);

    TrackingStepResult GetTrackingStep(ITrackedTarget target);

    List<Guid> GetTrackedIds();

    void Reset();
}
