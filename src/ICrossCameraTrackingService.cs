/*
 * Starts and cancels cross-camera tracking searches: by channel, start time and direction with a
 * result callback, by frame-part link, or by indexator pattern. It also converts frame parts with
 * request ids into frame-part descriptors.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

public interface ICrossCameraTrackingService
{
    bool StartSearch(Guid channelId, DateTime startTime, CrossCameraTrackingStartSearchDirection direction, bool isContinuation, ResultCallback resultCallback);
    void CancelSearch();
    /// <summary>
    /// The link and indexator searches return a TrackingSearchHandle, while StartSearch returns
    /// only a bool.
    /// </summary>
    TrackingSearchHandle StartLinkSearch(FramePartLink link, IGroupMembership groupMembership, IArchiveFramesReceiverProvider framesReceiverProvider);
    TrackingSearchHandle StartIndexatorSearch(IndexatorPattern pattern, IFrameImage frameImage, IGroupMembership groupMembership);
    List<FramePartDescriptor> ConvertFrameParts(List<FramePartWithReqId> frameParts);
}
