/*
 * Disposable decoder that turns frame references into decoded video frames or audio chunks.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IMediaDecoder : IDisposable
{
    IDecodedVideoFrame DecodeVideoFrame(FrameRef fr, bool popData = true);
    AudioChunk DecodeSoundFrame(FrameRef fr);
}
