/*
 * Raises raw frames through an event and supports seeking to a time and resetting.
 */
using System;

using Gardalor.RealTimeFrameProviding;

public interface IFrameSource
{
    event Action<RawFrameWrapper> NewFrame;

    void SeekTo(DateTime time);

    void Reset();
}
