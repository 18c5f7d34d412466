/*
 * Pushes raw frames through NewFrame and can be moved to a time or reset.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameNotifier
{
    event Action<RawFrameWrapper> NewFrame;

    void SeekTo(DateTime time);

    void Reset();
}
