/*
 * Tracks an object across cameras: StartTracking starts from a channel, time and direction and
 * reports through a callback, and the Find methods return searches built from a frame-part link or
 * from a pattern on a decoded frame. ResolveFrameParts turns frame parts with request ids into
 * time intervals.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

public interface ICrossCameraTrackingService
{
    bool StartTracking(Guid channelId, DateTime startTime, CrossCameraTrackingStartSearchDirection direction, bool flag, ResultCallback callback);

    void ResetTracking();

    ITrackingSearch FindNextPart(FramePartLink partLink, IServerChannelMap channelMap, IFramesReceiverFactory receiverFactory);

    ITrackingSearch FindPartByPattern(IndexatorPattern pattern, IDecodedFrame2 frame, IServerChannelMap channelMap);

    List<TimeInterval> ResolveFrameParts(List<FramePartWithReqId> frameParts);
}
