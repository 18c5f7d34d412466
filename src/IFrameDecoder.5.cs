/*
 * Disposable decoder that turns a FrameRef into a decoded video frame or an audio stream; popData
 * defaults to true.
 */
using System;

public interface IFrameDecoder : IDisposable
{
    IDecodedVideoFrame DecodeVideoFrame(Gardalor.RealTimeFrameProviding.FrameRef fr, bool popData = true);
    IAudioStream DecodeSoundFrame(Gardalor.RealTimeFrameProviding.FrameRef fr);
}
