/*
 * Analysis service whose TryStart reports whether a search began from a channel at a start time,
 * in a cross-camera tracking direction, with results going to a callback. Stop ends the search.
 * The service also creates archive sample sources, either from a frame part link or from an index
 * pattern with a decoded frame, and maps frame parts to archive intervals.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

public interface INewAnalysisService
{
    bool TryStart(Guid channelId, DateTime startTime, CrossCameraTrackingStartSearchDirection searchDirection, bool includeCurrent, ResultCallback resultCallback);
    void Stop();
    IArchiveSampleSource CreateSampleSource(FramePartLink framePartLink, IChannelGroupInfo channelGroupInfo, IFramesReceiverFactory framesReceiverFactory);
    IArchiveSampleSource CreateIndexedSampleSource(IndexatorPattern pattern, IDecodedFrame decodedFrame, IChannelGroupInfo channelGroupInfo);
    List<ArchiveInterval> GetArchiveIntervals(List<FramePartWithReqId> frameParts);
}
