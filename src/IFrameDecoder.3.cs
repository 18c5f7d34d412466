/*
 * Decodes frame references into image frames or audio frames; popData defaults to true for video,
 * and the decoder is disposable.
 */
#region

using System;
using Gardalor.Config;
using Gardalor.PlatformInvoke.FFmpeg;

#endregion

public interface IFrameDecoder:IDisposable
{
    IImageFrame DecodeVideoFrame(Gardalor.RealTimeFrameProviding.FrameRef fr, bool popData = true);
    IAudioFrame DecodeSoundFrame(Gardalor.RealTimeFrameProviding.FrameRef fr);
}
