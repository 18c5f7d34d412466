/*
 * Buffers frames in the inherited queue and lets a consumer pull them one at a time with
 * WaitForFrame, instead of pushing them to a handler.
 */
using System;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

/// <summary>
/// Получатель кадров, предназначенный для вычитывания кадров
/// </summary>
public class PullFrameDistributor : QueuedFrameDistributorBase
{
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

	public PullFrameDistributor(int frameRate)
		: base(frameRate)
	{
	}

	public FrameRequestDataWithLink WaitForFrame(int timeoutMs)
	{
		try
		{
			// While draining, the parameterless Dequeue is used; otherwise the wait is bounded by
			// timeoutMs.
			if (IsDraining)
			{
				return frameQueue.Dequeue();
			}
			return frameQueue.Dequeue(timeoutMs);
		}
		catch (ThreadInterruptedException)
		{
		}
		catch (ThreadAbortException)
		{
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, "dfdgddsfffпрkkgfgdf,dfggf");
		}
		// A caught exception, including thread interruption or abort, yields null, the same result
		// the caller sees when nothing arrives.
		return null;
	}

	public override void Start()
	{
	}

	public override void Terminate()
	{
		// No thread is started, so Terminate only discards the queued frames.
		frameQueue.Clear();
	}
}
