/*
 * Disposable decoder that turns a frame reference into a decoded video frame or an audio frame.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IFrameDecoder : IDisposable
{
	IDecodedFrame DecodeVideoFrame(FrameRef fr, bool popData = true);
	IAudioFrame DecodeSoundFrame(FrameRef fr);
}
