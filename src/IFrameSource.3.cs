/*
 * Raises NewFrame with raw frames, and can seek to a time or restart.
 */
using System;

public interface IFrameSource
{
    event Action<Gardalor.RealTimeFrameProviding.RawFrameWrapper> NewFrame;
    void SeekTo(DateTime time);
    void Restart();
}
