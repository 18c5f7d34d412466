/*
 * Disposable provider of optimal decoded video parameters for a requested resolution, with a
 * ParamsChanged event for subscribers.
 */
using System;
using Gardalor;
using Gardalor.NewArchive;

public interface IDecodedVideoParamsProvider : IDisposable
{
    event Action ParamsChanged;
    VideoParams GetOptimalDecodedVideoParams(VideoResolution requestedVideoParams);
}
