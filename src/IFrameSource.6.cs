/*
 * Frame source raising an event per raw frame, with seek-by-time and start calls.
 */
using Gardalor.RealTimeFrameProviding;
using System;

public interface IFrameSource
{
    event Action<RawFrameWrapper> NewFrame;
    void SeekTo(DateTime time);
    void Start();
}
