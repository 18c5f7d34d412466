/*
 * Disposable decoder that picks an optimal decoder config for requested parameters and raises
 * ParamsChanged.
 */
using System;

public interface IVideoDecoder : IDisposable
{
    event Action ParamsChanged;
    DecoderConfig GetOptimalDecodedVideoParams(OptimalVideoDecoderParams requestedVideoParams);
}
