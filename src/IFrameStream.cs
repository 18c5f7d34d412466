/*
 * Delivers raw frames through the NewFrame event, with Seek to a time and Stop as controls.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameStream
{
    event Action<RawFrameWrapper> NewFrame;

    void Seek(DateTime time);

    void Stop();
}
