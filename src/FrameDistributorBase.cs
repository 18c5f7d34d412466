/*
 * Defines the shared contract for the distributors: frames go in through Enqueue, callers can
 * check CanAcceptFrame first, Start begins delivery and Terminate stops it.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

/// <summary>
/// Объект, принимающий кадры
/// </summary>
public abstract class FrameDistributorBase : IDisposable
{
	public abstract void Enqueue(FrameRequestDataWithLink frameWithReqIdEx);
	public abstract bool CanAcceptFrame
	{
		get;
	}
	public abstract bool IsDraining
	{
		get;set;
	}

	public abstract void Start();

	public abstract void Terminate();
	/// <summary>
	/// Освобождение ресурсов
	/// </summary>
	public void Dispose()
	{
		// Disposing does nothing beyond Terminate.
		Terminate();
	}
}
