/*
 * Raises raw frames through an event, seeks to a time and stops capture.
 */
using Gardalor.RealTimeFrameProviding;
using System;

public interface IRawFrameSource
{
    event Action<RawFrameWrapper> NewFrame;

    void SeekTo(DateTime time);
    void StopCapture();
}
