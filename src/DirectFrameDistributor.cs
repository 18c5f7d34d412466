/*
 * Passes each frame straight to the handler on the caller's thread, with no queue.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

/// <summary>
/// Объект, пересылающие обработанный(в отдельном потоке) кадр
/// </summary>
public class DirectFrameDistributor : FrameDistributorBase
{
	private volatile bool isDraining;
	private Action<FrameRequestDataWithLink> frameHandler;

	public DirectFrameDistributor(Action<FrameRequestDataWithLink> handler)
	{
		frameHandler = handler;
	}

	public override void Enqueue(FrameRequestDataWithLink frameWithReqIdEx)
	{
		// While draining, incoming frames are dropped without reaching the handler.
		if (IsDraining)
			return;
		// The handler is read into a local once, so a Terminate that nulls the field between the
		// check and the call cannot cause a null invocation.
		var evtQueueFrameReceived = frameHandler;
		if (evtQueueFrameReceived != null)
		{
			evtQueueFrameReceived(frameWithReqIdEx);
		}
	}
	public override bool CanAcceptFrame
	{
		// Nothing is buffered, so a frame is always accepted.
		get { return true; }
	}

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

	public override void Start()
	{
	}

	public override void Terminate()
	{
		// After this, Enqueue finds no handler and discards frames.
		frameHandler = null;
	}
}
