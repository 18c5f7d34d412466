/*
 * Entry point for searching across cameras. StartSearch takes a channel, a time, a direction and a
 * camera scope, reports through the callback, and returns a flag. CancelAll cancels searches.
 * OpenTracking and OpenPatternTracking each create an ICrossCameraTracking, one from a frame part
 * and one from a pattern with an image. ConvertFrameParts maps request-tagged frame parts to
 * results.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

public interface ICrossCameraSearchService
{
    bool StartSearch(Guid channelId, DateTime time, CrossCameraTrackingStartSearchDirection direction, bool useAllCameras, ResultCallback callback);
    void CancelAll();
    ICrossCameraTracking OpenTracking(FramePartLink framePart, IChannelGroupMap channelGroups, IFramesReceiverFactory receiverFactory);
    ICrossCameraTracking OpenPatternTracking(IndexatorPattern pattern, IFrameImage image, IChannelGroupMap channelGroups);
    List<FramePartResult> ConvertFrameParts(List<FramePartWithReqId> frameParts);
}
