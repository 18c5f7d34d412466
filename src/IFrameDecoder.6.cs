/*
 * Disposable decoder that turns a FrameRef into an IDecodedFrame or IAudioSamples; popData
 * defaults to true.
 */
using Gardalor.RealTimeFrameProviding;
using System;

public interface IFrameDecoder: IDisposable
{
    IDecodedFrame DecodeVideoFrame( FrameRef fr, bool popData = true );
    IAudioSamples DecodeSoundFrame( FrameRef fr );
}
