/*
 * Tracks the loudness of the latest decoded audio frame from one subscribed source, and throttles
 * when callers should emit it: short updates at most every half second, threshold updates at most
 * every five seconds. Attach must run before levels arrive, and Dispose disposes the attached
 * source.
 */
using System;
using Gardalor.DecodingSystem;

public class SoundLevelMonitor : IDisposable
{
	private double level;
	public int CurrentLevel => (int)level;

	private DateTime lastShortEmitTime = DateTime.MinValue;
	//Каждые 0.5 секунды
	private readonly TimeSpan shortEmitInterval = new TimeSpan(0, 0, 0, 0, 500);
	public readonly Guid InstanceId = Guid.NewGuid();

	private DateTime lastLevelEmitTime = DateTime.MinValue;
	//Каждые 5 секунд
	private readonly TimeSpan levelEmitInterval = new TimeSpan(0, 0, 0, 5, 0);

   public bool isSubscribed;
   private bool hasDecodedFrame;

   private IDecodedFrameStatusSource source;
	/// <summary>
	/// Only the first call subscribes; later calls, even with another source, are ignored.
	/// </summary>
	public void Attach(IDecodedFrameStatusSource frameSource)
	{
		if (!isSubscribed)
		{
			frameSource.FrameStatusChanged += this.OnFrameStatusChanged;
			isSubscribed = true;
			source = frameSource;
		}
	}
	/// <summary>
	/// A failed decode clears hasDecodedFrame, so both checks return false; if the cast or
	/// computation throws, the error is logged and the flag keeps its old value.
	/// </summary>
	private void OnFrameStatusChanged(DecodedFrameStatus status, IFrameHeader frame)
	{
		try
		{
			if (status == DecodedFrameStatus.SuccesDecoded)
			{
            IAudioBuffer audio = frame as IAudioBuffer;
				level = SoundLevelDetector.ComputeDeviation(audio);
				hasDecodedFrame = true;
			}
			else
				hasDecodedFrame = false;
		}
		catch (Exception ex)
		{
			LogHost.LogException(ex, string.Empty);
		}
	}
	public bool ShouldEmitShort()
	{
		if (!hasDecodedFrame)
			return false;
		var now = DateTime.Now;
		// The MinValue start makes the first check after a decoded frame return true.
		if ((now - lastShortEmitTime) > shortEmitInterval)
		{
			lastShortEmitTime = now;
			return true;
		}
		return false;
	}
	public bool ShouldEmitAtLevel(double threshold)
	{
		if (!hasDecodedFrame)
			return false;
		var now = DateTime.Now;
		// The timestamp moves only when the level meets the threshold, so quiet calls don't
		// restart the wait; CurrentLevel truncates, so level 2.9 against threshold 2.5 gives
		// false.
		if ((now - lastLevelEmitTime) > levelEmitInterval)
		{
			if (CurrentLevel >= threshold)
			{
				lastLevelEmitTime = now;
				return true;
			}
		}
		return false;
	}

	public void Dispose()
	{
		this.source?.Dispose();
	}
}
