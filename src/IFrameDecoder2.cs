/*
 * Decodes frame references into images or audio data; popData defaults to true for video.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameDecoder2 : IDisposable
{
    IImageFrame DecodeVideoFrame(FrameRef fr, bool popData = true);
    IAudioData DecodeSoundFrame(FrameRef fr);
}
