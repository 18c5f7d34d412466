using System;
using Gardalor.RealTimeFrameProviding;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface ArchiveFrameInfo
{
	/// <summary>
	/// Frames arrive through this event, not as return values of MoveTo or StartStream.
	/// </summary>
	event Action<RawFrameWrapper> NewFrame;

	void MoveTo(DateTime dateTime);

	void StartStream();
}
