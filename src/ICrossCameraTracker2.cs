/*
 * Contract for following an item across cameras. TryTrack starts from a channel, a time and a
 * search direction, can run continuously, and reports through a result handler; StopTracking ends
 * it. Searches by frame part or by pattern each return an ICrossCameraTracker. LoadTrackedItems
 * turns a list of FramePartWithReqId into a list of TrackedItem.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

public interface ICrossCameraTracker2
{
    bool TryTrack(Guid channelId, DateTime time, CrossCameraTrackingStartSearchDirection direction, bool continuous, OperationResultHandler resultHandler);

    void StopTracking();

    ICrossCameraTracker SearchByFramePart(FramePartLink link, IGroupedChannels channels, IFramesReceiverFactory receiverFactory);

    ICrossCameraTracker SearchByPattern(IndexatorPattern pattern, IDecodedVideoFrame image, IGroupedChannels channels);

    List<TrackedItem> LoadTrackedItems(List<FramePartWithReqId> frameParts);
}
