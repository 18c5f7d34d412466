/*
 * Cross-camera search. StartSearch runs from a channel and time in one direction and passes
 * results to a handler until StopSearch is called. Other calls search a channel group by frame
 * part or by pattern and return sample streams, or merge frame parts that carry request ids.
 */
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using System;
using System.Collections.Generic;

public interface ICrossCameraTracker
{
	bool StartSearch(Guid channelId, DateTime startTime, CrossCameraTrackingStartSearchDirection direction, bool useFilter, FrameResultHandler handler);
	void StopSearch();
    ISampleStream SearchByFramePart(FramePartLink framePart, IChannelGroupInfo channelGroup, IFramesReceiverFactory receiverFactory);
    ISampleStream SearchByPattern(IndexatorPattern pattern, IDecodedFrame frame, IChannelGroupInfo channelGroup);
    List<MergedFramePart> MergeFrameParts(List<FramePartWithReqId> frameParts);
}
