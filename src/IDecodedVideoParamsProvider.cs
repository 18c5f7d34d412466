/*
 * Chooses decoded video parameters for a requested video and raises StreamReady when the stream is
 * ready.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IDecodedVideoParamsProvider : IDisposable {
    event Action StreamReady;
    DecodedVideoParams GetOptimalDecodedVideoParams(VideoRequest requestedVideoParams);
}
