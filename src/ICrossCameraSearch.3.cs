/*
 * Declares cross-camera tracking operations. A search starts from a channel and time with a
 * direction, a continuous flag and a result callback, and can be cancelled. Tracking sessions open
 * from a sample part with settings, or from an indexator pattern and frame, each within a group
 * hierarchy. Parts with request ids can also be resolved.
 */
using System;
using System.Collections.Generic;

using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

public interface ICrossCameraSearch
{
    bool StartSearch(Guid channelId, DateTime time, CrossCameraTrackingStartSearchDirection direction, bool continuous, ResultCallback callback);

    void CancelSearch();

    ITrackingSession FindSimilarParts(FramePartLink sample, IGroupHierarchy groups, MergedSettings settings);

    ITrackingSession FindByPattern(IndexatorPattern pattern, IDecodedVideoFrame frame, IGroupHierarchy groups);

    List<ResolvedPart> ResolveParts(List<FramePartWithReqId> parts);
}
