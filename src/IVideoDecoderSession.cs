using System;

/// <summary>
/// Holds decoder settings for one receiver.
/// </summary>
public interface IVideoDecoderSession : IDisposable
{
    /// <summary>
    ///     Событие, которое должно взводится при смене параметров кодирования требуемых приемником
    /// </summary>
    event Action ParamsChanged;

    /// <summary>
    /// Picks the decode parameters that fit the requested quality level.
    /// </summary>
    DecodedVideoParams GetOptimalDecodedVideoParams(OptimalVideoDecoderParams requestedVideoParams);
}
