/*
 * Disposable decoder that proposes decoded parameters for requested ones and raises ParamsChanged.
 */
using System;

public interface IVideoDecoder : IDisposable
{
    event Action ParamsChanged;
    DecodedVideoParams GetOptimalDecodedVideoParams(DesiredVideoParams requestedVideoParams);
}
