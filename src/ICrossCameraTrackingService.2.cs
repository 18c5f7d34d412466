/*
 * Cross-camera tracking contract: a search starts on a channel from a time in a chosen direction,
 * can continue an earlier one, reports through an OperationResultHandler, and is ended by
 * StopSearch. Trackers can also be built from a frame part or an indexator pattern.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

public interface ICrossCameraTrackingService
{
    bool StartSearch(Guid channelId, DateTime startTime,
        CrossCameraTrackingStartSearchDirection direction, bool continueSearch, OperationResultHandler resultHandler);

    void StopSearch();
    ICrossCameraTracker SearchByFramePart(FramePartLink framePart,
        IGroupMapping groupMapping, IFramesReceiverProvider framesReceiverProvider);

    ICrossCameraTracker SearchByIndexator(IndexatorPattern pattern,
        IDecodedFrame frame, IGroupMapping groupMapping);

    /// <summary>
    /// Takes frame parts paired with request ids and returns the tracked objects as item nodes.
    /// </summary>
    List<ItemNode> GetTrackedObjects(
        List<FramePartWithReqId> frameParts);
}
