/*
 * Disposable decoder contract with a ParamsChanged event and optimal decode parameters for each
 * quality.
 */
using System;

public interface IVideoDecoder : IDisposable
{
    event Action ParamsChanged;
    DecodeParams GetOptimalDecodedVideoParams(Quality requestedVideoParams);
}
