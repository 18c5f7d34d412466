/*
 * Cross-camera search entry points: one search starts from a channel, time and direction and
 * reports through a callback, and two more return a tracking session, found by frame-part link or
 * by indexator pattern.
 */
using System;
using System.Collections.Generic;

public interface ICrossCameraSearch
{
    bool StartSearch(Guid channelId, DateTime time, Gardalor.Analysis.CrossCameraTracking.CrossCameraTrackingStartSearchDirection direction, bool isArchive, DecodeCompletedHandler callback);
    void Cancel();
    ITrackingSession StartSearchByLink(Gardalor.Archiving.FramePartLink link, IGroupMap groupMap, IArchiveFramesService framesService);
    ITrackingSession StartSearchByPattern(Gardalor.Archiving.InteractiveSearch.IndexatorPattern pattern, IDecodedVideoFrame frame, IGroupMap groupMap);
    /// <summary>
    /// Maps frame parts that carry request ids to ArchiveEntry items.
    /// </summary>
    List<ArchiveEntry> ResolveParts(List<Gardalor.Archiving.FramePartWithReqId> parts);
}
