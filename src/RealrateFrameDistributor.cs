/*
 * Delivers queued frames to a handler on its own worker thread, pacing Picture frames by timestamp
 * through a FrameThrottle built from speed, direction and maximum delay. Start launches the loop,
 * Enqueue feeds it, and Terminate or thread cancellation stops it. Draining lets the loop empty
 * the queue before it exits. On exit, the frame it holds is disposed and the queue is cleared.
 */
using System;
using Gardalor;
using Gardalor.Util;
using Gardalor.RealTimeFrameProviding;

public class RealrateFrameDistributor : QueuedFrameDistributorBase
{
	protected volatile bool isTerminated;
	private readonly double speed;
	private readonly bool forward;
	protected Action<FrameRequestDataWithLink> frameHandler;
	private readonly int maxDelayMs;
	private volatile bool isDraining;
	public override bool IsDraining
	{
		get
		{
			return isDraining;
		}
		set
		{
			isDraining = value;
		}
	}

	public RealrateFrameDistributor(double speed, bool forward, int frameRate, Action<FrameRequestDataWithLink> handler, int maxDelayMs = 1000)
		: base(frameRate)
	{
		this.speed = speed;
		this.forward = forward;
		frameHandler = handler;
		this.maxDelayMs = maxDelayMs;
	}

	public override void Start()
	{
		ThreadWrapper.Run(ArchiveDistributeFramesWorkFunc, "ArchiveFramesDistributorQueueRealrate: creationTimeUtc=" + DateTime.UtcNow.ToString("o"), ThreadUtils.ThreadMaxStackSize);
	}

	public override void Terminate()
	{
		isTerminated = true;
		frameHandler = null;
	}

	private void ArchiveDistributeFramesWorkFunc(ThreadArgs threadArgs)
	{
		FrameRequestDataWithLink frameWithReqIdEx = null;
		try
		{
			// The throttle is created inside the worker, so each Start begins pacing with fresh
			// state.
			var realrateTimerHandler = new FrameThrottle(speed, forward, maxDelayMs, -800d, true);
			while (threadArgs.IsNotCanceled && !isTerminated)
			{
				bool emptyFrame = false;
				if (frameWithReqIdEx != null)
				{
					if (frameWithReqIdEx.FrameType == FrameTypes.Picture)
					{
						var frameRef = frameWithReqIdEx.frame;
						if (frameRef != null)
						{
							// The worker sleeps for the throttle's delay for this timestamp; a
							// zero or negative delay means the frame is delivered at once.
							var delta = (int)realrateTimerHandler.GetDelay(frameRef.FrameWrapper.TimeStamp);
							if (delta > 0)
							{
								System.Threading.Thread.Sleep(delta);
							}
						}
						else
						{
							// A Picture entry without a frame is delivered unpaced and, while
							// draining, ends the loop after delivery.
							emptyFrame = true;
						}
					}
					// This is checked again after sleeping, because Terminate may have been called
					// during the wait.
					if (isTerminated)
						break;
					var evtQueueFrameReceived = frameHandler;
					if (evtQueueFrameReceived != null)
					{
						evtQueueFrameReceived(frameWithReqIdEx);
					}
					frameWithReqIdEx.Dispose();
					frameWithReqIdEx = null;
				}
				if (!isTerminated)
				{
					// While draining, the worker stops after an empty picture, or after a 500 ms
					// wait and a 100 ms retry both come back empty.
					if (emptyFrame && IsDraining)
					{
						break;
					}
					else
					{
						frameWithReqIdEx = frameQueue.Dequeue(500);
						if (frameWithReqIdEx == null && IsDraining)
						{
							frameWithReqIdEx = frameQueue.Dequeue(100);
							if (frameWithReqIdEx == null)
								break;
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "ddsfffпрkkgfgdf,dfggf");
		}
		finally
		{
			if (frameWithReqIdEx != null)
				frameWithReqIdEx.Dispose();
			frameQueue.Clear();
		}
	}
}
