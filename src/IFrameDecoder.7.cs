/*
 * Disposable decoder that turns a frame reference into a decoded video frame or an audio buffer.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IFrameDecoder : IDisposable
{
	IDecodedFrame2 DecodeVideoFrame(FrameRef fr, bool popData = true);
	IAudioBuffer DecodeSoundFrame(FrameRef fr);
}
