/*
 * Disposable decoder turning frame references into video or sound data; video decoding takes
 * popData, true by default.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameDecoder : IDisposable
{
    DecodedVideoFrame DecodeVideoFrame(FrameRef fr, bool popData = true);
    SoundFrameData DecodeSoundFrame(FrameRef fr);
}
