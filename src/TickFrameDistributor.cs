/*
 * Delivers queued frames to a handler on a worker thread, one tick at a time. Each SignalTick lets
 * the loop hand out frames until one Picture frame reaches the handler, and non-picture frames in
 * between go out within the same tick. Terminate or cancellation ends the loop, as does draining
 * when the queue is empty or an empty picture arrives. On exit, the held frame is disposed and the
 * queue is cleared.
 */
using System;
using Gardalor;
using Gardalor.Util;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Получатель кадров, предназначенный для обработки кадров методом action асинхронно
/// </summary>
public class TickFrameDistributor : QueuedFrameDistributorBase
{
	protected volatile bool isTerminated;
	private readonly DataQueue<object> tickQueue;
	protected Action<FrameRequestDataWithLink> frameHandler;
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

	public TickFrameDistributor(int maxCapacity, int frameRate, Action<FrameRequestDataWithLink> handler)
		: base(frameRate)
	{
		// Pending ticks wait in their own queue, sized by maxCapacity.
		tickQueue = new DataQueue<object>(maxCapacity, false, false);
		frameHandler = handler;
	}

	public void SignalTick()
	{
		tickQueue.Enqueue(new object());
	}

	public override void Start()
	{
		ThreadWrapper.Run(ArchiveDistributeFramesWorkFunc, "", ThreadUtils.ThreadMaxStackSize);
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
			while (threadArgs.IsNotCanceled && !isTerminated)
			{
				var evt = tickQueue.Dequeue(500);
				// A 500 ms wait with no tick only rechecks termination and cancellation.
				if (evt == null)
				{
					continue;
				}
				bool pictureDelivered = false;
				while (!pictureDelivered && threadArgs.IsNotCanceled && !isTerminated)
				{
					bool emptyFrame = false;
					if (frameWithReqIdEx != null)
					{
						// This is tested before delivery because the finally block disposes and
						// clears the frame afterwards.
						if (frameWithReqIdEx.FrameType == FrameTypes.Picture && frameWithReqIdEx.frame == null)
						{
							emptyFrame = true;
						}
						if (isTerminated)
							return;
						try
						{
							var evtQueueFrameReceived = frameHandler;
							if (evtQueueFrameReceived != null)
							{
								// With a null handler, frames are disposed without counting as
								// delivered, so the tick keeps draining the queue.
								evtQueueFrameReceived(frameWithReqIdEx);
								if (frameWithReqIdEx.FrameType == FrameTypes.Picture)
								{
									pictureDelivered = true;
									// continue goes to the loop test, which now ends the inner
									// loop, but finally still disposes the delivered frame first.
									continue;
								}
							}
						}
						finally
						{
							frameWithReqIdEx.Dispose();
							frameWithReqIdEx = null;
						}
					}
					if (!isTerminated)
					{
						if (emptyFrame && IsDraining)
						{
							// Returning here also leaves the outer loop, so the worker ends for
							// good rather than waiting for the next tick.
							return;
						}
						else
						{
							frameWithReqIdEx = frameQueue.Dequeue(500);
							if (frameWithReqIdEx == null && IsDraining)
							{
								frameWithReqIdEx = frameQueue.Dequeue(100);
								if (frameWithReqIdEx == null)
									return;
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "dfddsfffпрkkgfgdf,dfggf");
		}
		finally
		{
			if (frameWithReqIdEx != null)
				frameWithReqIdEx.Dispose();
			frameQueue.Clear();
		}
	}
}
