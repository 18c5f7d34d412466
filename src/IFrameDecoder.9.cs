/*
 * Disposable decoder turning frame references into video frames or audio streams; popData defaults
 * to true.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameDecoder : IDisposable
{
    IVideoFrame2 DecodeVideoFrame(FrameRef fr, bool popData = true);
    IAudioStream DecodeSoundFrame(FrameRef fr);
}
