/*
 * Disposable decoder that turns a frame ref into a decoded video frame or audio buffer.
 */
using System;

public interface IFrameDecoder : IDisposable
{
    IDecodedFrame DecodeVideoFrame(Gardalor.RealTimeFrameProviding.FrameRef fr, bool popData = true);
    IAudioBuffer DecodeSoundFrame(Gardalor.RealTimeFrameProviding.FrameRef fr);
}
