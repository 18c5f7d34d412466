/*
 * Declares a disposable decoder that turns FrameRef inputs into decoded video or sound, and an
 * optimizer that picks decoded video parameters and signals changes.
 */
using System;
using Gardalor.RealTimeFrameProviding;
using CommonTools;
using Gardalor.ClientServer.ConfigProviding;

public interface IFrameDecoder : IDisposable
{
    IDecodedVideoFrame DecodeVideoFrame(FrameRef fr, bool popData = true);

    IDecodedSoundFrameReference DecodeSoundFrame(FrameRef fr);
}

public interface IVideoParamsOptimizer : IDisposable
{
    event Action OptimalParamsChanged;

    DecodedVideoParams GetOptimalDecodedVideoParams(IVideoParamsRequest requestedVideoParams);
}
