/*
 * Declares a frame source that raises NewFrame and can seek or rewind.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameNotifier
{
    event Action<RawFrameWrapper> NewFrame;
    void SeekTo(DateTime utcNow);
    void Rewind();
}
