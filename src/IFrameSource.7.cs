/*
 * Pushes raw frames through NewFrame and supports seeking to a time and flushing.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameSource
{
    event Action<RawFrameWrapper> NewFrame;

    void SeekTo(DateTime time);

    void Flush();
}
