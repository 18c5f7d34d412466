/*
 * Holds the queue of frame copies that the queued distributors share, and uses queue size and
 * picture count to decide whether more frames should be accepted.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public abstract class QueuedFrameDistributorBase : FrameDistributorBase
{
	protected readonly int frameRate;

	private readonly AdaptiveBackoff backoff;
	public override bool CanAcceptFrame
	{
		get
		{
			// The picture limit is whatever backoff.GetNextDelay() returns, recomputed on each
			// read.
			var lastKeyFrameTimestamp = backoff.GetNextDelay();
			// Rejects a frame when more than 512 entries are queued, or when the count of non-null
			// Picture frames exceeds the limit; for example, a limit of 10 with 11 pictures queued
			// returns false.
			if (frameQueue.Count > 512 ||
				frameQueue.PositiveConditionCount(fr => fr != null && fr.FrameType == FrameTypes.Picture) > lastKeyFrameTimestamp)
			{
				return false;
			}
			return true;
		}
	}

	protected readonly DataQueue<FrameRequestDataWithLink> frameQueue = new DataQueue<FrameRequestDataWithLink>(2048, false, false);

	protected QueuedFrameDistributorBase(int frameRate)
	{
		this.frameRate = frameRate;
		var maxCapacity = ArchiveCacheSettings.RiseTimeOfDistributorQueueSizeToMaxMs;
		// The backoff is built from the frame rate and the configured rise time of the distributor
		// queue size.
		backoff = new AdaptiveBackoff(frameRate, maxCapacity);
	}

	public override void Enqueue(FrameRequestDataWithLink frameWithReqIdEx)
	{
		if (frameWithReqIdEx == null)
			throw new ArgumentNullException("frameWithReqIdEx");
		// The queue stores the result of CreateTypedCopy, not the passed object, and the workers
		// dispose whatever they dequeue.
		frameQueue.Enqueue(frameWithReqIdEx.CreateTypedCopy());
	}
}
